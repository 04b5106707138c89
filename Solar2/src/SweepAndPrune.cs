using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
    public struct ExtentPair
    {
        /// <summary>
        /// One candidate pair of extents whose boxes overlap on both axes.
        /// </summary>
        public Extent e1, e2;

        public ExtentPair(Extent extent1, Extent extent2)
        {
            e1 = extent1;
            e2 = extent2;
        }
    }

    public class Extent
    {
        public ExtentBound lowerX,
            upperX, //Defines x axis segment

            lowerY,
            upperY; //Defines y axis segment

        public Body parent;


        public Extent()
        {
            lowerX = new ExtentBound(this);
            upperX = new ExtentBound(this);
            lowerY = new ExtentBound(this);
            upperY = new ExtentBound(this);
        }

        public void Update(float minX, float maxX, float minY, float maxY)
        {
            lowerX.value = minX;
            upperX.value = maxX;
            lowerY.value = minY;
            upperY.value = maxY;
        }
    }

    /// <summary>
    /// One end of an extent on the x axis; isMin marks the start of the interval.
    /// </summary>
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
            // Bounds with equal values put the start of an interval first, so boxes that only
            // touch at an edge are paired.
            int result = value.CompareTo(other.value);
            return result != 0 ? result : other.isMin.CompareTo(isMin);
        }
    }

    public class SweepAndPrune
    {
        GenericPool<Extent> Items;          //The item this class should manage

        List<ExtentBound> BoundsX;          //A list for each axis


        List<Extent> openExtents;             //The list of extents still working
        List<ExtentPair> finalCollisions;     //The list of actively colliding objects


        //ctor*********************************************************
        //Creates an empty SAP object
        public SweepAndPrune(int totalItems)
        {
            Extent[] array = new Extent[totalItems];
            for (int a = 0; a < array.Length; a++)
                array[a] = new Extent();

            Items = new GenericPool<Extent>(array);

            BoundsX = new List<ExtentBound>(totalItems * 2);
            openExtents = new List<Extent>(totalItems);
            // Capacity grows with the square of the item count to hold every possible pair.
            finalCollisions = new List<ExtentPair>(totalItems * totalItems);
        }

        #region Set Up
        public Extent Add(Body body)
        {
            if (Items.IsPoolEmpty())
            {
                for (int x = 0; x < 10; x++)
                    Items.AddToPool(new Extent());
            }

            Extent temp = Items.GetNextItem();

            temp.parent = body;

            temp.lowerX.isMin = true;
            temp.upperX.isMin = false;
            temp.lowerY.isMin = true;
            temp.upperY.isMin = false;

            // Only x bounds are sorted; y is tested directly for each pair.
            BoundsX.Add(temp.lowerX);
            BoundsX.Add(temp.upperX);


            return temp;
        }

        public void Remove(Extent item)
        {
            // Remove compares by reference, so only this extent's own bounds leave the list.
            BoundsX.Remove(item.lowerX);
            BoundsX.Remove(item.upperX);

            item.parent = null;

            Items.ReturnItem(item);
        }
        #endregion

        //This returns a list of all the potential collisions.  Not foolproof, just 'potential' - still needs
        //  to go through the "possible collision" process to check if they are actually colliding.
        public List<ExtentPair> FindCollisions()
        {
            // Values must be updated through Extent.Update before each call, as sorting is the
            // only place order is restored.
            BoundsX.Sort();

            finalCollisions.Clear();


            for (int a = 0; a < BoundsX.Count; a++)
            {
                ExtentBound bound = BoundsX[a];
                if (bound.isMin)
                {
                    // Every extent still open overlaps this one on x; a pair is kept only if the y
                    // ranges also overlap.
                    for (int b = 0; b < openExtents.Count; b++)
                    {
                        Extent item1 = bound.item,
                            item2 = openExtents[b];


                        // Touching ranges with equal values still count as overlapping.
                        if (item1.lowerY.value > item2.upperY.value ||
                            item2.lowerY.value > item1.upperY.value)
                            continue;


                        finalCollisions.Add(new ExtentPair(item1, item2));
                    }

                    openExtents.Add(bound.item);
                }
                else
                {
                    openExtents.Remove(bound.item);
                }
            }


            // The same list object is returned and cleared on each call, so callers must finish
            // with it before calling again.
            return finalCollisions;
        }
    }
}
