/*
 * Turns a tree of BinaryObject records, each keyed by field name, into a SaveGame. It starts from
 * SaveGame.CreateDefault(), so any key that is missing leaves the default in place. The
 * TryDeserialize helpers copy a value only when its key exists, unboxing it with a direct cast.
 * Saved bodies, including their moons, are rebuilt recursively by DeserializeSavedBody. Generic
 * lists and enums are read through the field layout .NET serialization gives them: a list's _items
 * array and _size count, and an enum's value__ field. When the options block is present, a fresh
 * SavedOptions is filled from it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using BinaryFormatDataStructure;

namespace Solar2
{
    public static class OldBinaryDeserialize
    {
        /// <summary>
        /// Keys are read one by one and in any order. An absent key never throws, but a present key
        /// whose boxed type differs from the cast throws InvalidCastException.
        /// </summary>
        public static SaveGame Deserialize(BinaryObject result)
        {
            // Defaults first, so every field the save lacks still has a usable value.
            SaveGame savedGame = SaveGame.CreateDefault();

            TryDeserializeInt(ref savedGame.version, "version", result);

            TryDeserializeBool(ref savedGame.interfaceVisible, "interfaceVisible", result);
            TryDeserializeBool(ref savedGame.godModeUnlocked, "godModeUnlocked", result);
            TryDeserializeBool(ref savedGame.godModeUnlockedWithCheats, "godModeUnlockedWithCheats", result);
            TryDeserializeFloat(ref savedGame.highestMissionCompletionRatio, "highestMissionCompletionRatio", result);

            TryDeserializeInt(ref savedGame.stat_time, "stat_time", result);
            TryDeserializeInt(ref savedGame.stat_travelDistance, "stat_travelDistance", result);
            TryDeserializeInt(ref savedGame.stat_asteroidsDestroyed, "stat_asteroidsDestroyed", result);
            TryDeserializeInt(ref savedGame.stat_planetsDestroyed, "stat_planetsDestroyed", result);
            TryDeserializeInt(ref savedGame.stat_starsDestroyed, "stat_starsDestroyed", result);
            TryDeserializeInt(ref savedGame.stat_mostAsteroidsAroundPlanet, "stat_mostAsteroidsAroundPlanet", result);
            TryDeserializeInt(ref savedGame.stat_fastestSpeedCycle, "stat_fastestSpeedCycle", result);
            TryDeserializeInt(ref savedGame.stat_largestMultiStarSystem, "stat_largestMultiStarSystem", result);
            TryDeserializeInt(ref savedGame.stat_shipsDestroyedByOwnLife, "stat_shipsDestroyedByOwnLife", result);

            TryDeserializeInt(ref savedGame.stat_c_concertEncore_hits, "stat_c_concertEncore_hits", result);
            TryDeserializeInt(ref savedGame.stat_c_planetSurvival_time, "stat_c_planetSurvival_time", result);
            TryDeserializeInt(ref savedGame.stat_c_stayYoung_time, "stat_c_stayYoung_time", result);
            TryDeserializeInt(ref savedGame.stat_c_planetStealer_count, "stat_c_planetStealer_count", result);
            TryDeserializeInt(ref savedGame.stat_c_getawayAgain_hits, "stat_c_getawayAgain_hits", result);
            TryDeserializeInt(ref savedGame.stat_c_darkDodger_time, "stat_c_darkDodger_time", result);
            TryDeserializeInt(ref savedGame.stat_c_atom_time, "stat_c_atom_time", result);
            TryDeserializeInt(ref savedGame.stat_c_slingshot_time, "stat_c_slingshot_time", result);
            TryDeserializeInt(ref savedGame.stat_c_starDuel_time, "stat_c_starDuel_time", result);
            TryDeserializeInt(ref savedGame.stat_c_geometry_time, "stat_c_geometry_time", result);
            TryDeserializeInt(ref savedGame.stat_c_snowFight_points, "stat_c_snowFight_points", result);

            TryDeserializeBool(ref savedGame.playedAsNeutron, "playedAsNeutron", result);

            TryDeserializeListString(ref savedGame.completeObjectives, "completeObjectives", result);
            TryDeserializeListString(ref savedGame.completeMissions, "completeMissions", result);
            TryDeserializeListString(ref savedGame.completeMissionsWithCheats, "completeMissionsWithCheats", result);

            TryDeserializeListString(ref savedGame.missionsForAchieves, "missionsForAchieves", result);

            TryDeserializeListString(ref savedGame.bodiesPlayedAsInternal, "bodiesPlayedAsInternal", result);

            // A present but null player keeps the default player rather than clearing it.
            if (result.ContainsKey("player") && (BinaryObject)result["player"] != null)
            {
                savedGame.player = DeserializeSavedBody((BinaryObject)result["player"]);
            }

            if (result.ContainsKey("systemSlots"))
            {
                // Slot indexes match the saved array. Null entries are written through explicitly,
                // so a default slot at that index is cleared rather than kept.
                object[] savedBodies = (object[])result["systemSlots"];
                if (savedBodies != null)
                {
                    for (int i = 0; i < savedBodies.Length; i++)
                    {
                        if (savedBodies[i] == null)
                        {
                            savedGame.systemSlots[i] = null;
                        }
                        else
                        {
                            savedGame.systemSlots[i] = DeserializeSavedBody((BinaryObject)savedBodies[i]);
                        }
                    }
                }
            }

            if (result.ContainsKey("savedOptions"))
            {
                BinaryObject saveOptionsBinaryObject = (BinaryObject)result["savedOptions"];

                if (saveOptionsBinaryObject != null)
                {
                    // A new SavedOptions replaces the default one. Fields absent from the saved
                    // block therefore take SavedOptions' own initial values, not those from
                    // CreateDefault.
                    savedGame.savedOptions = new SavedOptions();

                    TryDeserializeString(ref savedGame.savedOptions.resolutionOptionInternal, "resolutionOptionInternal", saveOptionsBinaryObject);
                    TryDeserializeBool(ref savedGame.savedOptions.fullscreenMode, "fullscreenMode", saveOptionsBinaryObject);
                    TryDeserializeString(ref savedGame.savedOptions.language, "language", saveOptionsBinaryObject);
                    TryDeserializeFloat(ref savedGame.savedOptions.musicVolume, "musicVolume", saveOptionsBinaryObject);
                    TryDeserializeFloat(ref savedGame.savedOptions.soundVolume, "soundVolume", saveOptionsBinaryObject);
                    TryDeserializeBool(ref savedGame.savedOptions.rumbleActive, "rumbleActive", saveOptionsBinaryObject);
                    TryDeserializeBool(ref savedGame.savedOptions.safeMode, "safeMode", saveOptionsBinaryObject);
                    TryDeserializeInt(ref savedGame.savedOptions.orientationMode, "orientationMode", saveOptionsBinaryObject);
                }
            }

            // Both version labels are fixed strings. Every save converted here gets the same
            // labels, whatever the source holds.
            savedGame.gameversion_created = "pre_v1.26 ANDROID";
            savedGame.gameversion_latest = "v1.27 ANDROID DEMO";

            return savedGame;
        }

        /// <summary>
        /// Returns null for a null record, which lets callers store or skip it. Otherwise it starts
        /// from a new SavedBody, so absent keys keep that type's initial values.
        /// </summary>
        private static SavedBody DeserializeSavedBody(BinaryObject result)
        {
            if (result == null)
                return null;

            SavedBody savedBody = new SavedBody();

            TryDeserializeFloat(ref savedBody.mass, "mass", result);
            TryDeserializeFloat(ref savedBody.shield, "shield", result);

            TryDeserializeUInt(ref savedBody.color1, "color1", result);
            TryDeserializeUInt(ref savedBody.color2, "color2", result);
            TryDeserializeInt(ref savedBody.texture1, "texture1", result);
            TryDeserializeInt(ref savedBody.texture2, "texture2", result);
            TryDeserializeFloat(ref savedBody.textureRotation, "textureRotation", result);
            TryDeserializeFloat(ref savedBody.orbitAngle, "orbitAngle", result);
            TryDeserializeFloat(ref savedBody.orbitSpeed, "orbitSpeed", result);

            if (result.ContainsKey("type"))
            {
                // An enum is stored as a nested record whose value__ holds the underlying int. It
                // is unboxed as int first, then cast to the enum.
                BinaryObject internalData = (BinaryObject)result["type"];
                if (internalData != null)
                {
                    savedBody.type = (BodyType)(int)internalData["value__"];
                }
            }

            if (result.ContainsKey("relativePosition"))
            {
                BinaryObject internalData = (BinaryObject)result["relativePosition"];
                if (internalData != null)
                {
                    // The vector is stored as a record with float X and Y fields; both must be
                    // present once the record exists.
                    float siX = (float)internalData["X"];
                    float siY = (float)internalData["Y"];
                    savedBody.relativePosition = new Vector2(siX, siY);
                }
            }

            if (result.ContainsKey("asteroidType"))
            {
                BinaryObject internalData = (BinaryObject)result["asteroidType"];
                if (internalData != null)
                {
                    savedBody.asteroidType = (AsteroidType)(int)internalData["value__"];
                }
            }

            // Three-way fallback. A direct count wins. Otherwise the count is the _size of a
            // stored specialAsteroids list, and a missing or null list gives 0.
            if (result.ContainsKey("specialAsteroidDarkMatterCount"))
            {
                savedBody.specialAsteroidDarkMatterCount = (int)result["specialAsteroidDarkMatterCount"];
            }
            else if (result.ContainsKey("specialAsteroids"))
            {
                BinaryObject internalData = (BinaryObject)result["specialAsteroids"];
                if (internalData != null)
                {
                    // _size is the list's element count, not its backing array length.
                    savedBody.specialAsteroidDarkMatterCount = (int)internalData["_size"];
                }
                else
                {
                    savedBody.specialAsteroidDarkMatterCount = 0;
                }
            }
            else
            {
                savedBody.specialAsteroidDarkMatterCount = 0;
            }

            if (result.ContainsKey("lifeValues"))
            {
                BinaryObject internalData = (BinaryObject)result["lifeValues"];
                if (internalData != null)
                {
                    // Fields are copied onto the existing lifeValues of the new body, so missing
                    // ones keep its initial values.
                    TryDeserializeInt(ref savedBody.lifeValues.phase, "phase", internalData);
                    TryDeserializeFloat(ref savedBody.lifeValues.evolutionTime, "evolutionTime", internalData);
                    TryDeserializeFloat(ref savedBody.lifeValues.xp, "xp", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.strikers, "strikers", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.capitals, "capitals", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.heavys, "heavys", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.auras, "auras", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.turrets, "turrets", internalData);
                    TryDeserializeInt(ref savedBody.lifeValues.kills, "kills", internalData);
                }
            }

            if (result.ContainsKey("moons"))
            {
                BinaryObject internalData = (BinaryObject)result["moons"];
                if (internalData != null)
                {
                    // The backing _items array can be longer than the list. Only the first _size
                    // slots hold elements, so the loop stops at _size. Example: _items of length 8
                    // with _size 3 reads 3 moons.
                    object[] moons = (object[])internalData["_items"];
                    int size = (int)internalData["_size"];
                    for (int i = 0; i < size; i++)
                    {
                        if (moons[i] != null)
                        {
                            // Recursion means moons of moons are rebuilt the same way. Null slots
                            // are skipped rather than added.
                            SavedBody moon = DeserializeSavedBody((BinaryObject)moons[i]);

                            if (moon != null)
                            {
                                savedBody.moons.Add(moon);
                            }
                        }
                    }
                }
            }

            return savedBody;
        }

        /// <summary>
        /// Replaces the list only when the key is present and non-null; otherwise the default list
        /// from the caller remains. The capacity of 50 is only an initial size; Add grows the list
        /// past it.
        /// </summary>
        private static void TryDeserializeListString(ref List<string> vorp, string name, BinaryObject result)
        {
            if (result.ContainsKey(name))
            {
                BinaryObject internalData = (BinaryObject)result[name];
                if (internalData != null)
                {
                    vorp = new List<string>(50);

                    // Same list layout as moons: copy the first _size entries of _items. Null
                    // strings inside that range are added as null.
                    int size = (int)internalData["_size"];
                    string[] items = (string[])internalData["_items"];
                    for (int i = 0; i < size; i++)
                    {
                        vorp.Add(items[i]);
                    }
                }
            }
        }

        private static void TryDeserializeString(ref string vorp, string name, BinaryObject result)
        {
            // Unboxing needs the exact stored type. A boxed int under a float key, for example,
            // throws rather than converting.
            if (result.ContainsKey(name)) vorp = (string)result[name];
        }

        private static void TryDeserializeInt(ref int vorp, string name, BinaryObject result)
        {
            if (result.ContainsKey(name)) vorp = (int)result[name];
        }

        private static void TryDeserializeUInt(ref uint vorp, string name, BinaryObject result)
        {
            if (result.ContainsKey(name)) vorp = (uint)result[name];
        }

        private static void TryDeserializeFloat(ref float vorp, string name, BinaryObject result)
        {
            if (result.ContainsKey(name)) vorp = (float)result[name];
        }

        private static void TryDeserializeBool(ref bool vorp, string name, BinaryObject result)
        {
            if (result.ContainsKey(name)) vorp = (bool)result[name];
        }
    }
}
