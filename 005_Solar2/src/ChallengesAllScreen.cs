using System;
using System.Collections.Generic;
using System.Linq;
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
    public class ChallengesAllScreen : OptionsScreen
    {
        PauseMenuScreen pauseScreen;
        TextBox secondheaderBox;

        ChallengeSelectionPopup previousPopup;

        string localMis;

        static string mis;
        static int score;
        static bool showScore;
        static bool highScore;
        static ChallengeMission challengeMission;

        public ChallengesAllScreen(Epsilon epsilon, PauseMenuScreen pauseScreen)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MissionData.UpdateHighestMissionCompletionRatio();

            epsilon.world.WorldObjectives.MissionCompletedChallenge();

            AddBackItem();

            AddHeader(Strung.Get("challenges_title"));

            DescriptionWidth = 920;
           
            if (ChallengesExist(MissionTrees.ChallengeAsteroidMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(AsteroidChallenges),
                            menuFont,
                            Strung.Get("challenges_asteroid"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengePlanetMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(PlanetChallenges),
                            menuFont,
                            Strung.Get("challenges_planet"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengeStarMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(StarChallenges),
                            menuFont,
                            Strung.Get("challenges_star"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengeMultiStarMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(MultiStarChallenges),
                            menuFont,
                            Strung.Get("challenges_multistar"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengeBlackHoleMissions))
            {
            	options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(BlackHoleChallenges),
                            menuFont,
                            Strung.Get("challenges_blackhole"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengeGodMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(GodChallenges),
                            menuFont,
                            Strung.Get("challenges_god"),
                            Strung.Get("challenges_description")));
            }
            if (ChallengesExist(MissionTrees.ChallengeDarkMissions))
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio,
                            new MenuItemSelected(DarkChallenges),
                            menuFont,
                            Strung.Get("challenges_dark"),
                            Strung.Get("challenges_description")));
            }

            InitMenu();
            
            previousPopup = new ChallengeSelectionPopup(this.menuFont, epsilon, new MenuItemSelected(MissionSelected));
            if (mis != null) // include the last challenge we did
            {
                previousPopup.Activate(mis, challengeMission, score, highScore, !showScore);
                options.Add(previousPopup);

                previousPopup.Position = new Vector2(95, 400);
                previousPopup.HitAreaOnSet(0, 0, 1090, 42);
            }

            this.secondheaderBox = new TextBox(menuFont, Strung.Get("challenges_secondtitle"), MenuScreen.GetSize(FontSize.Large));
            this.secondheaderBox.Color = MenuScreen.MenuHeader;
            this.secondheaderBox.Position = new Vector2(140, 340);
            this.secondheaderBox.SetOutline(1, MenuScreen.OutlineColor);

        }

        private bool ChallengesExist(List<string> challenges)
        {
            if (challenges == null || challenges.Count == 0) return false;

            for (int i = 0; i < challenges.Count; i++)
            {
                if (challenges[i] != null)
                    return true;
            }

            return false;
        }

        public void AsteroidChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid))
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeAsteroidMissions, Strung.Get("challenges_asteroid_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_asteroid_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);

        }
        
        public void PlanetChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Planet))
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengePlanetMissions, Strung.Get("challenges_planet_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_planet_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);

        }

        public void StarChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Star))
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeStarMissions, Strung.Get("challenges_star_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_star_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);

        }

        public void MultiStarChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.MultiStar))
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeMultiStarMissions, Strung.Get("challenges_multistar_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_multistar_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);

        }

        public void BlackHoleChallenges()
        {
        	if (Solar2.Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.BlackHole))
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeBlackHoleMissions, Strung.Get("challenges_blackhole_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_blackhole_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);
        }

        public void GodChallenges()
        {
            if ((Solar2.Main.CurrentSaveGame.godModeUnlocked || Solar2.Main.CurrentSaveGame.godModeUnlockedWithCheats) && Solar2.Main.IsFullVersion ) 
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeGodMissions, Strung.Get("challenges_god_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_god_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);
        }

        public void DarkChallenges()
        {
            if (Solar2.Main.CurrentSaveGame.godModeUnlocked && Solar2.Main.IsFullVersion ) 
            {
                base.Main.AddScreen(new ChallengeSelectionScreen(epsilon, pauseScreen, this, MissionTrees.ChallengeDarkMissions, Strung.Get("challenges_dark_title")), ControllingPlayer);
                return;
            }

            MessageBoxScreen m = new MessageBoxScreen(Strung.Get("challenges_dark_lock"), null, Strung.Get("menu_back"));
            base.Main.AddScreen(m, ControllingPlayer);
        }

        private void MissionSelected()
        {
            string mis = previousPopup.GetMis();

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

            if (mis != null)
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)Main).GetMenuMatrix(this));
                secondheaderBox.Draw(spriteBatch, localAlpha);
                spriteBatch.End();
            }
		}

        public static void SetPreviousMission(string mis, ChallengeMission challengeMission, int score, bool highScore)
        {
            ChallengesAllScreen.mis = mis;
            ChallengesAllScreen.challengeMission = challengeMission;
            ChallengesAllScreen.score = score;
            ChallengesAllScreen.showScore = true;
            ChallengesAllScreen.highScore = highScore;
        }

        public static void SetPreviousMission(string mis, ChallengeMission challengeMission)
        {
            ChallengesAllScreen.mis = mis;
            ChallengesAllScreen.challengeMission = challengeMission;
            ChallengesAllScreen.score = 0;
            ChallengesAllScreen.showScore = false;
            highScore = false;
        }

        public static void ClearPreviousMission()
        {
            ChallengesAllScreen.mis = null;
            ChallengesAllScreen.challengeMission = null;
            ChallengesAllScreen.score = 0;
        }
    }
}
