/*
 * Keeps a static registry of twenty named statistics, keyed by string ids, where each entry holds
 * an integer value, a float value and two optional text keys. LoadStatsContent fills the registry
 * and builds the key lists. It must run before any accessor is used, because every getter and
 * setter throws for an unregistered key. The first nine keys form the game stats and the last
 * eleven the challenge stats. SaveStatsToSavegame copies the integer values into
 * Main.CurrentSaveGame, and the two Load methods copy them back, one for each group.
 */
using System;
using System.Collections.Generic;

namespace Solar2
{
    public class StatsData
    {
        /// <summary>
        /// Text key for the stat's name; null for every challenge stat registered in
        /// LoadStatsContent.
        /// </summary>
        public string Name;
        /// <summary>
        /// Text key for the stat's description; null for all game stats and for some challenge
        /// stats.
        /// </summary>
        public string Description;
        /// <summary>
        /// Every registered key; null until LoadStatsContent has run.
        /// </summary>
        public static List<string> AllStats;
        /// <summary>
        /// Only the nine game-stat keys, because it is built before the challenge stats are added.
        /// </summary>
        public static List<string> AllSteamStats;
        /// <summary>
        /// All keys registered with IsInteger true, which covers every stat registered here.
        /// </summary>
        public static List<string> AllIntegerStats;
        /// <summary>
        /// Keys registered with IsInteger false; since LoadStatsContent passes true for every
        /// entry, this list ends up empty.
        /// </summary>
        public static List<string> AllFloatStats;

        public int IntegerValue = 0;
        public float FloatValue = 0;
        public bool IsInteger = true;

        /// <summary>
        /// Guards LoadStatsContent against a second run, which would throw on the first duplicate
        /// key passed to Dictionary.Add.
        /// </summary>
        private static bool hasLoaded = false;

        /// <summary>
        /// Maps stat id to its entry; created with room for 100 entries, of which twenty are
        /// filled.
        /// </summary>
        private static Dictionary<string, StatsData> statsDictionary = new Dictionary<string, StatsData>(100);

        public StatsData(string name, string description, bool isInteger)
        {
            this.Name = name;
            this.Description = description;
            this.IsInteger = isInteger;
        }

        /// <summary>
        /// Registers each stat once, then derives the key lists; calls after the first return at
        /// once.
        /// </summary>
        public static void LoadStatsContent()
        {
            if (hasLoaded)
                return;

            statsDictionary.Add("s_time", new StatsData("stat_time_name", null, true));
            statsDictionary.Add("s_asteroidsDestroyed", new StatsData("stat_asteroidsdestroyed_name", null, true));
            statsDictionary.Add("s_planetsDestroyed", new StatsData("stat_planetsdestroyed_name", null, true));
            statsDictionary.Add("s_starsDestroyed", new StatsData("stat_starsdestroyed_name", null, true));
            statsDictionary.Add("s_shipsDestroyedByYourLife", new StatsData("stat_shipsdestroyedbyyourlife_name", null, true));
            statsDictionary.Add("s_mostAsteroidsAroundPlanet", new StatsData("stat_mostasteroidsaroundplanet_name", null, true));
            statsDictionary.Add("s_fastestSpeedCycle", new StatsData("stat_fastestspeedcycle_name", null, true));
            statsDictionary.Add("s_largestMultiStarSystem", new StatsData("stat_largestMultiStarSystem_name", null, true));
            statsDictionary.Add("s_travelDistance", new StatsData("stat_traveldistance_name", null, true));

            // Built at this point so it holds exactly the nine keys added above, for example
            // s_time but not s_atom.
            AllSteamStats = new List<string>(statsDictionary.Count);

            foreach (var pair in statsDictionary)
            {
                // An entry whose value is null would be left out of the list; each entry added
                // above is non-null.
                if(pair.Value != null)
                {
                    AllSteamStats.Add(pair.Key);
                }
            }

            // Challenge stats carry no name key, and only some have a description key.
            statsDictionary.Add("s_concertEncore", new StatsData(null, "challenge_units_hits", true));
            statsDictionary.Add("s_planetSurvival", new StatsData(null, "challenge_units_kills", true));
            statsDictionary.Add("s_stayYoung", new StatsData(null, null, true));
            statsDictionary.Add("s_planetStealer", new StatsData(null, "challenge_units_stolen", true));
            statsDictionary.Add("s_getawayAgain", new StatsData(null, "challenge_units_damage", true));
            statsDictionary.Add("s_darkDodger", new StatsData(null, null, true));
            statsDictionary.Add("s_atom", new StatsData(null, null, true));
            statsDictionary.Add("s_slingshot", new StatsData(null, null, true));
            statsDictionary.Add("s_starDuel", new StatsData(null, null, true));
            statsDictionary.Add("s_geometry", new StatsData(null, "challenge_units_collisions", true));
            statsDictionary.Add("s_snowFight", new StatsData(null, "challenge_units_points", true));

            // Capacity matches the twenty registered entries, so these lists never need to grow.
            AllStats = new List<string>(statsDictionary.Count);
            AllIntegerStats = new List<string>(statsDictionary.Count);
            AllFloatStats = new List<string>(statsDictionary.Count);

            foreach (var pair in statsDictionary)
            {
                if (pair.Value != null)
                {
                    AllStats.Add(pair.Key);

                    if (pair.Value.IsInteger)
                        AllIntegerStats.Add(pair.Key);
                    else
                        AllFloatStats.Add(pair.Key);
                }
            }
            
            // Set only at the end, so if an Add above throws, the method can run again, but it
            // then throws on the keys that were already added.
            hasLoaded = true;
        }

        /// <summary>
        /// Throws for an unknown key, returns 0 for a null entry, and otherwise returns
        /// IntegerValue; GetInteger("s_time") returns 0 until a value is set or loaded.
        /// </summary>
        public static int GetInteger(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return 0;
            else
                return statsDictionary[name].IntegerValue;
        }

        /// <summary>
        /// An unknown key throws, but a null entry is silently ignored rather than raising an
        /// error.
        /// </summary>
        public static void SetInteger(string name, int value)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return;
            else
                statsDictionary[name].IntegerValue = value;
        }

        /// <summary>
        /// Adds to the stored IntegerValue in place; a value of 5 incremented by 3 becomes 8.
        /// </summary>
        public static void IncrementInteger(string name, int addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return;
            else
                statsDictionary[name].IntegerValue += addToValue;
        }

        /// <summary>
        /// Reads FloatValue, which is stored apart from IntegerValue, so SetInteger on the same key
        /// leaves this result unchanged.
        /// </summary>
        public static float GetFloat(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return 0;
            else
                return statsDictionary[name].FloatValue;
        }

        /// <summary>
        /// Follows the same lookup rules as SetInteger, but writes only FloatValue.
        /// </summary>
        public static void SetFloat(string name, float value)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return;
            else
                statsDictionary[name].FloatValue = value;
        }

        /// <summary>
        /// Adds to FloatValue in place; 1.5 incremented by 0.25 gives 1.75.
        /// </summary>
        public static void IncrementFloat(string name, float addToValue)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return;
            else
                statsDictionary[name].FloatValue += addToValue;
        }

        /// <summary>
        /// Returns the stat's Name text key, not the id passed in; for a challenge stat such as
        /// s_atom this is null.
        /// </summary>
        public static string GetName(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return null;
            else
                return statsDictionary[name].Name;
        }

        /// <summary>
        /// Returns the Description text key; for example, s_geometry yields
        /// challenge_units_collisions and s_time yields null.
        /// </summary>
        public static string GetDescription(string name)
        {
            if (!statsDictionary.ContainsKey(name))
                throw new Exception("Stat name not found in dictionary: " + name);

            if (statsDictionary[name] == null)
                return null;
            else
                return statsDictionary[name].Description;
        }

        /// <summary>
        /// Writes only IntegerValue into the save game, so float values are not persisted. This
        /// needs LoadStatsContent to have run and Main.CurrentSaveGame to be set, or the lookups
        /// throw.
        /// </summary>
        public static void SaveStatsToSavegame()
        {
            SaveGame saveGame = Main.CurrentSaveGame;

            saveGame.stat_time = GetInteger("s_time");
            saveGame.stat_travelDistance = GetInteger("s_travelDistance");
            saveGame.stat_asteroidsDestroyed = GetInteger("s_asteroidsDestroyed");
            saveGame.stat_planetsDestroyed = GetInteger("s_planetsDestroyed");
            saveGame.stat_starsDestroyed = GetInteger("s_starsDestroyed");
            saveGame.stat_fastestSpeedCycle = GetInteger("s_fastestSpeedCycle");
            saveGame .stat_mostAsteroidsAroundPlanet= GetInteger("s_mostAsteroidsAroundPlanet");
            saveGame.stat_largestMultiStarSystem = GetInteger("s_largestMultiStarSystem");
            // The id and the save field differ here (YourLife versus OwnLife), so renaming either
            // one needs this line and the matching line in LoadGameStatsFromSavegame to change
            // together.
            saveGame.stat_shipsDestroyedByOwnLife = GetInteger("s_shipsDestroyedByYourLife");

            saveGame.stat_c_concertEncore_hits = GetInteger("s_concertEncore");
            saveGame.stat_c_planetSurvival_time = GetInteger("s_planetSurvival");
            saveGame.stat_c_stayYoung_time = GetInteger("s_stayYoung");
            saveGame.stat_c_planetStealer_count = GetInteger("s_planetStealer");
            saveGame.stat_c_getawayAgain_hits = GetInteger("s_getawayAgain");
            saveGame.stat_c_darkDodger_time = GetInteger("s_darkDodger");
            saveGame.stat_c_atom_time = GetInteger("s_atom");
            saveGame.stat_c_slingshot_time = GetInteger("s_slingshot");
            saveGame.stat_c_starDuel_time = GetInteger("s_starDuel");
            saveGame.stat_c_geometry_time = GetInteger("s_geometry");
            saveGame.stat_c_snowFight_points = GetInteger("s_snowFight");
        }

        /// <summary>
        /// Restores only the nine game stats, so the challenge stats keep their current values; the
        /// challenge stats load through LoadChallengeStatsFromSavegame.
        /// </summary>
        public static void LoadGameStatsFromSavegame()
        {
            SaveGame saveGame = Main.CurrentSaveGame;

            SetInteger("s_time", saveGame.stat_time);
            SetInteger("s_travelDistance", saveGame.stat_travelDistance);
            SetInteger("s_asteroidsDestroyed", saveGame.stat_asteroidsDestroyed);
            SetInteger("s_planetsDestroyed", saveGame.stat_planetsDestroyed);
            SetInteger("s_starsDestroyed", saveGame.stat_starsDestroyed);
            SetInteger("s_fastestSpeedCycle", saveGame.stat_fastestSpeedCycle);
            SetInteger("s_mostAsteroidsAroundPlanet", saveGame.stat_mostAsteroidsAroundPlanet);
            SetInteger("s_largestMultiStarSystem", saveGame.stat_largestMultiStarSystem);
            SetInteger("s_shipsDestroyedByYourLife", saveGame.stat_shipsDestroyedByOwnLife);
        }

        /// <summary>
        /// Restores the eleven challenge stats without touching the game stats, so a caller can
        /// reload either group alone; each save field maps to the stat id with the matching name.
        /// </summary>
        public static void LoadChallengeStatsFromSavegame()
        {
            SaveGame saveGame = Main.CurrentSaveGame;

            SetInteger("s_concertEncore", saveGame.stat_c_concertEncore_hits);
            SetInteger("s_planetSurvival", saveGame.stat_c_planetSurvival_time);
            SetInteger("s_stayYoung", saveGame.stat_c_stayYoung_time);
            SetInteger("s_planetStealer", saveGame.stat_c_planetStealer_count);
            SetInteger("s_getawayAgain", saveGame.stat_c_getawayAgain_hits);
            SetInteger("s_darkDodger", saveGame.stat_c_darkDodger_time);
            SetInteger("s_atom", saveGame.stat_c_atom_time);
            SetInteger("s_slingshot", saveGame.stat_c_slingshot_time);
            SetInteger("s_starDuel", saveGame.stat_c_starDuel_time);
            SetInteger("s_geometry", saveGame.stat_c_geometry_time);
            SetInteger("s_snowFight", saveGame.stat_c_snowFight_points);
        }
    }
}
