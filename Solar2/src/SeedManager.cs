/*
 * Spawns content as the camera travels. Each seed remembers where it last fired and a random
 * trigger distance, and once the camera centre moves farther than that, it picks a point beyond
 * the screen roughly in the direction of travel and calls its creation function there. Quarantines
 * are circular zones that veto spawns inside them, either for every seed or only for the creation
 * functions listed for their type. Seeds fire only from Update.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    internal struct Seed(SeedSystem CreationFunction, float minDist, float maxDist, float buffer)
    {
        public SeedSystem CreationFunction = CreationFunction;
        public float buffer = buffer;
        public float minDist = minDist;
        public float maxDist = maxDist;
        public Vector2 position = Vector2.Zero;
        public float distance = 0.0f;

        /// <summary>
        /// Moves the seed's reference point and draws a new trigger distance between minDist and
        /// maxDist.
        /// </summary>
        public void UpdatePosition(Microsoft.Xna.Framework.Vector2 newPosition)
        {
            this.position = newPosition;
            this.distance = Funk.RandFloat(this.minDist, this.maxDist);
        }
    }

    internal struct Quarantine
    {
        public QuarantineType type;
        public Microsoft.Xna.Framework.Vector2 location;
        public float buffer;
        public SeedSystem[] cannotSpawn;

        public Quarantine(
          QuarantineType type,
          Microsoft.Xna.Framework.Vector2 location,
          float buffer,
          SeedSystem[] cannotSpawn)
        {
            this.type = type;
            this.location = location;
            this.buffer = buffer;
            this.cannotSpawn = cannotSpawn;
        }

        public bool CanSpawn(SeedSystem system)
        {
            for (int index = 0; index < this.cannotSpawn.Length; ++index)
            {
                if ((Delegate)system == (Delegate)this.cannotSpawn[index])
                    return false;
            }
            return true;
        }
    }

    public class SeedManager
    {
        private World world;
        private List<Seed> seeds = new List<Seed>(10);
        private List<Quarantine> quarantines = new List<Quarantine>(10);
        /// <summary>
        /// Maps each quarantine type to the creation functions it blocks; Nothing maps to null
        /// because it blocks all spawns.
        /// </summary>
        private Dictionary<QuarantineType, SeedSystem[]> quarantineData = new Dictionary<QuarantineType, SeedSystem[]>(10, QuarantineTypeComparer.Instance);

        public SeedManager(World world)
        {
            this.world = world;
            Create create = world.God.Create;
            this.quarantineData.Add(QuarantineType.Nothing, (SeedSystem[])null);
            // Delegates are compared by target and method, so these new delegate objects still
            // match a seed built from the same Create methods.
            this.quarantineData.Add(QuarantineType.NoSolarSystems, new SeedSystem[]
            {
                new SeedSystem(create.createSmallSolarSystem),
                new SeedSystem(create.createSolarSystem),
                new SeedSystem(create.createSolarSystemOnLifeStageLarge),
                new SeedSystem(create.createSolarSystemOnLifeStageSmall)
            });
        }

        public void AddSeed(SeedSystem system, Microsoft.Xna.Framework.Vector2 location, int minDist, int maxDist, float buffer)
        {
            Seed structure = new Seed(system, minDist, maxDist, buffer);
            structure.UpdatePosition(location);
            this.seeds.Add(structure);
        }

        public void ClearSeeds() => this.seeds.Clear();

        /// <summary>
        /// Only the types registered in the constructor are valid; any other type makes the
        /// dictionary indexer throw KeyNotFoundException.
        /// </summary>
        public void AddQuarantine(QuarantineType type, Microsoft.Xna.Framework.Vector2 location, float buffer) => this.quarantines.Add(new Quarantine(type, location, buffer, this.quarantineData[type]));

        public void ClearQuarantinesOfType(QuarantineType type)
        {
            // Walks backward so RemoveAt does not shift items that have not been visited yet.
            for (int index = this.quarantines.Count - 1; index >= 0; --index)
            {
                if (this.quarantines[index].type == type)
                    this.quarantines.RemoveAt(index);
            }
        }

        public void ClearQuarantines() => this.quarantines.Clear();

        public void Update(float elapsed)
        {
            Microsoft.Xna.Framework.Vector2 center = this.world.Camera.CameraCenter();
            for (int index = 0; index < this.seeds.Count; ++index)
            {
                // Seed is a struct, so the list hands out a copy, which is written back after
                // ActivateSeed may have changed it.
                Seed seed = this.seeds[index];
                float result;
                Vector2.DistanceSquared(ref seed.position, ref center, out result);
                // Squared distances avoid a square root; a trigger distance of 3000 fires once the
                // centre is more than 3000 units from the seed.
                if (result > seed.distance * seed.distance)
                    this.ActivateSeed(ref seed, center);
                this.seeds[index] = seed;
            }
        }

        private void ActivateSeed(ref Seed seed, Microsoft.Xna.Framework.Vector2 center)
        {
            Microsoft.Xna.Framework.Vector2 vec = center - seed.position;
            float direction = Funk.VectorToAngle(vec);
            // The spawn direction is within a quarter pi either side of the direction from the
            // seed's last position to the camera centre.
            float angle = Funk.RandAngle(direction - MathHelper.PiOver4, direction + MathHelper.PiOver4);
            Microsoft.Xna.Framework.Vector2 vector2 = this.world.Camera.BeyondScreen(center, angle, seed.buffer);
            bool flag = true;
            for (int index1 = 0; index1 < this.quarantines.Count; ++index1)
            {
                Quarantine quarantine = this.quarantines[index1];
                // A quarantine applies only when the spawn point lies inside its buffer radius.
                // Nothing blocks every seed; other types block only the functions in cannotSpawn.
                if (Microsoft.Xna.Framework.Vector2.DistanceSquared(vector2, quarantine.location) < quarantine.buffer * quarantine.buffer)
                {
                    if (quarantine.type == QuarantineType.Nothing)
                    {
                        flag = false;
                        break;
                    }
                    for (int index2 = 0; index2 < quarantine.cannotSpawn.Length; ++index2)
                    {
                        if ((Delegate)seed.CreationFunction == (Delegate)quarantine.cannotSpawn[index2])
                        {
                            flag = false;
                            break;
                        }
                    }
                }
                if (!flag)
                    break;
            }
            if (flag)
                seed.CreationFunction(vector2);
            // The seed is reset to the camera centre whether or not it spawned, so a blocked spawn
            // is not retried until the camera travels the next trigger distance.
            seed.UpdatePosition(center);
        }
    }
}
