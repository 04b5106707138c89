/*
 * Keeps a count of each special asteroid type in a dictionary that starts with a zero for every
 * type in AllSpecialAsteroids. Counts change one at a time, can be merged from another container,
 * zeroed, or round-tripped through a flat list. They are read to drive particle effects on a body
 * and the Funk scaling helpers. A type that is not in AllSpecialAsteroids has no key, so passing
 * it to the single-type methods throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace Solar2
{
    public class SpecialAsteroidContainer
    {
        public static readonly List<AsteroidType> AllSpecialAsteroids = new List<AsteroidType>() { AsteroidType.AlienArtifact, AsteroidType.Plasma, AsteroidType.DarkMatter  };

        /// <summary>
        /// Uses AsteroidComparer, so each type is hashed by its integer value.
        /// </summary>
        Dictionary<AsteroidType, int> typeCounts = new Dictionary<AsteroidType, int>(20, AsteroidComparer.Instance);

        public SpecialAsteroidContainer()
        {
            for (int i = 0; i < AllSpecialAsteroids.Count; ++i)
            {
                typeCounts.Add(AllSpecialAsteroids[i], 0);
            }
        }

        public void Add(AsteroidType type)
        {
            ++typeCounts[type];
        }

        public void Remove(AsteroidType type)
        {
            --typeCounts[type];
        }

        public void Add(SpecialAsteroidContainer container)
        {
            for (int i = 0; i < AllSpecialAsteroids.Count; ++i)
            {
                typeCounts[AllSpecialAsteroids[i]] += container.TypeCount(AllSpecialAsteroids[i]);
            }
        }

        public void Clear()
        {
            for (int i = 0; i < AllSpecialAsteroids.Count; ++i)
            {
                typeCounts[AllSpecialAsteroids[i]] = 0;
            }
        }

        /// <summary>
        /// Only the AlienArtifact and DarkMatter counts are passed to the body; Plasma has no
        /// effect here.
        /// </summary>
        public void UpdateSpecialOnBody(float elapsed, Power.ParticleCPUSystem<Power.ParticleCPU> particleSystem, Body body)
        {
            if (typeCounts[AsteroidType.AlienArtifact] > 0)
                body.UpdateAlienArtifactParticles(elapsed, particleSystem, typeCounts[AsteroidType.AlienArtifact]);

            if (typeCounts[AsteroidType.DarkMatter] > 0)
                body.UpdateDarkMatterParticles(elapsed, particleSystem, typeCounts[AsteroidType.DarkMatter]);
        }

        public float FactorLog(AsteroidType type, float equationFactor)
        {
            return Power.Funk.FactorLog(typeCounts[type], equationFactor);
        }

        public float FactorInverse(AsteroidType type, float equationFactor)
        {
            return Power.Funk.FactorInverse(typeCounts[type], equationFactor);
        }

        public bool HasType(AsteroidType type)
        {
            return typeCounts[type] > 0;
        }

        public int TypeCount(AsteroidType type)
        {
            return typeCounts[type];
        }

        /// <summary>
        /// Expands counts into repeated entries: Plasma 2 and DarkMatter 1 give two Plasma entries
        /// and one DarkMatter entry, and a count of zero or less adds nothing.
        /// </summary>
        public void ToList(ref List<AsteroidType> list)
        {
            list.Clear();
            foreach (var kvp in typeCounts)
            {
                for (int i = 0; i < kvp.Value; ++i)
                    list.Add(kvp.Key);
            }
        }

        /// <summary>
        /// Adds to the current counts without clearing them, so call Clear first to restore exactly
        /// what ToList produced.
        /// </summary>
        public void FromList(ref List<AsteroidType> list)
        {
            for (int i = 0; i < list.Count; ++i)
                Add(list[i]);
        }
    }
}
