/*
 * Builds an options screen whose rows can either be stepped left and right like sliders or opened
 * into a pop-up list of choices beside the row. A subclass fills the options list through
 * InitMenu, which must run before any input, update or draw call, because all of them index
 * options[highlightedItem]. Keyboard, gamepad and mouse input all move the highlight through
 * UpdateHighlightedItem, which also refreshes the description text. While miniMenu is non-null,
 * vertical navigation, select and cancel act on the pop-up list instead of the main rows, and
 * left/right stepping is ignored. Three helper buttons (<, -, >) appear beside the highlighted row
 * only when that row is an enabled slider and no pop-up is open.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	public abstract class OptionsScreen : MenuScreen
	{
		protected Epsilon epsilon;
		/// <summary>
		/// Rows in display order. highlightedItem indexes this list, so it must hold at least one
		/// item once InitMenu has run.
		/// </summary>
		protected List<MenuItem> options = new List<MenuItem>(10);
		protected int highlightedItem = 0;
		/// <summary>
		/// miniMenuParent and miniMenu are set and cleared together. A non-null miniMenu is the
		/// test for "pop-up open" throughout this class.
		/// </summary>
		OptionsMenuItem miniMenuParent = null;
		List<MenuItem> miniMenu = null;
		int highlightedMiniItem = 0;
		TextBox sliderHelperLeft, sliderHelperRight, sliderHelperReset;
		/// <summary>
		/// Flash levels for the three helper buttons. Input writes AbsoluteValue = 1 and then Value
		/// = 0. The fill drawn is SolarYellow times (.2 + .2 * Value), so its opacity runs from 0.2
		/// to 0.4, scaled by localAlpha.
		/// </summary>
		DynamicEasedFloat sliderHelperLeftAlpha = new DynamicEasedFloat(10), sliderHelperRightAlpha = new DynamicEasedFloat(10), sliderHelperResetAlpha = new DynamicEasedFloat(10);
		/// <summary>
		/// Vertical offset added to the helper buttons' Y each frame in DrawMenu. InitMenu sets it.
		/// </summary>
		int yyAdd = 0;
		/// <summary>
		/// Offset from a parent row to its pop-up list: 770 to the right, at the same height.
		/// </summary>
		Vector2 miniMenuBuffer = new Vector2(770, 0);
		/// <summary>
		/// Wrap width passed to AddDescription for the highlighted row's text.
		/// </summary>
		protected int DescriptionWidth = 700;

		public OptionsScreen(Epsilon epsilon) : base()
		{
			this.epsilon = epsilon;
		}

		protected void InitMenu()
		{
			InitMenu(menuPosition);
		}

		protected void InitMenu(Vector2 localMenuPosition)
		{
			// The highlight always restarts on row 0, so options[0] must exist after
			// InitializeOptionsMenu fills the list.
			InitializeOptionsMenu(localMenuPosition, options);
			highlightedItem = 0;
			options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
			// The buttons are 20 taller than the tallest row. Together with yyAdd = -10, a row of
			// that height gets a button that overhangs it by 10 above and 10 below.
			int maxHeight = MenuItem.HighestHeight(options);

			yyAdd = -10;
			// The buttons sit at x offsets 760, 850 and 940, each 60 wide, which leaves 30-pixel
			// gaps. Only their X comes from here; DrawMenu overwrites their Y every frame.
			sliderHelperLeft = new TextBox(epsilon.Main.FontsContent["venus_30"])
			{
				Text = "<",
                TextColor = Color.White,
				ScaleVector = new Vector2(.6f, .8f),
				Position = localMenuPosition + new Vector2(760, 0),
				Width = 60,
				Height = maxHeight + 20,
				TextAlign = Align.CENTER,
			};
			sliderHelperReset = new TextBox(epsilon.Main.FontsContent["venus_30"])
			{
				Text = "-",
                TextColor = Color.White,
				ScaleVector = new Vector2(.6f, .8f),
				Position = localMenuPosition + new Vector2(850, 0),
				Width = 60,
				Height = maxHeight + 20, 
				TextAlign = Align.CENTER,
			};
			sliderHelperRight = new TextBox(epsilon.Main.FontsContent["venus_30"])
			{
				Text = ">",
                TextColor = Color.White,
				ScaleVector = new Vector2(.6f, .8f),
				Position = localMenuPosition + new Vector2(940, 0),
				Width = 60,
				Height = maxHeight + 20, 
				TextAlign = Align.CENTER,
			};
			sliderHelperLeft.SetOutline(1, OutlineColor);
			sliderHelperReset.SetOutline(1, OutlineColor);
			sliderHelperRight.SetOutline(1, OutlineColor);
		}

		protected void CreateMiniMenuWithCurrent()
		{
			// Disabled rows never open a pop-up.
			if ((options[highlightedItem] as OptionsMenuItem).IsDisabled) return;
			CreateMiniMenu(options[highlightedItem] as OptionsMenuItem);
		}

		void CreateMiniMenu(OptionsMenuItem miniMenuParent)
		{
			// Slider rows have no Selections list, so they cannot open a pop-up.
			if (miniMenuParent.Selections == null) throw new Exception("Cannot create mini-menu with slider menu option");
			//Close Mini-Menu
			if (miniMenu != null && this.miniMenuParent == miniMenuParent)
			{
				DestroyMiniMenu();
				return;
			}

			//Create Mini-Menu
			miniMenu = new List<MenuItem>(10);
			this.miniMenuParent = miniMenuParent;
			Vector2 miniMenuPosition = miniMenuParent.Position + miniMenuBuffer;
			for (int i = 0; i < miniMenuParent.Selections.Length; i++)
			{
				// Creates one entry per selection string. Each entry calls MiniMenuItemSelected
				// when it is chosen.
				miniMenu.Add(new OptionsMiniMenuItem(Main.GlobalAudio, MiniMenuItemSelected, menuFont, miniMenuParent.Selections[i]));
			}

			InitializeStandardMenuWide(miniMenuPosition, miniMenu);

			// The pop-up opens with the parent's current choice highlighted, so CurrentSelected
			// must be a valid index into Selections.
			highlightedMiniItem = miniMenuParent.CurrentSelected;
			miniMenu[highlightedMiniItem].SetHighlighted(true);
			miniMenuParent.SetSelected(true);
		}

		void MiniMenuItemSelected()
		{
			// The chosen index is taken from the highlight, not from the entry that fired.
			// MouseInput highlights an entry before passing it the click, so the two agree.
			int itemSelected = highlightedMiniItem;
            // The callback runs before the parent stores the new selection, so it still sees the
            // old value there.
            if (miniMenuParent.SelectionCallback != null) miniMenuParent.SelectionCallback(itemSelected);
			miniMenuParent.SetSelectedSelection(itemSelected);
			DestroyMiniMenu();
		}

		void DestroyMiniMenu()
		{
			// Requires an open pop-up; miniMenuParent must be non-null here.
			miniMenuParent.SetSelected(false);
			miniMenu = null;
			miniMenuParent = null;
		}

		public override void HandleInput(InputState input)
		{
			//Handle Input for Menu Item Option Container Class
			base.HandleInput(input);

			// Press-style stepping (IsMenuLeft/Right) and held-style stepping
			// (IsMenuLeftDown/RightDown) are two separate if-chains, so one frame can call both
			// InputStepLeft and InputStepLeftDown.
			if (input.IsMenuLeft(ControllingPlayer))
			{
				if (miniMenu == null)
				{
					if (options[highlightedItem] is OptionsMenuItem)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepLeft();
						sliderHelperLeftAlpha.AbsoluteValue = 1;
						sliderHelperLeftAlpha.Value = 0;
					}
				}
			}
			else if (input.IsMenuRight(ControllingPlayer))
			{
				if (miniMenu == null)
				{
					if (options[highlightedItem] is OptionsMenuItem)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepRight();
						sliderHelperRightAlpha.AbsoluteValue = 1;
						sliderHelperRightAlpha.Value = 0;
					}
				}
			}

			if (input.IsMenuLeftDown(ControllingPlayer))
			{
				if (miniMenu == null)
				{
					if (options[highlightedItem] is OptionsMenuItem)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepLeftDown();
						sliderHelperLeftAlpha.AbsoluteValue = 1;
						sliderHelperLeftAlpha.Value = 0;
					}
				}
			}
			else if (input.IsMenuRightDown(ControllingPlayer))
			{
				if (miniMenu == null)
				{
					if (options[highlightedItem] is OptionsMenuItem)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepRightDown();
						sliderHelperRightAlpha.AbsoluteValue = 1;
						sliderHelperRightAlpha.Value = 0;
					}
				}
			}
			else
			{
				//Reset InputIsAlreadyClicked for Options Menu Items
				for (int i = 0; i < options.Count; i++)
				{
					if (options[i] is OptionsMenuItem) (options[i] as OptionsMenuItem).NoStepInput();
				}

				PlayerIndex playerIndex;
				if (input.IsMenuDown(ControllingPlayer))
				{
					if (miniMenu == null)
					{
						int newHighlightedItem = highlightedItem;
						newHighlightedItem++;
						// Wraps around. With 5 rows, moving down from index 4 gives 5, which
						// resets to 0.
						if (newHighlightedItem >= options.Count) newHighlightedItem = 0;
						UpdateHighlightedItem(newHighlightedItem);
					}
					else
					{
						int newMiniHighlightedItem = highlightedMiniItem;
						newMiniHighlightedItem++;
						if (newMiniHighlightedItem >= miniMenu.Count) newMiniHighlightedItem = 0;
						UpdateHighlightedMiniItem(newMiniHighlightedItem);
					}
				}
				else if (input.IsMenuUp(ControllingPlayer))
				{
					if (miniMenu == null)
					{
						int newHighlightedItem = highlightedItem;
						newHighlightedItem--;
						// Moving up from row 0 wraps to the last row.
						if (newHighlightedItem < 0) newHighlightedItem = options.Count - 1;
						UpdateHighlightedItem(newHighlightedItem);
					}
					else
					{
						int newMiniHighlightedItem = highlightedMiniItem;
						newMiniHighlightedItem--;
						if (newMiniHighlightedItem < 0) newMiniHighlightedItem = miniMenu.Count - 1;
						UpdateHighlightedMiniItem(newMiniHighlightedItem);
					}
				}
				else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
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
					if (miniMenu == null)
					{
						// Cancel activates the back item as if it had been selected. Only when
						// there is no back item does the screen play the back cue and exit itself.
						if (backItem != null) backItem.Selected();
						else
						{
						Main.GlobalAudio.PlayBasicCue("menu_back");
							ExitScreen();
						}
					}
					else
					{
						// With a pop-up open, cancel only closes the pop-up and leaves the screen
						// open.
						Main.GlobalAudio.PlayBasicCue("menu_back");
						DestroyMiniMenu();
					}
				}
			}
        }

		public override void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
		{
			//Handle Input for Menu Item Option Container Class
			base.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);

			// Every row receives slider mouse input, not just the highlighted one, so a drag can
			// keep acting on its own row.
			for (int i = 0; i < options.Count; i++)
			{
				if (options[i] is OptionsMenuItem)
				{
					(options[i] as OptionsMenuItem).SliderMouseInput(mousePosition, mouseClickedDown, mouseDown);
				}
			}

			for (int i = 0; i < options.Count; i++)
			{
				if (options[i].MouseOver(mousePosition)) UpdateHighlightedItem(i);
				// Clicking a different row while a pop-up is open closes the pop-up first. The new
				// row's click is then handled on the same pass.
				if (miniMenuParent != null && options[i] != miniMenuParent && options[i].MouseOver(mousePosition) && mouseClickedUp) DestroyMiniMenu();
				options[i].MouseClicked(mousePosition, mouseClickedUp);
			}
			if (miniMenu != null)
			{
				for (int i = 0; i < miniMenu.Count; i++)
				{
					if (miniMenu[i].MouseOver(mousePosition)) UpdateHighlightedMiniItem(i);
					miniMenu[i].MouseClicked(mousePosition, mouseClickedUp);
					//Selecting a mini-menu item closes the mini-menu
					if (miniMenu == null) break; 
				}
			}

			// The hit tests use the Y that DrawMenu last assigned, which is the highlighted row's
			// position from the previous frame.
			if (showSliderButtons())
			{
				if (sliderHelperLeft.DerivedHitArea().Contains((int)mousePosition.X, (int)mousePosition.Y))
				{
					sliderHelperLeftAlpha.AbsoluteValue = 1;
					sliderHelperLeftAlpha.Value = 0;
					// Stepping repeats every frame while the button is held. The reset button acts
					// only on mouseClickedDown, so it fires once per press.
					if (mouseDown)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepLeftDown();
					}
				}
				if (sliderHelperRight.DerivedHitArea().Contains((int)mousePosition.X, (int)mousePosition.Y))
				{
					sliderHelperRightAlpha.AbsoluteValue = 1;
					sliderHelperRightAlpha.Value = 0;
					if (mouseDown)
					{
						(options[highlightedItem] as OptionsMenuItem).InputStepRightDown();
					}
				}
				if (sliderHelperReset.DerivedHitArea().Contains((int)mousePosition.X, (int)mousePosition.Y))
				{
					sliderHelperResetAlpha.AbsoluteValue = 1;
					sliderHelperResetAlpha.Value = 0;
					if (mouseClickedDown)
					{
						(options[highlightedItem] as OptionsMenuItem).CallSliderDefault();
						Main.GlobalAudio.PlayBasicCue("menu_select");
					}
				}
			}
		}

		void UpdateHighlightedItem(int newHighlightedItem)
		{
			// Returning early here keeps a row that stays under the mouse from re-adding its
			// description every frame.
			if (newHighlightedItem == highlightedItem) return;
			options[highlightedItem].SetHighlighted(false);
			highlightedItem = newHighlightedItem;
			options[highlightedItem].SetHighlighted(true);
            AddDescription(options[highlightedItem].Description, DescriptionWidth);
		}

		void UpdateHighlightedMiniItem(int newMiniHighlightedItem)
		{
			if (newMiniHighlightedItem == highlightedMiniItem) return;
			miniMenu[highlightedMiniItem].SetHighlighted(false);
			highlightedMiniItem = newMiniHighlightedItem;
			miniMenu[highlightedMiniItem].SetHighlighted(true);
		}

		bool showSliderButtons()
		{
			// Buttons show only for an enabled slider row with no pop-up open. MouseInput, Update
			// and DrawMenu all use this same test, so the flashes freeze while the buttons are
			// hidden.
			return (options[highlightedItem] is OptionsMenuItem && (options[highlightedItem] as OptionsMenuItem).IsSlider && !(options[highlightedItem] as OptionsMenuItem).IsDisabled && miniMenu == null);
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < options.Count; i++)
            {
                options[i].Update(elapsedTime);
            }
            if (miniMenu != null)
            {
                for (int i = 0; i < miniMenu.Count; i++)
                {
                    miniMenu[i].Update(elapsedTime);
                }
            }

			if (showSliderButtons())
			{
				sliderHelperLeftAlpha.Update(elapsedTime);
				sliderHelperResetAlpha.Update(elapsedTime);
				sliderHelperRightAlpha.Update(elapsedTime);
			}
		}

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
		{
			// The menu matrix positions the items, pop-up and buttons in the same space that
			// MouseInput hit-tests against.
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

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

            if (showSliderButtons())
            {
				// All three buttons follow the highlighted row's Y each frame, shifted by yyAdd. A
				// flash value of 1 gives fill opacity 0.2 + 0.2 = 0.4.
				sliderHelperLeft.Y = (int)options[highlightedItem].Position.Y + yyAdd;
				sliderHelperReset.Y = (int)options[highlightedItem].Position.Y + yyAdd;
				sliderHelperRight.Y = (int)options[highlightedItem].Position.Y + yyAdd;
				spriteBatch.Draw(PowerMain.BlankTexture, sliderHelperLeft.DerivedArea(), SolarYellow * ((.2f + .2f * sliderHelperLeftAlpha.Value) * localAlpha));
                spriteBatch.Draw(PowerMain.BlankTexture, sliderHelperReset.DerivedArea(), SolarYellow * ((.2f + .2f * sliderHelperResetAlpha.Value) * localAlpha));
                spriteBatch.Draw(PowerMain.BlankTexture, sliderHelperRight.DerivedArea(), SolarYellow * ((.2f + .2f * sliderHelperRightAlpha.Value) * localAlpha));
				// Small per-button text offsets. The reset glyph sits one pixel lower than the
				// arrows.
				sliderHelperLeft.Draw(spriteBatch, localAlpha, new Vector2(0, 2));
				sliderHelperReset.Draw(spriteBatch, localAlpha, new Vector2(0, 3));
				sliderHelperRight.Draw(spriteBatch, localAlpha, new Vector2(0, 2));
            }
			spriteBatch.End();
        }
	}
}
