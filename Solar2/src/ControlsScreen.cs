/*
 * Shows a read-only table of the controls for the active input device, one row per action with up
 * to three binding columns. LoadContent picks a layout from Main.CurrentInput: touch and
 * virtual-gamepad labels for WindowsPhone, gamepad buttons from ControlMap for Xbox, and keyboard
 * keys from ControlMap for anything else. Every row goes through AddPCControl, whose Keys[] and
 * Buttons[] overloads turn the first three bindings into strings before the string overload lays
 * out four text boxes and appends them to four parallel lists. DrawMenu walks those lists together
 * under the screen's fade alpha, and a menu-cancel press plays a sound and exits.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    /// <summary>
    /// The rows are plain text boxes kept in private lists rather than menu items, so they are
    /// drawn but never selected.
    /// </summary>
    class ControlsScreen : MenuScreen
    {
        #region Fields

        // Will switch to a different control screen for the Xbox controller
        bool isXboxControls = false;

        // The setting options
        List<TextBox> pcControlsNames = new List<TextBox>(20);
        /// <summary>
        /// pcControlsNames and the three Alt lists are parallel: AddPCControl appends to all four
        /// at once, so index i in each is the same row, and DrawMenu indexes the Alt lists by the
        /// name list's count. The 20 is only initial capacity.
        /// </summary>
        List<TextBox> pcControlsAlt1 = new List<TextBox>(20);
        List<TextBox> pcControlsAlt2 = new List<TextBox>(20);
        List<TextBox> pcControlsAlt3 = new List<TextBox>(20);


        #endregion

        #region Initialization


        public ControlsScreen()
            : base()
        {

        }

        /// <summary>
        /// Rows are added in display order, and each AddPCControl call places its row 32 pixels
        /// below the previous one, so reordering these calls reorders the screen.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem();
            AddHeader(Strung.Get("controls_title"));

            // True only for WindowsPhone input; inside the non-gamepad branch it chooses the touch
            // layout over the keyboard layout.
            bool isWindows = false;

            // WindowsPhone and any unlisted input both leave isXboxControls false; only Xbox
            // selects the gamepad rows.
            switch (Main.CurrentInput)
            {
                case InputActive.WindowsPhone:
                    isWindows = true;
                    isXboxControls = false;
                    break;
                case InputActive.Xbox:
                    isXboxControls = true;
                    break;
                default:
                    isXboxControls = false;
                    break;
            }

            // Add to the list
            Vector2 controlsStart = new Vector2(260, 210);

            // controlsStart (260, 210) is the top-left of the first row; every row is offset from
            // it by its index.
            if (isXboxControls == false)
            {
                // Windows
                if (isWindows == true)
                {
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Touch Screen and Hold", null, null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), "Tap Object", null, null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_planet"), "Drag Object Into Star or Double Tap", null, null, controlsStart);
                    // An empty name with all-null bindings produces a blank row, spacing the touch
                    // rows from the virtual-gamepad rows that follow.
                    AddPCControl(menuFont, "", null, null, null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Virtual Joystick", null, null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), "Lower Virtual Gamepad Button", null, null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_absorb"), "Upper Virtual Gamepad Button", null, null, controlsStart);
                }
                else
                {
                    // Movement is written as fixed labels; the other rows read their bindings from
                    // ControlMap by config key, and at most three bindings per action are shown.
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Arrow Keys", "WASD", null, controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_absorb"), Solar2.Main.ControlMap.GetKeys("Keys_SmallestAbsorb="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), Solar2.Main.ControlMap.GetKeys("Keys_AllAsteroidAbsorb="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_planet"), Solar2.Main.ControlMap.GetKeys("Keys_SelectedAbsorb="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_toggleinterface"), Solar2.Main.ControlMap.GetKeys("Keys_ToggleInterface="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_interfaceup"), Solar2.Main.ControlMap.GetKeys("Keys_InterfaceUp="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_interfacedown"), Solar2.Main.ControlMap.GetKeys("Keys_InterfaceDown="), controlsStart);
                    AddPCControl(menuFont, Strung.Get("controls_abort"), Solar2.Main.ControlMap.GetKeys("Keys_MissionAbort="), controlsStart);
                }

               
            }
            else
            {
                // Gamepad
                if(Solar2.Main.ControlMap.GetJoystick("Joystick_Joystick=") == "RightJoystick")
                {
                    // The joystick setting is compared as a string; any value other than the two
                    // known names shows the generic Joystick label.
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "RightJoystick", null, null, controlsStart);
                }
                else if (Solar2.Main.ControlMap.GetJoystick("Joystick_Joystick=") == "LeftJoystick")
                {
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "LeftJoystick", null, null, controlsStart);
                }
                else
                { 
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Joystick", null, null, controlsStart);
                }

                // These rows follow the same action order as the keyboard layout, so the two
                // layouts line up.
                AddPCControl(menuFont, Strung.Get("controls_absorb"), Solar2.Main.ControlMap.GetButtons("GamePad_SmallestAbsorb="), controlsStart);
                AddPCControl(menuFont, Strung.Get("controls_asteroid"), Solar2.Main.ControlMap.GetButtons("GamePad_AllAsteroidAbsorb="), controlsStart);
                AddPCControl(menuFont, Strung.Get("controls_planet"), Solar2.Main.ControlMap.GetButtons("GamePad_SelectedAbsorb="), controlsStart);
                AddPCControl(menuFont, Strung.Get("controls_toggleinterface"), Solar2.Main.ControlMap.GetButtons("GamePad_ToggleInterface="), controlsStart);
                AddPCControl(menuFont, Strung.Get("controls_interfaceup"), Solar2.Main.ControlMap.GetButtons("GamePad_InterfaceUp="), controlsStart);
                AddPCControl(menuFont, Strung.Get("controls_interfacedown"), Solar2.Main.ControlMap.GetButtons("GamePad_InterfaceDown="), controlsStart);
                // Abort is shown as the fixed label Back rather than a ControlMap lookup.
                AddPCControl(menuFont, Strung.Get("controls_abort"), "Back", null, null,controlsStart);
            }

        }

        /// <summary>
        /// Converts up to the first three keys to display text; a shorter array leaves the later
        /// columns null and keys past the third are dropped. Example: two keys fill alt1 and alt2
        /// and leave alt3 null.
        /// </summary>
        private void AddPCControl(SpriteFont font, string controlName, Keys[] keys, Vector2 statsPosition)
        {
            AddPCControl(font, controlName, keys.Length > 0 ? InputState.KeyToString(keys[0]) : null, keys.Length > 1 ? InputState.KeyToString(keys[1]) : null, keys.Length > 2 ? InputState.KeyToString(keys[2]) : null, statsPosition);
        }

        /// <summary>
        /// Same as the Keys overload, using ButtonToString for the first three buttons.
        /// </summary>
        private void AddPCControl(SpriteFont font, string controlName, Buttons[] buttons, Vector2 statsPosition)
        {
            AddPCControl(font, controlName, buttons.Length > 0 ? InputState.ButtonToString(buttons[0]) : null, buttons.Length > 1 ? InputState.ButtonToString(buttons[1]) : null, buttons.Length > 2 ? InputState.ButtonToString(buttons[2]) : null, statsPosition);
        }

        /// <summary>
        /// Builds one row: a Large yellow name box and three Medium white binding boxes, all
        /// outlined. The row's y comes from the current row count, so the fourth call (Count 3)
        /// places its row at (260, 210 + 96).
        /// </summary>
        private void AddPCControl(SpriteFont font, string control, string alt1, string alt2, string alt3, Vector2 statsPosition)
        {
            Color controlColor = new Color(255, 255, 102);
            
            Vector2 pos = statsPosition + new Vector2(0, 32 * pcControlsNames.Count);

            // Columns sit at x offsets 0, 400, 600 and 740 from the row start; the last is 200 +
            // round(200 * 2.7) = 200 + 540.
            int dataStart = 200;
            int nudge = 200;

            // Names
            TextBox controlText = new TextBox(font) { Text = control, Position = pos + new Vector2(0, 0), TextColor = controlColor, ScaleVector = GetSize(FontSize.Large), TextAlign = Align.Left, Width = 300 };

            // Data[0]
            TextBox alt1Text = new TextBox(font) { Text = alt1, Position = pos + new Vector2((dataStart + nudge), 0), TextColor = Color.White, ScaleVector = GetSize(FontSize.Medium), TextAlign = Align.Left, Width = 300 };

            // Data[1]
            TextBox alt2Text = new TextBox(font) { Text = alt2, Position = pos + new Vector2((dataStart + nudge * 2), 0), TextColor = Color.White, ScaleVector = GetSize(FontSize.Medium), TextAlign = Align.Left, Width = 300 };

            // Data[2]
            TextBox alt3Text = new TextBox(font) { Text = alt3, Position = pos + new Vector2((dataStart + (int)Math.Round(nudge * 2.7f)), 0), TextColor = Color.White, ScaleVector = GetSize(FontSize.Medium), TextAlign = Align.Left, Width = 300 };

            // Set outlines
            controlText.SetOutline(1.0f, OutlineColor);
            alt1Text.SetOutline(1.0f, OutlineColor);
            alt2Text.SetOutline(1.0f, OutlineColor);
            alt3Text.SetOutline(1.0f, OutlineColor);

            // Add to list
            pcControlsNames.Add(controlText);
            // All four adds must stay together, or DrawMenu would index past the end of a shorter
            // Alt list.
            pcControlsAlt1.Add(alt1Text);
            pcControlsAlt2.Add(alt2Text);
            pcControlsAlt3.Add(alt3Text);

        }
        #endregion

        #region Handle Input
        /// <summary>
        /// Handles menu input (exits the screen when back is pressed)
        /// </summary>
        /// <param name="input">The input</param>
        public override void HandleInput(InputState input)
        {
            // A cancel from the controlling player plays the back cue and closes the screen.
            base.HandleInput(input);
            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }


        #endregion

        #region Updating and Drawing

        /// <summary>
        /// Updates the controls screen and its components
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                    bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Opens its own batch with the matrix from GetMenuMatrix, so the row positions share
            // the menu's coordinate space; the batch is ended at the bottom of this method.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main)Main).GetMenuMatrix(this));

            // Keyboard
            for (int i = 0; i < pcControlsNames.Count; i++)
            {
                // Alpha is set on every box each frame so the rows fade with the screen's
                // transition.
                pcControlsNames[i].Alpha = localAlpha;
                pcControlsAlt1[i].Alpha = localAlpha;
                pcControlsAlt2[i].Alpha = localAlpha;
                pcControlsAlt3[i].Alpha = localAlpha;

                pcControlsNames[i].Draw(spriteBatch);
                pcControlsAlt1[i].Draw(spriteBatch);
                pcControlsAlt2[i].Draw(spriteBatch);
                pcControlsAlt3[i].Draw(spriteBatch);
            }

            spriteBatch.End();

        }
        #endregion
    }
}
