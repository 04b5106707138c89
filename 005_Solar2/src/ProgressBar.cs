/*
 * Draws a horizontal bar as a background sprite with a fill sprite cropped to the current ratio,
 * easing the fill toward each new ratio. Callers set the target with UpdateProgress, advance it
 * with Update each frame, and draw it with the overload that takes a position.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;
#endregion

namespace Solar2 
{
    /// <summary>
    /// Represents a progress bar on-screen.
    /// </summary>
    public class ProgressBar : IDrawableObject
    {
        #region Fields

        /// <summary>
        /// Fill ratio. InitProgress sets it at once, while UpdateProgress sets the value it eases
        /// toward.
        /// </summary>
        DynamicEasedFloat progressEase = new DynamicEasedFloat(8);
        DynamicEasedFloat rightProgressEase = new DynamicEasedFloat(8);

        bool isComposition;

        Color barColor = Color.White;

        #endregion

        #region Initialization
        public ProgressBar(bool isComposition, Color barColor)
        {
            this.isComposition = isComposition;
            this.barColor = barColor;

            // Both eases start at zero, so a new bar draws empty.
            this.progressEase.AbsoluteValue = 0.0f;
            this.rightProgressEase.AbsoluteValue = 0.0f;
        }
        /// <summary>
        /// Sets the fill at once, without easing, clamped to 0..1; for example, 1.5 becomes 1.
        /// </summary>
        public void InitProgress(float ratio)
        {
            this.progressEase.AbsoluteValue = MathHelper.Clamp(ratio, 0.0f, 1.0f);
        }

        /// <summary>
        /// Sets the eased target, clamped, so callers may pass ratios below 0 or above 1.
        /// </summary>
        public void UpdateProgress(float ratio)
        {
            progressEase.Value = MathHelper.Clamp(ratio, 0, 1);
        }

        public void Update(float elapsed)
        {
            progressEase.Update(elapsed);
            rightProgressEase.Update(elapsed);
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the progress bar.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            throw new NotImplementedException("Can't call this in progress bar, needs position");
        }

        /// <summary>
        /// The background is tinted light gray and the fill with barColor, both multiplied by
        /// localAlpha. Both sprites share the same position and scale.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 localPosition, float localScale, float localAlpha)
        {
            var back = spriteSheet.GetAnim(26);
            var inBar = spriteSheet.GetAnim(27);

            spriteBatch.Draw(spriteSheet.Texture, localPosition, back.GetRectangle(), Color.LightGray * localAlpha, 
                0, Vector2.Zero, localScale, SpriteEffects.None, 1);

            //draw bar in
            Rectangle toDraw = inBar.GetRectangle();
            // The fill's source width is the ratio times 100, rounded; for example, 0.456 gives
            // 46. The rectangle's origin and height are kept.
            toDraw.Width = (int)Math.Round(progressEase.Value * 100);
            spriteBatch.Draw(spriteSheet.Texture, localPosition, toDraw, barColor * localAlpha, 0, Vector2.Zero,
                localScale, SpriteEffects.None, 1);
        }
        #endregion
    }


}
