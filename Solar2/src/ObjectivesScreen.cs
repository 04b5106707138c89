/*
 * Shows the game's objectives as a 3-by-8 grid of popups, each tied to one objective key, with one
 * cell highlighted as the cursor. LoadContent builds and fills the grid, and it must run before
 * any input, update or draw call because they all index the popups array. Keyboard or pad moves go
 * through CursorChanged, which wraps at the edges, while mouse hover jumps straight to a cell.
 * Both paths end in CursorChangedAbsolute, which moves the highlight. Each frame every popup is
 * updated and drawn, then the description of the cursor cell and the instructions text are drawn
 * on top.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;

namespace Solar2
{
    class ObjectivesScreen : MenuScreen
    {
        /// <summary>
        /// Indexed [column, row]; cursorX and cursorY always index into it, and the cell they name
        /// is the highlighted one.
        /// </summary>
        ObjectiveScreenPopup[,] popups;

        TextBox instructions;

        Vector2 descriptionPosition = new Vector2(180, 540);

        /// <summary>
        /// The cursor starts at [0, 0] to match the highlight that LoadContent puts on that popup.
        /// </summary>
        int cursorX = 0;
        int cursorY = 0;

        public ObjectivesScreen()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();
            
            this.AddBackItem();

            // Three columns and eight rows, 24 cells, which the 24 Activate calls below fill.
            popups = new ObjectiveScreenPopup[3, 8];
            for (int x = 0; x < popups.GetLength(0); ++x)
            {
                for (int y = 0; y < popups.GetLength(1); ++y)
                {
                    // Columns are 360 pixels apart and rows 56, starting at (100, 70); for example
                    // cell [2, 7] lands at (820, 462).
                    popups[x, y] = new ObjectiveScreenPopup(this.Main.FontsContent["venus_12"], new Vector2(100 + x * 360, 70 + y * 56));
                }
            }

            popups[0, 0].Activate("o_entity");
            popups[1, 0].Activate("o_bigCrunch");
            popups[2, 0].Activate("o_elite");

            popups[0, 1].Activate("o_asteroidNursery");
            popups[1, 1].Activate("o_overCrowding");
            popups[2, 1].Activate("o_superClock");

            popups[0, 2].Activate("o_betrayal");
            popups[1, 2].Activate("o_flyingBlind");
            popups[2, 2].Activate("o_supremacy");

            popups[0, 3].Activate("o_ninja");
            popups[1, 3].Activate("o_imLate");
            popups[2, 3].Activate("o_phantom");

            popups[0, 4].Activate("o_gentle");
            popups[1, 4].Activate("o_kitties");
            popups[2, 4].Activate("o_iGotThis");

            popups[0, 5].Activate("o_hoboStar");
            popups[1, 5].Activate("o_lost");
            popups[2, 5].Activate("o_speedCycle");

            popups[0, 6].Activate("o_masterThief");
            popups[1, 6].Activate("o_challengeNovice");
            popups[2, 6].Activate("o_challengePro");

            popups[0, 7].Activate("o_darkChampion");
            popups[1, 7].Activate("o_grindStar");
            popups[2, 7].Activate("o_iDontSuck");

            // Only the start cell is highlighted here; after this, CursorChangedAbsolute moves the
            // highlight together with the cursor.
            popups[0, 0].SetHighlighted(true);

            string instructionsText = Strung.Get("objectivesscreen_instructions");
            instructions = new TextBox(this.menuFont)
            {
                Text = instructionsText,
                Position = new Vector2(360, 600),
                TextColor = new Color(180, 180, 180),
                ScaleVector = MenuScreen.GetSize(FontSize.Small),
                Width = 800,
                TextAlign = Align.TopRightLeft,
            };
            instructions.SetOutline(1, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Turns the stored completion flag for an objective key into a two-state completion level.
        /// </summary>
        private ObjectiveCompletionLevel GetLevel(string name)
        {
            if (ObjectiveData.IsCompleted(name))
            {
                return ObjectiveCompletionLevel.Complete;
            }
            return ObjectiveCompletionLevel.Incomplete;
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // The else-if chain takes at most one direction per call, checked in the order down,
            // up, left, right, so back/cancel is only tested when no direction was pressed.
            if (input.IsMenuDown(this.ControllingPlayer))
            {
                CursorChanged(0, 1);
            }
            else if (input.IsMenuUp(this.ControllingPlayer))
            {
                CursorChanged(0, -1);
            }
            else if (input.IsMenuLeft(this.ControllingPlayer))
            {
                CursorChanged(-1, 0);
            }
            else if (input.IsMenuRight(this.ControllingPlayer))
            {
                CursorChanged(1, 0);
            }
            else
            {
                PlayerIndex index;
                if (input.IsMenuCancel(this.ControllingPlayer, out index))
                {
                    this.Main.GlobalAudio.PlayBasicCue("menu_back");
                    this.ExitScreen();
                }
            }
        }

        /// <summary>
        /// Hovering over a cell that is not already highlighted moves the cursor there, with the
        /// same highlight swap and sound as keyboard movement.
        /// </summary>
        public override void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
        {
            base.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);

            for (int x = 0; x < popups.GetLength(0); ++x)
            {
                for (int y = 0; y < popups.GetLength(1); ++y)
                {
                    // Empty cells are skipped so they never take part in hit testing.
                    if (popups[x, y] == null)
                    {
                        continue;
                    }

                    if (popups[x, y].MouseOver(mousePosition) && !popups[x, y].isHighlighted)
                    {
                        CursorChangedAbsolute(x, y);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor by one step, wrapping around the edges. For example, left from column 0
        /// gives -1, which becomes column 2, and down from row 7 gives 8, which becomes row 0.
        /// </summary>
        private void CursorChanged(int xChange, int yChange)
        {
            int newCursorX = cursorX + xChange;
            int newCursorY = cursorY + yChange;

            if (newCursorX < 0)
            {
                newCursorX = popups.GetLength(0) - 1;
            }
            else if (newCursorX > (popups.GetLength(0) - 1))
            {
                newCursorX = 0;
            }

            if (newCursorY < 0)
            {
                newCursorY = popups.GetLength(1) - 1;
            }
            else if (newCursorY > (popups.GetLength(1) - 1))
            {
                newCursorY = 0;
            }

            // If the target cell is empty, the search keeps stepping in the same direction,
            // wrapping as it goes, until it finds a filled cell or comes back to where it began.
            if (popups[newCursorX, newCursorY] == null)
            {
                // Horizontal moves are tested first, so a call with both changes non-zero searches
                // along the row.
                if (xChange == -1)
                {
                    int first = newCursorX;
                    do
                    {
                        newCursorX--;
                        if (newCursorX < 0)
                        {
                            newCursorX = popups.GetLength(0) - 1;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                        {
                            break;
                        }
                    } while (newCursorX != first);
                }
                else if (xChange == 1)
                {
                    int first = newCursorX;
                    yChange = cursorY;
                    do
                    {
                        newCursorX++;
                        if (newCursorX > popups.GetLength(0) - 1)
                        {
                            newCursorX = 0;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                        {
                            break;
                        }
                    } while (newCursorX != first);
                }
                else if (yChange == -1)
                {
                    int first = newCursorY;
                    do
                    {
                        newCursorY--;
                        if (newCursorY < 0)
                        {
                            newCursorY = popups.GetLength(1) - 1;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                        {
                            break;
                        }
                    } while (newCursorY != first);
                }
                else if (yChange == 1)
                {
                    int first = newCursorY;
                    do
                    {
                        newCursorY++;
                        if (newCursorY > popups.GetLength(1) - 1)
                        {
                            newCursorY = 0;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                        {
                            break;
                        }
                    } while (newCursorY != first);
                }

                // If the whole row or column was empty, the call returns and the cursor does not
                // move.
                if (popups[newCursorX, newCursorY] == null)
                {
                    return;
                }
            }

            CursorChangedAbsolute(newCursorX, newCursorY);
        }

        private void CursorChangedAbsolute(int newCursorX, int newCursorY)
        {
            // A call to the current cell returns early, so the rollover sound is not replayed for
            // every mouse move inside the same cell.
            if (cursorX == newCursorX && cursorY == newCursorY)
            {
                return;
            }

            // The old cell must be cleared before the indices change; otherwise the wrong popup
            // would keep its highlight.
            popups[cursorX, cursorY].SetHighlighted(false);
            cursorX = newCursorX;
            cursorY = newCursorY;
            popups[cursorX, cursorY].SetHighlighted(true);
            this.Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Every popup is advanced by the same frame time in seconds, not just the highlighted
            // one.
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int x = 0; x < popups.GetLength(0); ++x)
            {
                for (int y = 0; y < popups.GetLength(1); ++y)
                {
                    if (popups[x, y] == null)
                    {
                        continue;
                    }

                    popups[x, y].Update(elapsedSeconds);
                }
            }
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // The first batch draws all the popups using the menu transform for this screen.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main as Main).GetMenuMatrix(this)));
            for (int x = 0; x < popups.GetLength(0); ++x)
            {
                for (int y = 0; y < popups.GetLength(1); ++y)
                {
                    if (popups[x, y] == null)
                    {
                        continue;
                    }

                    popups[x, y].Draw(spriteBatch, menuSheet, localAlpha);
                }
            }
            spriteBatch.End();

            // The second batch, with the same transform, draws the description and instructions
            // after the popups, so they appear on top. The description always comes from the cell
            // under the cursor.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, ((Main as Main).GetMenuMatrix(this)));
            this.AddDescription(popups[cursorX, cursorY].GetDescription(), descriptionPosition);
            this.instructions.Draw(spriteBatch, localAlpha);
            spriteBatch.End();
        }
    }
}
