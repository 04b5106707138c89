/*
 * Draws a single stack entry: a faint panel, an optional icon and two text lines. Activate resets
 * the entry for reuse, and its alpha rises from 0 toward 1. While it is timed, Update counts time,
 * starts the fade-out one second before the end, and returns the entry to its RightInterface once
 * it is almost invisible. Update also receives the slot position and eases the entry toward it,
 * and Draw uses that eased position.
 */
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class RightPopup : IDrawableObject
    {
        RightInterface manager;
        /// <summary>
        /// An index of -1 means no icon; Draw then uses the narrower panel.
        /// </summary>
        int iconIndex = -1;

        SpriteFont font;

        public TextBox OverBox, UnderBox;

        Color color;

        float time = 0;
        float totalTime = 0;

        EasedFloat alpha = new EasedFloat(1, Ease.quadEaseInOut);
        DynamicEasedVector localPosition = new DynamicEasedVector(15);

        Color solarYellow = MenuScreen.SolarYellow;

        bool fadingOut = false;

        public RightPopup(RightInterface manager, SpriteFont font)
        {
            this.manager = manager;
            this.font = font;
            // One second of transition, which matches the one-second lead that Update gives before
            // totalTime expires.
            alpha.TransitionTime = 1;

            OverBox = new TextBox(font) { Position = new Vector2(70, 10), ScaleVector = new Vector2(0.8f, 1), Width = 280, TextAlign = Align.Left };
            UnderBox = new TextBox(font) { Position = new Vector2(70, 36), ScaleVector = new Vector2(0.8f, 1), Width = 280, TextAlign = Align.Left };
        }

        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime)
        {
            Activate(iconIndex, overMessage, underMessage, totalTime, Color.White, Color.White);
        }

        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime, Color underTextColor, Color backgroundColor)
        {
            this.totalTime = totalTime;
            this.iconIndex = iconIndex;
            time = 0;
            color = backgroundColor;
            OverBox.SetText(overMessage);
            UnderBox.SetText(underMessage);
            OverBox.TextColor = solarYellow;
            UnderBox.TextColor = underTextColor;

            // The alpha is forced to 0 and then aimed at 1, so a reused entry fades in rather than
            // keeping its previous opacity.
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;
            fadingOut = false;
        }

        public void BeginFadeOut()
        {
            fadingOut = true;
            alpha.Value = 0;
        }

        public void Update(float elapsed, Vector2 pos)
        {
            localPosition.Value = pos;
            alpha.Update(elapsed);
            localPosition.Update(elapsed);

            if (totalTime > 0)
            {
                time += elapsed;
                // For a totalTime of 10, the fade starts once time passes 9. The fadingOut flag
                // stops BeginFadeOut from firing again on later frames.
                if (time > totalTime - 1 && fadingOut == false)
                    BeginFadeOut();
            }

            // Only an entry that is fading out gets removed, so an entry whose alpha rises through
            // low values while fading in is kept.
            if (fadingOut && alpha.Value < 0.01f)
                manager.RemoveInstantPopup(this);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            Vector2 pos = localPosition.Value;
            // Truncates the eased position to whole units so that the panel and the text land on
            // integer coordinates.
            pos.X = (int)pos.X;
            pos.Y = (int)pos.Y;
            if (iconIndex != -1)
            {
                spriteBatch.Draw(PowerMain.BlankTexture, new Rectangle((int)pos.X, (int)pos.Y, 360, 64), Color.White * alpha.Value * 0.1f);

                Anim anim = spritesheet.GetAnim(iconIndex);
                spriteBatch.Draw(anim.SpriteSheet.Texture, pos, anim.GetRectangle(), Color.White * alpha.Value, 0, anim.GetOrigin(), 1, SpriteEffects.None, 1);
            }
            else
            {
                // Without an icon the panel starts 80 units in and is 280 wide. It ends at the
                // same right edge, 360, as the full panel.
                spriteBatch.Draw(PowerMain.BlankTexture, new Rectangle((int)pos.X + 80, (int)pos.Y, 280, 64), Color.White * alpha.Value * 0.1f);
            }
            OverBox.SetAlign();
            UnderBox.SetAlign();
            OverBox.Draw(spriteBatch, alpha.Value, pos);
            UnderBox.Draw(spriteBatch, alpha.Value, pos);
        }
    }
}
