/*
 * Sorts story and challenge missions by body type into ordered key lists and answers completion
 * questions about them using MissionData's flags. InitMissionTrees has to run once before
 * StoryCompletionRatio or ChallengeAllMissionsCompleted, because it builds the combined
 * StoryAllMissions and ChallengeAllMissions lists from the per-type lists.
 * MissionData.CanPlayMission reads the tree lists directly. Every key used here must exist in
 * MissionData's registry, or the MissionData lookups throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solar2
{
    public static class MissionTrees
    {
        /// <summary>
        /// Makes InitMissionTrees a one-time call, so the combined lists are not filled twice.
        /// </summary>
        static bool hasLoaded = false;

        //the order that the missions are added MUST reflect an actual path that the player would go through

        public static List<String> AsteroidTree1 = new List<string>
        {
            "m_assassin1",
            "m_assassin2",
            "m_assassin3"
        };

        public static List<String> AsteroidTree2 = new List<string>
        {
            "m_missileAvoider1",
            "m_missileAvoider2",
            "m_starDodger"
        };

        public static List<String> AsteroidTree3 = new List<string>
        {
            "m_kamikaze1",
            "m_kamikaze2"
        };

        public static List<String> AsteroidTree4 = new List<string>
        {
            "m_bestFriend"
        };

        /// <summary>
        /// The four planet trees hold 10 keys in all; the four asteroid trees hold 9 and the four
        /// star trees 12.
        /// </summary>
        public static List<String> PlanetTree1 = new List<string>
        {
            "m_xenosPlanet1",
            "m_xenosPlanet2",
            "m_xenosPlanet3"
        };

        public static List<String> PlanetTree2 = new List<string>
        {
            "m_duelPlanet1",
            "m_duelPlanet2"
        };

        public static List<String> PlanetTree3 = new List<string>
        {
            "m_pruning1",
            "m_orbitFixer",
            "m_pruning2"
        };

        public static List<String> PlanetTree4 = new List<string>
        {
            "m_untouchablePlanet",
            "m_planetDodger"
        };

        public static List<String> StarTree1 = new List<string>
        {
            "m_duelStar2",
            "m_duelStar3",
            "m_duelStar4"
        };

        public static List<String> StarTree2 = new List<string>
        {
            "m_xenosStar1",
            "m_xenosStar2",
            "m_xenosStar3"
        };

        public static List<String> StarTree3 = new List<string>
        {
            "m_lifeProtector1",
            "m_untouchableStar",
            "m_stripperStar"
        };

        public static List<String> StarTree4 = new List<string>
        {
            "m_planetStealer1",
            "m_planetStealer2",
            "m_getaway"
        };

        /// <summary>
        /// Holds the last key of each of the 12 tree lists, in the same tree order.
        /// StoryAllMissionsComplete checks only these and m_finalBoss, not the earlier missions of
        /// each tree.
        /// </summary>
        public static String[] StoryEndTierMissions = new string[]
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
            "m_getaway",
        };

        /// <summary>
        /// Built by InitMissionTrees as the 31 keys of all twelve trees. It is null before that.
        /// </summary>
        public static List<String> StoryAllMissions = null;

        public static List<String> ChallengeAsteroidMissions = new List<string>
        {
            "c_geometry",
            "c_stayYoung"
        };

        public static List<String> ChallengePlanetMissions = new List<string>
        {
            "c_concertEncore",
            "c_planetSurvival",
            "c_atom"
        };

        public static List<String> ChallengeStarMissions = new List<string>
        {
            "c_getawayAgain",
            "c_darkDodger",
            "c_snowFight"
        };

        public static List<String> ChallengeMultiStarMissions = new List<string>
        {
            "c_planetStealer",
            "c_starDuel"
        };

        /// <summary>
        /// This list and the God and Dark lists each hold a single null. None of the three is added
        /// to ChallengeAllMissions.
        /// </summary>
        public static List<String> ChallengeBlackHoleMissions = new List<string>
        {
            null
        };

        public static List<String> ChallengeGodMissions = new List<string>
        {
            null
        };

        public static List<String> ChallengeDarkMissions = new List<string>
        {
            null
        };

        /// <summary>
        /// Built by InitMissionTrees from the asteroid, planet, star and multi-star challenge
        /// lists, 10 keys in all. c_slingshot is registered in MissionData but appears in none of
        /// these lists.
        /// </summary>
        public static List<String> ChallengeAllMissions = null;

        public static void InitMissionTrees()
        {
            if (hasLoaded)
                return;

            StoryAllMissions = new List<string>();
            StoryAllMissions.AddRange(AsteroidTree1);
            StoryAllMissions.AddRange(AsteroidTree2);
            StoryAllMissions.AddRange(AsteroidTree3);
            StoryAllMissions.AddRange(AsteroidTree4);
            StoryAllMissions.AddRange(PlanetTree1);
            StoryAllMissions.AddRange(PlanetTree2);
            StoryAllMissions.AddRange(PlanetTree3);
            StoryAllMissions.AddRange(PlanetTree4);
            StoryAllMissions.AddRange(StarTree1);
            StoryAllMissions.AddRange(StarTree2);
            StoryAllMissions.AddRange(StarTree3);
            StoryAllMissions.AddRange(StarTree4);

            ChallengeAllMissions = new List<string>();
            ChallengeAllMissions.AddRange(ChallengeAsteroidMissions);
            ChallengeAllMissions.AddRange(ChallengePlanetMissions);
            ChallengeAllMissions.AddRange(ChallengeStarMissions);
            ChallengeAllMissions.AddRange(ChallengeMultiStarMissions);

            hasLoaded = true;
        }

        /// <summary>
        /// Each story mission counts once if either flag is set. didCheat becomes true only when
        /// some mission is counted through its cheat flag alone. With 10 of 31 missions counted,
        /// the result is 10 / 31, about 0.32.
        /// </summary>
        public static float StoryCompletionRatio(out bool didCheat)
        {
            int totalCompleted = 0;
            didCheat = false;

            for (int i = 0; i < StoryAllMissions.Count; i++)
            {
                if (MissionData.IsCompleted(StoryAllMissions[i]))
                    totalCompleted++;
                else if(MissionData.IsCheatCompleted(StoryAllMissions[i]))
                {
                    totalCompleted++;
                    didCheat = true;
                }
            }

            return ((float)totalCompleted / (float)StoryAllMissions.Count);
        }

        /// <summary>
        /// allComplete requires the normal flag on every end-tier mission and on m_finalBoss, while
        /// allCheatComplete accepts either flag. The argument picks which of the two results is
        /// returned.
        /// </summary>
        public static bool StoryAllMissionsComplete(bool missionsCheated)
        {
            bool allComplete = true;
            bool allCheatComplete = true;
            for (int i = 0; i < StoryEndTierMissions.Length; i++)
            {
                if (!MissionData.IsCheatCompleted(StoryEndTierMissions[i]) && !MissionData.IsCompleted(StoryEndTierMissions[i]))
                    allCheatComplete = false;

                if (!MissionData.IsCompleted(StoryEndTierMissions[i]))
                    allComplete = false;
            }
            if (!MissionData.IsCheatCompleted("m_finalBoss") && !MissionData.IsCompleted("m_finalBoss"))
                allCheatComplete = false;
            if (!MissionData.IsCompleted("m_finalBoss"))
                allComplete = false;

            return missionsCheated ? allCheatComplete : allComplete;
        }

        /// <summary>
        /// Returns false at the first mission with neither flag set; an empty list would return
        /// true.
        /// </summary>
        public static bool ChallengeAllMissionsCompleted()
        {
            for (int i = 0; i < ChallengeAllMissions.Count; i++)
            {
                if (MissionData.IsEitherCompleted(ChallengeAllMissions[i]) == false)
                    return false;
            }

            return true;
        }
    }
}
