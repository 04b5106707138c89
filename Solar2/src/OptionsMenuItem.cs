/*
 * A settings row that shows a large label on the left and the current value on the right. The
 * value either cycles through a fixed list of strings or is driven by a SliderBox. The public
 * constructors choose the mode: the list one stores the choices and an index, the slider one
 * creates the slider. IsSlider tells the modes apart, and each mode's input methods ignore the
 * other mode. Input methods change the value, call back and play a cue. SetSlider must follow any
 * change of Position. Draw rebuilds the value text every frame and layers disabled styling over
 * selected styling over highlight styling.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class OptionsMenuItem : MenuItem
    {
        /// <summary>
        /// Width given to both text boxes, so the left-aligned label and the right-aligned value
        /// share the same 700-unit span.
        /// </summary>
        public const int OptionsWidth = 700;

        private TextBox settingBox;
        
        private SelectedOptionChanged selectionCallback;
        /// <summary>
        /// Set through SetSelected. While it is true, Draw uses the selected colours and the full
        /// highlight scale whatever HighlightTransition is.
        /// </summary>
        public bool isSelected = false;

        private SliderBox slider = null;

        /// <summary>
        /// Index into selections. Stepping keeps it between 0 and selections.Length - 1 by
        /// wrapping, but the constructor and SetSelectedSelection store whatever they are given,
        /// and Draw indexes selections with it, so callers must pass a valid index.
        /// </summary>
        int currentSelection = 0;
        public int CurrentSelected
        {
            get
            {
                return currentSelection;
            }
        }

        /// <summary>
        /// Only valid in slider mode. On a list item slider is null and reading this throws
        /// NullReferenceException; SetSliderValue has the same requirement.
        /// </summary>
        public float CurrentSliderValue
        {
            get
            {
                return slider.CurrentValue;
            }
        }

        private string[] selections;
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

        public bool IsSlider
        {
            get
            {
                return slider != null;
            }
        }

        /// <summary>
        /// List mode: the value shown is selections[currentSelection], and selectionCallback
        /// receives each new index after a step.
        /// </summary>
        public OptionsMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText, string descriptionText, SelectedOptionChanged selectionCallback, string[] selections, int currentSelection)
            : this(audioManager, callback, font, optionText)
        {
            this.selectionCallback = selectionCallback;
            this.selections = selections;
            this.currentSelection = currentSelection;

            this.Description = descriptionText;
        }

        /// <summary>
        /// Slider mode: no MenuItemSelected callback is passed on, and the slider is 200 wide to
        /// match the 200 that Draw uses to size the fill bar.
        /// </summary>
        public OptionsMenuItem(AudioManager audioManager, SpriteFont font, string optionText, string descriptionText, SliderRatioCallback sliderCallback, SliderDefaultCallback defaultCallback, float sliderInitialValue, float sliderMin, float sliderMax, float sliderStep, int digits)
            : this(audioManager, null, font, optionText)
        {
            this.slider = new SliderBox(new Vector2(0, 2), 200, 20, sliderCallback, defaultCallback, sliderInitialValue, sliderMin, sliderMax, sliderStep, digits);

            // A 490-wide, right-aligned value box keeps the value text short of the slider, which
            // SetSlider places 500 units right of Position.
            this.settingBox.Width = 490;
            this.settingBox.SetAlign(Align.CenterRight);

            this.Description = descriptionText;
        }

        public bool IsDisabled = false;
        // If this is disabled, we have to display a reason.
        public string DisabledMessage = null;

        /// <summary>
        /// Setup shared by both modes: the label, a value box whose text Draw fills each frame, a
        /// 0.15 quadratic highlight ease, and the rollover and select cues.
        /// </summary>
        private OptionsMenuItem(AudioManager audioManager, MenuItemSelected callback, SpriteFont font, string optionText)
            : base(callback)
        {
            this.TextBox = new TextBox(font)
            {
                Text = optionText,
                ScaleVector = MenuScreen.GetSize(FontSize.Large),
                Width = OptionsWidth,
                TextAlign = Align.CenterLeft
            };

            this.TextBox.SetOutline(1f, MenuScreen.OutlineColor);

            this.HighlightTransition = new EasedFloat(0.15f, Ease.quadEaseInOut);

            this.settingBox = new TextBox(font)
            {
                TextColor = MenuScreen.MenuBasic,
                ScaleVector = MenuScreen.GetSize(FontSize.Medium),
                TextAlign = Align.CenterRight,
                Width = OptionsWidth
            };

            this.settingBox.SetOutline(1f, MenuScreen.OutlineColor);

            this.SetAudio(audioManager, "menu_rollover", "menu_select");
        }

        public void SetSelectedSelection(int newSelected)
        {
            this.currentSelection = newSelected;
        }

        public void SetSliderValue(float newValue)
        {
            slider.CurrentValue = newValue;
        }

        /// <summary>
        /// The slider holds absolute coordinates and Draw uses slider.Position directly, so this
        /// must run again whenever the item's Position changes, or drawing and mouse input stay at
        /// the old place.
        /// </summary>
        public void SetSlider()
        {
            if (slider != null)
            {
                slider.SetPosition(Position + new Vector2(500, 2));
                slider.HitAreaOnSliderWidth(0);
            }
        }

        /// <summary>
        /// List mode only: steps back one choice and wraps, so with three choices index 0 becomes
        /// 2. The callback gets the new index before the cue plays. Slider items and disabled items
        /// do nothing.
        /// </summary>
        public void InputStepLeft()
        {
            if (this.IsDisabled)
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

                this.PlaySelectedCue();
            }
        }

        /// <summary>
        /// Mirror of InputStepLeft: with three choices index 2 wraps to 0.
        /// </summary>
        public void InputStepRight()
        {
            if (this.IsDisabled)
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

                this.PlaySelectedCue();
            }
        }

        /// <summary>
        /// Slider mode only. The cue plays only when the slider's own step returns true.
        /// </summary>
        public void InputStepLeftDown()
        {
            if (this.IsDisabled)
            {
                return;
            }

            if (slider != null)
            {
                if (slider.InputStepLeft())
                {
                    PlaySelectedCue();
                }
            }
            
        }

        public void InputStepRightDown()
        {
            if (this.IsDisabled)
            {
                return;
            }

            if (slider != null)
            {
                if (slider.InputStepRight())
                {
                    PlaySelectedCue();
                }
            }
        }

        public void NoStepInput()
        {

        }

        /// <summary>
        /// Resets through the slider's default callback, which receives the slider itself. Unlike
        /// the input methods, it does not check IsDisabled.
        /// </summary>
        public void CallSliderDefault()
        {
            if (this.slider != null && this.slider.defaultCallback != null)
            {
                this.slider.defaultCallback(this.slider);
            }
        }

        /// <summary>
        /// Passes mouse position and button state straight to the slider. List items and disabled
        /// items ignore it.
        /// </summary>
        public void SliderMouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            if (this.IsDisabled)
            {
                return;
            }

            if (slider != null)
                slider.MouseInput(mousePosition, mouseClicked, mouseDown);
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);

            if (slider != null)
            {
                slider.Update(elapsed);
            }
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

            // The box alpha factor is backgroundPercentage × HighlightTransition +
            // colorMultiplied: 0.1 to 0.5 normally, 0.4 to 0.8 when selected, and 0 to 0.4 when
            // disabled.
            if (isSelected)
            {
                boxColor = Color.Lerp(MenuScreen.MenuSelected, MenuScreen.SolarYellow, (0.3f + 0.3f * HighlightTransition.Value));
                colorMultiplied = 0.4f;
                backgroundPercentage = 0.4f;
            }

            // Do this SECOND, because even if we are selected
            // we want to override it since disabled items override the selection
            // color
            if (IsDisabled)
            {
                boxColor = MenuScreen.DisabledBackground;
                colorMultiplied = 0.0f;
                backgroundPercentage = 0.4f;
            }

            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, boxColor * (backgroundPercentage * HighlightTransition.Value + colorMultiplied) * localAlpha);

            if (slider != null)
            {
                Vector2 offset = new Vector2(0, 3);

                Color sliderColor = new Color(150, 150, 150);
                if (IsDisabled)
                {
                    sliderColor = new Color(50, 50, 50);
                }

                // Anim 30 is drawn as the background and anim 31 as the fill. Both sit at the
                // slider's absolute position, 3 units lower.
                Anim backAnim = spriteSheet.GetAnim(30);
                spriteBatch.Draw(spriteSheet.Texture, slider.Position + offset, backAnim.GetRectangle(),
                    sliderColor * localAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                Anim frontAnim = spriteSheet.GetAnim(31);
                Rectangle fillRect = frontAnim.GetRectangle();
                // The fill is cropped to a share of the 200-unit bar. CurrentRatio 0.5 gives a
                // 100-wide source rectangle, so only that part of the sprite is drawn.
                fillRect.Width = (int)System.Math.Round(slider.CurrentRatio * 200f);

                Color barColor = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
                if (IsDisabled)
                {
                    barColor = MenuScreen.DisabledText;
                }

                spriteBatch.Draw(spriteSheet.Texture, slider.Position + offset, fillRect,
                    barColor * localAlpha, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);

                // The value text is rebuilt every draw, so a change from input or callbacks shows
                // on the next frame with no further call.
                settingBox.SetText(slider.GetStringRepresentation());
            }
            else
            {
                settingBox.SetText(selections[currentSelection]);
            }

            TextBox.TextColor = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
            TextBox.ScaleVector = Vector2.Lerp(MenuScreen.GetSize(FontSize.Large), MenuScreen.GetSizeHighlight(FontSize.Large), HighlightTransition.Value);

            settingBox.TextColor = Color.Lerp(MenuScreen.MenuBasic, MenuScreen.MenuHighlight, HighlightTransition.Value);
            settingBox.ScaleVector = Vector2.Lerp(MenuScreen.GetSize(FontSize.Medium), MenuScreen.GetSizeHighlight(FontSize.Medium), HighlightTransition.Value);

            // Later blocks override earlier ones. Selected replaces the eased colour and scale,
            // then disabled replaces only the colours, so a disabled item that is also selected
            // keeps the highlight scale.
            if (isSelected)
            {
                TextBox.TextColor = MenuScreen.MenuSelected;
                TextBox.ScaleVector = MenuScreen.GetSizeHighlight(FontSize.Large);

                settingBox.TextColor = MenuScreen.MenuSelected;
                settingBox.ScaleVector = MenuScreen.GetSizeHighlight(FontSize.Medium);
            }

            if (IsDisabled)
            {
                TextBox.TextColor = MenuScreen.DisabledText;
                settingBox.TextColor = MenuScreen.DisabledText;
            }

            // Drawn with Position passed in, so the value box's layout is relative to the item.
            settingBox.Draw(spriteBatch, localAlpha, Position);

            base.Draw(spriteBatch, spriteSheet, localAlpha);
        }
    }
}
