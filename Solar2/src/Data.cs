/*
 * Keeps the game's objective (achievement) table and the savegame model that is written to disk.
 * ObjectiveData builds one static dictionary, from an objective key to its name string,
 * description string and icon index, on the first call to LoadObjectivesContent. Callers then
 * query or flag objectives by key. SaveObjectivesToSavegame and LoadObjectivesFromSavegame copy
 * those flags to and from Main.CurrentSaveGame.completeObjectives, so that savegame must exist
 * before either runs. SaveGame is written as XML: BeforeSerialize has to run before writing,
 * because bodiesPlayedAs is ignored by the serializer and travels only as names. AfterDeSerialize
 * rebuilds that list and forces the slot array back to 10 entries after reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Power;
using System.Xml.Serialization;

namespace Solar2
{
    //The invert of a mission, really
    public class ObjectiveData
    {
        //These are its actual members
        public string Name;
        public string Description;
        /// <summary>
        /// Icon index returned by GetIcon; GetIcon uses -1 for keys whose entry is stored as null.
        /// </summary>
        public int iconAnimIndex;

        /// <summary>
        /// Completion flag for one objective. Each instance lives in the static dictionary, so this
        /// is in effect global game state, and LoadObjectivesFromSavegame overwrites all of these
        /// flags at once.
        /// </summary>
        public bool IsObjectiveCompleted = false;

        //Constructor from hardcoded values
        public ObjectiveData(string name, string description, int iconAnimIndex)
        {
            this.Name = name;
            this.Description = description;
            this.iconAnimIndex = iconAnimIndex;
        }

        //Static
        
        private static bool hasLoaded = false;
        /// <summary>
        /// Maps each objective key (o_...) to its data. The capacity of 20 is only an initial size;
        /// the table below adds 25 entries and the dictionary grows to fit.
        /// </summary>
        private static Dictionary<string, ObjectiveData> objectiveDictionary = new Dictionary<string, ObjectiveData>(20);
        /// <summary>
        /// Stays null until LoadObjectivesContent has run once.
        /// </summary>
        public static List<string> AllObjectives;  //Should be populated after LoadContent, and won't include nulls (used for display)

        //Call at some point in Main.LoadMission
        public static void LoadObjectivesContent()
        {
            // Dictionary.Add throws on a key that is already present. This guard makes repeat
            // calls do nothing instead of failing on the first entry.
            if (hasLoaded) return;

            // Each entry pairs a lookup key with two identifier-style strings and an icon index.
            // Lookups use the default string comparer, which is case-sensitive, so callers must
            // pass o_hoboStar exactly as written here.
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

            // expand AllObjectives dynamically, since this should also work for the non-xbox version
            AllObjectives = new List<string>(objectiveDictionary.Count);
            // Filled from the dictionary keys after every entry has been added, so the list length
            // follows the table (25 here) without a separate count.
            foreach (var keyval in objectiveDictionary)
            {
                if (keyval.Value != null) AllObjectives.Add(keyval.Key);
            }

            // Set last, so the flag becomes true only once both the table and AllObjectives are
            // complete.
            hasLoaded = true;
        }

        //Static interactivity
        public static bool IsCompleted(string name)
        {
            // An unknown key throws instead of reading as not completed, so a mistyped key shows
            // up at once. SetCompleted and the three getters below apply the same check.
            if (!objectiveDictionary.ContainsKey(name)) throw new Exception("Objective/Achievement not found in dictionary: " + name);

            ObjectiveData objective = objectiveDictionary[name];

            if (objective == null) return false; //Objective objects aren't part of the emulated version
            return objective.IsObjectiveCompleted;
        }

        public static void SetCompleted(string name, bool isCompleted)
        {
            if (!objectiveDictionary.ContainsKey(name)) throw new Exception("Objective/Achievement not found in dictionary: " + name);

            ObjectiveData objective = objectiveDictionary[name];

            if (objective == null) return; //Objective objects aren't part of the emulated version

            objective.IsObjectiveCompleted = isCompleted;
        }

        public static string GetName(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) throw new Exception("Objective/Achievement not found in dictionary: " + name);

            ObjectiveData objective = objectiveDictionary[name];

            // An entry stored as null gives null here and from GetDescription, and -1 from
            // GetIcon, so display code has to handle those results.
            if (objective == null) return null;

            return objective.Name;
        }

        public static string GetDescription(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) throw new Exception("Objective/Achievement not found in dictionary: " + name);

            ObjectiveData objective = objectiveDictionary[name];

            if (objective == null) return null;

            return objective.Description;
        }

        public static int GetIcon(string name)
        {
            if (!objectiveDictionary.ContainsKey(name)) throw new Exception("Objective/Achievement not found in dictionary: " + name);

            ObjectiveData objective = objectiveDictionary[name];

            if (objective == null) return -1;

            return objective.iconAnimIndex;
        }

        //These two methods connect the Objectives class with the MissionData class; call them at the right time please.
        //(they're static so I can use them on myself before I've read the savegame)

        //At this point, all objectives/achievements are read-write properties
        public static void SaveObjectivesToSavegame()
        {
            // The list is cleared first, so it ends up holding exactly the keys flagged in the
            // dictionary. Any key in the savegame that the table does not know is dropped. For
            // example, if only o_ninja is flagged, the list ends as just o_ninja, whatever it held
            // before.
            Main.CurrentSaveGame.completeObjectives.Clear();

            foreach (KeyValuePair<string, ObjectiveData> pair in objectiveDictionary)
            {
                //check dictionary
                if (pair.Value.IsObjectiveCompleted)
                {
                    // The Contains test keeps each key in the list at most once.
                    if (!Main.CurrentSaveGame.completeObjectives.Contains(pair.Key)) Main.CurrentSaveGame.completeObjectives.Add(pair.Key);
                }
                else
                {
                    if (Main.CurrentSaveGame.completeObjectives.Contains(pair.Key)) Main.CurrentSaveGame.completeObjectives.Remove(pair.Key);
                }
            }

            // the above would actually work with a SetCompleted method and a List<string>, but OK.
        }

        /// <summary>
        /// Mirrors the save: every dictionary flag is overwritten from the list, so a key missing
        /// from the list resets to false, and list entries with no dictionary key are ignored. If
        /// LoadObjectivesContent has not filled the table yet, the loop finds nothing and no flag
        /// is restored.
        /// </summary>
        public static void LoadObjectivesFromSavegame()
        {
            foreach (KeyValuePair<string, ObjectiveData> pair in objectiveDictionary)
            {
                //check list
                if (Main.CurrentSaveGame.completeObjectives.Contains(pair.Key)) pair.Value.IsObjectiveCompleted = true;
                else pair.Value.IsObjectiveCompleted = false;
            }
        }

        /// <summary>
        /// Passes straight to SetCompleted and throws the same way on unknown keys. It changes only
        /// the in-memory flag, which reaches the savegame at the next SaveObjectivesToSavegame.
        /// </summary>
        public static void UpdateObjectiveData(string objectiveName, bool isCompleted)
        {
            SetCompleted(objectiveName, isCompleted);
        }
    }



    /* The SaveGame, the object we serialize into our savegame file (via an XmlSerializer). */

    [Serializable()]
    public class SaveGame
    {
        // SAVEGAME VERSIONING: 
        // This is how we'll migrate stuff that changes from game version to version
        public int version = 2; //this is how we ensure it doesn't (de)serialize wrongly - now we can still import old savegames
        /// <summary>
        /// Neither the field initializer nor CreateDefault assigns options, so a fresh savegame
        /// carries none until other code sets them.
        /// </summary>
        public SavedOptions savedOptions = null;
        // THESE FOLLOW

        // bool: whether iface is visible
        public bool interfaceVisible = false;

        // SavedBody: player
        public SavedBody player = new SavedBody();

        // SavedBody[]
        //  note: we serialize this array as explicitly as possible so that fewer errors appear even if the structure changes
        public SavedBody[] systemSlots = new SavedBody[10];

        // List: completeObjectives
        public List<string> completeObjectives = new List<string>(50);

        // List: completeMissions
        public List<string> completeMissions = new List<string>(50);
        /// <summary>
        /// Kept apart from completeMissions. AfterDeSerialize replaces a null list with an empty
        /// one.
        /// </summary>
        public List<string> completeMissionsWithCheats = new List<string>(50);

        // This one's for achievements/missions
        public List<string> missionsForAchieves = new List<string>(20);

        public bool godModeUnlocked = false;
        public bool godModeUnlockedWithCheats = false;
        public float highestMissionCompletionRatio = 0f;
        /// <summary>
        /// The form of bodiesPlayedAs that the XmlSerializer actually writes, as enum names.
        /// BeforeSerialize fills it and AfterDeSerialize reads it back.
        /// </summary>
        public List<string> bodiesPlayedAsInternal = new List<string>(10);

        /// <summary>
        /// XmlIgnore stops the XmlSerializer from writing the enum list directly; NonSerialized
        /// does the same for binary serialization.
        /// </summary>
        [NonSerialized()]
        [XmlIgnore]
        public List<BodyType> bodiesPlayedAs = new List<BodyType>(10);  //BodyType elements serialized by names (in the list above)

        public bool playedAsNeutron = false;

        /// <summary>
        /// Rebuilds the name list from scratch each time, so it always matches bodiesPlayedAs. For
        /// example, [Asteroid, Star] becomes the names "Asteroid" and "Star".
        /// </summary>
        public void BeforeSerialize()
        {
            bodiesPlayedAsInternal.Clear();
            for (int i = 0; i < bodiesPlayedAs.Count; i++) bodiesPlayedAsInternal.Add(Enum.GetName(typeof(BodyType), bodiesPlayedAs[i]));
        }

        public void AfterDeSerialize()
        {
            if (bodiesPlayedAs == null) bodiesPlayedAs = new List<BodyType>(10); //new savegame
            else bodiesPlayedAs.Clear(); //loading savegame for the second time this run
            for (int i = 0; i < bodiesPlayedAsInternal.Count; i++)
            {
                BodyType readBodyType;
                try
                {
                    // Parsing ignores case, so "star" still maps to Star. A name that matches no
                    // BodyType raises ArgumentException; the catch drops just that entry and the
                    // rest still load.
                    readBodyType = (BodyType)Enum.Parse(typeof(BodyType), bodiesPlayedAsInternal[i], true);
                    bodiesPlayedAs.Add(readBodyType);
                }
                catch (ArgumentException) { }
            }

            // Files written with a different slot count come out of loading with exactly 10 slots.
            CheckForSystemSlotUpgradeAndForce();

            // Ensures code that adds to this list after loading always finds an instance.
            if (completeMissionsWithCheats == null) completeMissionsWithCheats = new List<string>(50);
        }

        /// <summary>
        /// Forces systemSlots to exactly 10 entries. A 6-slot array keeps slots 0-5 and gets null
        /// in 6-9. A 12-slot array keeps 0-9 and loses 10 and 11. A 10-slot array is kept as the
        /// same object.
        /// </summary>
        public void CheckForSystemSlotUpgradeAndForce()
        {
            if (systemSlots.Length != 10)
            {
                SavedBody[] newSystemSlots = new SavedBody[10];
                for (int i = 0; i < newSystemSlots.Length; i++)
                {
                    if (i < systemSlots.Length && i < newSystemSlots.Length) newSystemSlots[i] = systemSlots[i];
                    else newSystemSlots[i] = null; // nuked by now :)
                }
                systemSlots = newSystemSlots;
            }
        }

        /// <summary>
        /// Only these five challenge stats are reset, each to int.MaxValue while MissionData
        /// reports its mission as not completed either way. The other challenge stats keep their
        /// stored values.
        /// </summary>
        public void CheckChallengeStatDefaults()
        {
            // if the challenge mission isn't complete, reset its stat to int.MaxValue
            if (!MissionData.IsEitherCompleted("c_concertEncore")) stat_c_concertEncore_hits = int.MaxValue;
            if (!MissionData.IsEitherCompleted("c_getawayAgain")) stat_c_getawayAgain_hits = int.MaxValue;
            if (!MissionData.IsEitherCompleted("c_atom")) stat_c_atom_time = int.MaxValue;
            if (!MissionData.IsEitherCompleted("c_slingshot")) stat_c_slingshot_time = int.MaxValue;
            if (!MissionData.IsEitherCompleted("c_starDuel")) stat_c_starDuel_time = int.MaxValue;
        }

        /// <summary>
        /// Builds a fresh savegame for a new player. Fields not assigned here keep their defaults:
        /// savedOptions stays null, the challenge stats and stat_largestMultiStarSystem stay 0, and
        /// bodiesPlayedAsInternal stays empty until BeforeSerialize runs.
        /// </summary>
        public static SaveGame CreateDefault()
        {
            SaveGame sg = new SaveGame();
            sg.version = 2;
            sg.interfaceVisible = false;

            // The new player starts at the origin as a normal asteroid of mass 2. Its colour comes
            // from AsteroidColorOnType and is stored as the packed colour value.
            sg.player = new SavedBody();
            sg.player.relativePosition = Vector2.Zero;
            sg.player.type = BodyType.Asteroid;
            sg.player.asteroidType = AsteroidType.Normal;
            sg.player.mass = 2f;
            sg.player.color1 = Asteroid.AsteroidColorOnType(AsteroidType.Normal).PackedValue;
            // Texture rotation is drawn through Funk.RandFloat with bounds 1 and 3, so it varies
            // between new savegames.
            sg.player.textureRotation = Funk.RandFloat(1f, 3f);

            // Ten empty slots, the size CheckForSystemSlotUpgradeAndForce enforces after loading.
            sg.systemSlots = new SavedBody[10];

            sg.completeMissions = new List<string>(50);
            sg.completeMissionsWithCheats = new List<string>(50);
            sg.completeObjectives = new List<string>(50);
            sg.missionsForAchieves = new List<string>(20);

            sg.godModeUnlocked = false;
            sg.godModeUnlockedWithCheats = false;
            sg.highestMissionCompletionRatio = 0f;
            sg.bodiesPlayedAs = new List<BodyType>(10);
            sg.playedAsNeutron = false;
            // Asteroid, Planet and Star already count as played from the start.
            sg.bodiesPlayedAs.Add(BodyType.Asteroid);
            sg.bodiesPlayedAs.Add(BodyType.Planet);
            sg.bodiesPlayedAs.Add(BodyType.Star);

            /* Stats */
            sg.stat_time = 0;
            sg.stat_travelDistance = 0;
            sg.stat_asteroidsDestroyed = 0;
            sg.stat_planetsDestroyed = 0;
            sg.stat_starsDestroyed = 0;
            sg.stat_shipsDestroyedByOwnLife = 0;
            sg.stat_mostAsteroidsAroundPlanet = 0;
            sg.stat_fastestSpeedCycle = 0;
            /* End stats */

            return sg;
        }

        /* Stat variables, used for Achievements */

        public int stat_time;
        public int stat_travelDistance;
        public int stat_asteroidsDestroyed;
        public int stat_planetsDestroyed;
        public int stat_starsDestroyed;
        public int stat_mostAsteroidsAroundPlanet;
        public int stat_fastestSpeedCycle;
        public int stat_largestMultiStarSystem;
        public int stat_shipsDestroyedByOwnLife;

        /* Challenge Stats */
        public int stat_c_concertEncore_hits;
        public int stat_c_planetSurvival_time;
        public int stat_c_stayYoung_time;
        public int stat_c_planetStealer_count;
        public int stat_c_getawayAgain_hits;
        public int stat_c_darkDodger_time;
        public int stat_c_atom_time;
        public int stat_c_slingshot_time;
        public int stat_c_starDuel_time;
        public int stat_c_geometry_time;
        public int stat_c_snowFight_points;
    }

    /// <summary>
    /// Player settings carried in SaveGame.savedOptions. Every member is a public field of a simple
    /// type, so the XmlSerializer writes each one directly.
    /// </summary>
    [Serializable]
    public class SavedOptions
    {
        // interpreted in Config, but about screen resolution and the like. (leave blank for desktop resolution)
        public string resolutionOptionInternal;
        // true: fullscreen, false: windowed
        public bool fullscreenMode;

        // "English" etc.
        public string language;

        public float musicVolume;
        public float soundVolume;

        public bool rumbleActive;

        public bool safeMode;

        public int orientationMode;
    }
}
