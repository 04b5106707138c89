/*
 * A menu row that pairs a left-aligned label with a grey, right-aligned instruction text and draws
 * a yellow box behind both. The constructor builds the two text boxes. ControlHitArea has to be
 * called once Position is set, because it measures both boxes at that position and stores their
 * padded union in HitArea. Draw fills HitArea, eases the label's colour and scale by
 * HighlightTransition, then draws the label through the base class and the instruction box at
 * Position.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ControlMenuItem : MenuItem
    {
        /// <summary>
        /// Drawn with the item's Position passed in, so its own Position of (-5, 0) is a small
        /// nudge to the left of that origin.
        /// </summary>
        private TextBox instructionBox;

        public ControlMenuItem(MenuItemSelected callback, SpriteFont font, string text, string instructionsText)
            : base(callback)
        {
            this.TextBox = new TextBox(font)
            {
                Text = text,
                ScaleVector = MenuScreen.GetSize(FontSize.Medium),
                TextAlign = Align.CenterLeft
            };

            this.TextBox.SetOutline(1f, MenuScreen.OutlineColor);

            this.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);

            this.instructionBox = new TextBox(font)
            {
                Text = instructionsText,
                Position = new Vector2(-5, 0),
                TextColor = new Color(160, 160, 160),
                TextAlign = Align.CenterRight,
                ScaleVector = MenuScreen.GetSize(FontSize.Medium)
            };

            this.instructionBox.SetOutline(1f, MenuScreen.OutlineColor);
        }

        public void ControlHitArea(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            // Both text rectangles are measured in box-local coordinates, so each is shifted by
            // the item's Position before the two are merged. Example: bufferLeft 10 and
            // bufferRight 5 move HitArea.X left by 10 and widen it by 15.
            Rectangle rect1 = this.TextBox.DerivedTextRectangle();
            rect1.X += (int)this.Position.X;
            rect1.Y += (int)this.Position.Y;
            Rectangle rect2 = this.instructionBox.DerivedTextRectangle();
            rect2.X += (int)this.Position.X;
            rect2.Y += (int)this.Position.Y;

            Rectangle.Union(ref rect1, ref rect2, out this.HitArea);
            this.HitArea.X -= bufferLeft;
            this.HitArea.Y -= bufferUp;
            this.HitArea.Width += bufferLeft + bufferRight;
            this.HitArea.Height += bufferUp + bufferDown;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float localAlpha)
        {
            // Draw the selection box
            Color boxColor = MenuScreen.SolarYellow;
            float colorMultiplied = 0.2f;
            float backgroundPercentage = 0.3f;

            colorMultiplied = 0.2f;

            // Box alpha is 0.3 × HighlightTransition + 0.2, so it runs from 0.2 unhighlighted to
            // 0.5 fully highlighted, then is scaled by localAlpha.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, boxColor * (backgroundPercentage * HighlightTransition.Value + colorMultiplied) * localAlpha);

            TextBox.TextColor = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
            TextBox.ScaleVector = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), HighlightTransition.Value);

            base.Draw(spriteBatch, spriteSheet, localAlpha);

            instructionBox.Draw(spriteBatch, localAlpha, Position);
        }
    }
}
