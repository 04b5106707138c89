/*
 * Builds and draws a read-only table of game controls, one row per action, with a name column and
 * up to three binding columns. LoadContent picks one set of rows from Main.XboxControls, the local
 * hideKeyboardOptions flag and Main.isCustomControls. Each row goes through AddPCControl, which
 * makes four positioned text boxes and appends them to four parallel lists. DrawMenu walks those
 * lists by index to fade and draw each row. HandleInput closes the screen on menu cancel.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using Solar2;

namespace Solar2
{
    class ControlsScreen : MenuScreen
    {
        #region Fields

        private bool isXboxControls;
        /// <summary>
        /// These four lists are parallel: index i in each holds the name, first, second and third
        /// binding boxes of the same row, and DrawMenu relies on them having equal counts.
        /// </summary>
        private List<TextBox> pcControlsNames = new List<TextBox>(20);
        private List<TextBox> pcControlsAlt1 = new List<TextBox>(20);
        private List<TextBox> pcControlsAlt2 = new List<TextBox>(20);
        private List<TextBox> pcControlsAlt3 = new List<TextBox>(20);
        #endregion

        #region Initialization

        /// <summary>
        /// The ControlsScreen constructor.
        /// </summary>
        public ControlsScreen()
        {

        }

        /// <summary>
        /// Load graphics content for the screen.
        /// </summary>
        public override void LoadContent()
        {
            // Base content is loaded first, so menuFont and the back item's setup are ready before
            // any row is created.
            base.LoadContent();

            AddBackItem();
            AddHeader(Strung.Get("controls_title"));

            // The value is read once here, so the table shows the scheme active when the screen
            // loads and does not change while it is open.
            isXboxControls = Main.XboxControls;
            bool hideKeyboardOptions = false;
            // With this set to true, a non-Xbox session always lists the touch and virtual-gamepad
            // descriptions.
            hideKeyboardOptions = true;

            // Top-left of the first row; AddPCControl offsets every later row and column from this
            // point.
            Vector2 statsPosition = new Vector2(260, 210);

            // Show xbox controls
            if (isXboxControls == false)
            {
                if (hideKeyboardOptions)
                {
                    // Only the first binding column is used for these touch rows; the other two
                    // receive null.
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Touch Screen and Hold", null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), "Tap Object", null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_planet"), "Drag Object Into Star", null, null, statsPosition);

                    // A row with empty text still advances the row count, leaving a 32-pixel gap
                    // that separates the touch rows from the virtual-gamepad rows.
                    AddPCControl(menuFont, string.Empty, null, null, null, statsPosition);

                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Virtual Joystick", null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), "Lower Virtual Gamepad Button", null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_absorb"), "Upper Virtual Gamepad Button", null, null, statsPosition);
                } else if (Main.isCustomControls == false)
                {
                    // Default keyboard layout: each action has up to three alternative keys, one
                    // per binding column.
                    AddPCControl(menuFont, Strung.Get("controls_movement"), "Arrow Keys", "WASD", null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_absorb"), "Space", "K", "Q", statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), "CTRL", "L", "E", statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_planet"), "SHIFT", "J", "R", statsPosition);

                    AddPCControl(menuFont, Strung.Get("controls_toggleinterface"), "\\", "3", "I", statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_interfaceup"), "]", "2", "U", statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_interfacedown"), "[", "1", "Y", statsPosition);

                    AddPCControl(menuFont, Strung.Get("controls_abort"), "Backspace/Delete", null, null, statsPosition);
                } else
                {
                    // Enum.GetName turns each saved Keys value into its enum name for display.
                    // Movement takes two rows, Left/Right here and Up/Down on the next, because
                    // each row has only two key columns in use.
                    AddPCControl(menuFont, Strung.Get("controls_movement"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.Left), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.Right), null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_movement"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.Up), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.Down), null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_absorb"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.SmallestAbsorb), null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_asteroid"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.AllAsteroidAbsorb), null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_planet"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.SelectedAbsorb), null, null, statsPosition);

                    AddPCControl(menuFont, Strung.Get("controls_toggleinterface"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.ToggleInterface), null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_interfaceup"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.InterfaceUp), null, null, statsPosition);
                    AddPCControl(menuFont, Strung.Get("controls_interfacedown"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.InterfaceDown), null, null, statsPosition);

                    AddPCControl(menuFont, Strung.Get("controls_abort"), Enum.GetName(typeof(Microsoft.Xna.Framework.Input.Keys), Main.customControls.MissionAbort), null, null, statsPosition);
            }
            } else
            {
                // Gamepad rows show one button name per action in the first binding column.
                AddPCControl(menuFont, Strung.Get("controls_movement"), "Left Thumbstick", null, null, statsPosition);
                AddPCControl(menuFont, Strung.Get("controls_absorb"), "A", null, null, statsPosition);
                AddPCControl(menuFont, Strung.Get("controls_asteroid"), "B", null, null, statsPosition);
                AddPCControl(menuFont, Strung.Get("controls_planet"), "Y", null, null, statsPosition);

                AddPCControl(menuFont, Strung.Get("controls_toggleinterface"), "Left Trigger", null, null, statsPosition);
                AddPCControl(menuFont, Strung.Get("controls_interfaceup"), "Right Bumper", null, null, statsPosition);
                AddPCControl(menuFont, Strung.Get("controls_interfacedown"), "Left Bumper", null, null, statsPosition);

                AddPCControl(menuFont, Strung.Get("controls_abort"), "Back", null, null, statsPosition);
            }

        }

        /// <summary>
        /// Appends one table row; its vertical position comes from how many rows already exist, so
        /// rows appear in the order they are added.
        /// </summary>
        private void AddPCControl(SpriteFont font, string control, string alt1, string alt2, string alt3, Vector2 statsPosition)
        {
            // Light yellow for the action name, set apart from the white binding text.
            Color nameColor = new Color(255, 255, 102);
            // Each row is 32 pixels below the previous one, so the fourth row (Count 3) sits at y
            // = 210 + 96 = 306 from the default start.
            Vector2 statsItemPosition = statsPosition + new Vector2(0.0f, 32 * pcControlsNames.Count);
            const int itemSeperation = 200;
            const int colWidth = 200;
            // Add item names   
            TextBox itemNames = new TextBox(font, control, MenuScreen.GetSize(FontSize.Large),
                300, TextBoxAlign.Left);
            itemNames.Position = statsItemPosition + new Vector2(colWidth * 0, 0.0f);
            itemNames.Color = nameColor;
            TextBox itemAlt1 = new TextBox(font, alt1, MenuScreen.GetSize(FontSize.Medium),
                300, TextBoxAlign.Left);
            // Columns from a start x of 260: name at 260, first binding at 260 + 200 + 200 = 660,
            // second at 860.
            itemAlt1.Position = statsItemPosition + new Vector2(itemSeperation + colWidth * 1, 0.0f);
            itemAlt1.Color = Color.White;
            TextBox itemAlt2 = new TextBox(font, alt2, MenuScreen.GetSize(FontSize.Medium),
                300, TextBoxAlign.Left);
            itemAlt2.Position = statsItemPosition + new Vector2(itemSeperation + colWidth * 2, 0.0f);
            itemAlt2.Color = Color.White;
            TextBox itemAlt3 = new TextBox(font, alt3, MenuScreen.GetSize(FontSize.Medium),
                300, TextBoxAlign.Left);
            // The third column uses 2.7 column widths: 200 * 2.7 = 540, plus 200 gives an x offset
            // of 740, so x = 1000 from the default start.
            itemAlt3.Position = statsItemPosition + new Vector2(itemSeperation + (int)System.Math.Round((double)(colWidth * 2.7f)), 0.0f);
            itemAlt3.Color = Color.White;

            // Every box gets the same 1-pixel outline in the menu's OutlineColor.
            itemNames.SetOutline(1f, OutlineColor);
            itemAlt1.SetOutline(1f, OutlineColor);
            itemAlt2.SetOutline(1f, OutlineColor);
            itemAlt3.SetOutline(1f, OutlineColor);

            // Notify system to draw item names.
            pcControlsNames.Add(itemNames);
            // All four lists must grow together here to stay index-aligned for DrawMenu.
            pcControlsAlt1.Add(itemAlt1);
            pcControlsAlt2.Add(itemAlt2);
            pcControlsAlt3.Add(itemAlt3);
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Accept or cancel the menu.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            // Base handling runs first; cancel is checked afterwards.
            base.HandleInput(input);

            PlayerIndex playerIndex;

            // On cancel the back sound plays before the screen exits.
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        /// <summary>
        /// Updates all menu entries in the screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Update each nested MenuEntry object.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }


        /// <summary>
        /// Draws all menu entries in the screen.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // This screen opens its own sprite batch using the menu transform from Main, so the
            // rows share the menu's scaling and placement.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                (Main as Main).GetMenuMatrix(this));

            // Count is taken from the name list; the other three lists have the same length
            // because AddPCControl fills them together.
            for (int loopIdx = 0; loopIdx < pcControlsNames.Count; loopIdx++)
            {
                // Alpha is set on every box each frame before drawing, so the table fades in and
                // out with the screen's transition.
                pcControlsNames[loopIdx].Alpha = localAlpha;
                pcControlsAlt1[loopIdx].Alpha = localAlpha;
                pcControlsAlt2[loopIdx].Alpha = localAlpha;
                pcControlsAlt3[loopIdx].Alpha = localAlpha;
                pcControlsNames[loopIdx].Draw(spriteBatch);
                pcControlsAlt1[loopIdx].Draw(spriteBatch);
                pcControlsAlt2[loopIdx].Draw(spriteBatch);
                pcControlsAlt3[loopIdx].Draw(spriteBatch);
            }

            // Closes the batch opened above; each Begin must be paired with this End.
            spriteBatch.End();
        }
        #endregion
    }
}
