/*
 * Lists every challenge mission of one category as a column of ChallengeSelectionPopup panels and
 * starts the highlighted one when it is selected. LoadContent builds one panel per mission id,
 * stacks the screen's options 112 pixels apart and highlights the first. MissionSelected applies
 * the full-version, endgame and unlock checks, and ActuallyStartMission closes this screen and the
 * parent challenges menu before beginning the mission.
 */
namespace Solar2 {
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SpriteSheetRuntime;
    using Power;

    class ChallengeSelectionScreen: OptionsScreen
    {
        PauseMenuScreen pauseScreen;
		/// <summary>
		/// May be null; ActuallyStartMission exits it only when it is set.
		/// </summary>
		ChallengesAllScreen challengesAllScreen;
        List<string> challenges;
        string title;
        string localMis;
        
        public ChallengeSelectionScreen (Epsilon epsilon, PauseMenuScreen pauseScreen, ChallengesAllScreen challengesAllScreen,
            List<string> challenges, 
            string title
        ): base (epsilon)
        {
            this.pauseScreen = pauseScreen;
			this.challengesAllScreen = challengesAllScreen;
            this.challenges = challenges;
            this.title = title;
        }
        
        public override void LoadContent ()
        {
            base.LoadContent ();
            
            AddHeader (title);            
            AddBackItem ();
            DescriptionWidth = 920;
            
            for (int i = 0; i < challenges.Count; i++) {
                // Each id must resolve to a ChallengeMission, because the popup's Activate reads
                // its fields directly.
                ChallengeSelectionPopup cp = new ChallengeSelectionPopup (base.Main.FontsContent ["venus_30"], epsilon, MissionSelected);

                cp.Activate (
                    challenges [i],
					epsilon.world.God.Missions.GetMission(challenges[i]) as ChallengeMission);

                options.Add (cp);
                
            }
            
            Vector2 firstPosition = new Vector2 (95, 180);
            int setWidth = 1090;
            int setHeight = 102;
            
            // Every entry in options is stacked from (95, 180) with a 10-pixel gap, so item i sits
            // at y = 180 + i * 112; the third item (i = 2) is at y = 404. Each one gets a 1090 by
            // 102 hit area.
            for (int i = 0; i < options.Count; i++) {
                options [i].Position = firstPosition + new Vector2 (0,
                    (i * (setHeight + 10))
                );
                
                options [i].HitAreaOnSet (0, 0, setWidth,
                    setHeight
                );
                
            }
            
            // Assumes options is not empty at this point.
            highlightedItem = 0;
            options [highlightedItem].SetHighlighted (true);

            AddDescription ("", (float)DescriptionWidth);
        }
                        
        #region Mission
        /// <summary>
        /// Shared callback of every popup. It reads the mission from the highlighted option, so
        /// that option must be a ChallengeSelectionPopup.
        /// </summary>
        void MissionSelected ()
        {
            string m = (options [highlightedItem] as ChallengeSelectionPopup).GetMis ();
            Main.GlobalAudio.PlayBasicCue ("menu_select");
            if (!Solar2.Main.IsFullVersion) {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("menu_notdemo"), Strung.Get ("menu_okay"),null);
                Main.AddScreen (screen, ControllingPlayer);
            } else if (epsilon.world.God.isEndgame) {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_denied"), Strung.Get ("menu_okay"),null);
                Main.AddScreen (screen, ControllingPlayer);
                
            } else {
                
                
                // check if mission is locked
                if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && m == "c_concertEncore" &&
                    !MissionData.IsEitherCompleted ("m_planetDodger") &&
                    !MissionData.IsEitherCompleted (m)) {
    
                    // Reached only when save progress is below 1 and neither m_planetDodger nor
                    // this challenge has been completed; the message is shown and nothing starts.
                    MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenge_concertencore_unlock"), Strung.Get ("menu_okay"),null);
                    Main.AddScreen (screen, ControllingPlayer);
                    return;
                }

                // Same gate for c_getawayAgain, keyed on m_getaway.
                if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && m == "c_getawayAgain" &&
                    !MissionData.IsEitherCompleted ("m_getaway") &&
                    !MissionData.IsEitherCompleted (m)) {
    
                    MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenge_getawayagain_unlock"), Strung.Get ("menu_okay"),null);
                    Main.AddScreen (screen, ControllingPlayer);
                    return;
                }

                // Otherwise we're clear to go
                localMis = m;
                // localMis carries the chosen id into ActuallyStartMission, whose parameters are
                // not read.
                ActuallyStartMission(null,null);
            }
        }

        void ActuallyStartMission (object s, PlayerIndexEventArgs pIndex)
        {
            // Closes this screen and, if present, the parent challenges menu, then returns the
            // pause screen to the game. Any running mission is aborted with its messages before
            // BeginMission, so the new challenge does not start alongside it.
            ExitScreen ();
			if(challengesAllScreen != null)
				challengesAllScreen.ExitScreen();

            pauseScreen.BackToGame ();
            if (epsilon.world.God.Missions.HasActiveMission) {
                epsilon.world.God.Missions.AbortMission ();
                epsilon.world.God.Missions.ClearAllMessages ();
            }

            epsilon.world.ClearObjectRemovalList ();
            epsilon.world.God.Missions.BeginMission (localMis);
            epsilon.world.WorldObjectives.PlayerManualRespawn ();
        }

        #endregion
        
        #region Draw
        
        public override void DrawMenu (SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu (spriteBatch, localAlpha);
        }
        
        #endregion
    }
}
