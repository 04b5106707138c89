/*
 * A menu row that pairs a label with a grey, right-aligned instruction text, drawn over a yellow
 * background that brightens as the row is highlighted. The constructor builds both text boxes.
 * ControlHitArea must run after Position is set, because it measures both boxes at that position
 * to build the area that Draw fills. Each Draw eases the label's colour and scale by the inherited
 * highlight value before the base class draws the label.
 */
using System.Linq;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ControlMenuItem : MenuItem
    {
        private TextBox instructionBox;

        public ControlMenuItem(MenuItemSelected callback, SpriteFont font, string text, string instructionsText)
            : base(callback)
        {
            TextBox = new TextBox(font, text, MenuScreen.GetSize(FontSize.Medium));
            TextBox.SetOutline(1, MenuScreen.OutlineColor);
            base.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);

            // The box is right-aligned and shifted 10 pixels left, and its grey colour stays fixed
            // instead of following the highlight.
            instructionBox = new TextBox(font, instructionsText, MenuScreen.GetSize(FontSize.Medium), 0, TextBoxAlign.Right);
            instructionBox.Position = new Vector2(-10, 0);
            instructionBox.Color = new Color(160, 160, 160);
            instructionBox.SetOutline(1, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Unites both text rectangles moved to Position, then grows the result outward by each
        /// buffer. For example, a union of (100,200,300,40) with buffers 10,10,5,5 gives
        /// (90,195,320,50).
        /// </summary>
        public void ControlHitArea(int bufferLeft, int bufferRight, int bufferUp, int bufferDown)
        {
            Rectangle firstRec = TextBox.BoundingRectangle();
            firstRec.X += (int)Position.X;
            firstRec.Y += (int)Position.Y;

            Rectangle secondRec = instructionBox.BoundingRectangle();
            secondRec.X += (int)Position.X;
            secondRec.Y += (int)Position.Y;

            Rectangle total;
            Rectangle.Union(ref firstRec, ref secondRec, out total);

            HitArea = total;
            HitArea.X -= bufferLeft;
            HitArea.Y -= bufferUp;
            HitArea.Width += bufferLeft + bufferRight;
            HitArea.Height += bufferUp + bufferDown;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float localAlpha)
        {
            Color backColor = MenuScreen.SolarYellow;
            float backAlpha = 0.1f;
            float maxAlpha = 0.3f;
            backAlpha = 0.1f;
            // Background alpha runs from 0.1 when not highlighted to 0.4 when fully highlighted,
            // then scales by localAlpha.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, backColor * (maxAlpha * base.HighlightTransition.Value + backAlpha) * localAlpha);

            TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, base.HighlightTransition.Value);
            TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), base.HighlightTransition.Value);
            
            base.Draw(spriteBatch, spriteSheet, localAlpha);
            // Drawn relative to the item's Position, after the label.
            instructionBox.Draw(spriteBatch, Position, localAlpha);
        }
    }
}
