/*
 * A compact menu entry with a medium-size label and a yellow box behind its hit area. Draw eases
 * the label's colour and scale by HighlightTransition and leaves drawing the text to the base
 * MenuItem.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class OptionsMiniMenuItem : MenuItem
    {
        public OptionsMiniMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text)
            : base(callback)
        {
            this.TextBox = new TextBox(font)
            {
                Text = text,
                ScaleVector = MenuScreen.GetSize(FontSize.Medium)
            };

            this.TextBox.SetOutline(1f, MenuScreen.OutlineColor);

            // Its Value drives both the box alpha and the label colour and scale lerps in Draw.
            this.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);

            this.SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float localAlpha)
        {
            // Draw the selection box
            Color boxColor = MenuScreen.SolarYellow;
            float colorMultiplied = 0f;
            float backgroundPercentage = 0.4f;

            colorMultiplied = 0.1f;
            
            // Here colorMultiplied sits inside the product, so alpha is 0.4 × (HighlightTransition
            // + 0.1): 0.04 unhighlighted, up to 0.44 fully highlighted.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, boxColor * (backgroundPercentage * (HighlightTransition.Value + colorMultiplied)) * localAlpha);

            TextBox.TextColor = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
            TextBox.ScaleVector = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), HighlightTransition.Value);
            
            base.Draw(spriteBatch, spriteSheet, localAlpha);
        }
    }
}
