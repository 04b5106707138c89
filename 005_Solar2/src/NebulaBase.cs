/*
 * Draws a nebula backdrop by sampling a 2048-pixel texture that wraps in both directions and
 * stretching the sample over a large area of world space, so the pattern stays fixed to the world
 * while the camera moves. Draw makes two passes. Before each pass it calls SetValues and SetOffset
 * to fill the shared sampling fields. Droop, VectorToSamplePos and DrawNebula then read those
 * fields. Droop splits the sample rectangle at the texture's right and bottom edges into up to
 * four source rectangles, and one eased value fades the whole nebula toward black.
 */
using System;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class NebulaBase : IDrawableObject
    {
        /// <summary>
        /// Draw checks this after the fade test; when it is false, neither pass is drawn.
        /// </summary>
        public static bool DebugDrawNebulas = true;

        public World world;
        private Texture2D nebulaTexture;
        /// <summary>
        /// Draw reads this fade level. Below 0.01 nothing is drawn; otherwise it scales the detail
        /// layer's alpha and goes to the effect as FadeFactor. The constructor sets it straight to
        /// 1, so a new nebula starts fully visible.
        /// </summary>
        private EasedFloat blackFade = new EasedFloat(5f, Ease.quadEaseInOut);

        /// <summary>
        /// Wrap addressing on every axis lets the source rectangles treat the texture as tileable,
        /// with linear filtering between texels.
        /// </summary>
        private SamplerState wrapSamplerState;
        private Color nebulaDrawColor = Color.White;

        private const int textureSize = 2048; //The size of the nebula texture itself.

        //Parameters used to determine texeture sampling.
        private int sampleSize; //The size of the area sampled from the texture (not the area in world space, just the sample size).
        private int sizeRequired; //The area the sample should fill in world space. Larger values will give larger scaling factors, and thus smoothing issues.
        private int sampleOffsetX; //The readout of area in the nebula texture.
        private int sampleOffsetY;
        /// <summary>
        /// SetValues derives this as sizeRequired / sampleSize. For the detail pass that is 6144 /
        /// 1720, about 3.57 world units per texel; for the second pass it is 6144 / 252, about
        /// 24.4.
        /// </summary>
        private float scaleUp; //Scaling factor to make sampleSize fit sizeRequired.
        /// <summary>
        /// DrawNebula multiplies the draw color by this. Draw sets it to 0.95 times the fade before
        /// the first pass and leaves it at that value for the second.
        /// </summary>
        private float alphaFactor = 1f;

        /// <summary>
        /// These are per-instance starting points in the texture for the two passes. The
        /// constructor picks them once, from 0 to 599 for the detail pass and 0 to 1799 for the
        /// other, so different instances show different regions.
        /// </summary>
        private int detailSampleOffsetX;
        private int detailSampleOffsetY;
        private int nebulaSampleOffsetX;
        private int nebulaSampleOffsetY;

        public NebulaBase(World world)
        {
            this.world = world;
            // The texture is taken from world.epsilon and shared rather than loaded here.
            nebulaTexture = world.epsilon.neublaTexture;
            blackFade.AbsoluteValue = 1f;

            detailSampleOffsetX = Funk.R.Next(0, 600);
            detailSampleOffsetY = Funk.R.Next(0, 600);
            nebulaSampleOffsetX = Funk.R.Next(0, 1800);
            nebulaSampleOffsetY = Funk.R.Next(0, 1800);

            wrapSamplerState = new SamplerState()
            {
                AddressU = TextureAddressMode.Wrap,
                AddressV = TextureAddressMode.Wrap,
                AddressW = TextureAddressMode.Wrap,
                Filter = TextureFilter.Linear
            };
        }

        /// <summary>
        /// Sets parameters for sampling and drawing.
        /// </summary>
        public void SetValues(int sizeRequired, int sampleSize)
        {
            // Droop, VectorToSamplePos and DrawNebula all read scaleUp and sampleSize, so this
            // must run before them. Draw calls it again for each pass because the passes use
            // different sample sizes.
            this.sampleSize = sampleSize;
            this.sizeRequired = sizeRequired;
            scaleUp = (float)sizeRequired / (float)sampleSize;
        }

        public void SetOffset(int offsetX, int offsetY)
        {
            this.sampleOffsetX = offsetX;
            this.sampleOffsetY = offsetY;
        }

        /// <summary>
        /// Shifts the nebula towards being black.
        /// </summary>
        public void SetFadeOut(float fadeOutTime)
        {
            // Assigns the transition time and a target Value of 0. Once blackFade.Value reads
            // under 0.01, Draw skips both passes.
            blackFade.TransitionTime = fadeOutTime;
            blackFade.Value = 0f;
        }

        /// <summary>
        /// Shifts the niebula towards being unifectd black.
        /// </summary>
        public void SetFadeIn(float fadeInTime)
        {
            blackFade.TransitionTime = fadeInTime;
            blackFade.Value = 1f;
        }

        /// <summary>
        /// Passed in the nebula fade, and uses that as such.
        /// </summary>
        public void SetAbsoluteFade(float fade)
        {
            // Writes AbsoluteValue, as the constructor does for its starting value of 1, instead
            // of setting Value with a transition time.
            blackFade.AbsoluteValue = fade;
        }

        public void Update(float elapsed)
        {
            // This is the only place blackFade receives elapsed time.
            blackFade.Update(elapsed);
        }

        /// <summary>
        /// Returns the sample position that ia world position is mapped to.
        /// The texture is infinite in either dimension, the sample position will always loop around.
        /// </summary>
        public void VectorToSamplePos(Vector2 pos, out int sampleX, out int sampleY)
        {
            // Example with scaleUp 2 and sampleOffsetX 10: pos.X of -35 gives -17.5 and a Ceiling
            // of -17. Adding 10 gives -7, and -7 % 2048 stays -7, which the next lines turn into
            // 2041.
            sampleX = ((int)(Math.Ceiling((double)(pos.X / scaleUp))) + sampleOffsetX) % textureSize;
            sampleY = ((int)(Math.Ceiling((double)(pos.Y / scaleUp))) + sampleOffsetY) % textureSize;
            // In C#, % keeps the sign of the dividend, so negative world positions leave negative
            // remainders; adding textureSize brings them into 0 to 2047.
            if (sampleX < 0) sampleX = textureSize + sampleX;
            if (sampleY < 0) sampleY = textureSize + sampleY;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // All work is skipped while the nebula is faded almost fully to black.
            if (blackFade.Value < 0.01f)
                return;
            
            if (!DebugDrawNebulas)
                return;

            // DrawNebula reads this shared color, so it is set separately for each pass.
            nebulaDrawColor = new Color(255, 220, 255);
            // First pass, drawn in camera space with additive blending: 1720 texels spread over
            // 6144 world units.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, wrapSamplerState, null, null, null, world.Camera.GetCameraMatrix());
            alphaFactor = 0.95f * blackFade.Value;
            SetValues(3072 * 2, 1720);
            SetOffset(detailSampleOffsetX, detailSampleOffsetY);
            Droop(spriteBatch, null);
            spriteBatch.End();

            // The second pass needs the effect; without it only the detail layer is drawn.
            if (world.epsilon.nebulaEffect == null)
                return;

            // Here the fade reaches the shader as FadeFactor, while the draw color still carries
            // the alphaFactor set for the first pass.
            world.epsilon.nebulaEffect.Parameters["FadeFactor"].SetValue(blackFade.Value); 
            world.epsilon.nebulaEffect.Parameters["alphaFactor"].SetValue(0.95f);
            nebulaDrawColor = new Color(255, 140, 255);
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, wrapSamplerState, null, null, world.epsilon.nebulaEffect, world.Camera.GetCameraMatrix());
            // Far fewer texels cover the same area, about 24.4 world units each, so linear
            // filtering turns them into broad soft shapes.
            SetValues(3072 * 2, 252);
            SetOffset(nebulaSampleOffsetX, nebulaSampleOffsetY);
            Droop(spriteBatch, null);
            spriteBatch.End();
        }

        /// <summary>
        /// Creates up to four draws of the texture, wrapping around its edges.
        /// </summary>
        public void Droop(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            int corner_x, corner_y;

            Vector2 topLeft = world.Camera.CameraTopLeft();

            // adjustX lies in (0, 1]. Subtracting adjustFactor places the sprite at (Ceiling(x /
            // scaleUp) - 1) * scaleUp, a whole-texel position, so each texel keeps a fixed world
            // location. Example with scaleUp 2 and x 10.6: 5.3 - 6 + 1 = 0.3, the adjustment is
            // 0.6, and the draw lands at 10.0.
            float adjustX = topLeft.X / scaleUp - (float)Math.Ceiling(topLeft.X / scaleUp) + 1f;
            float adjustY = topLeft.Y / scaleUp - (float)Math.Ceiling(topLeft.Y / scaleUp) + 1f;

            Vector2 adjustFactor = new Vector2(adjustX * scaleUp, adjustY * scaleUp);

            // corner_x and corner_y are the texel at the camera's top-left, the origin of the
            // sample rectangle.
            VectorToSamplePos(topLeft, out corner_x, out corner_y);

            //First, we take care of the offset texture. We have two cases, when we need to expand in two directions, and when offset texture is in one.
            if ((corner_x + sampleSize > textureSize) && (corner_y + sampleSize > textureSize))
            {
                // Both edges are crossed, so four pieces are drawn. Example: corner_x 1900 with
                // sampleSize 252 gives 2152 - 2048 = 104 texels past the edge. The first piece is
                // 148 wide, and the pieces to its right start 148 * scaleUp world units over,
                // where VectorToSamplePos wraps back to column 0.
                int xPass = (corner_x + sampleSize) - textureSize;
                int yPass = (corner_y + sampleSize) - textureSize;

                Vector2 shiftX = new Vector2((sampleSize - xPass) * scaleUp, 0f);
                Vector2 shiftY = new Vector2(0f, (sampleSize - yPass) * scaleUp);
                Vector2 shiftXY = shiftX + shiftY;

                int shiftX_x, shiftX_y;
                VectorToSamplePos(topLeft + shiftX, out shiftX_x, out shiftX_y);

                int shiftY_x, shiftY_y;
                VectorToSamplePos(topLeft + shiftY, out shiftY_x, out shiftY_y);

                int shiftXY_x, shiftXY_y;
                VectorToSamplePos(topLeft + shiftXY, out shiftXY_x, out shiftXY_y);

                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, corner_x, corner_y, sampleSize - xPass, sampleSize - yPass);
                DrawNebula(spriteBatch, topLeft, adjustFactor, shiftX, shiftX_x, shiftX_y, xPass, sampleSize - yPass);
                DrawNebula(spriteBatch, topLeft, adjustFactor, shiftY, shiftY_x, shiftY_y, sampleSize - xPass, yPass);
                DrawNebula(spriteBatch, topLeft, adjustFactor, shiftXY, shiftXY_x, shiftXY_y, xPass, yPass);
            }
            else if (corner_x + sampleSize > textureSize)
            {
                // Only the right edge is crossed, so two pieces are drawn side by side, each the
                // full sample height.
                int pass = (corner_x + sampleSize) - textureSize;
                Vector2 shift = new Vector2((sampleSize - pass) * scaleUp, 0f);
                int shiftPos_x, shiftPos_y;
                VectorToSamplePos(topLeft + shift, out shiftPos_x, out shiftPos_y);

                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, corner_x, corner_y, sampleSize - pass, sampleSize);
                DrawNebula(spriteBatch, topLeft, adjustFactor, shift, shiftPos_x, shiftPos_y, pass, sampleSize);
            }
            else if (corner_y + sampleSize > textureSize)
            {
                // Only the bottom edge is crossed, so two pieces are stacked, each the full sample
                // width.
                int pass = (corner_y + sampleSize) - textureSize;
                Vector2 shift = new Vector2(0f, (sampleSize - pass) * scaleUp);
                int shiftPos_x, shiftPos_y;
                VectorToSamplePos(topLeft + shift, out shiftPos_x, out shiftPos_y);

                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, corner_x, corner_y, sampleSize, sampleSize - pass);
                DrawNebula(spriteBatch, topLeft, adjustFactor, shift, shiftPos_x, shiftPos_y, sampleSize, pass);
            }
            else
            {
                // The sample lies wholly inside the texture, so a single draw covers it.
                DrawNebula(spriteBatch, topLeft, adjustFactor, Vector2.Zero, corner_x, corner_y, sampleSize, sampleSize);
            }
        }

        /// <summary>
        /// Draws one source rectangle scaled by scaleUp. It is placed at the snapped top-left plus
        /// the piece's offset, with zero origin, no rotation and layer depth 1, tinted by
        /// nebulaDrawColor times alphaFactor.
        /// </summary>
        public void DrawNebula(SpriteBatch spriteBatch, Vector2 topLeft, Vector2 adjustFactor, Vector2 positionOffset, int sampleX, int sampleY, int sampleWidth, int sampleHeight)
        {
            spriteBatch.Draw(nebulaTexture,
                                topLeft + positionOffset - adjustFactor,
                                new Rectangle(sampleX, sampleY, sampleWidth, sampleHeight),
                                nebulaDrawColor * alphaFactor,
                                0f,
                                Vector2.Zero,
                                scaleUp,
                                SpriteEffects.None,
                                1f);
        }
    }
}
