/*
 * Groups mission keys into fixed story trees and challenge categories and answers progress
 * questions from the completion flags in MissionData. The static constructor builds every
 * individual list. InitMissionTrees must then run to merge them into StoryAllMissions and
 * ChallengeAllMissions, which stay null until it does, so StoryCompletionRatio and
 * ChallengeAllMissionsCompleted depend on it. StoryAllMissionsComplete reads only
 * StoryEndTierMissions and m_finalBoss.
 */
using System.Collections.Generic;

namespace Solar2
{
    public static class MissionTrees
    {
        /// <summary>
        /// Once set, InitMissionTrees returns immediately instead of rebuilding the two merged
        /// lists.
        /// </summary>
        private static bool hasLoaded = false;

        //Story Mission Trees
        public static List<string> AsteroidTree1;
        public static List<string> AsteroidTree2;
        public static List<string> AsteroidTree3;
        public static List<string> AsteroidTree4;

        public static List<string> PlanetTree1;
        public static List<string> PlanetTree2;
        public static List<string> PlanetTree3;
        public static List<string> PlanetTree4;

        public static List<string> StarTree1;
        public static List<string> StarTree2;
        public static List<string> StarTree3;
        public static List<string> StarTree4;

        /// <summary>
        /// Holds the last key of each of the twelve story trees, in tree order.
        /// StoryAllMissionsComplete checks only these keys plus m_finalBoss, not every story
        /// mission.
        /// </summary>
        public static string[] StoryEndTierMissions;
        public static List<string> StoryAllMissions;

        //Challenge Mission Trees
        public static List<string> ChallengeAsteroidMissions;
        public static List<string> ChallengePlanetMissions;
        public static List<string> ChallengeStarMissions;
        public static List<string> ChallengeMultiStarMissions;
        public static List<string> ChallengeBlackHoleMissions;
        public static List<string> ChallengeGodMissions;
        public static List<string> ChallengeDarkMissions;
        public static List<string> ChallengeAllMissions;

        public static void InitMissionTrees()
        {
            if (hasLoaded)
                return;

            // Appends asteroid, planet and then star trees, which gives 31 keys (9, 10 and 12).
            MissionTrees.StoryAllMissions = new List<string>();
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.AsteroidTree1);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.AsteroidTree2);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.AsteroidTree3);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.AsteroidTree4);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.PlanetTree1);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.PlanetTree2);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.PlanetTree3);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.PlanetTree4);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.StarTree1);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.StarTree2);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.StarTree3);
            MissionTrees.StoryAllMissions.AddRange(MissionTrees.StarTree4);

            // Merges only the asteroid, planet, star and multi-star categories, for 10 keys in
            // total.
            MissionTrees.ChallengeAllMissions = new List<string>();
            MissionTrees.ChallengeAllMissions.AddRange(MissionTrees.ChallengeAsteroidMissions);
            MissionTrees.ChallengeAllMissions.AddRange(MissionTrees.ChallengePlanetMissions);
            MissionTrees.ChallengeAllMissions.AddRange(MissionTrees.ChallengeStarMissions);
            MissionTrees.ChallengeAllMissions.AddRange(MissionTrees.ChallengeMultiStarMissions);

            hasLoaded = true;
        }

        /// <summary>
        /// Runs before any member of MissionTrees is first used, so the per-tree lists exist before
        /// InitMissionTrees merges them.
        /// </summary>
        static MissionTrees()
        {
            //Story Missions
            AsteroidTree1 = new List<string>();
            AsteroidTree1.Add("m_assassin1");
            AsteroidTree1.Add("m_assassin2");
            AsteroidTree1.Add("m_assassin3");

            AsteroidTree2 = new List<string>();
            AsteroidTree2.Add("m_missileAvoider1");
            AsteroidTree2.Add("m_missileAvoider2");
            AsteroidTree2.Add("m_starDodger");

            AsteroidTree3 = new List<string>();
            AsteroidTree3.Add("m_kamikaze1");
            AsteroidTree3.Add("m_kamikaze2");

            AsteroidTree4 = new List<string>();
            AsteroidTree4.Add("m_bestFriend");

            PlanetTree1 = new List<string>();
            PlanetTree1.Add("m_xenosPlanet1");
            PlanetTree1.Add("m_xenosPlanet2");
            PlanetTree1.Add("m_xenosPlanet3");

            PlanetTree2 = new List<string>();
            PlanetTree2.Add("m_duelPlanet1");
            PlanetTree2.Add("m_duelPlanet2");

            PlanetTree3 = new List<string>();
            PlanetTree3.Add("m_pruning1");
            PlanetTree3.Add("m_orbitFixer");
            PlanetTree3.Add("m_pruning2");

            PlanetTree4 = new List<string>();
            PlanetTree4.Add("m_untouchablePlanet");
            PlanetTree4.Add("m_planetDodger");

            StarTree1 = new List<string>();
            StarTree1.Add("m_duelStar2");
            StarTree1.Add("m_duelStar3");
            StarTree1.Add("m_duelStar4");

            StarTree2 = new List<string>();
            StarTree2.Add("m_xenosStar1");
            StarTree2.Add("m_xenosStar2");
            StarTree2.Add("m_xenosStar3");

            StarTree3 = new List<string>();
            StarTree3.Add("m_lifeProtector1");
            StarTree3.Add("m_untouchableStar");
            StarTree3.Add("m_stripperStar");

            StarTree4 = new List<string>();
            StarTree4.Add("m_planetStealer1");
            StarTree4.Add("m_planetStealer2");
            StarTree4.Add("m_getaway");

            StoryEndTierMissions = new string[]
            {
                "m_assassin3",
                "m_starDodger",
                "m_kamikaze2",
                "m_bestFriend",
                "m_xenosPlanet3",
                "m_duelPlanet2",
                "m_pruning2",
                "m_planetDodger",
                "m_duelStar4",
                "m_xenosStar3",
                "m_stripperStar",
                "m_getaway"
            };

            // Stays null until InitMissionTrees builds it from the trees above.
            StoryAllMissions = null;

            //Challenge Missions
            ChallengeAsteroidMissions = new List<string>();
            ChallengeAsteroidMissions.Add("c_geometry");
            ChallengeAsteroidMissions.Add("c_stayYoung");

            ChallengePlanetMissions = new List<string>();
            ChallengePlanetMissions.Add("c_concertEncore");
            ChallengePlanetMissions.Add("c_planetSurvival");
            ChallengePlanetMissions.Add("c_atom");

            ChallengeStarMissions = new List<string>();
            ChallengeStarMissions.Add("c_getawayAgain");
            ChallengeStarMissions.Add("c_darkDodger");
            ChallengeStarMissions.Add("c_snowFight");

            ChallengeMultiStarMissions = new List<string>();
            ChallengeMultiStarMissions.Add("c_planetStealer");
            ChallengeMultiStarMissions.Add("c_starDuel");

            // Each of these three categories holds a single null entry, and none of them is merged
            // into ChallengeAllMissions, so the lookups in ChallengeAllMissionsCompleted never
            // receive null.
            ChallengeBlackHoleMissions = new List<string>();
            ChallengeBlackHoleMissions.Add(null);

            ChallengeGodMissions = new List<string>();
            ChallengeGodMissions.Add(null);

            ChallengeDarkMissions = new List<string>();
            ChallengeDarkMissions.Add(null);

            ChallengeAllMissions = null;
        }

        /// <summary>
        /// Counts a mission once if either flag is set, and sets didCheat only when some mission
        /// counts through its cheat flag alone. For example, 10 real plus 3 cheat-only completions
        /// out of 31 give 13/31, about 0.419, with didCheat true. A mission with both flags counts
        /// as real. Throws before InitMissionTrees has run, because StoryAllMissions is still null.
        /// </summary>
        public static float StoryCompletionRatio(out bool didCheat)
        {
            int CompletedMissions = 0;
            didCheat = false;

            for (int i = 0; i < MissionTrees.StoryAllMissions.Count; i++)
            {
                if (MissionData.IsCompleted(MissionTrees.StoryAllMissions[i]))
                    CompletedMissions++;
                else if (MissionData.IsCheatCompleted(MissionTrees.StoryAllMissions[i]))
                {
                    CompletedMissions++;
                    didCheat = true;
                }
            }

            return (float)CompletedMissions / (float)MissionTrees.StoryAllMissions.Count;
        }

        /// <summary>
        /// Computes two answers over the twelve end-tier keys and m_finalBoss. The lenient answer
        /// accepts either flag for each mission; the strict answer needs MissionCompleted on all
        /// thirteen. missionsCheated picks which one is returned, so if one end-tier mission was
        /// finished only by cheating, passing true yields true and passing false yields false.
        /// </summary>
        public static bool StoryAllMissionsComplete(bool missionsCheated)
        {
            bool realAllMissionsComplete = true;
            bool cheatAllMissionsComplete = true;

            for (int i = 0; i < MissionTrees.StoryEndTierMissions.Length; i++)
            {
                if (!MissionData.IsCheatCompleted(StoryEndTierMissions[i]) && !MissionData.IsCompleted(StoryEndTierMissions[i]))
                    cheatAllMissionsComplete = false;

                if (!MissionData.IsCompleted(StoryEndTierMissions[i]))
                    realAllMissionsComplete = false;
            }

            if (!MissionData.IsCheatCompleted("m_finalBoss") && !MissionData.IsCompleted("m_finalBoss"))
                cheatAllMissionsComplete = false;

            if (!MissionData.IsCompleted("m_finalBoss"))
                realAllMissionsComplete = false;

            return (missionsCheated ? cheatAllMissionsComplete : realAllMissionsComplete);
        }
        /// <summary>
        /// Each of the 10 merged challenge keys must have either flag set, and the first key with
        /// neither returns false. ChallengeAllMissions is null before InitMissionTrees runs.
        /// </summary>
        public static bool ChallengeAllMissionsCompleted()
        {
            for (int i = 0; i < MissionTrees.ChallengeAllMissions.Count; i++)
            {
                if (!MissionData.IsEitherCompleted(MissionTrees.ChallengeAllMissions[i]))
                    return false;
            }

            return true;
        }
    }
}
