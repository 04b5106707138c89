/*
 * Holds one background tile's mirroring, rolled at random when the tile is created, and the
 * sprites that Quadrants scatters inside it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using System.Collections.Generic;

namespace Solar2
{
    public class QuadrantTile
    {
        public Vector2 worldPosition = Vector2.Zero;
        public SpriteEffects tileFlip = Funk.RandMirror();
        public List<QuadrantGraphic> backgroundGraphics = new List<QuadrantGraphic>();
    }
}
