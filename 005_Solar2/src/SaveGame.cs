/*
 * Holds all persistent player progress (completed objectives and missions, saved bodies,
 * statistics) plus an options node, laid out for XML serialisation. Enum values the serialiser
 * skips are kept as name strings: BeforeSerialize writes the strings from the enums and
 * AfterDeSerialize parses them back, so the two calls must wrap every save and load.
 * AfterDeSerialize also pads or trims the slot array to ten and fills in lists or options that
 * came back null. CreateDefault builds a fresh game with a starting asteroid and the three basic
 * body types already marked as played.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Power;

namespace Solar2
{
    [Serializable]
    public class SaveGame
    {
        public int version = 1;

        public SavedOptions savedOptions = Solar2.SavedOptions.CreateDefault();

        [Serializable]
        public class SavedBody
        {
            public Microsoft.Xna.Framework.Vector2 relativePosition;
            public BodyType type;
            public AsteroidType asteroidType;

            public float mass;

            public uint color1;
            public float textureRotation;
        }

        public SavedBody player = new SavedBody();
        /// <summary>
        /// Meant to have exactly ten entries; CheckForSystemSlotUpgradeAndForce restores that
        /// length after loading.
        /// </summary>
        public SavedBody[] systemSlots = new SavedBody[10];

        public List<string> completeObjectives = new List<string>(50);
        public List<string> completeMissions = new List<string>(50);
        public List<string> completeMissionsWithCheats = new List<string>(50);
        public List<string> missionsForAchieves = new List<string>(20);

        /// <summary>
        /// Serialised mirror of bodiesPlayedAs, holding enum names so the XML stays readable and
        /// survives reordering of BodyType.
        /// </summary>
        public List<string> bodiesPlayedAsInternal = new List<string>(10);

        [NonSerialized]
        [XmlIgnore]
        public List<BodyType> bodiesPlayedAs = new List<BodyType>(10);

        public bool interfaceVisible;
        public bool godModeUnlocked;
        public bool godModeUnlockedWithCheats;
        public float highestMissionCompletionRatio;

        // STATISTICS
        public int stat_time;
        public int stat_travelDistance;
        public int stat_asteroidsDestroyed;
        public int stat_planetsDestroyed;
        public int stat_starsDestroyed;
        public int stat_mostAsteroidsAroundPlanet;
        public int stat_fastestSpeedCycle;
        public int stat_largestMultiStarSystem;
        public int stat_shipsDestroyedByOwnLife;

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

        public bool playedAsNeutron;

        /// <summary>
        /// Lazily replaces a null options node with defaults, so callers that go through this
        /// method never get null.
        /// </summary>
        public SavedOptions SavedOptions()
        {
            if (savedOptions == null) { savedOptions = Solar2.SavedOptions.CreateDefault(); }
            return savedOptions;
        }

        public void BeforeSerialize()
        {
            bodiesPlayedAsInternal.Clear();
            for (int i = 0; i < bodiesPlayedAs.Count; i++)
            {
                // Enum.GetName returns null for a value BodyType does not define, and that null is
                // stored in the list as is.
                bodiesPlayedAsInternal.Add(Enum.GetName(typeof(BodyType), bodiesPlayedAs[i]));
            }

            SavedOptions().resolutionOptionInternal = Enum.GetName(typeof(ResolutionOption), SavedOptions().resolutionOption);
        }

        /// <summary>
        /// Rebuilds the runtime fields from their string mirrors. Matching ignores case, and names
        /// that no longer match a BodyType are dropped silently, so an old save with a renamed body
        /// type loads with that entry missing.
        /// </summary>
        public void AfterDeSerialize()
        {
            if (bodiesPlayedAs == null) { bodiesPlayedAs = new List<BodyType>(10); }
            else { bodiesPlayedAs.Clear(); }
            for (int i = 0; i < bodiesPlayedAsInternal.Count; i++)
            {
                try
                {
                    BodyType b = (BodyType)Enum.Parse(typeof(BodyType), bodiesPlayedAsInternal[i], true);
                    bodiesPlayedAs.Add(b);
                }
                catch (ArgumentException)
                {
                    // do nothing
                }
            }

            // A missing resolution string also ends here: Enum.Parse on null throws
            // ArgumentNullException, which is an ArgumentException, so the option falls back to
            // RAutomatic.
            try
            {
                SavedOptions().resolutionOption = (ResolutionOption)Enum.Parse(typeof(ResolutionOption), SavedOptions().resolutionOptionInternal, true);
            }
            catch (ArgumentException)
            {
                SavedOptions().resolutionOption = ResolutionOption.RAutomatic;
            }

            CheckForSystemSlotUpgradeAndForce();

            // Handles saves without this list, where the serialiser may leave the field null.
            if (completeMissionsWithCheats == null) { completeMissionsWithCheats = new List<string>(50); }
        }

        /// <summary>
        /// Resizes the slot array to ten, keeping existing slots by index. For example, a saved
        /// array of 6 keeps slots 0 to 5 and leaves 6 to 9 null, and an array of 12 keeps 0 to 9
        /// and drops the last two.
        /// </summary>
        public void CheckForSystemSlotUpgradeAndForce()
        {
            if (systemSlots.Length != 10)
            {
                SavedBody[] tempSysArray = new SavedBody[10];
                for (int i = 0; i < tempSysArray.Length; i++)
                {
                    if (i < systemSlots.Length && i < tempSysArray.Length)
                    {
                        tempSysArray[i] = systemSlots[i];
                    }
                    else
                    {
                        tempSysArray[i] = null;
                    }
                }
                systemSlots = tempSysArray;
            }
        }

        /// <summary>
        /// Sets the hit or time stat of five challenges to int.MaxValue when
        /// MissionData.IsEitherCompleted reports them as not completed. The other challenge stats,
        /// and those of completed challenges, are left unchanged.
        /// </summary>
        public void CheckChallengeStatDefaults()
        {
            if (!MissionData.IsEitherCompleted("c_concertEncore"))
            {
                stat_c_concertEncore_hits = int.MaxValue;
            }

            if (!MissionData.IsEitherCompleted("c_getawayAgain"))
            {
                stat_c_getawayAgain_hits = int.MaxValue;
            }

            if (!MissionData.IsEitherCompleted("c_atom"))
            {
                stat_c_atom_time = int.MaxValue;
            }

            if (!MissionData.IsEitherCompleted("c_slingshot"))
            {
                stat_c_slingshot_time = int.MaxValue;
            }

            if (!MissionData.IsEitherCompleted("c_starDuel"))
            {
                stat_c_starDuel_time = int.MaxValue;
            }
        }

        public static SaveGame CreateDefault()
        {
            SaveGame sg = new SaveGame();
            sg.version = 1;
            // Called for its side effect only: it makes sure the options node is not null.
            sg.SavedOptions();

            sg.interfaceVisible = false;

            sg.player = new SavedBody();
            sg.player.relativePosition = Microsoft.Xna.Framework.Vector2.Zero;
            sg.player.type = BodyType.Asteroid;
            sg.player.asteroidType = AsteroidType.Normal;
            sg.player.mass = 2;
            // Stores the colour as a packed uint, since SavedBody keeps colours in that form.
            sg.player.color1 = Asteroid.AsteroidColorOnType(AsteroidType.Normal).PackedValue;

            // Random per new game, so two fresh saves normally differ in this value.
            sg.player.textureRotation = Funk.RandFloat(1, 3);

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

            // These three types are recorded as played from the start.
            sg.bodiesPlayedAs.Add(BodyType.Asteroid);
            sg.bodiesPlayedAs.Add(BodyType.Planet);
            sg.bodiesPlayedAs.Add(BodyType.Star);

            sg.stat_time = 0;
            sg.stat_travelDistance = 0;
            sg.stat_asteroidsDestroyed = 0;
            sg.stat_planetsDestroyed = 0;
            sg.stat_starsDestroyed = 0;
            sg.stat_shipsDestroyedByOwnLife = 0;
            sg.stat_mostAsteroidsAroundPlanet = 0;
            sg.stat_fastestSpeedCycle = 0;

            return sg;
        }

        public SaveGame()
        {
            
        }
    }

    /// <summary>
    /// This is a completely independent XML node only containing data from the "Options" menu screen.
    /// </summary>
    [Serializable]
    public class SavedOptions
    {
        [NonSerialized]
        [XmlIgnore]
        public ResolutionOption resolutionOption;

        /// <summary>
        /// THIS IS THE CONNECTION FOR XML SERIALISATION
        /// </summary>
        public string resolutionOptionInternal;

        public bool fullscreenMode;

        public string language;

        public float musicVolume;
        public float soundVolume;

        public bool rumbleActive;

        public bool safeMode;

        public int orientationMode;

        /// <summary>
        /// Builds the options used for a new save or a missing options node: automatic resolution,
        /// music at 0.6, sound at full volume, English, fullscreen and rumble on, safe mode off,
        /// orientation 0.
        /// </summary>
        public static SavedOptions CreateDefault()
        {
            SavedOptions so = new SavedOptions();
            so.resolutionOption = ResolutionOption.RAutomatic;
            so.musicVolume = 0.6f;
            so.soundVolume = 1f;
            so.language = "en";
            so.fullscreenMode = true;
            so.rumbleActive = true;
            so.safeMode = false;
            so.orientationMode = 0;

            return so;
        }

        public SavedOptions()
        {
            
        }

    }
}
