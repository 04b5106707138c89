using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
namespace Solar2
{
    /// <summary>
    /// A graphic to be displayed in a Quadrant
    /// </summary>
    public struct QuadrantGraphic
    {
        /// <summary>
        /// The source area on the sprite sheet.
        /// </summary>
        public Rectangle animRect; // the rectangle of the source spritesheet to be shown
        /// <summary>
        /// Offset from the top-left corner of the quadrant image.
        /// </summary>
        public Vector2 relativePosition; // the relative position from 0,0 (top-left corner) of the quadrant image
        public Color color; // a color to be applied for flares
        public float rotation; // how much the spritesheet to be rotated
        public Vector2 origin; // the origin of the spritesheet
        public float scale; // how much it's to be scaled up or down
        public SpriteEffects spriteEffects; // any sprite effects to be applied
    }
}
