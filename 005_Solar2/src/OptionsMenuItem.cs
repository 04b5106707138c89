/*
 * An options row showing a large label and a right-aligned value, working either as a cycling list
 * of strings or as a numeric slider. The public list constructor stores the strings, the start
 * index and the change callback. The slider constructor builds a SliderBox and narrows the value
 * text. Both run the private constructor, which creates the label, the value box, the highlight
 * easing and the sounds. The mode depends only on whether slider is null: the plain step methods
 * act on lists, while the Down variants and mouse input act on the slider. Draw refreshes the
 * value text from the active source each frame and layers selected and disabled styling over the
 * highlight easing.
 */
using System;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Solar2
{
    public class OptionsMenuItem : MenuItem
    {
        /// <summary>
        /// When true, the four step methods and SliderMouseInput return at once, and Draw shows the
        /// row in disabled colours.
        /// </summary>
        public bool IsDisabled = false;
        public string DisabledMessage;
        public const int OptionsWidth = 700;

        /// <summary>
        /// Set through SetSelected. When true, Draw uses the selected colours and the full
        /// highlight size instead of the eased values.
        /// </summary>
        public bool isSelected;
        private TextBox settingBox;
        private SliderBox slider;
        private SelectedOptionChanged selectionCallback;
        /// <summary>
        /// Set only in list mode. Draw indexes it with currentSelection, so it must be non-empty
        /// there.
        /// </summary>
        private string[] selections;
        private int currentSelection;

        public int CurrentSelected
        {
            get
            {
                return currentSelection;
            }
        }

        public float CurrentSliderValue
        {
            get
            {
                return slider.CurrentValue;
            }
        }

        public string[] Selections
        {
            get
            {
                return selections;
            }
        }

        public SelectedOptionChanged SelectionCallback
        {
            get
            {
                return selectionCallback;
            }
        }

        /// <summary>
        /// List mode. currentSelection should be a valid index into selections, because Draw reads
        /// selections[currentSelection] directly.
        /// </summary>
        public OptionsMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText, string descriptionText, SelectedOptionChanged selectionCallback, string[] selections, int currentSelection)
            : this(audioManager, callback, font, optionText)
        {
            this.selectionCallback = selectionCallback;
            this.selections = selections;
            this.currentSelection = currentSelection;
            base.Description = descriptionText;
        }

        /// <summary>
        /// Slider mode: there is no select callback and no string list. The 200 pixel slider width
        /// matches the 200 used to size the fill bar in Draw.
        /// </summary>
        public OptionsMenuItem(AudioManager audioManager, SpriteFont font, string optionText, string descriptionText, SliderRatioCallback sliderCallback,
            float sliderInitialValue, float sliderMin, float sliderMax, float sliderStep, int digits)
            : this(audioManager, null, font, optionText)
        {
            slider = new SliderBox(Vector2.Zero, 200, 20, sliderCallback, sliderInitialValue, sliderMin, sliderMax, sliderStep, digits);
            settingBox.TextBoxWidth = 490;
            settingBox.SetAlign(TextBoxAlign.Right);
            base.Description = descriptionText;
        }

        /// <summary>
        /// Shared setup. The value box starts with no text because Draw sets it every frame.
        /// </summary>
        private OptionsMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText)
            : base(callback)
        {
            TextBox = new TextBox(font, optionText, MenuScreen.GetSize(FontSize.Large), OptionsWidth);
            TextBox.SetOutline(1, MenuScreen.OutlineColor);
            base.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);
            settingBox = new TextBox(font, null, MenuScreen.GetSize(FontSize.Medium), OptionsWidth, TextBoxAlign.Right);
            settingBox.Color = MenuScreen.MenuBasic;
            settingBox.SetOutline(1, MenuScreen.OutlineColor);

            base.SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        /// <summary>
        /// Sets the index directly, without calling selectionCallback or playing a sound.
        /// </summary>
        public void SetSelectedSelection(int newSelected)
        {
            currentSelection = newSelected;
        }

        /// <summary>
        /// Needs slider mode, because only the slider constructor creates slider.
        /// </summary>
        public void SetSliderValue(float newValue)
        {
            slider.CurrentValue = newValue;
        }

        /// <summary>
        /// Call this after Position is set: it places the slider 500 pixels to the right of the
        /// row. In list mode it does nothing.
        /// </summary>
        public void SetSlider()
        {
            if (slider != null)
            {
                slider.SetPosition(this.Position + new Vector2(500, 0));
                slider.HitAreaOnSliderWidth(0);
            }
        }

        /// <summary>
        /// Steps a list back one entry, wrapping from the first entry to the last; with 3 entries,
        /// 0 becomes 2. It then reports the new index and plays the select sound. Slider rows are
        /// ignored here.
        /// </summary>
        public void InputStepLeft()
        {
            if (IsDisabled)
            {
                return;
            }

            if (slider == null)
            {
                currentSelection--;
                if (currentSelection < 0)
                {
                    currentSelection = selections.Length - 1;
                }

                if (selectionCallback != null)
                {
                    selectionCallback(currentSelection);
                }

                base.PlaySelectedCue();
            }
        }

        /// <summary>
        /// Mirror of InputStepLeft, wrapping from the last entry back to 0.
        /// </summary>
        public void InputStepRight()
        {
            if (IsDisabled)
            {
                return;
            }

            if (slider == null)
            {
                currentSelection++;
                if (currentSelection >= selections.Length)
                {
                    currentSelection = 0;
                }

                if (selectionCallback != null)
                {
                    selectionCallback(currentSelection);
                }

                base.PlaySelectedCue();
            }
        }

        /// <summary>
        /// Slider counterpart. The sound plays only when slider.InputStepLeft returns true.
        /// </summary>
        public void InputStepLeftDown()
        {
            if (IsDisabled)
            {
                return;
            }

            if (slider != null && slider.InputStepLeft())
            {
                base.PlaySelectedCue();
            }
        }

        /// <summary>
        /// The sound plays only when slider.InputStepRight returns true.
        /// </summary>
        public void InputStepRightDown()
        {
            if (IsDisabled)
            {
                return;
            }

            if (slider != null && slider.InputStepRight())
            {
                base.PlaySelectedCue();
            }
        }

        /// <summary>
        /// Forwarded even when the row is disabled, unlike the step and mouse methods.
        /// </summary>
        public void NoStepInput()
        {
            if (slider != null)
            {
                slider.NoStepInput();
            }
        }

        public void SliderMouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            if (IsDisabled)
            {
                return;
            }

            if (slider != null)
            {
                slider.MouseInput(mousePosition, mouseClicked, mouseDown);
            }
        }

        public void SetSelected(bool isSelected)
        {
            this.isSelected = isSelected;
        }

        /// <summary>
        /// Draws the background first, then the slider graphics, then the value text, and last the
        /// label through the base class.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, float alpha)
        {
            Color backColor = MenuScreen.SolarYellow;
            float backAlpha = 0;
            float backMaxAlpha = 0.4f;
            backAlpha = 0.1f;
            if (isSelected)
            {
                // Selected rows tint between MenuSelected and yellow, moving from 30 to 60 percent
                // toward yellow as the highlight rises.
                backColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, 0.3f + 0.3f * HighlightTransition.Value);
                backAlpha = 0.4f;
                backMaxAlpha = 0.4f;
            }

            if (IsDisabled)
            {
                // Disabled is checked after selected, so its background replaces the selected one.
                backColor = MenuScreen.DisabledBackground;
                backAlpha = 0;
                backMaxAlpha = 0.4f;
            }

            // Alpha is backAlpha plus up to 0.4 scaled by highlight and alpha. That gives 0.1 to
            // 0.5 for a normal row, 0.4 to 0.8 for a selected row, and 0 to 0.4 for a disabled row
            // in the disabled colour.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, backColor * (backMaxAlpha * alpha * HighlightTransition.Value + backAlpha));

            if (slider != null)
            {
                Vector2 sliderPos = new Vector2(0, 3);

                Color sliderBackColor = (!IsDisabled) ? new Color(150, 150, 150) : new Color(50, 50, 50);
                spriteBatch.Draw(spriteSheet.Texture, slider.Position + sliderPos, spriteSheet.GetAnimRect((int)SolarAnims.OptionsSliderBar), sliderBackColor * alpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                Rectangle barRect = spriteSheet.GetAnimRect((int)SolarAnims.OptionsSliderCoStar);
                // The filled part is cut from the bar sprite by the slider's ratio; a ratio of
                // 0.25 keeps round(50) = 50 pixels.
                barRect.Width = (int)Math.Round(slider.CurrentRatio * 200f);

                Color barColor = (!IsDisabled) ? Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, base.HighlightTransition.Value) : MenuScreen.DisabledText;
                spriteBatch.Draw(spriteSheet.Texture, slider.Position + sliderPos, barRect, barColor * alpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                // The value text comes from the slider here and from the current list entry
                // otherwise.
                settingBox.Text = slider.GetStringRepresentation();
            }
            else
            {
                settingBox.Text = selections[currentSelection];
            }

            TextBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, base.HighlightTransition.Value);
            TextBox.Scale = Vector2.Lerp(MenuScreen.GetSize(FontSize.Large), MenuScreen.GetSizeHighlight(FontSize.Large), base.HighlightTransition.Value);
            settingBox.Color = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, base.HighlightTransition.Value);
            settingBox.Scale = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), base.HighlightTransition.Value);
            settingBox.SetAlign(TextBoxAlign.Right);

            // Selection overrides the eased colour and size. Disabled then overrides only the
            // colours, so a disabled selected row keeps the highlight size.
            if (isSelected)
            {
                TextBox.Color = MenuScreen.MenuSelected;
                TextBox.Scale = MenuScreen.GetSizeHighlight(FontSize.Large);
                settingBox.Color = MenuScreen.MenuSelected;
                settingBox.Scale = MenuScreen.GetSizeHighlight(FontSize.Medium);
                settingBox.SetAlign(TextBoxAlign.Right);
            }

            if (IsDisabled)
            {
                TextBox.Color = MenuScreen.DisabledText;
                settingBox.Color = MenuScreen.DisabledText;
            }

            // The value text is drawn relative to Position, before the label.
            settingBox.Draw(spriteBatch, Position, alpha);

            base.Draw(spriteBatch, spriteSheet, alpha);
        }
    }
}
