/*
 * A general menu entry whose look reflects three states: disabled, selected and highlighted. The
 * constructors chain down to the full one, filling in an empty description and the large font
 * size. Draw picks a box colour and alpha by state, with disabled taking priority over selected.
 * It then eases the label's scale by HighlightTransition, applies the state colours and hands the
 * text to the base MenuItem.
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
    public class StandardMenuItem : MenuItem
    {
        /// <summary>
        /// Set only through SetSelected, and ignored by Draw while IsDisabled is true.
        /// </summary>
        bool isSelected = false;
        /// <summary>
        /// When true, the label uses MenuScreen.MenuHeader instead of MenuBasic.
        /// </summary>
        public bool Special = false;
        public bool IsDisabled = false;

        /// <summary>
        /// Kept so that Draw can lerp between the normal and highlighted sizes of the same font
        /// size.
        /// </summary>
        FontSize fontSize;

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text)
            : this(audioManager, callback, font, text, "")
        {  }

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text, string description)
            : this(audioManager, callback, font, text, description, FontSize.Large)
        { }

        public StandardMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string text, string description, FontSize fontSize)
            : base(callback)
        {
            this.Description = description;
            this.fontSize = fontSize;

            this.TextBox = new TextBox(font)
            {
                Text = text,
                ScaleVector = MenuScreen.GetSize(fontSize)
            };

            this.TextBox.SetOutline(1f, MenuScreen.OutlineColor);

            this.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);

            this.SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public void SetSelected(bool isSelected)
        {
            this.isSelected = isSelected;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float localAlpha)
        {
            // Draw the selection box
            Color boxColor = MenuScreen.SolarYellow;
            float colorMultiplied = 0f;
            float backgroundPercentage = 0.4f;

            colorMultiplied = 0.1f;

            // Check if we're disabled FIRST, since if we are, it gets a special
            // color regardless of selection status
            if (IsDisabled)
            {
                boxColor = MenuScreen.DisabledBackground;
                colorMultiplied = 0.0f;
                backgroundPercentage = 0.4f;
            }
            else if (isSelected)
            {
                boxColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, (0.3f + 0.3f * HighlightTransition.Value));
                colorMultiplied = 0.4f;
                backgroundPercentage = 0.4f;
            }

            // Alpha factor: 0.1 to 0.5 with HighlightTransition normally, 0.4 to 0.8 when
            // selected, and 0 to 0.4 when disabled.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, boxColor * (backgroundPercentage * HighlightTransition.Value + colorMultiplied) * localAlpha);

            // Pick the base color, depending on if we're special or not
            Color baseColor = (this.Special ? MenuScreen.MenuHeader : MenuScreen.MenuBasic);
            Color highlightColor = (this.Special ? MenuScreen.MenuHeader : MenuScreen.MenuBasic);

            TextBox.TextColor = Color.Lerp(baseColor, highlightColor, HighlightTransition.Value);
            TextBox.ScaleVector = Vector2.Lerp(MenuScreen.GetSize(fontSize), MenuScreen.GetSizeHighlight(fontSize), HighlightTransition.Value);

            // Disabled changes only the colour and keeps the eased scale. Selected fixes both the
            // colour and the scale at the highlight size.
            if (IsDisabled)
            {
                TextBox.TextColor = MenuScreen.DisabledText;
            }
            else if (isSelected)
            {
                TextBox.TextColor = MenuScreen.MenuSelected;
                TextBox.ScaleVector = MenuScreen.GetSizeHighlight(fontSize);
            }

            // Reapplies the box's current alignment after the scale has changed during this draw.
            TextBox.SetAlign(TextBox.TextAlign);

            base.Draw(spriteBatch, spriteSheet, localAlpha);
        }
    }
}
