/*
 * Groups the draw settings of one graphic: its Anim, relative position, tint, rotation, scale and
 * sprite effects; as a struct, it is copied on assignment.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    public struct QuadrantGraphic
    {
        public Anim anim;
        public Vector2 relativePosition;
        public Color color;
        public float rotation;
        public float scale;
        public SpriteEffects spriteEffects;
    }
}
