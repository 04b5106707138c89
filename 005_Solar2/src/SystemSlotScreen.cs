/*
 * Menu screen, opened from a pause screen, that lists the saved-body slots of the current save
 * game and previews the highlighted slot in a small MicroWorld view. Moving the highlight with
 * keys or the mouse reloads the preview unless a slot is selected. Selecting a slot opens a mini
 * menu that offers to respawn as that slot's body or to store the player's current body there.
 * Saving goes through several checks, and an occupied slot first shows a confirmation box whose
 * Accepted event calls ActualSave, so the target index is kept in tempSelected. selectedItem is -1
 * whenever no mini menu choice is pending, and latestDisplayed caches which slot the preview
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    class SystemSlotScreen : MenuScreen
    {
        /// <summary>
        /// Source of the live world: the player's controlled body, the missions and the save call.
        /// </summary>
        Epsilon epsilon;
        /// <summary>
        /// Told to resume the game after a respawn from a slot.
        /// </summary>
        PauseMenuScreen pauseScreen;

        /// <summary>
        /// One item per slot, in the same order as systemSlots, so an item index is also a slot
        /// index.
        /// </summary>
        List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
        int highlightedItem;
        /// <summary>
        /// Index of the slot whose mini menu is open, or -1 when none is.
        /// </summary>
        int selectedItem = -1;

        /// <summary>
        /// Slot index the preview last loaded; setting it to -1 forces the next
        /// DisplayedBodyAsHighlighted call to reload.
        /// </summary>
        int latestDisplayed;
        /// <summary>
        /// Slot that ActualSave writes; it is set before ActualSave runs directly or waits behind
        /// the confirmation box.
        /// </summary>
        int tempSelected;

        StandardMiniMenu miniMenu;

        /// <summary>
        /// Scale of the preview; it is recomputed from the loaded system's orbit range.
        /// </summary>
        float microZoom = 0.6f;
        Vector2 centerPos = new Vector2(640f, 360f);

        MicroWorld microWorld;

        public SystemSlotScreen(Epsilon epsilon, PauseMenuScreen pauseScreen)
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // MiniMenuDestroyed is the callback given here, and it clears the selection.
            miniMenu = new StandardMiniMenu(Main.GlobalAudio, true, null,
                new MenuItemSelected(MiniMenuDestroyed));

            AddBackItem(new MenuItemSelected(BackSelected));

            AddHeader(Strung.Get("slots_title"));
            AddDescription(Strung.Get("slots_description"));
            description.WrapText();

            backItem.Position.Y += 90;
            backItem.ControlHitArea(17, 17, 12, 10);
            description.Position.Y += 100;

            microWorld = new MicroWorld(this.Main.Content, this.Main.GraphicsDevice);

            // The item text set here is overwritten by UpdateSlotNames at the end of this method.
            for (int i = 0; i < Solar2.Main.CurrentSaveGame.systemSlots.Length; i++)
            {
                menuItems.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(SlotSelected),
                    menuFont, "wut"));
            }

            InitializeStandardMenu<StandardMenuItem>(menuPosition, menuItems, null);

            // The first slot starts highlighted, and latestDisplayed is reset so that slot's
            // preview is loaded.
            highlightedItem = 0;
            menuItems[highlightedItem].SetHighlighted(true);

            latestDisplayed = -1;
            DisplayedBodyAsHighlighted();

            UpdateSlotNames();
        }

        public override void UnloadContent()
        {
            microWorld.Unload();
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // While the mini menu is open it takes all keyboard and pad input, and the slot list
            // does not move.
            if (miniMenu.MenuActive)
            {
                miniMenu.HandleInput(input, ControllingPlayer);
                return;
            }

            PlayerIndex pIndex;

            if (input.IsMenuDown(ControllingPlayer))
            {
                // Example: with 5 slots, Down from index 4 wraps to 0, and Up from index 0 wraps
                // to 4.
                int newHighlightedItem = highlightedItem;
                newHighlightedItem++;
                if (newHighlightedItem >= menuItems.Count) newHighlightedItem = 0;
                UpdateHighlightedItem(newHighlightedItem);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                int newHighlightedItem = highlightedItem;
                newHighlightedItem--;
                if (newHighlightedItem < 0) newHighlightedItem = menuItems.Count - 1;
                UpdateHighlightedItem(newHighlightedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out pIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_select");
                // Select acts on the currently highlighted slot.
                SlotSelected();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out pIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // Hovering over an item highlights that slot; each item also receives the click state.
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedItem(i);
                }

                menuItems[i].MouseClicked(mousePosition, mouseClicked);
            }

            // The mini menu gets mouse input only while it is open, after the slot items have had
            // theirs.
            if (miniMenu.MenuActive)
            {
                miniMenu.MouseInput(mousePosition, mouseClicked);
            }
        }

        void BackSelected()
        {
            this.ExitScreen();
        }

        /// <summary>
        /// Any open mini menu is destroyed first. The highlighted slot then becomes the selection,
        /// the preview is moved to it, and a new mini menu is built with respawn first and save
        /// second.
        /// </summary>
        void SlotSelected()
        {
            if (miniMenu.MenuActive)
            {
                miniMenu.DestroyMiniMenu();
            }

            selectedItem = highlightedItem;
            menuItems[selectedItem].SetSelected(true);
            DisplayedBodyAsHighlighted();

            List<MenuItem> items = new List<MenuItem>();
            items.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(LoadSelected),
                menuFont, Strung.Get("slots_respawn"), null, FontSize.Medium));
            items.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(SaveSelected),
                menuFont, Strung.Get("slots_savecurrent"), null, FontSize.Medium));
            miniMenu.CreateMiniMenu(items, 0);

            // Example: with menuPosition.X at 100, the mini menu sits at x = 1280 - 100 - 300 =
            // 880, which places the list's left offset against the right edge and then moves it
            // 300 to the left.
            Vector2 minimenuPos = new Vector2(1280 - menuPosition.X - 300, 300);
            miniMenu.InitMediumMiniMenu(minimenuPos);
        }

        /// <summary>
        /// Checks run in order: no controlled body, then an active challenge mission, then an
        /// occupied slot that needs confirmation, and otherwise the save happens at once; the intro
        /// mission flag is set whatever the outcome.
        /// </summary>
        void SaveSelected()
        {
            MissionData.SetCompleted("m_introSaved", true, false);

            if (epsilon.world.Player.Control == null)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_nosystemtosave"), null,
                    Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_challenge"), null,
                    Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (Solar2.Main.CurrentSaveGame.systemSlots[selectedItem] != null)
            {
                // The index is copied because the confirmation box answers later, when
                // selectedItem may no longer hold this slot.
                tempSelected = selectedItem;

                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_override"),
                    Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
                messageBox.Accepted += ActualSave;
                Main.AddScreen(messageBox, ControllingPlayer);							
            }
            else
            {
                tempSelected = selectedItem;

                // Called directly with null arguments; ActualSave does not read them.
                ActualSave(null, null);
            }
        }

        /// <summary>
        /// Stores the player's controlled body in the slot and refreshes the names. The preview is
        /// forced to reload because the cached index may already match the slot that now holds a
        /// new body.
        /// </summary>
        void ActualSave(object s, PlayerIndexEventArgs pIndex)
        {
            Solar2.Main.CurrentSaveGame.systemSlots[tempSelected] = epsilon.world.SavedBodies.SaveBodyForSaveGame(
                epsilon.world.Player.Control);
            UpdateSlotNames();
            latestDisplayed = -1;
            DisplayedBodyAsHighlighted();

            // The save game is written only in the full version.
            if (Solar2.Main.IsFullVersion) epsilon.SaveGame(false);
        }

        void LoadSelected()
        {
            // An empty slot only shows a message; nothing is respawned and the screen stays open.
            if (Solar2.Main.CurrentSaveGame.systemSlots[selectedItem] == null)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("slots_loadempty"), null,
                    Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                // Respawns the player as the saved body, closes this screen and tells the pause
                // screen to return to play.
                epsilon.world.Player.ManualRespawnPlayer(Solar2.Main.CurrentSaveGame.systemSlots[selectedItem]);
                ExitScreen();
                pauseScreen.BackToGame();
            }
        }

        void MiniMenuDestroyed()
        {
            // Guarded because the mini menu can be destroyed when no slot is selected.
            if (selectedItem != -1)
            {
                menuItems[selectedItem].SetSelected(false);
            }

            selectedItem = -1;
        }

        void UpdateHighlightedItem(int newHighlightedItem)
        {
            // Returns early when nothing changed. While a slot is selected the preview stays on
            // that slot and only the highlight moves.
            if (newHighlightedItem == highlightedItem) return;

            menuItems[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            menuItems[highlightedItem].SetHighlighted(true);

            if (selectedItem == -1)
            {
                DisplayedBodyAsHighlighted();
            }
        }

        void DisplayedBodyAsHighlighted()
        {
            // Skips reloading when the highlighted slot is already shown; an empty slot clears the
            // preview instead.
            if (latestDisplayed == highlightedItem) return;

            latestDisplayed = highlightedItem;

            if (Solar2.Main.CurrentSaveGame.systemSlots[highlightedItem] != null)
            {
                // The body is first placed using the previous zoom; its orbit range is only known
                // after loading, so it is placed again below with the new zoom.
                microWorld.LoadInSaved(Solar2.Main.CurrentSaveGame.systemSlots[highlightedItem], centerPos / microZoom);
                if (microWorld.displayedBody != null)
                {
                    float range;
                    microWorld.Orbits.ArrangeOrbitTree(microWorld.displayedBody, out range);
                    // A linear fit of zoom to orbit range, clamped to 0.1..0.8: a range of 0 gives
                    // about 0.767, a range of 1000 gives about 0.319, and any range past about
                    // 1488 falls below 0.1 and is clamped.
                    microZoom = -0.0004486f * range + 0.767485f;
                    microZoom = MathHelper.Clamp(microZoom, 0.1f, 0.8f);
                    // Dividing by the zoom gives the world position that scales back to the screen
                    // center: at zoom 0.6, (640, 360) becomes about (1066.7, 600).
                    microWorld.DisplayedBodyPosition(centerPos / microZoom);
                }
            }
            else
            {
                microWorld.ClearDisplayed();
            }
        }

        /// <summary>
        /// Labels each slot from its saved body: asteroids and black holes by a mass title alone,
        /// planets by title plus moon count, stars by title plus the count of planets among their
        /// moons, and multi-star systems by star and planet counts with no title. A count of one
        /// uses the singular string key and larger counts the plural; a zero count is left out,
        /// except that a multi-star always shows its star count.
        /// </summary>
        void UpdateSlotNames()
        {
            for (int i = 0; i < Solar2.Main.CurrentSaveGame.systemSlots.Length; i++)
            {
                if (Solar2.Main.CurrentSaveGame.systemSlots[i] == null)
                {
                    menuItems[i].TextBox.Text = Strung.Get("slots_empty");
                    continue;
                }

                SavedBody body = Solar2.Main.CurrentSaveGame.systemSlots[i];

                switch (body.type)
                {
                    case BodyType.Asteroid:
                    case BodyType.BlackHole:
                        menuItems[i].TextBox.Text = LeftInterface.GetTitleOnMass(body.mass, body.type);
                        break;
                    case BodyType.Planet:
                        // A planet's moons are all counted and are named with the asteroid
                        // strings.
                        int hasMoons = body.moons.Count;
                        if (hasMoons == 0)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type));
                        }
                        else if (hasMoons == 1)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type), hasMoons, Strung.Get("slots_asteroid"));
                        }
                        else
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type), hasMoons, Strung.Get("slots_asteroids"));
                        }
                        break;
                    case BodyType.Star:
                        int planetMoons = 0;
                        // Only planet moons count toward a star's label; moons of other types are
                        // ignored.
                        for (int k = 0; k < body.moons.Count; k++)
                        {
                            if (body.moons[k].type == BodyType.Planet) planetMoons++;
                        }
                        if (planetMoons == 0)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type));
                        }
                        else if (planetMoons == 1)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type), planetMoons, Strung.Get("slots_planet"));
                        }
                        else
                        {
                            menuItems[i].TextBox.Text = string.Format("{0}, {1} {2}",
                                LeftInterface.GetTitleOnMass(body.mass, body.type), planetMoons, Strung.Get("slots_planets"));
                        }
                        break;
                    case BodyType.MultiStar:
                        int planetMoon = 0, starMoons = 0;
                        // Example: moons of two stars and three planets give "2 " with the stars
                        // string, then ", 3 " with the planets string; moons of any other type are
                        // not counted.
                        for (int k = 0; k < body.moons.Count; k++)
                        {
                            if (body.moons[k].type == BodyType.Planet) planetMoon++;
                            else if (body.moons[k].type == BodyType.Star) starMoons++;
                        }

                        if (planetMoon == 0)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0} {1}",
                                starMoons, Strung.Get("slots_stars"));
                        }
                        else if (planetMoon == 1)
                        {
                            menuItems[i].TextBox.Text = string.Format("{0} {1}, {2} {3}",
                                starMoons, Strung.Get("slots_stars"), planetMoon, Strung.Get("slots_planet"));
                        }
                        else
                        {
                            menuItems[i].TextBox.Text = string.Format("{0} {1}, {2} {3}",
                                starMoons, Strung.Get("slots_stars"), planetMoon, Strung.Get("slots_planets"));
                        }
                        break;
                }
            }
            // Run again after the texts change, so the menu is rebuilt from the updated items.
            InitializeStandardMenu<StandardMenuItem>(menuPosition, menuItems, null);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The preview, each slot item and the mini menu all advance by the same elapsed
            // seconds every frame.
            float ls = (float)gameTime.ElapsedGameTime.TotalSeconds;
            microWorld.Update(ls);

            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Update(ls);
            }

            miniMenu.Update(ls);
        }

        public override void DrawPreRenderTarget(SpriteBatch spriteBatch)
        {
            // Renders the preview into its render target before the menu pass, using the current
            // microZoom and the menu matrix.
            microWorld.DrawRenderTarget(spriteBatch, Vector2.Zero, microZoom, (Main as Main).GetMenuMatrix(this));
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // The back buffer is faded fully to black first, so the preview and items are drawn
            // over black; the mini menu is drawn after the slot items so it lies on top.
            Main.FadeBackBufferToBlack(255);

            microWorld.Draw(spriteBatch, localAlpha);
            {
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
                    (Main as Main).GetMenuMatrix(this));

                for (int i = 0; i < menuItems.Count; i++)
                {
                    menuItems[i].Draw(spriteBatch, menuSheet, localAlpha);
                }

                miniMenu.Draw(spriteBatch, menuSheet, localAlpha);

                spriteBatch.End();
            }
        }
    }
}
