/*
 * Holds one sprite layer's anim index, tint, alpha, flip and rotation, and draws it from a sprite
 * sheet. The Anim, source rectangle and origin are looked up on the first Draw and then cached,
 * and SetAnim clears that cache only when the index changes. An index of -1 means nothing is
 * drawn.
 */
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    // Nice structure for global as well as local graphics that can be easily updated
    public struct DynamicGraphic
    {
        private int animIndex;
        public Color color;
        public float alpha;
        public SpriteEffects flip;
        public float rotation;
        public float rotationSpeed;

        /// <summary>
        /// Cache filled lazily by Draw. Because this is a struct, the cache lands in whichever copy
        /// Draw is called on, and calling Draw on a copy leaves the original uncached.
        /// </summary>
        private Anim anim;
        private Rectangle rect;
        private Vector2 origin;

        public DynamicGraphic(int animIndex, float rotation, Color color)
        {
            this.animIndex = animIndex;
            this.rotation = rotation;
            this.color = color;

            rotationSpeed = 0;
            alpha = 1;
            flip = SpriteEffects.None;
            anim = null;
            rect = Rectangle.Empty;
            origin = Vector2.Zero;
        }

        // Color is multiplicative, zero colors are the same as black
        public void SetColor(Color color)
        {
            this.color = color;
        }

        public void SetAlpha(float alpha)
        {
            this.alpha = alpha;
        }

        public void SetFlip(SpriteEffects newFlip)
        {
            this.flip = newFlip;
        }

        public void SetAnim(int newAnimIndex)
        {
            if (animIndex != newAnimIndex)
            {
                this.animIndex = newAnimIndex;
                this.anim = null;
            }
        }

        public void SetRotation(float rotation)
        {
            this.rotation = rotation;
        }

        public int GetAnimIndex()
        {
            return animIndex;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 position, float scale)
        {
            if (animIndex == -1)
                return;

            if (anim == null)
            {
                anim = spritesheet.GetAnim(animIndex);
                rect = anim.GetRectangle();
                origin = anim.GetOrigin();
            }

            // Alpha scales every channel of the tint, so alpha .5 halves the colour as well as the
            // opacity.
            spriteBatch.Draw(spritesheet.Texture, position, rect, color * alpha, rotation,
                origin, scale, flip, 1);
        }
    }
}
