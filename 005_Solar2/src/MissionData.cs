/*
 * Keeps a static registry of every story and challenge mission key with its completion state,
 * split into a normal flag and a cheated flag. LoadMissionsContent fills the registry and must run
 * first; after that, the lookup and setter methods throw for any key that is not registered.
 * SaveMissionsToSavegame and LoadMissionsFromSavegame copy both flags to and from the two key
 * lists on Main.CurrentSaveGame. Story entries carry no name or description, while challenge
 * entries get localized text from Strung.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;

namespace Solar2
{
    public class MissionData
    {
        public string Name;
        public string Description;
        public int iconAnimIndex;
        /// <summary>
        /// The two flags are independent and a mission can have both set. SetCompleted writes only
        /// the one chosen by its wasCheating argument.
        /// </summary>
        public bool MissionCompleted;
        public bool MissionCheatCompleted;

        /// <summary>
        /// Makes a second LoadMissionsContent call return at once. Dictionary.Add throws on a key
        /// already present, so rerunning the adds would fail on the first entry.
        /// </summary>
        private static bool hasLoaded = false;

        /// <summary>
        /// Null until LoadMissionsContent runs; afterwards it holds the key of each registered
        /// entry whose value is non-null.
        /// </summary>
        public static List<string> AllMissions;
        /// <summary>
        /// 50 is only an initial capacity. LoadMissionsContent adds 53 entries (42 story, 11
        /// challenge), and the dictionary grows to fit them.
        /// </summary>
        private static Dictionary<string, MissionData> missionsDictionary = new Dictionary<string, MissionData>(50);

        public MissionData(string name, string description, int iconAnimIndex)
        {
            this.Name = name;
            this.Description = description;
            this.iconAnimIndex = iconAnimIndex;
        }
        /// <summary>
        /// Story missions use this constructor, which leaves Name and Description null, so GetName
        /// and GetDescription return null for them.
        /// </summary>
        public MissionData()
        {

        }

        public static void LoadMissionsContent()
        {
            if (hasLoaded)
                return;

            //Story Missions
            missionsDictionary.Add("m_introCutscene", new MissionData());
            missionsDictionary.Add("m_trialMission", new MissionData());
            missionsDictionary.Add("m_introduction", new MissionData());
            missionsDictionary.Add("m_introPlanet", new MissionData());
            missionsDictionary.Add("m_introLife", new MissionData());
            missionsDictionary.Add("m_introStar", new MissionData());
            missionsDictionary.Add("m_introRespawn", new MissionData());
            missionsDictionary.Add("m_introBlackHole", new MissionData());
            missionsDictionary.Add("m_introSaved", new MissionData());

            // Each key that MissionTrees lists must be registered here, because IsCompleted and
            // IsCheatCompleted throw on unregistered keys.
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

            //Challenge Missions
            missionsDictionary.Add("c_concertEncore", new MissionData(Strung.Get("challenge_concertencore_name"), 
                Strung.Get("challenge_concertencore_description"), 0));

            // The trailing 0 is the iconAnimIndex, and it is the same for every challenge entry.
            missionsDictionary.Add("c_planetSurvival", new MissionData(Strung.Get("challenge_planetsurvival_name"), 
                Strung.Get("challenge_planetsurvival_description"), 0));
            
            missionsDictionary.Add("c_stayYoung", new MissionData(Strung.Get("challenge_stayyoung_name"), 
                Strung.Get("challenge_stayyoung_description"), 0));

            missionsDictionary.Add("c_planetStealer", new MissionData(Strung.Get("challenge_planetstealer_name"), 
                Strung.Get("challenge_planetstealer_description"), 0));
            
            missionsDictionary.Add("c_getawayAgain", new MissionData(Strung.Get("challenge_getawayagain_name"), 
                Strung.Get("challenge_getawayagain_description"), 0));
            
            missionsDictionary.Add("c_darkDodger", new MissionData(Strung.Get("challenge_darkdodger_name"),
                Strung.Get("challenge_darkdodger_description"), 0));

            missionsDictionary.Add("c_atom", new MissionData(Strung.Get("challenge_atom_name"), 
                Strung.Get("challenge_atom_description"), 0));
            
            missionsDictionary.Add("c_slingshot", new MissionData(Strung.Get("challenge_slingshot_name"), 
                Strung.Get("challenge_slingshot_description"), 0));
            
            missionsDictionary.Add("c_starDuel", new MissionData(Strung.Get("challenge_starduel_name"), 
                Strung.Get("challenge_starduel_description"), 0));

            missionsDictionary.Add("c_geometry", new MissionData(Strung.Get("challenge_geometry_name"), 
                Strung.Get("challenge_geometry_description"), 0));
            
            missionsDictionary.Add("c_snowFight", new MissionData(Strung.Get("challenge_snowfight_name"), 
                Strung.Get("challenge_snowfight_description"), 0));


            // Filled only after the dictionary is complete, so its capacity matches the 53
            // entries.
            AllMissions = new List<string>(missionsDictionary.Count);

            // Every value added above is a new MissionData, so AllMissions receives every
            // registered key; the null test only filters null values.
            foreach (KeyValuePair<string, MissionData> kvp in missionsDictionary)
            {
                if (kvp.Value != null)
                    AllMissions.Add(kvp.Key);
            }

            hasLoaded = true;
        }

        public static bool IsCompleted(string misName)
        {
            // An unregistered key throws, while a registered key with a null value simply reads as
            // not completed.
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
        /// Only one flag changes per call. With wasCheating true the cheat flag is set to
        /// isCompleted and the normal flag is untouched, so clearing a normal completion needs
        /// wasCheating false.
        /// </summary>
        public static void SetCompleted(string misName, bool isCompleted, bool wasCheating)
        {
            if (!missionsDictionary.ContainsKey(misName))
                throw new Exception("MissionDictionary does not contain: " + misName);

            if (missionsDictionary[misName] == null)
                return;

            if (wasCheating)
                missionsDictionary[misName].MissionCheatCompleted = isCompleted;
            else
                missionsDictionary[misName].MissionCompleted = isCompleted;
        }
        /// <summary>
        /// True if either flag is set. IsCompleted is evaluated first, and either call throws on an
        /// unknown key.
        /// </summary>
        public static bool IsEitherCompleted(string misName)
        {
            return IsCompleted(misName) || IsCheatCompleted(misName);
        }

        /// <summary>
        /// Returns null for story entries, because they were built without a name.
        /// </summary>
        public static string GetName(string name)
        {
            if (!missionsDictionary.ContainsKey(name))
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

        public static void SaveMissionsToSavegame()
        {
            // Because the list is cleared first, completeMissions ends up holding exactly the keys
            // whose MissionCompleted is set. completeMissionsWithCheats is not cleared: each
            // registered key is added or removed to match its cheat flag, and any other keys
            // already in that list stay.
            Main.CurrentSaveGame.completeMissions.Clear();

            foreach (KeyValuePair<string, MissionData> kvp in missionsDictionary)
            {
                if (kvp.Value.MissionCompleted)
                {
                    if (!Main.CurrentSaveGame.completeMissions.Contains(kvp.Key))
                        Main.CurrentSaveGame.completeMissions.Add(kvp.Key);
                }
                else
                {
                    if(Main.CurrentSaveGame.completeMissions.Contains(kvp.Key))
                        Main.CurrentSaveGame.completeMissions.Remove(kvp.Key);
                }

                if (kvp.Value.MissionCheatCompleted)
                {
                    if (!Main.CurrentSaveGame.completeMissionsWithCheats.Contains(kvp.Key))
                        Main.CurrentSaveGame.completeMissionsWithCheats.Add(kvp.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(kvp.Key))
                        Main.CurrentSaveGame.completeMissionsWithCheats.Remove(kvp.Key);
                }
            }
        }
        public static void LoadMissionsFromSavegame()
        {
            // Overwrites both flags on every registered mission from the save lists, so a key
            // missing from a list resets that flag to false. Saved keys with no registry entry are
            // ignored, and before LoadMissionsContent runs the dictionary is empty and nothing
            // changes.
            foreach (KeyValuePair<string, MissionData> kvp in missionsDictionary)
            {
                if (Main.CurrentSaveGame.completeMissions.Contains(kvp.Key))
                    kvp.Value.MissionCompleted = true;
                else
                    kvp.Value.MissionCompleted = false;

                if (Main.CurrentSaveGame.completeMissionsWithCheats.Contains(kvp.Key))
                    kvp.Value.MissionCheatCompleted = true;
                else
                    kvp.Value.MissionCheatCompleted = false;
            }
        }

        /// <summary>
        /// The stored ratio never goes down: with 12 of 31 story missions done the ratio is about
        /// 0.387, so a stored 0.5 stays 0.5. The out flag from StoryCompletionRatio is discarded,
        /// so cheated completions raise the ratio too.
        /// </summary>
        public static void UpdateHighestMissionCompletionRatio()
        {
            bool ignored;
            Main.CurrentSaveGame.highestMissionCompletionRatio = Math.Max(MissionTrees.StoryCompletionRatio(out ignored), Main.CurrentSaveGame.highestMissionCompletionRatio);
        }

    }
}
