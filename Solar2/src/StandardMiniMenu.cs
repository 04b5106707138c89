/*
 * Runs a pop-up list of MenuItems for its owner. CreateMiniMenu adopts a list and a highlighted
 * index and makes the menu active. The Init methods lay out and format the items. HandleInput,
 * MouseInput, Update and Draw do nothing unless the menu is active. The highlight moves through
 * UpdateHighlightedMiniItem, which clears the old item before setting the new one. Selecting calls
 * the item's Selected, reports its index to onSelected and, when destroyOnSelect is set, tears the
 * menu down. Cancel plays menu_back and always tears it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Represents a menu to pop up when selecting a lone MenuItem
    /// </summary>
    class StandardMiniMenu
    {
        bool miniMenuActive = false;
        List<MenuItem> miniMenu = null;
        int highlightedMiniItem = 0;
        /// <summary>
        /// When true, a selection closes the menu; when false, it stays open for further choices.
        /// </summary>
        bool destroyOnSelect = false;

        AudioManager audioManager;

        public bool MenuActive { get { return miniMenuActive; } }

        SelectedOptionChanged onSelected;
        MenuItemSelected onDestroyed;

        public StandardMiniMenu(AudioManager audioManager, bool destroyOnSelect, SelectedOptionChanged onSelected, MenuItemSelected onDestroyed)
        {
            this.audioManager = audioManager;
            this.destroyOnSelect = destroyOnSelect;
            this.onSelected = onSelected;
            this.onDestroyed = onDestroyed;
        }

        public void CreateMiniMenu(List<MenuItem> menu, int currentHighlighted)
        {
            // The caller's list is held by reference, not copied. currentHighlighted must be a
            // valid index, or the List indexer throws, as it also does for an empty list.
            miniMenu = menu;
            highlightedMiniItem = currentHighlighted;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
            miniMenuActive = true;
        }

        public void InitMediumMiniMenu(Vector2 menuPos)
        {
            // Layout needs the list from CreateMiniMenu, so calling this first throws.
            if (!miniMenuActive) throw new Exception("Mini Menu must be initiated to init it");
            int widestWidth = MenuItem.WidestWidth<MenuItem>(miniMenu);
            int highestHeight = MenuItem.HighestHeight<MenuItem>(miniMenu);
            int spacing = 4;

            // Rows step by tallest height plus 50: with height 30, items sit at y offsets 0, 80,
            // 160 from menuPos.
            spacing = 50;
            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].Position = menuPos + new Vector2(0, i * (highestHeight + spacing));
                // Passes -15, -13, widestWidth + 30 and highestHeight + 26; with widest 200 and
                // highest 30 that is 230 by 56. Every item gets the same size, so hit areas line
                // up.
                miniMenu[i].HitAreaOnSet(-15, -13, widestWidth +10+20, highestHeight + 2+24);
                
            }
        }

        public void InitFormatting(float textBoxWidth, Align align)
        {
            if (!miniMenuActive) throw new Exception("Mini Menu must be initiated to init it");
            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].TextBox.Width = (int)textBoxWidth;
                miniMenu[i].TextBox.SetAlign(align);
            }
        }

        public void DestroyMiniMenu()
        {
            miniMenuActive = false;
            miniMenu = null;
            // Fires on every teardown, whether from select, cancel or a direct call.
            if (onDestroyed != null) onDestroyed();
        }

        public void HandleInput(InputState input, PlayerIndex? ControllingPlayer)
        {
            if (!miniMenuActive) return;
            PlayerIndex playerIndex2;

            if (input.IsMenuDown(ControllingPlayer))
            {
                int prevMiniHighlightedItem = highlightedMiniItem;

                prevMiniHighlightedItem++;
                // Wraps at the end: with 3 items and index 2, down gives 3, which is not below 3,
                // so it returns to 0.
                if (!(prevMiniHighlightedItem < miniMenu.Count)) prevMiniHighlightedItem = 0;

                UpdateHighlightedMiniItem(prevMiniHighlightedItem);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                int prevMiniHighlightedItem = highlightedMiniItem;

                prevMiniHighlightedItem--;
                // Up from index 0 wraps to the last item.
                if (prevMiniHighlightedItem < 0) prevMiniHighlightedItem = miniMenu.Count - 1;

                UpdateHighlightedMiniItem(prevMiniHighlightedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out playerIndex2))
            {
                miniMenu[highlightedMiniItem].Selected();
                if (onSelected != null) onSelected(highlightedMiniItem);
                // After a teardown the list is null, but the else-if chain ends this call, so
                // nothing reads it again.
                if (destroyOnSelect) DestroyMiniMenu();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex2))
            {
                // Cancel closes the menu regardless of destroyOnSelect.
                audioManager.PlayBasicCue("menu_back");
                DestroyMiniMenu();
            }
        }

        public void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            if (!miniMenuActive) return;
            for (int i = 0; i < miniMenu.Count; i++)
            {
                if (miniMenu[i].MouseOver(mousePosition)) UpdateHighlightedMiniItem(i);
                if (miniMenu[i].MouseOver(mousePosition) & mouseClicked)
                {
                    miniMenu[i].Selected();
                    if (onSelected != null) onSelected(i);
                    if (destroyOnSelect) DestroyMiniMenu();
                    // Returning stops the loop, because DestroyMiniMenu may have nulled the list.
                    // Only the first item under the cursor is selected.
                    return;
                }
            }
        }

        void UpdateHighlightedMiniItem(int newMiniHighlightedItem)
        {
            // Skipping the same index avoids clearing and resetting the same item's highlight.
            if (newMiniHighlightedItem == highlightedMiniItem) return;

            miniMenu[highlightedMiniItem].SetHighlighted(false);

            highlightedMiniItem = newMiniHighlightedItem;

            miniMenu[highlightedMiniItem].SetHighlighted(true);
        }

        public void Update(float elapsed)
        {
            // Also guards against the null list left by DestroyMiniMenu.
            if (!miniMenuActive) return;

            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].Update(elapsed);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet, float localAlpha)
        {
            if (!miniMenuActive) return;
            for (int i = 0; i < miniMenu.Count; i++)
            {
                miniMenu[i].Draw(spriteBatch, sheet, localAlpha);
            }
        }
    }
}
