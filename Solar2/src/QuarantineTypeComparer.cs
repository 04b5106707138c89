/*
 * Compares QuarantineType values directly and hashes them by their int value; it is the key
 * comparer for SeedManager's quarantine table.
 */
using System.Collections.Generic;

namespace Solar2
{
    internal class QuarantineTypeComparer : IEqualityComparer<QuarantineType>
    {
        public static readonly QuarantineTypeComparer Instance = new QuarantineTypeComparer();

        public bool Equals(QuarantineType x, QuarantineType y) => x == y;

        public int GetHashCode(QuarantineType obj) => (int)obj;
    }
}
