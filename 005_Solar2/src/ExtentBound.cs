/*
 * Pairs an Extent with a float value and a min/max flag, so that a list of bounds sorts by value
 * alone.
 */
using System;

namespace Solar2
{
    public class ExtentBound : IComparable<ExtentBound>
    {
        public float value;
        public bool isMin;
        public Extent item;
        public ExtentBound(Extent item)
        {
            this.item = item;
        }

        public int CompareTo(ExtentBound other)
        {
            // Equal values compare as zero whatever isMin is; the constructor leaves value at 0
            // until it is set.
            return value.CompareTo(other.value);
        }
    }
}
