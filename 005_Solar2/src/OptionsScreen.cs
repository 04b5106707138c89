/*
 * Runs a vertical list of option rows that can be driven by keyboard, gamepad or mouse, and shows
 * the highlighted row's description in the shared description box. A row with a selection list can
 * open a mini menu of its choices, placed 770 units to its right. While the mini menu is open, up,
 * down, select and cancel act on it instead of the rows. Picking a choice calls the parent's
 * SelectionCallback, stores the choice on the parent and closes the mini menu. Subclasses fill
 * options and then call InitMenu. Left and right input and mouse drags go to slider rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public abstract class OptionsScreen : MenuScreen
    {
        Vector2 miniMenuBuffer = new Vector2(770, 0);

        /// <summary>
        /// Received by the constructor and kept for subclasses; it is not used in this class.
        /// </summary>
        protected Epsilon epsilon;

        protected List<MenuItem> options = new List<MenuItem>(10);

        /// <summary>
        /// Index into options of the single highlighted row; it is changed only through
        /// UpdateHighlightedItem so that the old row is cleared first.
        /// </summary>
        protected int highlightedItem;

        /// <summary>
        /// miniMenu being null means no mini menu is open; CreateMiniMenu and DestroyMiniMenu set
        /// and clear it together with miniMenuParent.
        /// </summary>
        OptionsMenuItem miniMenuParent;
        List<MenuItem> miniMenu;
        int highlightedMiniItem;

        /// <summary>
        /// Passed to AddDescription, but the description box takes its width only when it is first
        /// created.
        /// </summary>
        protected int DescriptionWidth = 700;

        ///
        /// STRUCTORS
        /// 
        public OptionsScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;
        }

        /// <summary>
        /// Call after options is filled and after LoadContent, because it reads options[0] and
        /// builds the description with menuFont; an empty list throws.
        /// </summary>
        protected void InitMenu()
        {
            InitMenu(menuPosition);
        }

        protected void InitMenu(Vector2 localMenuPosition)
        {
            InitializeOptionsMenu(localMenuPosition, options);
            highlightedItem = 0;
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
        }

        protected void CreateMiniMenuWithCurrent()
        {
            // The highlighted row must be an OptionsMenuItem; for any other type the cast gives
            // null and CreateMiniMenu fails on its first access.
            CreateMiniMenu(options[highlightedItem] as OptionsMenuItem);
        }

        void CreateMiniMenu(OptionsMenuItem miniMenuParent)
        {
            // Slider rows have no Selections list, so they cannot open a mini menu.
            if (miniMenuParent.Selections == null)
            {
                throw new Exception("Cannot create mini-menu with slider menu option");
            }

            // A second request for the same parent closes its open mini menu instead of rebuilding
            // it.
            if (miniMenu != null && this.miniMenuParent == miniMenuParent)
            {
                DestroyMiniMenu();
                return;
            }

            miniMenu = new List<MenuItem>(10);
            this.miniMenuParent = miniMenuParent;

            Vector2 miniMenuPosition = miniMenuParent.Position + miniMenuBuffer;

            for (int i = 0; i < miniMenuParent.Selections.Length; i++)
            {
                miniMenu.Add(new OptionsMiniMenuItem(
                    Main.GlobalAudio, new MenuItemSelected(MiniMenuItemSelected),
                    menuFont, miniMenuParent.Selections[i]));
            }

            // Uses the wide layout, with rows 50 apart and no spacers.
            InitializeStandardMenuWide(miniMenuPosition, miniMenu, null);

            // The mini highlight starts on the parent's current choice, so CurrentSelected must be
            // a valid index into Selections.
            highlightedMiniItem = miniMenuParent.CurrentSelected;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
            // The parent stays marked as selected while its mini menu is open, and DestroyMiniMenu
            // clears the mark.
            miniMenuParent.SetSelected(true);
        }

        void MiniMenuItemSelected()
        {
            // The entry that is highlighted is the one applied. Mouse clicks still pick the right
            // entry because MouseInput highlights the hovered entry before passing it the click.
            int selectedItem = highlightedMiniItem;

            if (miniMenuParent.SelectionCallback != null)
            {
                // The callback runs before SetSelectedSelection updates the parent.
                miniMenuParent.SelectionCallback(selectedItem);
            }

            miniMenuParent.SetSelectedSelection(selectedItem);
            DestroyMiniMenu();
        }

        void DestroyMiniMenu()
        {
            // Requires an open mini menu, since it dereferences miniMenuParent.
            miniMenuParent.SetSelected(false);
            miniMenu = null;
            miniMenuParent = null;
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Slider rows get mouse position, click and hold every frame, even while a mini menu
            // is open.
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i] is OptionsMenuItem)
                {
                    (options[i] as OptionsMenuItem).SliderMouseInput(mousePosition, input.IsLeftMouseClick(), input.IsLeftMouseDown());
                }
            }

            if (input.IsMenuLeft(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepLeft();
                }
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepRight();
                }
            }

            // A held left or right ends input handling for this frame, so NoStepInput and the up,
            // down, select and cancel checks are skipped.
            if (input.IsMenuLeftDown(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepLeftDown();
                }
                return;
            }
            else if (input.IsMenuRightDown(ControllingPlayer))
            {
                if (miniMenu == null && options[highlightedItem] is OptionsMenuItem)
                {
                    (options[highlightedItem] as OptionsMenuItem).InputStepRightDown();
                }
                return;
            }

            // Reached only when neither direction is held, so each slider row is told that
            // stepping has stopped.
            for (int i = 0; i < options.Count; i++)
            {
                if (options[i] is OptionsMenuItem)
                {
                    (options[i] as OptionsMenuItem).NoStepInput();
                }
            }


            if (input.IsMenuDown(ControllingPlayer))
            {
                if (miniMenu == null)
                {
                    int newHighlightedItem = highlightedItem;
                    newHighlightedItem++;

                    // Navigation wraps around: with 5 rows, down from index 4 goes to 0, and up
                    // from 0 goes to 4.
                    if (newHighlightedItem >= options.Count)
                    {
                        newHighlightedItem = 0;
                    }

                    UpdateHighlightedItem(newHighlightedItem);
                }
                else
                {
                    int newMiniHighlightedItem = highlightedMiniItem;
                    newMiniHighlightedItem++;

                    if (newMiniHighlightedItem >= miniMenu.Count)
                    {
                        newMiniHighlightedItem = 0;
                    }

                    UpdateHighlightedMiniItem(newMiniHighlightedItem);
                }
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                if (miniMenu == null)
                {
                    int newHighlightedItem = highlightedItem;
                    newHighlightedItem--;

                    if (newHighlightedItem < 0)
                    {
                        newHighlightedItem = options.Count - 1;
                    }

                    UpdateHighlightedItem(newHighlightedItem);
                }
                else
                {
                    int newMiniHighlightedItem = highlightedMiniItem;
                    newMiniHighlightedItem--;

                    if (newMiniHighlightedItem < 0)
                    {
                        newMiniHighlightedItem = miniMenu.Count - 1;
                    }

                    UpdateHighlightedMiniItem(newMiniHighlightedItem);
                }
            }
            else if (input.IsMenuSelect(ControllingPlayer, out PlayerIndex playerIndex))
            {
                if (miniMenu == null)
                {
                    options[highlightedItem].Selected();
                }
                else
                {
                    miniMenu[highlightedMiniItem].Selected();
                }
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // With no mini menu open, cancel goes through the back item's own callback if one
                // exists, and otherwise exits directly; with a mini menu open, cancel closes only
                // the mini menu.
                if (miniMenu == null)
                {
                    if (backItem != null)
                    {
                        backItem.Selected();
                    }
                    else
                    {
                        Main.GlobalAudio.PlayBasicCue("menu_back");
                        ExitScreen();
                    }
                }
                else
                {
                    Main.GlobalAudio.PlayBasicCue("menu_back");
                    DestroyMiniMenu();
                }
            }
        }

        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            for (int i = 0; i < options.Count; i++)
            {
                // Hovering highlights a row, so the row that was hovered last in the loop ends up
                // highlighted.
                if (options[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedItem(i);
                }

                // Clicking a different row while a mini menu is open closes that menu before the
                // clicked row handles the click.
                if (miniMenuParent != null && options[i] != miniMenuParent)
                {
                    if (options[i].MouseOver(mousePosition))
                    {
                        if (mouseClicked)
                        {
                            /// If we click elsewhere, kill the mini menu
                            DestroyMiniMenu();
                        }
                    }
                }

                options[i].MouseClicked(mousePosition, mouseClicked);
            }

            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    if (miniMenu[i].MouseOver(mousePosition))
                    {
                        UpdateHighlightedMiniItem(i);
                    }

                    miniMenu[i].MouseClicked(mousePosition, mouseClicked);
                    // Clicking an entry can call MiniMenuItemSelected, which sets miniMenu to
                    // null, so the loop stops before it indexes the cleared list.
                    if (miniMenu == null)
                    {
                        break;
                    }
                }
            }
        }

        void UpdateHighlightedItem(int newHighlightedItem)
        {
            // Returning early keeps the description from being rebuilt every frame while the
            // pointer rests on the same row.
            if (newHighlightedItem == highlightedItem)
            {
                return;
            }

            options[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
        }

        void UpdateHighlightedMiniItem(int newMiniHighlightedItem)
        {
            if (newMiniHighlightedItem == highlightedMiniItem)
            {
                return;
            }

            miniMenu[highlightedMiniItem].SetHighlighted(false);
            highlightedMiniItem = newMiniHighlightedItem;
            miniMenu[highlightedMiniItem].SetHighlighted(true);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
          bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < options.Count; i++)
            {
                options[i].Update(time);
            }

            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    miniMenu[i].Update(time);
                }
            }
        }

        /// <summary>
        /// Rows are drawn first and mini menu entries after them, so the mini menu appears over the
        /// rows. This method opens and closes its own batch, as MenuScreen.Draw requires.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend,
                              null, null, null, null,
                              (base.Main as Main).GetMenuMatrix(this));

            for (int i = 0; i < options.Count; i++)
            {
                options[i].Draw(spriteBatch, menuSheet, localAlpha);
            }

            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    miniMenu[i].Draw(spriteBatch, menuSheet, localAlpha);
                }
            }

            spriteBatch.End();
        }
    }
}
