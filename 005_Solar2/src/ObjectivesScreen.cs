/*
 * Shows twenty-four objectives as a three-by-eight grid of ObjectiveScreenPopup tiles. Each tile
 * has an icon, a localized name, a complete or incomplete label and a red or green backdrop. A
 * tile reads its objective's data once in Activate, then only eases its highlight and rebuilds its
 * hit rectangle in Update. ObjectivesScreen moves a wrapping cursor by keys or mouse hover, keeps
 * one tile highlighted, and on each draw passes the highlighted tile's description to
 * AddDescription. Selecting a tile triggers nothing here; only cancel leaves the screen.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// One tile for a single objective: its status comes from data captured in Activate, while its
    /// highlight and hit area are refreshed every frame.
    /// </summary>
    public class ObjectiveScreenPopup
    {
        private SpriteFont font;
        private TextBox nameTextBox;
        private TextBox completedTextBox;
        /// <summary>
        /// Captured in Activate, so a later completion shows only after Activate runs again.
        /// </summary>
        private bool isCompleted;
        private int iconIndex;
        private string description;
        private EasedVector position;
        private EasedFloat highlight;
        /// <summary>
        /// Red when incomplete, green when complete; it tints the backdrop and, blended 30% toward
        /// white, the status label.
        /// </summary>
        private Microsoft.Xna.Framework.Color baseColor;
        public bool isHighlighted;
        public Microsoft.Xna.Framework.Rectangle HitArea;

        public ObjectiveScreenPopup(SpriteFont font, Microsoft.Xna.Framework.Vector2 internalPosition)
        {
            position = new EasedVector(0.5f, Power.Ease.quadEaseInOut);
            position.AbsoluteValue = internalPosition;
            position.Value = internalPosition;

            highlight = new EasedFloat(0.2f, Power.Ease.quadEaseInOut);

            HitArea = Microsoft.Xna.Framework.Rectangle.Empty;

            this.font = font;
            // The first size component scales with the font as LineSpacing / 20, so a 20-pixel
            // line spacing gives 1.0 and 16 gives 0.8. Both labels start 70 pixels in from the
            // popup origin and are 280 wide, leaving the left side for the icon; the status line
            // sits 20 pixels below the name.
            nameTextBox = new TextBox(font, null, new Microsoft.Xna.Framework.Vector2(font.LineSpacing / 20.0f, 1), 280, TextBoxAlign.Center);
            nameTextBox.Position = new Microsoft.Xna.Framework.Vector2(70, 4);
            nameTextBox.Color = MenuScreen.SolarYellow;

            completedTextBox = new TextBox(font, null, new Microsoft.Xna.Framework.Vector2(font.LineSpacing / 20.0f, 1), 280, TextBoxAlign.Center);
            completedTextBox.Position = new Microsoft.Xna.Framework.Vector2(70, 24);

            nameTextBox.SetOutline(1, MenuScreen.OutlineColor);
            completedTextBox.SetOutline(1, MenuScreen.OutlineColor);
        }

        public void Activate(string objName)
        {
            // ObjectiveData returns keys for the name and description, which Strung.Get turns into
            // displayed text.
            isCompleted = ObjectiveData.IsCompleted(objName);
            description = Strung.Get(ObjectiveData.GetDescription(objName));
            nameTextBox.Text = Strung.Get(ObjectiveData.GetName(objName));
            completedTextBox.Text = (!isCompleted) ? Strung.Get("menu_incomplete") : Strung.Get("menu_complete");
            iconIndex = ObjectiveData.GetIcon(objName);
            nameTextBox.SetAlign(TextBoxAlign.Center);
            completedTextBox.SetAlign(TextBoxAlign.Center);

            baseColor = (!isCompleted) ? Microsoft.Xna.Framework.Color.Red : Microsoft.Xna.Framework.Color.Green;
            // Lerp by 0.3 moves each channel 30% of the way to white, e.g. pure red (255, 0, 0)
            // becomes about (255, 76, 76).
            completedTextBox.Color = Microsoft.Xna.Framework.Color.Lerp(baseColor, Microsoft.Xna.Framework.Color.White, 0.3f);
        }

        public void SetHighlighted(bool newIsHighlighted)
        {
            // Only a change of state sets a new highlight target, so repeated calls keep a running
            // ease.
            if (!isHighlighted && newIsHighlighted == true)
            {
                highlight.Value = 1;
                isHighlighted = newIsHighlighted;
            }
            if (isHighlighted && !newIsHighlighted)
            {
                highlight.Value = 0;
                isHighlighted = newIsHighlighted;
            }
        }

        public string GetDescription()
        {
            return description;
        }

        public bool MouseOver(Vector2 mousePosition)
        {
            return HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
        }

        public void Update(float elapsed)
        {
            position.Update(elapsed);
            highlight.Update(elapsed);
            // 350 by 48 at the eased position; rows 56 apart leave an 8-pixel gap and columns 360
            // apart a 10-pixel gap.
            HitArea = new Microsoft.Xna.Framework.Rectangle
                ((int)position.Value.X, (int)position.Value.Y, 350, 48);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, float localAlpha)
        {
            Microsoft.Xna.Framework.Vector2 popupPosition = position.Value;

            // Backdrop alpha runs from 0.15 with no highlight to 0.4 at full highlight, scaled by
            // localAlpha.
            spriteBatch.Draw(PowerMain.BlankTexture, HitArea, baseColor * (localAlpha * (0.15f + 0.25f * highlight.Value)));
            nameTextBox.Draw(spriteBatch, popupPosition, localAlpha);
            completedTextBox.Draw(spriteBatch, popupPosition, localAlpha);

            // The icon is drawn at the popup origin itself at scale 0.75 and placed by the
            // sprite's own origin.
            spriteBatch.Draw(spritesheet.Texture, popupPosition, spritesheet.GetAnimRect(iconIndex),
                Microsoft.Xna.Framework.Color.White * localAlpha, 0.0f, spritesheet.GetAnimOrigin(iconIndex), 0.75f, SpriteEffects.None, 1.0f);
        }
    }

    //screen for showing objectives.
    class ObjectivesScreen : MenuScreen
    {
        private int cursorX;
        private int cursorY;
        private ObjectiveScreenPopup[,] popups;

        private TextBox instructions;

        /// <summary>
        /// Point at which the highlighted tile's description is passed to AddDescription on every
        /// draw.
        /// </summary>
        private Microsoft.Xna.Framework.Vector2 descriptionPosition = new Microsoft.Xna.Framework.Vector2(180, 540);

        public ObjectivesScreen()
        {
        }

        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem();

            // Indexed [column, row] at x 100 + 360i, y 70 + 56j, e.g. [2, 7] at (820, 462). The
            // Activate calls below fill every cell, reading left to right along each row.
            popups = new ObjectiveScreenPopup[3, 8];
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    popups[i, j] = new ObjectiveScreenPopup(Main.FontsContent["venus_12"], new Microsoft.Xna.Framework.Vector2(100 + (i * 360), 70 + (j * 56)));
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
            // Highlighted directly because the cursor fields default to 0 and
            // CursorChangedAbsolute would return early for an unchanged cell.
            popups[0, 0].SetHighlighted(true);

            string instructionsText = Strung.Get("objectivesscreen_instructions");
            instructions = new TextBox(menuFont, instructionsText, GetSize(FontSize.Small), 800, TextBoxAlign.Center);
            instructions.Position = new Microsoft.Xna.Framework.Vector2(360, 600);
            instructions.Color = new Microsoft.Xna.Framework.Color(180, 180, 180);
            instructions.SetOutline(1, OutlineColor);
        }

        /// <summary>
        /// Yields only Complete or Incomplete; no other level comes out of this method.
        /// </summary>
        private ObjectiveCompletionLevel GetLevel(string name)
        {
            if (ObjectiveData.IsCompleted(name))
            {
                return ObjectiveCompletionLevel.Complete;
            }
            else
            {
                return ObjectiveCompletionLevel.Incomplete;
            }
        }

        /// <summary>
        /// Directions are handled one per call in the order down, up, left, right; cancel is
        /// checked only when none was pressed, and there is no select action.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            if (input.IsMenuDown(ControllingPlayer))
            {
                CursorChanged(0, 1);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                CursorChanged(0, -1);
            }
            else if (input.IsMenuLeft(ControllingPlayer))
            {
                CursorChanged(-1, 0);
            }
            else if (input.IsMenuRight(ControllingPlayer))
            {
                CursorChanged(1, 0);
            }
            else
            {
                PlayerIndex playerIndex;
                if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    Main.GlobalAudio.PlayBasicCue("menu_back");
                    ExitScreen();
                }
            }
        }

        /// <summary>
        /// Hover alone moves the cursor; the click flag goes only to the base class.
        /// </summary>
        public override void MouseInput(Microsoft.Xna.Framework.Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null)
                        continue;

                    if (popups[i, j].MouseOver(mousePosition) && !popups[i, j].isHighlighted)
                    {
                        CursorChangedAbsolute(i, j);
                    }
                }
            }
        }

        /// <summary>
        /// Steps with wraparound, e.g. up from row 0 goes to row 7 and right from column 2 goes to
        /// column 0. A null target starts a scan onward in the same direction, also wrapping, that
        /// ends at the first popup or after one lap. If that scan finds nothing, the cursor does
        /// not move.
        /// </summary>
        private void CursorChanged(int xChange, int yChange)
        {
            int newCursorX = cursorX + xChange;
            int newCursorY = cursorY + yChange;

            //entrapment fix
            if (newCursorX < 0)
            {
                newCursorX = popups.GetLength(0) - 1;
            }
            else if (newCursorX > popups.GetLength(0) - 1)
            {
                newCursorX = 0;
            }

            if (newCursorY < 0)
            {
                newCursorY = popups.GetLength(1) - 1;
            }
            else if (newCursorY > popups.GetLength(1) - 1)
            {
                newCursorY = 0;
            }

            if (popups[newCursorX, newCursorY] == null)
            {
                //try to go the rest of the way

                if (xChange == -1) //left
                {
                    int oldCursorX = newCursorX;

                    // Stops at the first non-null cell or once the scan is back at the column it
                    // started from.
                    do
                    {
                        newCursorX--;
                        if (newCursorX < 0)
                        {
                            newCursorX = popups.GetLength(0) - 1;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                            break;

                    } while (newCursorX != oldCursorX);
                }
                else if (xChange == 1) //right
                {
                    int oldCursorX = newCursorX;
                    yChange = cursorY; //not sure why this is here, seems redundant

                    do
                    {
                        newCursorX++;
                        if (newCursorX > popups.GetLength(0) - 1)
                        {
                            newCursorX = 0;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                            break;

                    } while (newCursorX != oldCursorX);
                }
                else if (yChange == -1) //up
                {
                    int oldCursorY = newCursorY;

                    do
                    {
                        newCursorY--;
                        if (newCursorY < 0)
                        {
                            newCursorY = popups.GetLength(1) - 1;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                            break;

                    } while (newCursorY != oldCursorY);
                }
                else if (yChange == 1) //down
                {
                    int oldCursorY = newCursorY;

                    do
                    {
                        newCursorY++;
                        if (newCursorY > popups.GetLength(1) - 1)
                        {
                            newCursorY = 0;
                        }

                        if (popups[newCursorX, newCursorY] != null)
                            break;

                    } while (newCursorY != oldCursorY);
                }

                if (popups[newCursorX, newCursorY] == null)
                    return;
            }

            CursorChangedAbsolute(newCursorX, newCursorY);
        }

        /// <summary>
        /// A target equal to the current cell changes nothing and plays no cue. The old tile is
        /// unhighlighted before the indices are reassigned, because afterwards they name the new
        /// tile.
        /// </summary>
        private void CursorChangedAbsolute(int newCursorX, int newCursorY)
        {
            if (cursorX == newCursorX && cursorY == newCursorY)
                return;

            popups[cursorX, cursorY].SetHighlighted(false);
            cursorX = newCursorX;
            cursorY = newCursorY;
            
            popups[cursorX, cursorY].SetHighlighted(true);
            Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        public override void Update(GameTime gameTime, Boolean otherScreenHasFocus, Boolean coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Frame time in seconds drives each tile's easing and refreshes the hit areas that
            // MouseInput tests.
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null)
                        continue;

                    popups[i, j].Update(elapsed);
                }
            }
        }

        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null)
                        continue;

                    popups[i, j].Draw(spriteBatch, menuSheet, localAlpha);
                }
            }

            // The tiles' batch is closed first, so the description and instructions are drawn
            // afterwards in their own batch, on top of the tiles.
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

            // The highlighted tile's description is handed over on every draw, so it follows the
            // cursor whether it was moved by keys or by hover.
            AddDescription(popups[cursorX, cursorY].GetDescription(), descriptionPosition);
            instructions.Draw(spriteBatch, localAlpha);

            spriteBatch.End();
        }
    }
}
