/*
 * A small vertical menu that drives a caller-supplied list of MenuItem objects while active. It
 * supports wrapping navigation, mouse hover and click, and cancel. CreateMiniMenu hands the list
 * in and marks the menu active; InitMediumMiniMenu and InitFormatting may run only after it, and
 * the input, update and draw methods do nothing while the menu is inactive. Choosing an item calls
 * its Selected method, then onSelected with the index, and closes the menu if destroyOnSelect is
 * set. Closing drops the list and calls onDestroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    class StandardMiniMenu
    {
        private AudioManager audioManager;

        /// <summary>
        /// Guards every method that touches miniMenu, which is null after DestroyMiniMenu.
        /// </summary>
        private bool miniMenuActive;
        private List<MenuItem> miniMenu;
        private int highlightedMiniItem;
        private bool destroyOnSelect;
        private SelectedOptionChanged onSelected;
        private MenuItemSelected onDestroyed;

        public bool MenuActive
        {
            get
            {
                return miniMenuActive;
            }
        }

        public StandardMiniMenu(AudioManager audioManager, bool destroyOnSelect, SelectedOptionChanged onSelected, MenuItemSelected onDestroyed)
        {
            this.audioManager = audioManager;
            this.destroyOnSelect = destroyOnSelect;
            this.onSelected = onSelected;
            this.onDestroyed = onDestroyed;
        }

        /// <summary>
        /// The given list is used as the menu. currentHighlighted must be a valid index, and that
        /// item is highlighted at once.
        /// </summary>
        public void CreateMiniMenu(List<MenuItem> menu, int currentHighlighted)
        {
            miniMenu = menu;
            highlightedMiniItem = currentHighlighted;
            miniMenu[highlightedMiniItem].SetHighlighted(true);

            miniMenuActive = true;
        }

        public void InitMediumMiniMenu(Vector2 menuPos)
        {
            if (!miniMenuActive)
            {
                throw new Exception("Mini Menu must be initiated to init it");
            }

            // Items are laid out using the widest and tallest item, so every hit area gets the
            // same size.
            int width = MenuItem.WidestWidth(miniMenu);
            int height = MenuItem.HighestHeight(miniMenu);
            int space = 4;
            space = 70;

            for (int i = 0; i < miniMenu.Count; i++)
            {
                // Each item sits height plus 70 below the one before; with height 30, items land
                // at y offsets 0, 100 and 200.
                miniMenu[i].Position = menuPos + new Vector2(0, i * (height + space));
                miniMenu[i].HitAreaOnSet(-15, -13, width + 10 + 20, height + 2 + 20);
            }
        }

        public void InitFormatting(float textBoxWidth, TextBoxAlign align)
        {
            if (!miniMenuActive)
            {
                throw new Exception("Mini Menu must be initiated to init it");
            }

            for (int i = 0; i < miniMenu.Count; i++)
            {
                // Gives every item's text box the same width and alignment.
                miniMenu[i].TextBox.TextBoxWidth = textBoxWidth;
                miniMenu[i].TextBox.SetAlign(align);
            }
        }

        /// <summary>
        /// Can also run when the menu is already inactive, and onDestroyed fires on every call.
        /// </summary>
        public void DestroyMiniMenu()
        {
            miniMenuActive = false;
            miniMenu = null;

            if (onDestroyed != null)
            {
                onDestroyed();
            }
        }

        public void HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            if (!miniMenuActive)
            {
                return;
            }

            PlayerIndex pIndex;
            // Down and up wrap around, so down from the last item goes to index 0.
            if (input.IsMenuDown(ControllingPlayer))
            {
                int newHighlightedItem = highlightedMiniItem;

                newHighlightedItem++;
                if (newHighlightedItem >= miniMenu.Count)
                {
                    newHighlightedItem = 0;
                }

                UpdateHighlightedMiniItem(newHighlightedItem);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                int newHighlightedItem = highlightedMiniItem;

                newHighlightedItem--;
                if (newHighlightedItem < 0)
                {
                    newHighlightedItem = miniMenu.Count - 1;
                }

                UpdateHighlightedMiniItem(newHighlightedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out pIndex))
            {
                // The item's own callback runs before onSelected, and both run before the menu may
                // be destroyed.
                miniMenu[highlightedMiniItem].Selected();
                if (onSelected != null)
                {
                    onSelected(highlightedMiniItem);
                }

                if (destroyOnSelect)
                {
                    DestroyMiniMenu();
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out pIndex))
            {
                // Cancel always closes the menu, even when destroyOnSelect is false.
                audioManager.PlayBasicCue("menu_back");
                DestroyMiniMenu();
            }
        }

        public void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            if (!miniMenuActive)
            {
                return;
            }

            // Hovering highlights an item, and clicking a hovered item selects it the same way the
            // select input does.
            for (int i = 0; i < miniMenu.Count; i++)
            {
                if (miniMenu[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedMiniItem(i);
                }

                if (miniMenu[i].MouseOver(mousePosition))
                {
                    if (mouseClicked)
                    {
                        miniMenu[i].Selected();
                        if (onSelected != null)
                        {
                            onSelected(i);
                        }

                        if (destroyOnSelect)
                        {
                            DestroyMiniMenu();
                        }

                        // Stops the loop after a click. This matters because DestroyMiniMenu nulls
                        // miniMenu, and the next loop test would read its Count.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Clears the flag on the previous item before setting it on the new one.
        /// </summary>
        private void UpdateHighlightedMiniItem(int newMiniHighlightedItem)
        {
            if (newMiniHighlightedItem == highlightedMiniItem)
            {
                return;
            }

            miniMenu[highlightedMiniItem].SetHighlighted(false);
            highlightedMiniItem = newMiniHighlightedItem;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
        }

        /// <summary>
        /// Advances each item every frame while the menu is active.
        /// </summary>
        public void Update(float elapsed)
        {
            if (!miniMenuActive)
            {
                return;
            }

            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].Update(elapsed);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet, float localAlpha)
        {
            if (!miniMenuActive)
            {
                return;
            }

            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].Draw(spriteBatch, sheet, localAlpha);
            }
        }
    }
}
