/*
 * Top-level challenge menu: it offers one entry per challenge category that has a mission id. It
 * opens that category's ChallengeSelectionScreen when the player has unlocked it and otherwise
 * shows the category's lock message. Static fields remember the last challenge across screen
 * instances: SetPreviousMission and ClearPreviousMission write them, and LoadContent reads them to
 * add a ChallengeSelectionPopup with that result and a second header. Selecting that popup goes
 * through MissionSelected, which runs its checks and then restarts the challenge through
 * ActuallyStartMission.
 */
namespace Solar2 {
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input;
    using SpriteSheetRuntime;
    using Power;

    public class ChallengesAllScreen: OptionsScreen
    {
        PauseMenuScreen pauseScreen;
        /// <summary>
        /// Created on every LoadContent, but added to options, and so made selectable, only when a
        /// previous mission is stored.
        /// </summary>
        ChallengeSelectionPopup previousPopup;

        string localMis;

        // static to persist selected popup between screens
        static string mis;
        static int score;
        /// <summary>
        /// showScore false makes the popup show the failure text, because LoadContent passes
        /// !showScore as its failed argument.
        /// </summary>
        static bool showScore;
        static bool highScore;
        static ChallengeMission challengeMission;

        TextBox secondheaderBox = null;

        public ChallengesAllScreen (Epsilon epsilon,PauseMenuScreen pauseScreen): base (epsilon)
        {
            this.pauseScreen = pauseScreen;
        }

        public override void LoadContent ()
        {
            base.LoadContent ();
            
            // update ratio just in case savegame loaded new COMPLETE missions
            MissionData.UpdateHighestMissionCompletionRatio ();

            epsilon.world.WorldObjectives.MissionCompletedChallenge ();

            AddBackItem ();

            AddHeader (Strung.Get ("challenges_title"));

            DescriptionWidth = 920;

            // A category is listed only if its id list has a non-null entry, in the order
            // asteroid, planet, star, multi-star, black hole, god, dark. An absent category is
            // simply left out. All entries share the same description string.
            if (ChallengesExist (MissionTrees.ChallengeAsteroidMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, AsteroidChallenges, menuFont, 
                    Strung.Get ("challenges_asteroid"),Strung.Get("challenges_description")));
            if (ChallengesExist (MissionTrees.ChallengePlanetMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, PlanetChallenges, menuFont, 
                    Strung.Get ("challenges_planet"),Strung.Get("challenges_description")));
            if (ChallengesExist (MissionTrees.ChallengeStarMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, StarChallenges, menuFont, 
                    Strung.Get ("challenges_star"),Strung.Get("challenges_description")));
            if(ChallengesExist(MissionTrees.ChallengeMultiStarMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, MultiStarChallenges, menuFont, 
                    Strung.Get ("challenges_multistar"),Strung.Get("challenges_description")));
	        if (ChallengesExist (MissionTrees.ChallengeBlackHoleMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, BlackHoleChallenges, menuFont, 
                    Strung.Get ("challenges_blackhole"),Strung.Get("challenges_description")));
            if (ChallengesExist (MissionTrees.ChallengeGodMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, GodChallenges, menuFont, 
                    Strung.Get ("challenges_god"),Strung.Get("challenges_description")));
			if (ChallengesExist (MissionTrees.ChallengeDarkMissions))
                options.Add (new StandardMenuItem (Main.GlobalAudio, DarkChallenges, menuFont, 
                    Strung.Get ("challenges_dark"),Strung.Get("challenges_description")));
            InitMenu ();

            // The popup takes this screen's MissionSelected as its callback. It is added after
            // InitMenu, and its position (90, 375) and its 1090 by 102 hit area are set here by
            // hand; that hit area matches the panels in ChallengeSelectionScreen.
            previousPopup = new ChallengeSelectionPopup (menuFont, epsilon, MissionSelected);
            if (mis != null) 
            {
                // challengeMission must be set whenever mis is; both SetPreviousMission overloads
                // set them together.
                previousPopup.Activate (mis, challengeMission, score, highScore, !showScore);
                options.Add (previousPopup);
                previousPopup.Position = new Vector2 (90, 375);
                previousPopup.HitAreaOnSet (0, 0, 1090, 102);
            }

            secondheaderBox = new TextBox (menuFont);
            secondheaderBox.Text = Strung.Get ("challenges_secondtitle");
            secondheaderBox.TextColor = MenuScreen.MenuHeader;
            secondheaderBox.Position = new Vector2 (130, 345);
            secondheaderBox.ScaleVector = MenuScreen.GetSize (FontSize.Large);
            secondheaderBox.SetOutline (1, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Returns false for a null or empty list and true as soon as one non-null id is found:
        /// {null, "x"} gives true, {null, null} gives false.
        /// </summary>
        bool ChallengesExist (List<string> challenges)
        {
            if (challenges == null || challenges.Count == 0)
                return false;

            for (int i = 0; i < challenges.Count; i++) 
            {
                if (challenges [i] != null)
                    return true;
            }
            return false;
        }

        #region Control Selection

        /// <summary>
        /// Opens the asteroid challenges only once the save records having played as an asteroid.
        /// The planet, star, multi-star and black hole handlers follow the same pattern with their
        /// own body type, list and strings, and each lock message box has only a back button.
        /// </summary>
        public void AsteroidChallenges ()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains (BodyType.Asteroid)) {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen,
					this,
                    MissionTrees.ChallengeAsteroidMissions, 
                    Strung.Get ("challenges_asteroid_title"));
                Main.AddScreen (cms, ControllingPlayer);
            } else {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_asteroid_lock"), null,Strung.Get("menu_back"));
                Main.AddScreen (screen, ControllingPlayer);
            }
        }

        public void PlanetChallenges ()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains (BodyType.Planet)) {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
                    MissionTrees.ChallengePlanetMissions, 
                    Strung.Get ("challenges_planet_title"));
                Main.AddScreen (cms, ControllingPlayer);
            } else {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_planet_lock"), null,Strung.Get("menu_back"));
                Main.AddScreen (screen, ControllingPlayer);
            }
        }

        public void StarChallenges ()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains (BodyType.Star)) {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
                    MissionTrees.ChallengeStarMissions, 
                    Strung.Get ("challenges_star_title"));
                Main.AddScreen (cms, ControllingPlayer);
            } else {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_star_lock"),null,Strung.Get("menu_back"));
                Main.AddScreen (screen, ControllingPlayer);
            }
        }

        public void MultiStarChallenges ()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains (BodyType.MultiStar)) {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
                    MissionTrees.ChallengeMultiStarMissions, 
                    Strung.Get ("challenges_multistar_title"));
                Main.AddScreen (cms, ControllingPlayer);
            } else {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_multistar_lock"),null,Strung.Get("menu_back"));
                Main.AddScreen (screen, ControllingPlayer);
            }
        }

        public void BlackHoleChallenges ()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains (BodyType.BlackHole)) {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
                    MissionTrees.ChallengeBlackHoleMissions, 
                    Strung.Get ("challenges_blackhole_title"));
                Main.AddScreen (cms, ControllingPlayer);
            } else {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_blackhole_lock"),null,Strung.Get("menu_back"));
                Main.AddScreen (screen, ControllingPlayer);
            }
        }
		
        /// <summary>
        /// God challenges need god mode unlocked, either normally or through cheats, and the full
        /// version.
        /// </summary>
        public void GodChallenges()
        {
            if ((Solar2.Main.CurrentSaveGame.godModeUnlocked || Solar2.Main.CurrentSaveGame.godModeUnlockedWithCheats ) && Solar2.Main.IsFullVersion )
            {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
					MissionTrees.ChallengeGodMissions,
                    Strung.Get("challenges_god_title"));
                Main.AddScreen(cms, ControllingPlayer);
            }
            else
            {
                MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_god_lock"), null,Strung.Get("menu_back"));
                Main.AddScreen(screen, ControllingPlayer);
            }
        }
		

		/// <summary>
		/// Dark challenges need godModeUnlocked itself, since the cheat flag does not count here,
		/// and the full version.
		/// </summary>
		public void DarkChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.godModeUnlocked && Solar2.Main.IsFullVersion )
            {
                ChallengeSelectionScreen cms = new ChallengeSelectionScreen (epsilon,
                    pauseScreen, 
					this,
					MissionTrees.ChallengeDarkMissions,
                    Strung.Get("challenges_dark_title"));
                Main.AddScreen(cms, ControllingPlayer);
            }
            else
            {
                MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("challenges_dark_lock"), null,Strung.Get("menu_back"));
                Main.AddScreen(screen, ControllingPlayer);
            }
        }
        #endregion

        #region Mission

        /// <summary>
        /// Callback of previousPopup. Checks run in order: not the full version, a running mission
        /// that is not a challenge, endgame, then the two locked challenges. The first one that
        /// applies shows its message and nothing starts. A running challenge mission does not
        /// block, and ActuallyStartMission aborts it.
        /// </summary>
        void MissionSelected ()
        {
            string m = previousPopup.GetMis ();
            Main.GlobalAudio.PlayBasicCue ("menu_select");
            if (!Solar2.Main.IsFullVersion) {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("menu_notdemo"), Strung.Get ("menu_okay"),null);
                Main.AddScreen (screen, ControllingPlayer);
            } else if (epsilon.world.God.Missions.HasActiveMission && !epsilon.world.God.Missions.IsChallengeMission ) {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_alreadyinmission"), Strung.Get ("menu_okay"),null);
                Main.AddScreen (screen, ControllingPlayer);
                
            } else if (epsilon.world.God.isEndgame) {
                MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenges_denied"), Strung.Get ("menu_okay"),null);
                Main.AddScreen (screen, ControllingPlayer);
                
            } else {
                // check if mission is locked
                if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && m == "c_concertEncore" &&
                    !MissionData.IsEitherCompleted ("m_planetDodger") &&
                    !MissionData.IsEitherCompleted (m)) {
    
                    // Shown when save progress is below 1 and neither m_planetDodger nor this
                    // challenge has been completed.
                    MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenge_concertencore_unlock"), Strung.Get ("menu_okay"),null);
                    Main.AddScreen (screen, ControllingPlayer);
                    return;
                }

                if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 && m == "c_getawayAgain" &&
                    !MissionData.IsEitherCompleted ("m_getaway") &&
                    !MissionData.IsEitherCompleted (m)) {
    
                    // Same gate for c_getawayAgain, keyed on m_getaway.
                    MessageBoxScreen screen = new MessageBoxScreen (Strung.Get ("challenge_getawayagain_unlock"), Strung.Get ("menu_okay"),null);
                    Main.AddScreen (screen, ControllingPlayer);
                    return;
                }

                // Otherwise we're clear to go
                localMis = m;
                ActuallyStartMission(null,null);
            }
        }

        /// <summary>
        /// Exits this screen and returns to the game through the pause screen. It then aborts any
        /// running mission and clears its messages, clears the removal list, begins localMis and
        /// respawns the player. The parameters are not read.
        /// </summary>
        void ActuallyStartMission (object s, PlayerIndexEventArgs pIndex)
        {
            ExitScreen ();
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
            // The second header is drawn only when a previous mission is stored, in its own sprite
            // batch that uses the menu matrix from Main.
            if (mis != null) {
                spriteBatch.Begin (SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix (this));
                secondheaderBox.Draw (spriteBatch, localAlpha);
                spriteBatch.End ();
            }

        }

        #endregion

        #region Utility
        /// <summary>
        /// Records a finished attempt: showScore is set, so the next LoadContent shows score, with
        /// the new-high-score label when highScore is true.
        /// </summary>
        public static void SetPreviousMission (string mis, ChallengeMission challengeMission, int score, bool highScore)
        {
            ChallengesAllScreen.mis = mis;
            ChallengesAllScreen.challengeMission = challengeMission;
            ChallengesAllScreen.score = score;
            ChallengesAllScreen.showScore = true;
            ChallengesAllScreen.highScore = highScore;
        }

        /// <summary>
        /// Records a challenge with no score; showScore false makes the next popup show the failure
        /// text.
        /// </summary>
        public static void SetPreviousMission (string mis, ChallengeMission challengeMission)
        {
            ChallengesAllScreen.mis = mis;
            ChallengesAllScreen.challengeMission = challengeMission;
            ChallengesAllScreen.score = 0;
            ChallengesAllScreen.showScore = false;
            ChallengesAllScreen.highScore = false;
        }

        /// <summary>
        /// Clearing mis alone stops LoadContent and DrawMenu from showing the popup and the second
        /// header. showScore and highScore keep their old values, but they are read only once mis
        /// is set again, and both SetPreviousMission overloads overwrite them.
        /// </summary>
        public static void ClearPreviousMission ()
        {
            mis = null;
            ChallengesAllScreen.challengeMission = null;
            ChallengesAllScreen.score = 0;
        }

        #endregion

    }
}
