/*
 * Keeps a static registry of named player statistics, each keyed by a short string and holding
 * both an integer and a float slot, and copies the integer values to and from the current save
 * game. LoadStatsContent must run first: it fills the dictionary and the key lists, and until then
 * every accessor throws because the dictionary is empty. The Get, Set and Increment methods look a
 * key up, throw on an unknown key and treat a null entry as zero or as a no-op.
 * SaveStatsToSavegame writes all twenty integer stats in one call, while reading them back is
 * split into game stats and challenge stats.
 */
namespace Solar2
{
    using System.Collections.Generic;

    // Stats containers.
    public class StatsData
    {
        // Variables.
        public string Name;
        /// <summary>
        /// The normal stats registered below set Name and leave Description null; the challenge
        /// stats leave Name null and set Description or leave it null too.
        /// </summary>
        public string Description;
        /// <summary>
        /// Defaults to true, but the constructor always overwrites it; LoadStatsContent uses it to
        /// file the key under AllIntegerStats or AllFloatStats.
        /// </summary>
        public bool IsInteger = true;
        /// <summary>
        /// Both value slots exist on every stat whatever IsInteger says, and the accessors never
        /// check IsInteger, so writing the float slot of an integer stat is allowed but that value
        /// is not saved.
        /// </summary>
        public int IntegerValue;
        public float FloatValue;
        
        //=============
        // FIELDS
        //=============

        public static List<string> AllStats;
        /// <summary>
        /// These lists stay null until LoadStatsContent runs; AllSteamStats holds only the nine
        /// keys added before the challenge stats, because it is built partway through loading.
        /// </summary>
        public static List<string> AllSteamStats;
        public static List<string> AllIntegerStats;
        public static List<string> AllFloatStats;

        //=============
        // CONSTRUCT
        //=============

        // Initialize.
        public StatsData(string name, string description, bool isInteger)
        {
            this.Name = name;
            this.Description = description;
            this.IsInteger = isInteger;
        }

        //===============
        // HELPER
        //===============

        // Whether the stats content has been loaded.
        private static bool hasLoaded = false;

        // All stats by key.
        private static Dictionary<string, StatsData> statsDictionary = new Dictionary<string, StatsData>(100);

        // Load stats content.
        public static void LoadStatsContent()
        {
            // Without this guard a second call would throw, since Dictionary.Add rejects a key
            // that is already present.
            if (hasLoaded) return;

            // Normal Stats
            statsDictionary.Add("s_time", new StatsData("stat_time_name", null, true));
            statsDictionary.Add("s_asteroidsDestroyed", new StatsData("stat_asteroidsdestroyed_name", null, true));
            statsDictionary.Add("s_planetsDestroyed", new StatsData("stat_planetsdestroyed_name", null, true));
            statsDictionary.Add("s_starsDestroyed", new StatsData("stat_starsdestroyed_name", null, true));
            statsDictionary.Add("s_shipsDestroyedByYourLife", new StatsData("stat_shipsdestroyedbyyourlife_name", null, true));
            statsDictionary.Add("s_mostAsteroidsAroundPlanet", new StatsData("stat_mostasteroidsaroundplanet_name", null, true));
            statsDictionary.Add("s_fastestSpeedCycle", new StatsData("stat_fastestspeedcycle_name", null, true));
            statsDictionary.Add("s_largestMultiStarSystem", new StatsData("stat_largestMultiStarSystem_name", null, true));
            statsDictionary.Add("s_travelDistance", new StatsData("stat_traveldistance_name", null, true));

            // Steam synchronized Stats
            AllSteamStats = new List<string>(statsDictionary.Count);
            // Takes the keys present at this point, so the eleven challenge stats added next are
            // left out; each value added above is a new instance, so every entry passes the null
            // test.
            foreach (KeyValuePair<string, StatsData> k in statsDictionary)
                if (k.Value != null)
                    AllSteamStats.Add(k.Key);

            // Challenge stats
            statsDictionary.Add("s_concertEncore", new StatsData(null, "challenge_units_hits", true));
            statsDictionary.Add("s_planetSurvival", new StatsData(null, "challenge_units_kills", true));
            // With Description null, GetDescription returns null for this key, just as it does for
            // the normal stats.
            statsDictionary.Add("s_stayYoung", new StatsData(null, null, true));
            statsDictionary.Add("s_planetStealer", new StatsData(null, "challenge_units_stolen", true));
            statsDictionary.Add("s_getawayAgain", new StatsData(null, "challenge_units_damage", true));
            statsDictionary.Add("s_darkDodger", new StatsData(null, null, true));
            statsDictionary.Add("s_atom", new StatsData(null, null, true));
            statsDictionary.Add("s_slingshot", new StatsData(null, null, true));
            statsDictionary.Add("s_starDuel", new StatsData(null, null, true));
            statsDictionary.Add("s_geometry", new StatsData(null, "challenge_units_collisions", true));
            statsDictionary.Add("s_snowFight", new StatsData(null, "challenge_units_points", true));

            // All stats
            AllStats = new List<string>(statsDictionary.Count);
            // Each list is sized to the full count of twenty; every stat registered here passes
            // true for isInteger, so AllFloatStats ends up empty and AllIntegerStats matches
            // AllStats.
            AllIntegerStats = new List<string>(statsDictionary.Count);
            AllFloatStats = new List<string>(statsDictionary.Count);
            foreach (KeyValuePair<string, StatsData> k in statsDictionary)
                if (k.Value != null)
                {
                    AllStats.Add(k.Key);
    
                    if (k.Value.IsInteger)
                        AllIntegerStats.Add(k.Key);
                    else
                        AllFloatStats.Add(k.Key);
                }

            // Set only after all four lists are built, so a later call skips the whole load.
            hasLoaded = true;
        }

        // Integer Get.
        public static int GetInteger(string name)
        {
            // An unknown key throws, and lookups are case-sensitive, so callers must use the exact
            // keys registered in LoadStatsContent, for example s_travelDistance, not
            // s_traveldistance.
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        // A key mapped to null reads as 0 instead of throwing.
	        if (statsDictionary[name] == null)
                return 0;
	        
            return statsDictionary[name].IntegerValue;
        }

        // Integer Set.
        public static void SetInteger(string name, int value)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return;
	        
            // Replaces the value outright; no range check or comparison with the old value is
            // applied.
            statsDictionary[name].IntegerValue = value;
        }

        // Integer Increment.
        public static void IncrementInteger(string name, int addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return;
	        
            // Adds in place, so a negative amount lowers the stat; in an unchecked context a sum
            // past int.MaxValue wraps, so int.MaxValue plus 1 becomes int.MinValue.
            statsDictionary[name].IntegerValue += addToValue;
        }

        // Float Get.
        public static float GetFloat(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return 0;
	        
            // Follows the same lookup rules as GetInteger: an unknown key throws and a null entry
            // reads as 0.
            return statsDictionary[name].FloatValue;
        }

        // Float Set.
        public static void SetFloat(string name, float value)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return;
	        
            statsDictionary[name].FloatValue = value;
        }

        // Float Increment.
        public static void IncrementFloat(string name, float addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return;
	        
            // Nothing here rounds or clamps, so many small float increments can build up rounding
            // error.
            statsDictionary[name].FloatValue += addToValue;
        }

        // Getting the stat name.
        public static string GetName(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return null;
	        
            // Returns the Name given at registration, which is null for every challenge stat.
            return statsDictionary[name].Name;
        }

        // Getting the stat description.
        public static string GetDescription(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new System.Exception("Stat name not found in dictionary: " + name);

	        if (statsDictionary[name] == null)
                return null;
	        
            // Returns the Description given at registration, which is null for every normal stat
            // and for several challenge stats.
            return statsDictionary[name].Description;
        }

        // Saving stats to savegame.
        public static void SaveStatsToSavegame()
        {
            // Each field below receives the stat's IntegerValue through GetInteger, so float slots
            // are not written to the save.
            SaveGame save = Main.CurrentSaveGame;
            save.stat_time = StatsData.GetInteger("s_time");
            save.stat_travelDistance = StatsData.GetInteger("s_travelDistance");
            save.stat_asteroidsDestroyed = StatsData.GetInteger("s_asteroidsDestroyed");
            save.stat_planetsDestroyed = StatsData.GetInteger("s_planetsDestroyed");
            save.stat_starsDestroyed = StatsData.GetInteger("s_starsDestroyed");
            save.stat_fastestSpeedCycle = StatsData.GetInteger("s_fastestSpeedCycle");
            save.stat_mostAsteroidsAroundPlanet = StatsData.GetInteger("s_mostAsteroidsAroundPlanet");
	        save.stat_largestMultiStarSystem = StatsData.GetInteger("s_largestMultiStarSystem");
	        // The key says YourLife while the save field says OwnLife; LoadGameStatsFromSavegame
	        // maps the same pair back.
	        save.stat_shipsDestroyedByOwnLife = StatsData.GetInteger("s_shipsDestroyedByYourLife");

            // The challenge stats are written in the same call as the game stats, but reading them
            // back is done by a separate method.
            save.stat_c_concertEncore_hits = StatsData.GetInteger("s_concertEncore");
            save.stat_c_planetSurvival_time = StatsData.GetInteger("s_planetSurvival");
            save.stat_c_stayYoung_time = StatsData.GetInteger("s_stayYoung");
            save.stat_c_planetStealer_count = StatsData.GetInteger("s_planetStealer");
            save.stat_c_getawayAgain_hits = StatsData.GetInteger("s_getawayAgain");
            save.stat_c_darkDodger_time = StatsData.GetInteger("s_darkDodger");
            save.stat_c_atom_time = StatsData.GetInteger("s_atom");
            save.stat_c_slingshot_time = StatsData.GetInteger("s_slingshot");
            save.stat_c_starDuel_time = StatsData.GetInteger("s_starDuel");
            save.stat_c_geometry_time = StatsData.GetInteger("s_geometry");
            save.stat_c_snowFight_points = StatsData.GetInteger("s_snowFight");
        }

        // Loading game stats from savegame.
        public static void LoadGameStatsFromSavegame()
        {
            SaveGame save = Main.CurrentSaveGame;
	        // Restores only the nine game stats; a caller that wants both halves must also call
	        // LoadChallengeStatsFromSavegame, and both need LoadStatsContent first so that the
	        // keys exist.
	        StatsData.SetInteger("s_time", save.stat_time);
	        StatsData.SetInteger("s_travelDistance", save.stat_travelDistance);
	        StatsData.SetInteger("s_asteroidsDestroyed", save.stat_asteroidsDestroyed);
	        StatsData.SetInteger("s_planetsDestroyed", save.stat_planetsDestroyed);
	        StatsData.SetInteger("s_starsDestroyed", save.stat_starsDestroyed);
	        StatsData.SetInteger("s_fastestSpeedCycle", save.stat_fastestSpeedCycle);
	        StatsData.SetInteger("s_mostAsteroidsAroundPlanet", save.stat_mostAsteroidsAroundPlanet);
	        StatsData.SetInteger("s_largestMultiStarSystem", save.stat_largestMultiStarSystem);
	        StatsData.SetInteger("s_shipsDestroyedByYourLife", save.stat_shipsDestroyedByOwnLife);
        }

        // Loading challenge stats from savegame.
        public static void LoadChallengeStatsFromSavegame()
        {
            SaveGame save = Main.CurrentSaveGame;
	        // Mirrors the challenge half of SaveStatsToSavegame key for key; a key missing from
	        // the dictionary would throw here before the remaining stats are restored.
	        StatsData.SetInteger("s_concertEncore", save.stat_c_concertEncore_hits);
	        StatsData.SetInteger("s_planetSurvival", save.stat_c_planetSurvival_time);
	        StatsData.SetInteger("s_stayYoung", save.stat_c_stayYoung_time);
	        StatsData.SetInteger("s_planetStealer", save.stat_c_planetStealer_count);
	        StatsData.SetInteger("s_getawayAgain", save.stat_c_getawayAgain_hits);
	        StatsData.SetInteger("s_darkDodger", save.stat_c_darkDodger_time);
	        StatsData.SetInteger("s_atom", save.stat_c_atom_time);
	        StatsData.SetInteger("s_slingshot", save.stat_c_slingshot_time);
	        StatsData.SetInteger("s_starDuel", save.stat_c_starDuel_time);
	        StatsData.SetInteger("s_geometry", save.stat_c_geometry_time);
	        StatsData.SetInteger("s_snowFight", save.stat_c_snowFight_points);
        }
    }
}
