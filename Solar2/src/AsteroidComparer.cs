/*
 * Compares AsteroidType values by plain equality and hashes each one by its integer value, with
 * one shared instance for dictionaries keyed on the type.
 */
using System.Collections.Generic;

namespace Solar2
{
    public class AsteroidComparer : IEqualityComparer<AsteroidType>
    {
        public static readonly AsteroidComparer Instance = new AsteroidComparer();

        public bool Equals(AsteroidType x, AsteroidType y)
        {
            return x == y;
        }

        public int GetHashCode(AsteroidType obj)
        {
            return (int)obj;
        }
    }
}
