/*
 * Keeps a static registry from mission key to MissionData. Each entry holds a normal completion
 * flag, a cheat completion flag and, for challenge missions, a display name and description.
 * LoadMissionsContent fills the registry once and builds AllMissions from its keys. Every other
 * static method depends on it having run, because unknown keys throw. SetCompleted and the Is
 * queries read and write the two flags. SaveMissionsToSavegame and LoadMissionsFromSavegame copy
 * those flags to and from two key lists in Main.CurrentSaveGame. CanPlayMission checks a key
 * against the MissionTrees lists for a body type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class MissionData
    {
        /// <summary>
        /// Keys of the non-null registry entries, in the dictionary's enumeration order. It stays
        /// null until LoadMissionsContent runs.
        /// </summary>
        public static List<string> AllMissions = null;

        /// <summary>
        /// Makes LoadMissionsContent a one-time call. Running the Add calls twice would throw an
        /// ArgumentException on the first duplicate key.
        /// </summary>
        static bool hasLoaded = false;

        /// <summary>
        /// Independent of MissionCheatCompleted; an entry can have both flags set, and
        /// MissionTrees.StoryCompletionRatio then counts it once.
        /// </summary>
        public bool MissionCompleted = false;

        public bool MissionCheatCompleted = false;

        /// <summary>
        /// Only the three-argument constructor sets these. Story entries use the parameterless one,
        /// so their Name and Description stay null.
        /// </summary>
        public string Name, Description;

        /// <summary>
        /// Every entry registered in LoadMissionsContent gets 0 here.
        /// </summary>
        public int iconAnimIndex;

        public MissionData(string name, string description, int iconAnimIndex)
        {
            this.Name = name;
            this.Description = description;
            this.iconAnimIndex = iconAnimIndex;
        }

        public MissionData() { }

        /// <summary>
        /// LoadMissionsContent adds 53 entries (42 story and intro keys plus 11 challenges), so the
        /// dictionary grows past this starting capacity of 50.
        /// </summary>
        static Dictionary<string, MissionData> missionsDictionary = new Dictionary<string, MissionData>(50);

        /// <summary>
        /// Registers every mission key the other methods accept. Challenge names and descriptions
        /// are fetched with Strung.Get at this point and stored on the entries.
        /// </summary>
        public static void LoadMissionsContent()
        {
            if (hasLoaded)
                return;

            missionsDictionary.Add("m_introCutscene", new MissionData());
            missionsDictionary.Add("m_trialMission", new MissionData());
            missionsDictionary.Add("m_introduction", new MissionData());
            missionsDictionary.Add("m_introPlanet", new MissionData());
            missionsDictionary.Add("m_introLife", new MissionData());
            missionsDictionary.Add("m_introStar", new MissionData());
            missionsDictionary.Add("m_introRespawn", new MissionData());
            missionsDictionary.Add("m_introBlackHole", new MissionData());
            missionsDictionary.Add("m_introSaved", new MissionData());

            missionsDictionary.Add("m_assassin1", new MissionData());
            missionsDictionary.Add("m_assassin2", new MissionData());
            missionsDictionary.Add("m_assassin3", new MissionData());
            missionsDictionary.Add("m_missileAvoider1", new MissionData());
            missionsDictionary.Add("m_missileAvoider2", new MissionData());
            missionsDictionary.Add("m_kamikaze1", new MissionData());
            missionsDictionary.Add("m_kamikaze2", new MissionData());
            missionsDictionary.Add("m_starDodger", new MissionData());
            missionsDictionary.Add("m_bestFriend", new MissionData());

            missionsDictionary.Add("m_xenosPlanet1", new MissionData());
            missionsDictionary.Add("m_xenosPlanet2", new MissionData());
            missionsDictionary.Add("m_xenosPlanet3", new MissionData());
            missionsDictionary.Add("m_duelPlanet1", new MissionData());
            missionsDictionary.Add("m_duelPlanet2", new MissionData());
            missionsDictionary.Add("m_pruning1", new MissionData());
            missionsDictionary.Add("m_pruning2", new MissionData());
            missionsDictionary.Add("m_planetDodger", new MissionData());
            missionsDictionary.Add("m_untouchablePlanet", new MissionData());
            missionsDictionary.Add("m_orbitFixer", new MissionData());

            missionsDictionary.Add("m_xenosStar1", new MissionData());
            missionsDictionary.Add("m_xenosStar2", new MissionData());
            missionsDictionary.Add("m_xenosStar3", new MissionData());
            missionsDictionary.Add("m_duelStar2", new MissionData());
            missionsDictionary.Add("m_duelStar3", new MissionData());
            missionsDictionary.Add("m_duelStar4", new MissionData());
            missionsDictionary.Add("m_stripperStar", new MissionData());
            missionsDictionary.Add("m_untouchableStar", new MissionData());
            missionsDictionary.Add("m_getaway", new MissionData());

            missionsDictionary.Add("m_lifeProtector1", new MissionData());
            missionsDictionary.Add("m_planetStealer1", new MissionData());
            missionsDictionary.Add("m_planetStealer2", new MissionData());

            missionsDictionary.Add("m_finalBossMessage", new MissionData());
            missionsDictionary.Add("m_finalBoss", new MissionData());

            //challenge missions
            missionsDictionary.Add("c_concertEncore", new MissionData (Strung.Get("challenge_concertencore_name"), Strung.Get("challenge_concertencore_description"), 0));
            missionsDictionary.Add("c_planetSurvival", new MissionData(Strung.Get("challenge_planetsurvival_name"), Strung.Get("challenge_planetsurvival_description"), 0));
            missionsDictionary.Add("c_stayYoung", new MissionData(Strung.Get("challenge_stayyoung_name"), Strung.Get("challenge_stayyoung_description"), 0));
            missionsDictionary.Add("c_planetStealer", new MissionData(Strung.Get("challenge_planetstealer_name"), Strung.Get("challenge_planetstealer_description"), 0));
            missionsDictionary.Add("c_getawayAgain", new MissionData(Strung.Get("challenge_getawayagain_name"), Strung.Get("challenge_getawayagain_description"), 0));
            missionsDictionary.Add("c_darkDodger", new MissionData(Strung.Get("challenge_darkdodger_name"), Strung.Get("challenge_darkdodger_description"), 0));
            missionsDictionary.Add("c_atom", new MissionData(Strung.Get("challenge_atom_name"), Strung.Get("challenge_atom_description"), 0));
            missionsDictionary.Add("c_slingshot", new MissionData(Strung.Get("challenge_slingshot_name"), Strung.Get("challenge_slingshot_description"), 0));
            missionsDictionary.Add("c_starDuel", new MissionData(Strung.Get("challenge_starduel_name"), Strung.Get("challenge_starduel_description"), 0));
            missionsDictionary.Add("c_geometry", new MissionData(Strung.Get("challenge_geometry_name"), Strung.Get("challenge_geometry_description"), 0));
            missionsDictionary.Add("c_snowFight", new MissionData(Strung.Get("challenge_snowfight_name"), Strung.Get("challenge_snowfight_description"), 0));

            //get all the mission names for the load and save game

            AllMissions = new List<string>(missionsDictionary.Count);

            // Every entry added above is non-null, so all 53 keys end up in AllMissions.
            foreach(KeyValuePair<string, MissionData> item in missionsDictionary)
            {
                if (item.Value != null)
                    AllMissions.Add(item.Key);
            }
            
            hasLoaded = true;
        }


        /// <summary>
        /// Asteroid is checked against the four asteroid trees, Planet against the four planet
        /// trees, and Star or MultiStar against the four star trees plus m_finalBoss. Any other
        /// type returns false. Challenge and intro keys appear in no tree, so they always return
        /// false here, for example CanPlayMission(BodyType.Planet, "c_atom").
        /// </summary>
        public static bool CanPlayMission(BodyType bodyType, string misName)
        {
            if (bodyType == BodyType.Asteroid)
            {
                return (MissionTrees.AsteroidTree1.Contains(misName) || MissionTrees.AsteroidTree2.Contains(misName) || MissionTrees.AsteroidTree3.Contains(misName) || MissionTrees.AsteroidTree4.Contains(misName));
            }
            else if (bodyType == BodyType.Planet)
            {
                return (MissionTrees.PlanetTree1.Contains(misName) || MissionTrees.PlanetTree2.Contains(misName) || MissionTrees.PlanetTree3.Contains(misName) || MissionTrees.PlanetTree4.Contains(misName));
            }
            else if(bodyType == BodyType.Star || bodyType == BodyType.MultiStar)
            {
                return (MissionTrees.StarTree1.Contains(misName) || MissionTrees.StarTree2.Contains(misName) || MissionTrees.StarTree3.Contains(misName)
                    || MissionTrees.StarTree4.Contains(misName) || misName == "m_finalBoss");
            }

            return false;
        }

        /// <summary>
        /// An unknown key throws and a null entry reads as not completed. IsCheatCompleted follows
        /// the same rules.
        /// </summary>
        public static bool IsCompleted(string misName)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);

            if (missionsDictionary[misName] == null)
                return false;

            return missionsDictionary[misName].MissionCompleted;
        }

        public static bool IsCheatCompleted(string misName)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);

            if (missionsDictionary[misName] == null)
                return false;

            return missionsDictionary[misName].MissionCheatCompleted;
        }

        /// <summary>
        /// wasCheating picks which flag to write, and the other flag is left alone. So
        /// SetCompleted(key, true, true) sets only the cheat flag and leaves MissionCompleted as it
        /// was.
        /// </summary>
        public static void SetCompleted(string misName, bool isCompleted, bool wasCheating)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);

            if (missionsDictionary[misName] == null)
                return;

            if(wasCheating)
            {
                missionsDictionary[misName].MissionCheatCompleted = isCompleted;
            }
            else
            {
                missionsDictionary[misName].MissionCompleted = isCompleted;
            }
        }

        /// <summary>
        /// True if either flag is set. Both lookups run the key check, so an unknown key throws.
        /// </summary>
        public static bool IsEitherCompleted(string misName)
        {
            return IsCompleted(misName) || IsCheatCompleted(misName);
        }

        /// <summary>
        /// For a story key such as m_duelPlanet1 this returns null, because the entry was built
        /// without a name; challenge keys return their stored text.
        /// </summary>
        public static string GetName(string name)
        {
            if(!missionsDictionary.ContainsKey(name))
                throw new Exception("Mission not found in dictionary: " + name);

            if (missionsDictionary[name] == null)
                return null;

            return missionsDictionary[name].Name;
        }

        public static string GetDescription(string name)
        {
            if (!missionsDictionary.ContainsKey(name))
                throw new Exception("Mission not found in dictionary: " + name);

            if (missionsDictionary[name] == null)
                return null;

            return missionsDictionary[name].Description;
        }

        /// <summary>
        /// completeMissions is cleared up front and rebuilt from the flags.
        /// completeMissionsWithCheats is not cleared, so only registry keys in it are added or
        /// removed.
        /// </summary>
        public static void SaveMissionsToSavegame()
        {
            Main.CurrentSaveGame.completeMissions.Clear();
            foreach(KeyValuePair<string, MissionData> item in missionsDictionary)
            {
                if(item.Value.MissionCompleted)
                {
                    if(Main.CurrentSaveGame.completeMissions.Contains(item.Key) == false)
                        Main.CurrentSaveGame.completeMissions.Add(item.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeMissions.Contains(item.Key))
                        Main.CurrentSaveGame.completeMissions.Remove(item.Key);
                }

                if (item.Value.MissionCheatCompleted)
                {
                   if(Main.CurrentSaveGame.completeMissionsWithCheats.Contains(item.Key) == false)
                        Main.CurrentSaveGame.completeMissionsWithCheats.Add(item.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(item.Key))
                        Main.CurrentSaveGame.completeMissionsWithCheats.Remove(item.Key);
                }
            }
        }

        /// <summary>
        /// Both flags of every registry key are overwritten from the save lists, so a key missing
        /// from a list reads as false. Keys in the lists that are not in the registry are ignored.
        /// </summary>
        public static void LoadMissionsFromSavegame()
        {
            foreach (KeyValuePair<string, MissionData> item in missionsDictionary)
            {
                if (Main.CurrentSaveGame.completeMissions.Contains(item.Key))
                    item.Value.MissionCompleted = true;
                else 
                    item.Value.MissionCompleted = false;

                if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(item.Key))
                    item.Value.MissionCheatCompleted = true;
                else 
                    item.Value.MissionCheatCompleted = false;
            }
        }

        /// <summary>
        /// Keeps the largest ratio ever recorded: with 0.5 saved and a current ratio of 0.4, the
        /// saved value stays 0.5. The cheat flag from StoryCompletionRatio is discarded.
        /// </summary>
        public static void UpdateHighestMissionCompletionRatio()
        {
            Main.CurrentSaveGame.highestMissionCompletionRatio = 
                Math.Max(MissionTrees.StoryCompletionRatio(out _), Main.CurrentSaveGame.highestMissionCompletionRatio);
        }
    }
}
