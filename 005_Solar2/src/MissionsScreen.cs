/*
 * Lists twelve mission trees as a three-by-four grid of MissionPopup rows, with the asteroid,
 * planet and star trees by column beneath a story-completion percentage. Keys or pad move a
 * wrapping cursor whose cell is the highlighted popup, and mouse hover moves the same cursor. A
 * click or menu select opens a confirmation box. Accepting removes that tree's missions from the
 * current save game's completion lists, reloads mission data and recomputes the percentage.
 * Because the popups query completion state while drawing, their colors change on the next frame.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    //screen for showing missions.
    class MissionsScreen : MenuScreen
    {
        /// <summary>
        /// Column and row of the highlighted popup; both start at 0, matching the popup that
        /// LoadContent highlights.
        /// </summary>
        private int cursorX;
        private int cursorY;

        /// <summary>
        /// Indexed [column, row]: column 0 holds asteroid trees, 1 planet trees, 2 star trees.
        /// </summary>
        private MissionPopup[,] popups;
        private TextBox asteroidTitle;
        private TextBox planetTitle;
        private TextBox starTitle;
        private TextBox progress;

        Epsilon epsilon;
        /// <summary>
        /// Mission list of the tree awaiting confirmation; MissionGroupSelected sets it and
        /// ActuallyClearMissions reads it after the box is accepted.
        /// </summary>
        List<string> selectedList;

        public MissionsScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MissionData.UpdateHighestMissionCompletionRatio();

            AddHeader(Strung.Get("missionscreen_title"));
            AddDescription(Strung.Get("missionscreen_description"));
            AddBackItem();

            asteroidTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_asteroid_title"),
                GetSize(FontSize.Large), 350, TextBoxAlign.Center);
            // Title x positions 95, 465 and 835 step by 370, the same spacing as the popup columns
            // below them.
            asteroidTitle.Position = new Microsoft.Xna.Framework.Vector2(95, 180);
            asteroidTitle.Color = MenuSelected;

            planetTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_planet_title"),
                GetSize(FontSize.Large), 350, TextBoxAlign.Center);
            planetTitle.Position = new Microsoft.Xna.Framework.Vector2(465, 180);
            planetTitle.Color = MenuSelected;

            starTitle = new TextBox(Main.FontsContent["venus_30"], Strung.Get("missionscreen_star_title"),
                GetSize(FontSize.Large), 350, TextBoxAlign.Center);
            starTitle.Position = new Microsoft.Xna.Framework.Vector2(835, 180);
            starTitle.Color = MenuSelected;

            asteroidTitle.SetOutline(1, OutlineColor);
            planetTitle.SetOutline(1, OutlineColor);
            starTitle.SetOutline(1, OutlineColor);

            // Built here because DrawMenu draws progress unconditionally.
            CalculateProgress();

            popups = new MissionPopup[3, 4];
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    // Column i, row j sits at x 95 + 370i, y 220 + 50j; with 40-pixel-tall hit
                    // areas this leaves 10-pixel gaps between rows, e.g. [1, 2] starts at (465,
                    // 320).
                    popups[i, j] = new MissionPopup(Main.FontsContent["venus_30"], new Microsoft.Xna.Framework.Vector2(95 + (i * 370), 220 + (j * 50)), epsilon);
                }
            }

            popups[0, 0].Activate(Strung.Get("missionscreen_asteroidtree1"), MissionTrees.AsteroidTree1);
            popups[0, 1].Activate(Strung.Get("missionscreen_asteroidtree2"), MissionTrees.AsteroidTree2);
            popups[0, 2].Activate(Strung.Get("missionscreen_asteroidtree3"), MissionTrees.AsteroidTree3);
            popups[0, 3].Activate(Strung.Get("missionscreen_asteroidtree4"), MissionTrees.AsteroidTree4);
            popups[1, 0].Activate(Strung.Get("missionscreen_planettree1"), MissionTrees.PlanetTree1);
            popups[1, 1].Activate(Strung.Get("missionscreen_planettree2"), MissionTrees.PlanetTree2);
            popups[1, 2].Activate(Strung.Get("missionscreen_planettree3"), MissionTrees.PlanetTree3);
            popups[1, 3].Activate(Strung.Get("missionscreen_planettree4"), MissionTrees.PlanetTree4);
            popups[2, 0].Activate(Strung.Get("missionscreen_startree1"), MissionTrees.StarTree1);
            popups[2, 1].Activate(Strung.Get("missionscreen_startree2"), MissionTrees.StarTree2);
            popups[2, 2].Activate(Strung.Get("missionscreen_startree3"), MissionTrees.StarTree3);
            popups[2, 3].Activate(Strung.Get("missionscreen_startree4"), MissionTrees.StarTree4);
            // Highlighted directly because CursorChangedAbsolute would return early for the
            // unchanged cell (0, 0).
            popups[0, 0].SetHighlighted(true);
        }

        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // The else-if chain handles one direction per call, in the order down, up, left,
            // right; select and cancel are checked only when no direction was pressed.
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
                if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
                {
                    // Acts on the cell under the cursor, however it was last moved.
                    MissionGroupSelected(popups[cursorX, cursorY].GetMissions(), popups[cursorX, cursorY].GetMissionTreeName());
                }
                else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                {
                    Main.GlobalAudio.PlayBasicCue("menu_back");
                    ExitScreen();
                }
            }
        }

        public override void MouseInput(Microsoft.Xna.Framework.Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            // For each popup hover is tested before the click, so clicking an unhighlighted popup
            // first moves the cursor onto it and then opens its confirmation.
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

                    if (mouseClicked && popups[i, j].MouseOver(mousePosition))
                    {
                        MissionGroupSelected(popups[i, j].GetMissions(), popups[i, j].GetMissionTreeName());
                    }
                }
            }
        }

        /// <summary>
        /// Moves one step with wraparound on both axes, e.g. left from column 0 lands on column 2
        /// and down from row 3 lands on row 0. If the target cell is null, it keeps scanning in the
        /// pressed direction, wrapping, until it finds a popup or comes back to where it began.
        /// When it finds none, the cursor stays put.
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

                    // Stops at the first non-null cell or after one full lap back to the starting
                    // column.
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
        /// Returns without sound or highlight change when the target is already the cursor cell, as
        /// when a scan laps round to the only remaining popup. The old popup is unhighlighted
        /// before the indices change, since afterwards they point at the new cell.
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

        /// <summary>
        /// The list is kept in a field because the Accepted handler receives only the sender and
        /// player index. Nothing is attached for cancel, so declining leaves the save untouched.
        /// </summary>
        private void MissionGroupSelected(List<string> missionsList, string groupName)
        {
            Main.GlobalAudio.PlayBasicCue("menu_select");
            selectedList = missionsList;

            MessageBoxScreen confirmReplayMessageBox = new MessageBoxScreen
                (groupName + "\n" + Strung.Get("missionscreen_areyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmReplayMessageBox.Accepted += ActuallyClearMissions;
            Main.AddScreen(confirmReplayMessageBox, ControllingPlayer);
        }

        private void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            // Mission state is first written into the save game so the removals act on current
            // data. It is then read back, so that MissionData and the popups that query it while
            // drawing see the cleared missions. Each mission is taken out of both the normal and
            // the cheat completion collections.
            MissionData.SaveMissionsToSavegame();

            for (int i = 0; i < selectedList.Count; i++)
            {
                Solar2.Main.CurrentSaveGame.completeMissions.Remove(selectedList[i]);
                Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove(selectedList[i]);
            }

            MissionData.LoadMissionsFromSavegame();
            CalculateProgress();
        }

        /// <summary>
        /// Green when the story is solvable, amber when StoryCompletionRatio reports it unsolvable,
        /// and white at exactly 0. The ratio is shown as a whole percentage via Math.Round, which
        /// rounds halves to even: 0.456 gives 46 %, while 0.125 gives 12.5 and so 12 %. Each call
        /// replaces the text box with a new one.
        /// </summary>
        private void CalculateProgress()
        {
            bool unsolvable;
            float ratio = MissionTrees.StoryCompletionRatio(out unsolvable);

            Microsoft.Xna.Framework.Color textColor = (!unsolvable) ? new Microsoft.Xna.Framework.Color(0, 200, 0) : new Microsoft.Xna.Framework.Color(220, 180, 0);
            if (ratio == 0)
                textColor = Microsoft.Xna.Framework.Color.White;

            progress = new TextBox(Main.FontsContent["venus_30"],
                    string.Format("{0} %", (int)Math.Round(100 * ratio)),
                    GetSize(FontSize.Header) * 1.3f, 400, TextBoxAlign.Right);
            progress.Position = new Microsoft.Xna.Framework.Vector2(700, 110);
            progress.Color = textColor;
            progress.SetOutline(1, OutlineColor);
        }

        public override void Update(GameTime gameTime, Boolean otherScreenHasFocus, Boolean coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Each popup receives the frame time in seconds and rebuilds its hit area, which
            // MouseInput's hover and click tests rely on.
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
            // Titles, progress and every popup share one batch under the menu matrix, so all their
            // positions are in the same menu coordinates.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

            asteroidTitle.Draw(spriteBatch, localAlpha);
            planetTitle.Draw(spriteBatch, localAlpha);
            starTitle.Draw(spriteBatch, localAlpha);
            progress.Draw(spriteBatch, localAlpha);

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null)
                        continue;

                    popups[i, j].Draw(spriteBatch, menuSheet, localAlpha);
                }
            }

            spriteBatch.End();
        }
    }
}
