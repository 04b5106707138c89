using System.Collections.Generic;
using System.Net.NetworkInformation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;

#if !WINDOWS_PHONE
using Microsoft.Xna.Framework.GamerServices;
#endif

using Power;
using Power.Collision;
using Power.Event;
using Power.Kinematics;
using Power.Physics;
using GameSaveManagement;
using SpriteSheetRuntime;

namespace Solar2
{
    class ChallengeSelectionScreen : OptionsScreen
    {
        PauseMenuScreen pauseScreen;
        ChallengesAllScreen challengesAllScreen;

        List<string> challenges;
        string title;

        string localMis;

        public ChallengeSelectionScreen(Epsilon epsilon, PauseMenuScreen pauseScreen,  ChallengesAllScreen challengesAllScreen, List<string> challenges, string title)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;

            this.challengesAllScreen = challengesAllScreen;

            this.challenges = challenges;
            this.title = title;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddHeader(title);
            AddBackItem();

            DescriptionWidth = 920;
            for (int i = 0; i < challenges.Count; i++)
            {
                ChallengeSelectionPopup csp = new ChallengeSelectionPopup(base.Main.FontsContent["venus_30"], epsilon, new MenuItemSelected(MissionSelected));
                csp.Activate(challenges[i], epsilon.world.God.Missions.GetMission(challenges[i]) as ChallengeMission);

                options.Add(csp);
            }


            Vector2 vec1 = new Vector2(95, 180);

            int w = 1090;
            int h = 42;

            for (int i = 0; i < options.Count; ++i)
            {
                options[i].Position = vec1 + new Vector2(0, i * (h + 10));
                options[i].HitAreaOnSet(0, 0, w, h);
            }

            highlightedItem = 0;
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);

        }
        
        private void MissionSelected()
        {
            string mis = (options[highlightedItem] as ChallengeSelectionPopup).GetMis();

            base.Main.GlobalAudio.PlayBasicCue("menu_select");

            if (!Solar2.Main.IsFullVersion)
            {
                MessageBoxScreen m = new MessageBoxScreen(Strung.Get("menu_notdemo"), Strung.Get("menu_okay"), null);
                base.Main.AddScreen(m, ControllingPlayer);
                return;
            }

            if (epsilon.world.God.Missions.HasActiveMission && !epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_alreadyinmission"), Strung.Get("menu_okay"), null);
                base.Main.AddScreen(m, ControllingPlayer);
                return;
            }

            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_denied"), Strung.Get("menu_okay"), null);
                base.Main.AddScreen(m, ControllingPlayer);
                return;
            }

            if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 &&
                mis == "c_concertEncore" &&
                !MissionData.IsEitherCompleted("m_planetDodger") &&
                !MissionData.IsEitherCompleted(mis))
            {
                MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenge_concertencore_unlock"), Strung.Get("menu_okay"), null);
                base.Main.AddScreen(m, ControllingPlayer);
                return;
            }

            if (Solar2.Main.CurrentSaveGame.highestMissionCompletionRatio < 1 &&
                mis == "c_getawayAgain" &&
                !MissionData.IsEitherCompleted("m_getaway") &&
                !MissionData.IsEitherCompleted(mis))
            {
                MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenge_getawayagain_unlock"), Strung.Get("menu_okay"), null);
                base.Main.AddScreen(m, ControllingPlayer);
                return;
            }

            localMis = mis;
            ActuallyStartMission(null, null);
        }

        private void ActuallyStartMission(object s, PlayerIndexEventArgs pIndex)
        {
            // remove screens involved in this
            ExitScreen();

            if (challengesAllScreen != null)
            {
                challengesAllScreen.ExitScreen();
            }
            pauseScreen.BackToGame();

            if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                epsilon.world.God.Missions.EndMission(false, true);
            }

            epsilon.world.God.Missions.BeginMission(localMis);
        }

		public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
		{			
			base.DrawMenu(spriteBatch, localAlpha);
		}
    }
}
