/*
 * Builds and runs the mission-select menu as a 13-by-3 grid of MissionPopup cells, where columns
 * are missions and rows are asteroid, planet and star bodies. LoadContent fills the grid from the
 * twelve mission trees plus an optional final-boss cell in the last column, and nulls every slot
 * that has no mission. Keyboard or controller movement and mouse hover both move one cursor
 * through CursorChanged and CursorChangedAbsolute, which always leave it on a non-null cell. A
 * select or click goes to MissionSelected, which either shows a refusal message or closes the menu
 * and starts the mission. Update and DrawMenu only visit non-null cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Power;

using PlayerIndex = Microsoft.Xna.Framework.PlayerIndex;

namespace Solar2
{
    class MissionsScreen : MenuScreen
    {
        /// <summary>
        /// Gives access to the running world, whose player body and mission state decide which
        /// mission can start.
        /// </summary>
        private Epsilon epsilon;
        /// <summary>
        /// Cursor column in popups (mission index 0..12); together with cursorY it must point at a
        /// non-null cell, because input and highlighting index popups with it directly.
        /// </summary>
        private int cursorX = 0;
        /// <summary>
        /// Cursor row in popups: 0 asteroid, 1 planet, 2 star.
        /// </summary>
        private int cursorY = 0;

        /// <summary>
        /// Indexed [mission column, body row]; null entries mark empty slots that drawing, updating
        /// and cursor movement all skip.
        /// </summary>
        private MissionPopup[,] popups;

        /// <summary>
        /// Mission names removed from the save game by ActuallyClearMissions.
        /// </summary>
        private List<string> selectedList = null;
        /// <summary>
        /// Body row to band-highlight in DrawMenu, or -1 for none; worked out in LoadContent.
        /// </summary>
        private int selectedTier = -1;

        private TextBox asteroidTitle, planetTitle, starTitle;
        private TextBox nameTextBox, progress;

        private List<TextBox> missionTreeTitles = new List<TextBox>();

        /// <summary>
        /// Used to resume play when a mission is started from this menu.
        /// </summary>
        private PauseMenuScreen pauseScreen;
        /// <summary>
        /// Passed to every popup when drawn: 0 while the mouse is the active pointer, 1 under
        /// controller input or after cursor movement.
        /// </summary>
        private float highlightMulti = 1.0f;
        /// <summary>
        /// When set, the final-boss cell is always shown and missions may be started even if not
        /// yet completed.
        /// </summary>
        private bool overrideUnlockAll = false;

        public MissionsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool overrideUnlockAll) : base()
        {
            this.epsilon = epsilon;
            this.pauseScreen = pauseScreen;
            this.overrideUnlockAll = overrideUnlockAll;
            // Starts in mouse mode; HandleInput and CursorChanged switch it to 1 once controller
            // input or menu movement is seen.
            highlightMulti = 0;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            MissionData.UpdateHighestMissionCompletionRatio();

            AddHeader(Strung.Get("missionscreen_title"));

            AddDescription(Strung.Get("missionscreen_description"));

            AddBackItem();

            // Builds the progress percentage text shown at the top right.
            CalculateProgress();



            // Every cell gets a popup first so the PrepPopup and Activate calls below can work on
            // existing objects; unused slots are set to null afterwards.
            popups = new MissionPopup[13, 3];  // i : mission index
                                               // j : 0 - asteroid, 1 - planet, 2 - star
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    popups[i, j] = new MissionPopup(Main.FontsContent["venus_12"], Vector2.Zero, epsilon, overrideUnlockAll);
                }
            }

            int xBuff = 65;

            // Each tree spans three cells plus a 30 px gap: 65 * 3 + 30 = 225, so trees start at x
            // = 230, 455, 680, 905 and the end-game column at 1130.
            int treeWidth = xBuff * 3 + 30;
            int firstTreeStart = 230;
            int secondTreeStart = firstTreeStart + treeWidth;
            int thirdTreeStart = firstTreeStart + treeWidth * 2;
            int fourthTreeStart = firstTreeStart + treeWidth * 3;
            int endGameTreeStart = firstTreeStart + treeWidth * 4;

            // Rows are 95 px apart, giving row starts y = 190, 285 and 380; DrawMenu relies on
            // this same 95 px spacing for its row band.
            int yBuff = xBuff + 30;

            int firstRowStart = 190;
            int secondRowStart = firstRowStart + yBuff;
            int thirdRowStart = firstRowStart + yBuff * 2;

            // ASTEROID

            PrepPopup(0, 0, MissionTrees.AsteroidTree1, 0, new Vector2(firstTreeStart, firstRowStart), xBuff);

            PrepPopup(3, 0, MissionTrees.AsteroidTree2, 0, new Vector2(secondTreeStart, firstRowStart), xBuff);

            PrepPopup(6, 0, MissionTrees.AsteroidTree3, 0, new Vector2(thirdTreeStart, firstRowStart), xBuff);

            PrepPopup(9, 0, MissionTrees.AsteroidTree4, 0, new Vector2(fourthTreeStart, firstRowStart), xBuff);

            // PLANET

            PrepPopup(0, 1, MissionTrees.PlanetTree1, 1, new Vector2(firstTreeStart, secondRowStart), xBuff);

            PrepPopup(3, 1, MissionTrees.PlanetTree2, 1, new Vector2(secondTreeStart, secondRowStart), xBuff);

            PrepPopup(6, 1, MissionTrees.PlanetTree3, 1, new Vector2(thirdTreeStart, secondRowStart), xBuff);

            PrepPopup(9, 1, MissionTrees.PlanetTree4, 1, new Vector2(fourthTreeStart, secondRowStart), xBuff);

            //STAR

            PrepPopup(0, 2, MissionTrees.StarTree1, 2, new Vector2(firstTreeStart, thirdRowStart), xBuff);

            PrepPopup(3, 2, MissionTrees.StarTree2, 2, new Vector2(secondTreeStart, thirdRowStart), xBuff);

            PrepPopup(6, 2, MissionTrees.StarTree3, 2, new Vector2(thirdTreeStart, thirdRowStart), xBuff);

            PrepPopup(9, 2, MissionTrees.StarTree4, 2, new Vector2(fourthTreeStart, thirdRowStart), xBuff);

            // Column 12 only ever holds the final boss, and it sits on the star row, so the
            // asteroid and planet slots there stay empty.
            popups[12, 0] = null;
            popups[12, 1] = null;

            // The final boss shows only once it has been completed, or when everything is
            // unlocked.
            if (MissionData.IsEitherCompleted("m_finalBoss") || overrideUnlockAll)
            {
                popups[12, 2].Activate("m_finalBoss", new Vector2(endGameTreeStart, thirdRowStart), 2);
            }
            else
            {
                popups[12, 2] = null;
            }



            // One title per tree, in asteroid, planet, star order with four trees each, matching
            // the index assignments below.
            for (int i = 0; i < 12; i++)
            {
                missionTreeTitles.Add(new TextBox(Main.FontsContent["venus_10_1"])
                {
                    TextColor = MenuScreen.SolarYellow,
                    Width = xBuff * 3 - 5,
                    TextAlign = Align.Left | Align.Bottom
                });
            }

            // Titles sit 2 px above their row start and are bottom-aligned, so the text ends just
            // above the tree's first cell.
            missionTreeTitles[0].SetText(Strung.Get("missionscreen_asteroidtree1"));
            missionTreeTitles[0].Position = new Vector2(firstTreeStart, firstRowStart - 2);

            missionTreeTitles[1].SetText(Strung.Get("missionscreen_asteroidtree2"));
            missionTreeTitles[1].Position = new Vector2(secondTreeStart, firstRowStart - 2);

            missionTreeTitles[2].SetText(Strung.Get("missionscreen_asteroidtree3"));
            missionTreeTitles[2].Position = new Vector2(thirdTreeStart, firstRowStart - 2);

            missionTreeTitles[3].SetText(Strung.Get("missionscreen_asteroidtree4"));
            missionTreeTitles[3].Position = new Vector2(fourthTreeStart, firstRowStart - 2);

            missionTreeTitles[4].SetText(Strung.Get("missionscreen_planettree1"));
            missionTreeTitles[4].Position = new Vector2(firstTreeStart, secondRowStart - 2);

            missionTreeTitles[5].SetText(Strung.Get("missionscreen_planettree2"));
            missionTreeTitles[5].Position = new Vector2(secondTreeStart, secondRowStart - 2);

            missionTreeTitles[6].SetText(Strung.Get("missionscreen_planettree3"));
            missionTreeTitles[6].Position = new Vector2(thirdTreeStart, secondRowStart - 2);

            missionTreeTitles[7].SetText(Strung.Get("missionscreen_planettree4"));
            missionTreeTitles[7].Position = new Vector2(fourthTreeStart, secondRowStart - 2);

            missionTreeTitles[8].SetText(Strung.Get("missionscreen_startree1"));
            missionTreeTitles[8].Position = new Vector2(firstTreeStart, thirdRowStart - 2);

            missionTreeTitles[9].SetText(Strung.Get("missionscreen_startree2"));
            missionTreeTitles[9].Position = new Vector2(secondTreeStart, thirdRowStart - 2);

            missionTreeTitles[10].SetText(Strung.Get("missionscreen_startree3"));
            missionTreeTitles[10].Position = new Vector2(thirdTreeStart, thirdRowStart - 2);

            missionTreeTitles[11].SetText(Strung.Get("missionscreen_startree4"));
            missionTreeTitles[11].Position = new Vector2(fourthTreeStart, thirdRowStart - 2);

            // Left at -1 unless the player is in control of a body, is not in a challenge mission
            // and the world is not in the end game.
            selectedTier = -1;


            // Picks the row whose first mission of tree 1 the current body type can play, trying
            // asteroid, planet and star in that order; that row is then band-highlighted and its
            // title drawn in the selected color.
            if (epsilon.world.Player.Control != null && (!epsilon.world.God.Missions.HasActiveMission || !epsilon.world.God.Missions.IsChallengeMission) && !epsilon.world.God.isEndgame)
            {

                if (MissionData.CanPlayMission(epsilon.world.Player.Control.bodyType, MissionTrees.AsteroidTree1[0]))
                {
                    selectedTier = 0;
                }
                else if (MissionData.CanPlayMission(epsilon.world.Player.Control.bodyType, MissionTrees.PlanetTree1[0]))
                {
                    selectedTier = 1;
                }
                else if (MissionData.CanPlayMission(epsilon.world.Player.Control.bodyType, MissionTrees.StarTree1[0]))
                {
                    selectedTier = 2;
                }
            }

            // The cursor starts at (0,0), so this cell is expected to hold a mission.
            popups[0, 0].SetHighlighted(true);



            nameTextBox = new TextBox(Main.FontsContent["venus_30"])
            {
                Position = new Vector2(5, 10),
                TextColor = MenuScreen.SolarYellow,
                ScaleVector = MenuScreen.GetSize(FontSize.Medium),
                TextAlign = Align.Center

            };
            nameTextBox.SetOutline(1.0f, MenuScreen.OutlineColor);


            // The body-row headings sit at the left edge at the same y as each row; the selected
            // tier gets the MenuSelected color.
            asteroidTitle = new TextBox(Main.FontsContent["venus_30"])
            {
                Text = Strung.Get("missionscreen_asteroid_title"),
                Position = new Vector2(50, firstRowStart),
                TextColor = selectedTier == 0 ? MenuScreen.MenuSelected : MenuScreen.SolarYellow,
                ScaleVector = MenuScreen.GetSize(FontSize.Large),
                TextAlign = Align.Center,
                Width = 170,
                Height = 45,
            };

            planetTitle = new TextBox(Main.FontsContent["venus_30"])
            {
                Text = Strung.Get("missionscreen_planet_title"),
                Position = new Vector2(50, firstRowStart + yBuff),
                TextColor = selectedTier == 1 ? MenuScreen.MenuSelected : MenuScreen.SolarYellow,
                ScaleVector = MenuScreen.GetSize(FontSize.Large),
                TextAlign = Align.Center,
                Width = 170,
                Height = 45,
            };

            starTitle = new TextBox(Main.FontsContent["venus_30"])
            {
                Text = Strung.Get("missionscreen_star_title"),
                Position = new Vector2(50, firstRowStart + yBuff * 2),
                TextColor = selectedTier == 2 ? MenuScreen.MenuSelected : MenuScreen.SolarYellow,
                ScaleVector = MenuScreen.GetSize(FontSize.Large),
                TextAlign = Align.Center,
                Width = 170,
                Height = 45,
            };

            asteroidTitle.SetOutline(1.0f, MenuScreen.OutlineColor);
            planetTitle.SetOutline(1.0f, MenuScreen.OutlineColor);
            starTitle.SetOutline(1.0f, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Fills three consecutive columns starting at startX on row startY from a mission tree;
        /// positions step right by xBuff per mission, so with xBuff 65 and startPos.X 230 the cells
        /// are at x = 230, 295, 360.
        /// </summary>
        private void PrepPopup(int startX, int startY, List<string> missionTree, int requiredBody, Vector2 startPos, int xBuff)
        {
            for (int i = 0; i < 3; i++)
            {
                // A tree shorter than three missions leaves its remaining slots null, which cursor
                // movement and drawing then skip.
                if (i < missionTree.Count)
                {
                    popups[startX + i, startY].Activate(missionTree[i], startPos + new Vector2(xBuff * i, 0), requiredBody);
                }
                else
                {
                    popups[startX + i, startY] = null;
                }
            }
        }

        /// <summary>
        /// Handles keyboard and controller navigation, selection and cancel; mouse hover and clicks
        /// arrive separately through MouseInput.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            // Switching the active pointer device toggles the highlight strength passed to the
            // popups.
            if (input.CurrentPointerInput == InputActive.Mouse)
            {
                highlightMulti = 0.0f;
            }
            else if (input.CurrentPointerInput == InputActive.Controller)
            {
                highlightMulti = 1.0f;
            }

            // Only one direction is acted on per call, with down, up, left, right, select and
            // cancel checked in that order.
            if (input.IsMenuDown(ControllingPlayer))
                CursorChanged(0, 1);
            else if (input.IsMenuUp(ControllingPlayer))
                CursorChanged(0, -1);
            else if (input.IsMenuLeft(ControllingPlayer))
                CursorChanged(-1, 0);
            else if (input.IsMenuRight(ControllingPlayer))
                CursorChanged(1, 0);
            else if (input.IsMenuSelect(ControllingPlayer, out PlayerIndex playerIndex))
            {
                // The cursor cell is always non-null, so the selected popup can be read without a
                // null check.
                MissionSelected(popups[cursorX, cursorY].GetMission(), popups[cursorX, cursorY].RequiredBody);
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                ExitScreen();
            }
        }

        /// <summary>
        /// Scans every non-null cell: hovering over a cell moves the cursor onto it, and a mouse
        /// release over a cell selects its mission.
        /// </summary>
        public override void MouseInput(Vector2 mousePosition, bool mouseClickedUp, bool mouseClickedDown, bool mouseDown)
        {
            base.MouseInput(mousePosition, mouseClickedUp, mouseClickedDown, mouseDown);
            // Check Mission Squares
            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null) continue;
                    // Hover is handled before the click check within the same cell, so by the time
                    // a release is handled the cursor is already on the clicked cell and its
                    // RequiredBody matches that cell.
                    if (popups[i, j].MouseOver(mousePosition) && !popups[i, j].isHighlighted)
                    {
                        CursorChangedAbsolute(i, j);
                    }

                    if (mouseClickedUp)
                    {
                        if (popups[i, j].MouseOver(mousePosition))
                        {
                            MissionSelected(popups[i, j].GetMission(), popups[cursorX, cursorY].RequiredBody);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves the cursor by one step with wrap-around on both axes; if the landing cell is empty
        /// it keeps stepping in the same direction until it reaches a filled cell.
        /// </summary>
        private void CursorChanged(int xChange, int yChange)
        {
            highlightMulti = 1.0f;

            int newCursorX = cursorX + xChange;
            int newCursorY = cursorY + yChange;

            // Wrapping: moving left from column 0 lands on column 12, and moving down from the
            // star row lands on the asteroid row.
            if (newCursorX < 0) newCursorX = popups.GetLength(0) - 1;
            else if (newCursorX > popups.GetLength(0) - 1)
                newCursorX = 0;

            if (newCursorY < 0) newCursorY = popups.GetLength(1) - 1;
            else if (newCursorY > popups.GetLength(1) - 1)
                newCursorY = 0;

            // Example: moving up from the final boss at (12,2) lands on (12,1), which is null, so
            // the scan steps to (12,0), also null, then wraps to (12,2) and stops there;
            // CursorChangedAbsolute then sees no change.
            if (popups[newCursorX, newCursorY] == null)
            {
                if (xChange == -1)
                {
                    // The scan stops when it comes back to the first empty cell it landed on, so
                    // each other cell in the line, including the current one, is tried once.
                    int oldNewCursorX = newCursorX;
                    do
                    {
                        newCursorX--;
                        if (newCursorX < 0) newCursorX = popups.GetLength(0) - 1;

                        if (popups[newCursorX, newCursorY] != null)
                            break;
                    } while (newCursorX != oldNewCursorX);
                }
                else if (xChange == 1)
                {
                    int oldNewCursorX = newCursorX;
                    do
                    {
                        newCursorX++;
                        if (newCursorX > popups.GetLength(0) - 1) newCursorX = 0;

                        if (popups[newCursorX, newCursorY] != null)
                            break;
                    } while (newCursorX != oldNewCursorX);
                }
                else if (yChange == -1)
                {
                    int oldNewCursorY = newCursorY;

                    do
                    {
                        newCursorY--;
                        if (newCursorY < 0) newCursorY = popups.GetLength(1) - 1;

                        if (popups[newCursorX, newCursorY] != null)
                            break;
                    } while (newCursorY != oldNewCursorY);
                }
                else if (yChange == 1)
                {
                    int oldNewCursorY = newCursorY;

                    do
                    {
                        newCursorY++;
                        if (newCursorY > popups.GetLength(1) - 1) newCursorY = 0;

                        if (popups[newCursorX, newCursorY] != null)
                            break;
                    } while (newCursorY != oldNewCursorY);
                }
                // If the whole line had no filled cell the cursor stays where it was.
                if (popups[newCursorX, newCursorY] == null) return;
            }

            CursorChangedAbsolute(newCursorX, newCursorY);
        }

        /// <summary>
        /// Moves the highlight from the old cursor cell to the new one and plays the rollover
        /// sound; calls that target the current cell do nothing, so hovering the highlighted cell
        /// never replays the sound.
        /// </summary>
        private void CursorChangedAbsolute(int newCursorX, int newCursorY)
        {
            if (cursorX == newCursorX && cursorY == newCursorY)
            {
                return;
            }

            popups[cursorX, cursorY].SetHighlighted(false);
            cursorX = newCursorX;
            cursorY = newCursorY;
            popups[cursorX, cursorY].SetHighlighted(true);

            Main.GlobalAudio.PlayBasicCue("menu_rollover");
        }

        /// <summary>
        /// Checks in priority order whether the mission may start, showing the first matching
        /// refusal message; only when every check passes does it leave the menu and start the
        /// mission.
        /// </summary>
        private void MissionSelected(string mission, int requiredBody)
        {
            // Demo builds refuse every mission.
            if (!Solar2.Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("menu_notdemo"), Strung.Get("menu_okay"), null);
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("missionscreen_challenge"), null, Strung.Get("menu_cancel"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.God.isEndgame)
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("missionscreen_no"), null, Strung.Get("menu_cancel"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.Player.Control == null || !MissionData.CanPlayMission(epsilon.world.Player.Control.bodyType, mission))
            {
                Main.GlobalAudio.PlayBasicCue("menu_back");
                string text = "";
                // requiredBody picks the wrong-body message for asteroid, planet or star; any
                // other value leaves the text empty.
                switch (requiredBody)
                {
                    case 0:
                        text = Strung.Get("missionscreen_wrongbody1");
                        break;
                    case 1:
                        text = Strung.Get("missionscreen_wrongbody2");
                        break;
                    case 2:
                        text = Strung.Get("missionscreen_wrongbody3");
                        break;

                }
                MessageBoxScreen messageBox = new MessageBoxScreen(text, null, Strung.Get("menu_cancel"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (!MissionData.IsEitherCompleted(mission) && !overrideUnlockAll)
            {
                // Reached only when the current body can play the mission, so this refuses
                // missions that IsEitherCompleted reports as not completed, unless everything is
                // unlocked.
                Main.GlobalAudio.PlayBasicCue("menu_back");
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("missionscreen_notcompleted"), null, Strung.Get("menu_cancel"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                // The menu and pause screen close before the mission is started.
                ExitScreen();
                pauseScreen.BackToGame();
                // Any running mission is aborted and its messages are cleared so they do not carry
                // over into the new one.
                if (epsilon.world.God.Missions.HasActiveMission)
                {
                    epsilon.world.God.Missions.AbortMission();
                    epsilon.world.God.Missions.ClearAllMessages();
                }
                epsilon.world.ClearObjectRemovalList();
                epsilon.world.God.Missions.BeginHackMission(mission);
            }
        }

        /// <summary>
        /// Event-handler signature, so it can be attached to a confirmation message box; it
        /// requires selectedList to be non-null.
        /// </summary>
        private


        void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            // Saving before the edit and loading afterwards make MissionData reread the save
            // game's edited completion lists, and the progress text is rebuilt to match.
            MissionData.SaveMissionsToSavegame();
            for (int i = 0; i < selectedList.Count; ++i)
            {
                Solar2.Main.CurrentSaveGame.completeMissions.Remove(selectedList[i]);
                Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove(selectedList[i]);
            }
            MissionData.LoadMissionsFromSavegame();
            CalculateProgress();
        }

        /// <summary>
        /// Rebuilds the progress TextBox from the story completion ratio, replacing any earlier
        /// one.
        /// </summary>
        private void CalculateProgress()
        {
            bool cheated;
            float ratio = MissionTrees.StoryCompletionRatio(out cheated);
            Color color = cheated ? new Color(220, 180, 0) : new Color(0, 200, 0);
            // A ratio of 0 shows white, overriding the cheated and normal colors.
            if (ratio == 0) color = Color.White;

            // Math.Round uses banker's rounding: a ratio of 0.456 shows "46 %", while 0.125 gives
            // 12.5, which rounds to "12 %".
            progress = new TextBox(Main.FontsContent["venus_30"])
            {
                Text = string.Format("{0} %", (int)Math.Round(100 * ratio)),
                Position = new Vector2(700, 110),
                TextColor = color,
                ScaleVector = MenuScreen.GetSize(FontSize.Header) * 1.3f,
                TextAlign = Align.Right,
                Width = 400
            };
            progress.SetOutline(1.0f, MenuScreen.OutlineColor);
        }

        /// <summary>
        /// Advances every filled popup by the elapsed seconds of this frame.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            float sec = (float)gameTime.ElapsedGameTime.TotalSeconds;

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null) continue;
                    popups[i, j].Update(sec);
                }
            }
        }
        /// <summary>
        /// Draws everything in one sprite batch using the menu transform.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

            // The band is drawn first so the titles and popups appear over it; 165 + tier * 95
            // puts its top 25 px above each row start (190, 285, 380) and its 95 px height matches
            // the row spacing.
            if (selectedTier >= 0)
            {
                spriteBatch.Draw(PowerMain.BlankTexture, new Rectangle(50, 165 + selectedTier * 95, 1180, 95), MenuScreen.MenuSelected * localAlpha * 0.15f);
            }

            asteroidTitle.Draw(spriteBatch, localAlpha);

            planetTitle.Draw(spriteBatch, localAlpha);

            starTitle.Draw(spriteBatch, localAlpha);

            progress.Draw(spriteBatch, localAlpha);
            // Draw Missions

            for (int i = 0; i < popups.GetLength(0); i++)
            {
                for (int j = 0; j < popups.GetLength(1); j++)
                {
                    if (popups[i, j] == null) continue;
                    // highlightMulti follows the last pointer device used, so every popup draws
                    // with the same setting.
                    popups[i, j].Draw(spriteBatch, menuSheet, localAlpha, highlightMulti);
                }
            }

            for (int i = 0; i < missionTreeTitles.Count; ++i)
            {
                missionTreeTitles[i].Draw(spriteBatch, localAlpha);
            }

            spriteBatch.End();
        }
    }
}
