/*
 * A medium-sized text menu entry with rollover and select sounds. Its yellow background, text
 * colour and text size ease with the inherited highlight value before the base class draws the
 * label.
 */
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Solar2
{
    public class OptionsMiniMenuItem : MenuItem
    {
        public OptionsMiniMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text)
            : base(callback)
        {
            TextBox = new TextBox(font, text, MenuScreen.GetSize(FontSize.Medium));
            TextBox.SetOutline(1, MenuScreen.OutlineColor);
            base.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);
            base.SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {
            Color backColor = MenuScreen.SolarYellow;
            float backAlpha = 0;
            float backMaxAlpha = 0.4f;
            backAlpha = 0.1f;
            // Alpha is 0.1 plus up to 0.4 from highlight times alpha, so a fully highlighted,
            // fully visible item reaches 0.5. The base 0.1 is not faded by alpha.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, backColor * (backMaxAlpha * alpha * HighlightTransition.Value + backAlpha));

            TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, base.HighlightTransition.Value);
            TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), base.HighlightTransition.Value);

            base.Draw(spriteBatch, spriteSheet, alpha);
        }
    }
}
