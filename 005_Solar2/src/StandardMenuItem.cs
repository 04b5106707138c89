/*
 * Draws a menu item as a tinted box behind outlined text. An eased highlight value fades the box
 * between its resting and highlighted looks, and a selected flag switches the box to orange tones
 * and forces the selected text colour and size. The shorter constructors default to an empty
 * description and the Large font size.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class StandardMenuItem : MenuItem
    {
        FontSize fontSize;

        bool isSelected;

        public bool Special = false;

        /// <summary>
        /// Static, so it is shared by every item; it is set to quadEaseInOut by the first
        /// constructor call.
        /// </summary>
        static EaseFunction easeFunc;

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback,
            SpriteFont font, String text)
          : this(audioManager, callback, font, text, string.Empty)
        {
        }

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font,
         String text, String description)
          : this(audioManager, callback, font, text, description, FontSize.Large)
        {
        }

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font,
          String text, String description, FontSize fontSize)
          : base(callback)
        {
            Description = description;
            this.fontSize = fontSize;

            TextBox = new TextBox(font, text, MenuScreen.GetSize(fontSize));
            TextBox.SetOutline(1, MenuScreen.OutlineColor);

            if (easeFunc == null)
                easeFunc = Ease.quadEaseInOut;

            HighlightTransition = new EasedFloat(0.15f, easeFunc);

            SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public void SetSelected(bool isSelected)
        {
            this.isSelected = isSelected;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet, float alpha)
        {
            Color sBoxColor = MenuScreen.SolarYellow;
            float minAlpha = 0;
            float boostAlpha = 0.4f;

            minAlpha = 0.1f;

            // When selected, the box blends from MenuSelected toward SolarYellow by 0.3 to 0.6 as
            // the highlight rises, and its resting opacity goes up to 0.4.
            if (isSelected)
            {
                sBoxColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, 0.3f + .3f * HighlightTransition.Value);
                minAlpha = 0.4f;
                boostAlpha = 0.4f;
            }

            // Box opacity is alpha × (boostAlpha × highlight + minAlpha): 0.1 to 0.5 normally, and
            // 0.4 to 0.8 when selected.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea,
              sBoxColor * alpha * (boostAlpha * HighlightTransition.Value + minAlpha));

            Color startColor = (!Special) ? MenuScreen.MenuBasic :
              MenuScreen.MenuHeader;
            Color endColor = (!Special) ? MenuScreen.MenuBasic :
              MenuScreen.MenuHeader;

            TextBox.Color = Color.Lerp(startColor, endColor,
              HighlightTransition.Value);

            TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize(fontSize),
              MenuScreen.GetSizeHighlight(fontSize), HighlightTransition.Value);

            // Selection overrides the eased colour and scale worked out above.
            if (isSelected)
            {
                TextBox.Color = MenuScreen.MenuSelected;
                TextBox.Scale = MenuScreen.GetSizeHighlight(fontSize);
            }

            // Applies the current alignment again after the scale has been changed.
            TextBox.SetAlign(TextBox.Align);

            base.Draw(spriteBatch, spriteSheet, alpha);
        }
    }
}
