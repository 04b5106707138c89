/*
 * Keeps a fixed catalogue of objectives in a private static dictionary, keyed by ids such as
 * "o_supremacy", each holding a name string, a description string, an icon index and a completion
 * flag. LoadObjectivesContent must run before any other static member: until then the dictionary
 * is empty, so every lookup throws and AllObjectives stays null. The getters and SetCompleted all
 * throw for an unknown key. Completion flags live only in memory; SaveObjectivesToSavegame copies
 * them into Main.CurrentSaveGame.completeObjectives, and LoadObjectivesFromSavegame copies them
 * back.
 */
using System;
using System.Collections.Generic;
using Power;

namespace Solar2
{
    public class ObjectiveData
    {
        public string Name;
        public string Description;
        public int iconAnimIndex;

        /// <summary>
        /// Starts false on construction and changes only through SetCompleted, UpdateObjectiveData
        /// or LoadObjectivesFromSavegame.
        /// </summary>
        public bool IsObjectiveCompleted;

        /// <summary>
        /// Null until LoadObjectivesContent runs; afterwards it holds the dictionary keys, not the
        /// Name strings.
        /// </summary>
        public static List<string> AllObjectives;


        public ObjectiveData(string name, string description, int iconAnimIndex)
        {
            this.Name = name;
            this.Description = description;
            this.iconAnimIndex = iconAnimIndex;
        }

        /// <summary>
        /// Guards LoadObjectivesContent: Dictionary.Add throws on a duplicate key, so a second fill
        /// would fail on the first entry.
        /// </summary>
        private static bool hasLoaded = false;
        private static Dictionary<string, ObjectiveData> objectiveDictionary = new Dictionary<string, ObjectiveData>(20);
        public static void LoadObjectivesContent()
        {
            if (hasLoaded) { return; }

            // Twenty-five entries are added; the initial capacity of 20 only sizes the dictionary
            // and grows as needed.
            objectiveDictionary.Add("o_supremacy", new ObjectiveData("objective_supremacy_name", "objective_supremacy_description", 56));
            objectiveDictionary.Add("o_asteroidNursery", new ObjectiveData("objective_asteroidnursery_name", "objective_asteroidnursery_description", 33));
            objectiveDictionary.Add("o_bigCrunch", new ObjectiveData("objective_bigcrunch_name", "objective_bigcrunch_description", 35));
            objectiveDictionary.Add("o_betrayal", new ObjectiveData("objective_betrayal_name", "objective_betrayal_description", 34));
            objectiveDictionary.Add("o_superClock", new ObjectiveData("objective_superclock_name", "objective_superclock_description", 55));
            objectiveDictionary.Add("o_elite", new ObjectiveData("objective_elite_name", "objective_elite_description", 39));
            objectiveDictionary.Add("o_entity", new ObjectiveData("objective_entity_name", "objective_entity_description", 40));
            objectiveDictionary.Add("o_speedCycle", new ObjectiveData("objective_speedcycle_name", "objective_speedcycle_description", 54));
            objectiveDictionary.Add("o_overCrowding", new ObjectiveData("objective_overcrowding_name", "objective_overcrowding_description", 52));
            objectiveDictionary.Add("o_flyingBlind", new ObjectiveData("objective_flyingblind_name", "objective_flyingblind_description", 41));
            objectiveDictionary.Add("o_gentle", new ObjectiveData("objective_gentle_name", "objective_gentle_description", 42));
            objectiveDictionary.Add("o_ninja", new ObjectiveData("objective_ninja_name", "objective_ninja_description", 51));
            objectiveDictionary.Add("o_iGotThis", new ObjectiveData("objective_igotthis_name", "objective_igotthis_description", 46));
            objectiveDictionary.Add("o_hoboStar", new ObjectiveData("objective_hoboStar_name", "objective_hoboStar_description", 44));
            objectiveDictionary.Add("o_imLate", new ObjectiveData("objective_imlate_name", "objective_imlate_description", 47));
            objectiveDictionary.Add("o_phantom", new ObjectiveData("objective_phantom_name", "objective_phantom_description", 53));
            objectiveDictionary.Add("o_kitties", new ObjectiveData("objective_kitties_name", "objective_kitties_description", 48));
            objectiveDictionary.Add("o_lost", new ObjectiveData("objective_lost_name", "objective_lost_description", 49));
            objectiveDictionary.Add("o_grindStar", new ObjectiveData("objective_grindstar_name", "objective_grindstar_description", 43));
            objectiveDictionary.Add("o_iDontSuck", new ObjectiveData("objective_idontsuck_name", "objective_idontsuck_description", 45));
            objectiveDictionary.Add("o_darkChampion", new ObjectiveData("objective_darkchampion_name", "objective_darkchampion_description", 38));
            objectiveDictionary.Add("o_masterThief", new ObjectiveData("objective_masterthief_name", "objective_masterthief_description", 50));
            objectiveDictionary.Add("o_challengeNovice", new ObjectiveData("objective_challengenovice_name", "objective_challengenovice_description", 36));
            objectiveDictionary.Add("o_challengePro", new ObjectiveData("objective_challengepro_name", "objective_challengepro_description", 37));
            objectiveDictionary.Add("o_snowFight", new ObjectiveData("objective_snowfight_name", "objective_snowfight_description", 37));

            // Sized to the entry count, so with the 25 entries above no reallocation happens while
            // filling.
            AllObjectives = new List<string>(objectiveDictionary.Count);
            foreach (var pair in objectiveDictionary)
            {
                // Entries with a null value are left out, so AllObjectives lists only ids that
                // have data behind them.
                if (pair.Value == null) { continue; }
                AllObjectives.Add(pair.Key);
            }

            hasLoaded = true;
        }

        public static bool IsCompleted(string name)
        {
            // Lookups are strict: an id that was never added, or any id before
            // LoadObjectivesContent has run, raises an exception instead of returning a default.
            if (!objectiveDictionary.ContainsKey(name)) { throw new Exception("Objective/Achievement not found in dictionary: " + name); }
            var instance = objectiveDictionary[name];
            if (instance == null) { return false; }
            return instance.IsObjectiveCompleted;
        }

        public static void SetCompleted(string name, bool isCompleted)
        {
            if (!objectiveDictionary.ContainsKey(name)) { throw new Exception("Objective/Achievement not found in dictionary: " + name); }
            var instance = objectiveDictionary[name];
            if (instance == null) { return; }
            instance.IsObjectiveCompleted = isCompleted;
        }

        public static string GetName(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) { throw new Exception("Objective/Achievement not found in dictionary: " + name); }
            var instance = objectiveDictionary[name];
            if (instance == null) { return null; }
            return instance.Name;
        }

        public static string GetDescription(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) { throw new Exception("Objective/Achievement not found in dictionary: " + name); }
            var instance = objectiveDictionary[name];
            if (instance == null) { return null; }
            return instance.Description;
        }

        public static int GetIcon(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) { throw new Exception("Objective/Achievement not found in dictionary: " + name); }
            var instance = objectiveDictionary[name];
            // -1 is returned only for an id whose stored value is null; every populated entry
            // returns its own index.
            if (instance == null) { return -1; }
            return instance.iconAnimIndex;
        }

        /// <summary>
        /// Rebuilds the saved list from scratch. After the Clear, only objectives currently flagged
        /// complete are added, so an objective reset to false in memory disappears from the save.
        /// </summary>
        public static void SaveObjectivesToSavegame()
        {
            // The save object is used directly, so Main.CurrentSaveGame and its completeObjectives
            // list must already exist.
            var saveGame = Main.CurrentSaveGame;
            saveGame.completeObjectives.Clear();
            foreach (var pair in objectiveDictionary)
            {
                if (pair.Value.IsObjectiveCompleted)
                {
                    if (!saveGame.completeObjectives.Contains(pair.Key))
                    {
                        saveGame.completeObjectives.Add(pair.Key);
                    }
                }
                else
                {
                    if (saveGame.completeObjectives.Contains(pair.Key))
                    {
                        saveGame.completeObjectives.Remove(pair.Key);
                    }
                }
            }
        }

        /// <summary>
        /// Makes the save the single source of truth: every known objective is set true or false,
        /// so flags set earlier in memory are overwritten. Saved ids that are not in the dictionary
        /// are ignored.
        /// </summary>
        public static void LoadObjectivesFromSavegame()
        {
            var saveGame = Main.CurrentSaveGame;
            foreach (var pair in objectiveDictionary)
            {
                if (saveGame.completeObjectives.Contains(pair.Key))
                {
                    pair.Value.IsObjectiveCompleted = true;
                }
                else
                {
                    pair.Value.IsObjectiveCompleted = false;
                }
            }

        }

        /// <summary>
        /// Same behaviour as SetCompleted, including the exception for an unknown id.
        /// </summary>
        public static void UpdateObjectiveData(string objectiveName, bool isCompleted)
        {
            SetCompleted(objectiveName, isCompleted);
        }

    }
}
