/*
 * Spawns solar systems as the camera travels. Each seed remembers a point and a random trigger
 * distance. When the camera gets farther than that from the point, the seed's creation function
 * runs at a spot beyond the screen ahead of the camera, unless a quarantine area blocks it. The
 * seed then restarts from the camera's position with a new random distance. Quarantines are
 * circles whose type, looked up in a table, decides which creation functions they block.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    /// <summary>
    /// A value type, so Update copies each seed out of the list, changes it and writes it back.
    /// </summary>
    struct Seed
    {
        public SeedSystem CreationFunction;
        public float buffer;
        public float minDist, maxDist;
        public Vector2 position;
        /// <summary>
        /// The trigger radius, rolled between minDist and maxDist each time the seed moves.
        /// </summary>
        public float distance;

        public Seed(SeedSystem CreationFunction, float minDist, float maxDist, float buffer)
        {
            this.CreationFunction = CreationFunction;
            this.buffer = buffer;
            this.minDist = minDist;
            this.maxDist = maxDist;
            this.position = Vector2.Zero;
            this.distance = 0f;
        }

        public void UpdatePosition(Vector2 newPosition)
        {
            this.position = newPosition;
            this.distance = Funk.RandFloat(minDist, maxDist);
        }
    }

    struct Quarantine
    {
        public QuarantineType type;
        public Vector2 location;
        public float buffer;
        /// <summary>
        /// The creation functions blocked inside this quarantine, taken from SeedManager's table;
        /// null for QuarantineType.Nothing.
        /// </summary>
        public SeedSystem[] cannotSpawn;

        public Quarantine(QuarantineType type, Vector2 location, float buffer, SeedSystem[] cannotSpawn)
        {
            this.type = type;
            this.location = location;
            this.buffer = buffer;
            this.cannotSpawn = cannotSpawn;
        }

        /// <summary>
        /// Uses delegate equality, so a function matches only when it is the same method on the
        /// same target.
        /// </summary>
        public bool CanSpawn(SeedSystem system)
        {
            for (int i = 0; i < cannotSpawn.Length; i++)
            {
                if (system == cannotSpawn[i])
                    return false;
            }
            return true;
        }
    }

    public class SeedManager
    {
        World world;

        //Seeds grow and sprout solar systems in areas of the world that the player has recently explored.
        List<Seed> seeds = new List<Seed>(10);

        //Quarantine reserves areas for a solar system to spawn, and conversely for it to not spawn.
        List<Quarantine> quarantines = new List<Quarantine>(10);
        /// <summary>
        /// The table of creation functions each quarantine type blocks. AddQuarantine indexes it
        /// directly, so adding a type missing from it throws KeyNotFoundException.
        /// </summary>
        Dictionary<QuarantineType, SeedSystem[]> quarantineData = new Dictionary<QuarantineType, SeedSystem[]>(10, QuarantineTypeComparer.Instance);

        public SeedManager(World world)
        {
            this.world = world;
            Create create = world.God.Create;

            // Nothing maps to null, because ActivateSeed blocks every seed inside such an area
            // before it looks at any list.
            quarantineData.Add(QuarantineType.Nothing, null);
            // NoSolarSystems blocks the four solar-system creation functions of world.God.Create.
            quarantineData.Add(QuarantineType.NoSolarSystems, new SeedSystem[] { create.createSmallSolarSystem, create.createSolarSystem, create.createSolarSystemOnLifeStageLarge, create.createSolarSystemOnLifeStageSmall });
        }

        public void AddSeed(SeedSystem system, Vector2 location, int minDist, int maxDist, float buffer)
        {
            Seed newSeed = new Seed(system, minDist, maxDist, buffer);
            // The starting point and the first trigger distance are set together.
            newSeed.UpdatePosition(location);
            seeds.Add(newSeed);
        }

        public void ClearSeeds()
        {
            seeds.Clear();
        }

        public void AddQuarantine(QuarantineType type, Vector2 location, float buffer)
        {
            quarantines.Add(new Quarantine(type, location, buffer, quarantineData[type]));
        }

        public void ClearQuarantinesOfType(QuarantineType type)
        {
            // The loop runs backward so that RemoveAt does not skip the element shifted into the
            // freed index.
            for (int i = quarantines.Count - 1; i >= 0; i--)
            {
                if (quarantines[i].type == type)
                    quarantines.RemoveAt(i);
            }
        }

        public void ClearQuarantines()
        {
            quarantines.Clear();
        }

        public void Update(float elapsed)
        {
            Vector2 camera = world.Camera.CameraCenter();
            for (int x = 0; x < seeds.Count; x++)
            {
                Seed seed = seeds[x]; float difX;
                // Distances are compared squared: with a trigger distance of 3000, the seed fires
                // once the squared distance exceeds 9,000,000.
                Vector2.DistanceSquared(ref seed.position, ref camera, out difX);
                if (difX > seed.distance * seed.distance)
                {
                    ActivateSeed(ref seed, camera);
                }
                // Written back on every pass, because seed is a copy and ActivateSeed changed it
                // through ref.
                seeds[x] = seed;
            }
        }

        /// <summary>
        /// Called when the seed has expired in terms of distance from the main camera.
        /// </summary>
        private void ActivateSeed(ref Seed seed, Vector2 center)
        {
            // The base direction runs from the seed's point to the camera, the way the camera has
            // moved, and is then randomised within 45 degrees either side.
            Vector2 toCenter = center - seed.position;
            float angle = Funk.VectorToAngle(toCenter);
            angle = Funk.RandAngle(angle - MathHelper.PiOver4, angle + MathHelper.PiOver4);

            // The camera supplies a point beyond the screen edge along that angle, pushed out by
            // the seed's buffer.
            Vector2 spawnPos = world.Camera.BeyondScreen(center, angle, seed.buffer);

            bool create = true;
            for (int i = 0; i < quarantines.Count; i++)
            {
                Quarantine quarantine = quarantines[i];
                // A quarantine applies only when the spawn point lies strictly inside its buffer
                // radius, and the first quarantine that blocks the seed ends the search.
                if (Vector2.DistanceSquared(spawnPos, quarantine.location) < (quarantine.buffer * quarantine.buffer))
                {
                    if (quarantine.type == QuarantineType.Nothing)
                    {
                        create = false;
                        break;
                    }
                    for (int c = 0; c < quarantine.cannotSpawn.Length; c++)
                    {
                        if(seed.CreationFunction == quarantine.cannotSpawn[c])
                        {
                            create = false;
                            break;
                        }
                    }
                }
                if (!create)
                    break;
            }
            if(create)
                seed.CreationFunction(spawnPos);

            // The seed resets whether or not anything was created, so a blocked seed waits for
            // another full trigger distance.
            seed.UpdatePosition(center);
        }
    }

    /// <summary>
    /// Compares with == and hashes by the enum's integer value.
    /// </summary>
    class QuarantineTypeComparer : IEqualityComparer<QuarantineType>
    {
        public static readonly QuarantineTypeComparer Instance = new QuarantineTypeComparer();
        public bool Equals(QuarantineType x, QuarantineType y)
        {
            return x == y;
        }

        public int GetHashCode(QuarantineType obj)
        {
            return (int)obj;
        }
    }
}
