/*
 * Draws a horizontal bar as two sprite-sheet frames: a light-grey back frame, then a front frame
 * cropped to the current fraction. Callers set the fraction through InitProgress or
 * UpdateProgress, must call Update every frame so the eased values advance, and must draw with the
 * overload that takes a position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ProgressBar : IDrawableObject
    {
        bool isComposition = false;

        /// <summary>
        /// Holds the bar's fraction; both setters clamp it to 0..1 before storing it.
        /// </summary>
        DynamicEasedFloat progressEase = new DynamicEasedFloat(8);
        DynamicEasedFloat rightProgressEase = new DynamicEasedFloat(8);

        Color barColor = Color.White;

        public ProgressBar(bool isComposition, Color barColor)
        {
            this.isComposition = isComposition;
            this.barColor = barColor;
            progressEase.AbsoluteValue = 0;
            rightProgressEase.AbsoluteValue = 0;
        }

        public void InitProgress(float ratio)
        {
            // Writes AbsoluteValue rather than Value; UpdateProgress below writes Value instead. A
            // ratio of 1.3 is stored as 1 and -0.2 as 0.
            progressEase.AbsoluteValue = MathHelper.Clamp(ratio, 0, 1);
        }

        public void UpdateProgress(float ratio)
        {
            progressEase.Value = MathHelper.Clamp(ratio, 0, 1);
        }

        public void Update(float elapsed)
        {
            progressEase.Update(elapsed);
            rightProgressEase.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            throw new NotImplementedException("Can't call this in progress bar, needs position");
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 localPosition, float localScale, float localAlpha)
        {
            Anim progressBack = spriteSheet.GetAnim(26);
            Anim progressFront = spriteSheet.GetAnim(27);

            spriteBatch.Draw(spriteSheet.Texture, localPosition, progressBack.GetRectangle(), Color.LightGray * localAlpha, 0, Vector2.Zero, localScale, SpriteEffects.None, 1);

            Rectangle displayFront = progressFront.GetRectangle();
            // Crops the front frame to the fraction times 100 source pixels. For example, a value
            // of 0.456 gives Math.Round(45.6) = 46 pixels, and the clamp keeps the width within
            // 0..100.
            displayFront.Width = (int)Math.Round(progressEase.Value * 100f);
            spriteBatch.Draw(spriteSheet.Texture, localPosition, displayFront, barColor * localAlpha, 0, Vector2.Zero, localScale, SpriteEffects.None, 1);
        }
    }
}
