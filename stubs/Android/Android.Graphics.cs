// Stand-in for the Android host (not the real Android platform): Android.Graphics types Activity1 uses.
using System;

namespace Android.Graphics
{
    /// <summary>Four edge distances in pixels, as window insets report them.</summary>
    public sealed class Insets
    {
        /// <summary>No inset on any edge.</summary>
        public static readonly Insets None = new Insets(0, 0, 0, 0);

        public int Left { get; }
        public int Top { get; }
        public int Right { get; }
        public int Bottom { get; }

        Insets(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        /// <summary>Insets with the given edges.</summary>
        public static Insets Of(int left, int top, int right, int bottom)
        {
            return new Insets(left, top, right, bottom);
        }

        /// <summary>The larger of the two on each edge.</summary>
        public static Insets Max(Insets a, Insets b)
        {
            return new Insets(Math.Max(a.Left, b.Left), Math.Max(a.Top, b.Top), Math.Max(a.Right, b.Right), Math.Max(a.Bottom, b.Bottom));
        }
    }
}
