/*
 * Runs the in-game pause menu as a popup. It saves the game on creation, forces a fixed time step
 * and starts pause music in LoadContent, and undoes both in BackToGame. BuildMenu builds a
 * nine-item menu that keyboard and mouse input navigate through UpdateHighlightedItem, while side
 * panels show play statistics, credits and physics or dark-matter indicators. Each menu choice
 * either opens another screen over this one or shows a message box that blocks it. Holding the
 * left mouse button on the drawn emblem long enough for holdDownTimer to finish sets two flags,
 * which this screen then passes as unlock overrides to the respawn, physics and settings screens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    public class PauseMenuScreen : MenuScreen
    {
        Epsilon epsilon;
        /// <summary>
        /// Static, so it is shared by every pause screen in the process: only the first one drawn
        /// while its cooldown is still positive fades the back buffer to black.
        /// </summary>
        static bool firstCooldown = true;

        /// <summary>
        /// Index into menuItems of the single item drawn highlighted. BuildMenu resets it to 0.
        /// </summary>
        int highlightedItem;

        TextBox statsTitle;
        TextBox versionText;

        /// <summary>
        /// Each stats and credits title box has a matching value or name box at the same index in
        /// the paired list, and the draw loops rely on the pairs having equal counts.
        /// </summary>
        List<StandardMenuItem> menuItems = new List<StandardMenuItem>(10);
        List<TextBox> creditsTextBoxes = new List<TextBox>(10);
        List<TextBox> creditsNameTextBoxes = new List<TextBox>(10);
        List<TextBox> statsTextBoxes = new List<TextBox>(10);
        List<TextBox> statsValueTextBoxes = new List<TextBox>(10);

        /// <summary>
        /// Null when sound effects were off at load time, or after BackToGame has stopped it.
        /// </summary>
        public SoundEffectInstance pauseMusic;
        /// <summary>
        /// The caller's time-step setting, saved in LoadContent so that BackToGame can restore it.
        /// </summary>
        private bool wasFixedTimeStep;
        /// <summary>
        /// Full-version state at the last BuildMenu; Update rebuilds the menu when the live value
        /// differs.
        /// </summary>
        private bool isFullVersionOnMenuBuild;

        /// <summary>
        /// Advanced in Update and reset in HandleInput whenever the left button is up or outside
        /// the emblem's area, so only a continuous hold on the emblem lets it finish.
        /// </summary>
        private Timer holdDownTimer = new Timer(4.0f, 1);
        /// <summary>
        /// Once set these stay on for the life of this screen. Each is only passed onward combined
        /// with Main.IsFullVersion.
        /// </summary>
        bool hackWasGOn = false;
        bool hackWasAOn = false;

        TextBox physicsOn;
        TextBox darkOn;

        /// <summary>
        /// Counts down from 0.1 s in Update and is clamped to -1 once negative, so the first-draw
        /// fade only runs within that first tenth of a second.
        /// </summary>
        float cooldown = 0.1f;

        /// <summary>
        /// IsPopup marks the screen as an overlay on the game screen, and the game is saved as soon
        /// as the pause screen is created.
        /// </summary>
        public PauseMenuScreen(Epsilon epsilon)
        {
            this.epsilon = epsilon;

            IsPopup = true;
            epsilon.SaveGame(true);
        }

        public override void LoadContent()
        {
            base.LoadContent();

            wasFixedTimeStep = Main.IsFixedTimeStep;
            // The time step stays fixed while paused; BackToGame puts back the value stored on the
            // line above.
            Main.IsFixedTimeStep = true;

            // Music only starts when sound effects are enabled, so pauseMusic may stay null and is
            // null-checked wherever it is used.
            if (Main.GlobalAudio.SoundEffectEnabled)
            {
                pauseMusic = Main.GlobalAudio.GetCueWrapper("music_pause").Play(true, true);
            }

            versionText = new TextBox(menuFont, "v1.13 ANDROID", GetSize(FontSize.Small));
            versionText.Position = new Vector2(240f, 196f);
            versionText.SetOutline(1, OutlineColor);

            // The menu is built before the side panels, which do not depend on it.
            BuildMenu();

            Vector2 statsPosition = new Vector2(560f, 350f);
            statsTitle = new TextBox(menuFont, Strung.Get("pause_stats"), GetSize(FontSize.Medium), 500f, TextBoxAlign.Left);
            // The stats heading sits 10 units left of and 30 above the first stat row, at (550,
            // 320).
            statsTitle.Position = statsPosition -
                new Vector2(10f, 30f);
            statsTitle.SetOutline(1, OutlineColor);


            // TimeSpan's default format gives hours, minutes and seconds, so 3725 seconds shows as
            // 01:02:05.
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_time")) + " (HH:MM:SS):", TimeSpan.FromSeconds(StatsData.GetInteger("s_time")).ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_travelDistance")) + ":", StatsData.GetInteger("s_travelDistance").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_asteroidsDestroyed")) + ":", StatsData.GetInteger("s_asteroidsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_planetsDestroyed")) + ":", StatsData.GetInteger("s_planetsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_starsDestroyed")) + ":", StatsData.GetInteger("s_starsDestroyed").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_shipsDestroyedByYourLife")) + ":", StatsData.GetInteger("s_shipsDestroyedByYourLife").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_mostAsteroidsAroundPlanet")) + ":", StatsData.GetInteger("s_mostAsteroidsAroundPlanet").ToString(), statsPosition);
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_largestMultiStarSystem")) + ":", StatsData.GetInteger("s_largestMultiStarSystem").ToString(), statsPosition);
            TimeSpan fastestSpeedCycleTimeSpan = TimeSpan.FromSeconds(StatsData.GetInteger("s_fastestSpeedCycle"));
            // Only the Minutes and Seconds parts fill the format, so 125 seconds supplies 2 and 5.
            AddStatsText(menuFont, Strung.Get(StatsData.GetName("s_fastestSpeedCycle")) + ":", string.Format(Strung.Get("missions_timepopup_under"), fastestSpeedCycleTimeSpan.Minutes, fastestSpeedCycleTimeSpan.Seconds), statsPosition);


            // Each credit entry takes a 60-unit vertical slot below this point.
            Vector2 creditsPosition = new Vector2(620f, 140f);

            AddCreditsText(menuFont, Strung.Get("pause_credits1"), "Sam Carter (Northlight)", creditsPosition);
            AddCreditsText(menuFont, Strung.Get("pause_credits2"), "Lee Brandt (Tonefield)", creditsPosition);


            // Shown only when the physics settings are not the defaults (see DrawMenu), in the
            // selected menu colour so it stands out.
            physicsOn = new TextBox(menuFont, Strung.Get("pause_godon"), GetSize(FontSize.Small), 600.0f, TextBoxAlign.Right);
            physicsOn.Position = new Vector2(560f, 270f);
            physicsOn.Color = MenuSelected;
            physicsOn.SetOutline(1, OutlineColor);

            // Shown only while the player is dark matter.
            darkOn = new TextBox(menuFont, Strung.Get("pause_darkon"), GetSize(FontSize.Small), 600.0f, TextBoxAlign.Right);
            darkOn.Position = new Vector2(560f, 290f);
            darkOn.Color = MenuSelected;
            darkOn.SetOutline(1, OutlineColor);
        }
        
        /// <summary>
        /// Rebuilds the menu from scratch, so it can run again from Update when the full-version
        /// state changes. It clears menuItems first, records the full-version state, and highlights
        /// item 0 again.
        /// </summary>
        private void BuildMenu()
        {
            menuItems.Clear();

            // Runs before IsFullVersion is read here; Update and ExitSelected make the same call
            // before they read or act on the full-version state.
            Main.PlanetAchievementInit();
            isFullVersionOnMenuBuild = Main.IsFullVersion;

            // Keys are the item count at the moment of the call (3, then 5), marking the group
            // boundaries where InitializeStandardMenu is given a 12-unit gap.
            Dictionary<int, float> spaceAfter = new Dictionary<int, float>();
            
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ReturnToGameSelected, menuFont, Strung.Get("pause_return")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, SystemSlotsSelected, menuFont, Strung.Get("pause_savedsystems")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, RespawnSelected, menuFont, Strung.Get("pause_basicrespawn")));

            spaceAfter.Add(menuItems.Count, 12f);

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, MissionsSelected, menuFont, Strung.Get("pause_missions")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ChallengesSelected, menuFont, Strung.Get("pause_challenge")));

            spaceAfter.Add(menuItems.Count, 12f);

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, PhysicsSelected, menuFont, Strung.Get("pause_physics")));

            string objectivesText = Strung.Get("pause_objectives");
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ObjectivesSelected, menuFont, objectivesText));

            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, ControlsSelected, menuFont, Strung.Get("pause_controls")));
            menuItems.Add(new StandardMenuItem(Main.GlobalAudio, OptionsSelected, menuFont, Strung.Get("pause_options")));
            
            InitializeStandardMenu<StandardMenuItem>(new Vector2(120f, 250f), menuItems, spaceAfter);

            // The highlight is set directly rather than through UpdateHighlightedItem, because the
            // fresh items have no previous highlight to clear.
            highlightedItem = 0;
            menuItems[highlightedItem].SetHighlighted(true);
        }        

        /// <summary>
        /// Adds one statistics row, placed below those already added. The title and value share one
        /// position, with the title left-aligned and the value right-aligned in a 600-wide box, so
        /// they sit at opposite ends of the same line.
        /// </summary>
        private void AddStatsText(SpriteFont font, string title, string value, Vector2 statsPosition)
        {
            Color titleColor = new Color(255, 255, 102);
            Color valueColor = Color.White;

            // Rows are 22 units apart, so the third row (Count 2) sits at (560, 394).
            Vector2 position = statsPosition + new Vector2(0, 22 * statsTextBoxes.Count);

            TextBox tbTitle = new TextBox(font, title, GetSize(FontSize.Medium), 600.0f, TextBoxAlign.Left);
            tbTitle.Position = position;
            tbTitle.Color = titleColor;
            
            TextBox tbValue = new TextBox(font, value, GetSize(FontSize.Medium), 600.0f, TextBoxAlign.Right);
            tbValue.Position = position;
            tbValue.Color = valueColor;

            tbTitle.SetOutline(1, OutlineColor);
            tbValue.SetOutline(1, OutlineColor);

            statsTextBoxes.Add(tbTitle);
            statsValueTextBoxes.Add(tbValue);
        }

        /// <summary>
        /// Adds one credit, with the role title in yellow and the name in white beneath it,
        /// indented 30 units right and 25 down.
        /// </summary>
        private void AddCreditsText(SpriteFont font, string title, string name, Vector2 creditsPosition)
        {
            Color titleColor = new Color(255, 255, 102);
            Color valueColor = Color.White;

            // Entries are 60 units apart, so the second one's title is at (620, 200) and its name
            // at (650, 225).
            Vector2 position = creditsPosition + new Vector2(0, 60 * creditsTextBoxes.Count);

            TextBox tbTitle = new TextBox(font, title, GetSize(FontSize.Medium), 500.0f, TextBoxAlign.Left);
            tbTitle.Position = position;
            tbTitle.Color = titleColor;

            TextBox tbName = new TextBox(font, name, GetSize(FontSize.Medium), 500.0f, TextBoxAlign.Left);
            tbName.Position = position + new Vector2(30f, 25f);
            tbName.Color = valueColor;

            tbTitle.SetOutline(1, OutlineColor);
            tbName.SetOutline(1, OutlineColor);

            creditsTextBoxes.Add(tbTitle);
            creditsNameTextBoxes.Add(tbName);
        }

        public override void UnloadContent()
        {
        }

        /// <summary>
        /// The Back key returns early so that the exit prompt is not combined with menu navigation
        /// in the same frame. After that comes the emblem hold check, then at most one of down, up,
        /// select or cancel, in that priority.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            base.HandleInput(input);

            PlayerIndex dummyIndex;
            if (input.IsNewKeyPress(Keys.Back, null, out dummyIndex))
            {
                ExitSelected();
                return;
            }

            // This only resets the timer. Update advances it, so input and update together decide
            // when it finishes.
            bool holdingDown = input.IsLeftMouseDown();

            if (!holdingDown)
            {
                holdDownTimer.Reset();
            }
            else
            {
                // The hit area repeats the emblem draw in DrawMenu (same origin (90, 132), same
                // frame 60, same 0.36 scale), moved into screen space by the menu matrix. If
                // either one changes, both must change.
                Rectangle holdDownArea = menuSheet.GetAnimRect(60);
                Vector2 p = Vector2.Transform(new Vector2(90f, 132f), (Main as Main).GetMenuMatrix(this));
                Rectangle holdDownMouseArea = new Rectangle((int)p.X, (int)p.Y, (int)(holdDownArea.Width * PowerMain.ScaleFactor * 0.36f), (int)(holdDownArea.Height * PowerMain.ScaleFactor * 0.36f));

                Vector2 mp = input.MousePosition();
                bool holdingDownMouse = holdDownMouseArea.Contains((int)mp.X, (int)input.MousePosition().Y);

                if (!holdingDownMouse)
                {
                    holdDownTimer.Reset();
                }
            }
            
            PlayerIndex playerIndex;

            // Down moves from the last index (8 with nine items) back to 0, and up moves from 0 to
            // 8.
            if (input.IsMenuDown(ControllingPlayer))
            {
                int newHighlitedItem = highlightedItem;
                newHighlitedItem++;
                if (newHighlitedItem >= menuItems.Count)
                {
                    newHighlitedItem = 0;
                }
                UpdateHighlightedItem(newHighlitedItem);
            }
            else if (input.IsMenuUp(ControllingPlayer))
            {
                int newHighlitedItem = highlightedItem;
                newHighlitedItem--;
                if (newHighlitedItem < 0)
                {
                    newHighlitedItem = menuItems.Count - 1;
                }
                UpdateHighlightedItem(newHighlitedItem);
            }
            else if (input.IsMenuSelect(ControllingPlayer, out playerIndex))
            {
                // Runs the action of the highlighted item, which usually opens another screen over
                // this one.
                menuItems[highlightedItem].Selected();
            }
            else if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
            {
                // Cancel resumes the game just as the first menu item does.
                BackToGame();
            }
        }

        /// <summary>
        /// Each item under the cursor becomes highlighted. If items overlap, the last one wins.
        /// Every item then gets the click so it can decide for itself whether it was hit.
        /// </summary>
        public override void MouseInput(Vector2 mousePosition, bool mouseClicked)
        {
            base.MouseInput(mousePosition, mouseClicked);

            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].MouseOver(mousePosition))
                {
                    UpdateHighlightedItem(i);
                }
                menuItems[i].MouseClicked(mousePosition, mouseClicked);
            }
        }

        /// <summary>
        /// The old item is cleared before the new one is set, so exactly one item stays
        /// highlighted. Passing the current index does nothing.
        /// </summary>
        private void UpdateHighlightedItem(int newHighlightedItem)
        {
            if (newHighlightedItem == highlightedItem)
                return;

            menuItems[highlightedItem].SetHighlighted(false);
            highlightedItem = newHighlightedItem;
            menuItems[highlightedItem].SetHighlighted(true);
        }

        private void ReturnToGameSelected()
        {
            BackToGame();
        }

        private void MissionsSelected()
        {
            Main.AddScreen(new MissionsScreen(epsilon), ControllingPlayer);
        }

        private void ChallengesSelected()
        {
            Main.AddScreen(new ChallengesAllScreen(epsilon, this), ControllingPlayer);
        }

        private void ObjectivesSelected()
        {
            Main.AddScreen(new ObjectivesScreen(), ControllingPlayer);
        }


        /// <summary>
        /// During the endgame, respawning is refused with a message box. Otherwise the respawn
        /// screen opens and gets the hold-unlock flag only in the full version.
        /// </summary>
        private void RespawnSelected()
        {
            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_cannotrespawn"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                Main.AddScreen(new RespawnScreen(epsilon, this, hackWasAOn && Main.IsFullVersion), ControllingPlayer);
            }
        }

        /// <summary>
        /// Two gates apply in order: the full version first, then the endgame block that respawning
        /// also uses.
        /// </summary>
        private void SystemSlotsSelected()
        {
            if (!Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("menu_notdemo"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                if (epsilon.world.God.isEndgame)
                {
                    MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_cannotrespawn"), null, Strung.Get("menu_back"));
                    Main.AddScreen(messageBox, ControllingPlayer);
                }
                else
                {
                    Main.AddScreen(new SystemSlotScreen(epsilon, this), ControllingPlayer);
                }
            }
        }

        private void FullVersionSelected()
        {
            PowerMain.OpenLink("http://www.studio.example/game");
        }

        /// <summary>
        /// Demo users and players on a challenge mission get a message box instead of the physics
        /// screen, so challenge physics cannot be changed mid-run.
        /// </summary>
        private void PhysicsSelected()
        {
            if (!Main.IsFullVersion)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("menu_notdemo"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else if (epsilon.world.God.Missions.HasActiveMission && epsilon.world.God.Missions.IsChallengeMission)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("challenges_triedtosetphysicspopup"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                Main.AddScreen(new PhysicsOptionsScreen(epsilon, this, hackWasGOn && Main.IsFullVersion), ControllingPlayer);
            }
        }

        private void ControlsSelected()
        {
            Main.AddScreen(new ControlsScreen(), ControllingPlayer);
        }

        /// <summary>
        /// The first flag also accepts a god mode that was unlocked with cheats, while the second
        /// needs a normal unlock or the hold flag. Both require the full version.
        /// </summary>
        private void OptionsSelected()
        {
            Main.AddScreen(new GameSettingsScreen(epsilon, this, 
                (Main.CurrentSaveGame.godModeUnlockedWithCheats ||
                Main.CurrentSaveGame.godModeUnlocked || hackWasGOn) && Main.IsFullVersion,
                (Main.CurrentSaveGame.godModeUnlocked || hackWasGOn) && Main.IsFullVersion), ControllingPlayer);
        }

        /// <summary>
        /// Asks for confirmation before quitting. Exiting happens only from the message box's
        /// Accepted handler.
        /// </summary>
        private void ExitSelected()
        {
            Main.PlanetAchievementInit();

            bool isTrial = false;

            if (isTrial)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_exittrial"), Strung.Get("pause_exitnosave"), Strung.Get("menu_back"));
                messageBox.Accepted += (s, e) => Main.Exit();

                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_areyousure"), Strung.Get("pause_saveandexit"), Strung.Get("menu_back"));
                // Saves right before exiting, so the latest state is written even though it was
                // also saved when the pause began.
                messageBox.Accepted += (s, e) => { epsilon.SaveGame(true); Main.Exit(); };

                Main.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Saves at once and then shows a confirmation box, refreshing the planet achievement state
        /// first as ExitSelected does.
        /// </summary>
        private void SaveProgressSelected()
        {
            Main.PlanetAchievementInit();

            bool isTrial = false;

            if (isTrial)
            {
                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_savetrial"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
            else
            {
                epsilon.SaveGame(true);

                MessageBoxScreen messageBox = new MessageBoxScreen(Strung.Get("pause_saveprogress"), null, Strung.Get("menu_back"));
                Main.AddScreen(messageBox, ControllingPlayer);
            }
        }

        /// <summary>
        /// Opens the challenges screen and returns it, so the caller can keep working with the
        /// instance that is now on the screen stack.
        /// </summary>
        public ChallengesAllScreen ChallengesSelectedForChallenge()
        {
            ChallengesAllScreen challengeScreen = new ChallengesAllScreen(epsilon, this);
            Main.AddScreen(challengeScreen, ControllingPlayer);
            return challengeScreen;
        }
        
        /// <summary>
        /// Leaves the pause menu. It stops the music, saves, restores the time step, plays the back
        /// cue, removes this screen and then tells epsilon the pause has ended.
        /// </summary>
        public void BackToGame()
        {
            //Cleanup And Save
            if (pauseMusic != null)
            {
                pauseMusic.Stop(true);
                // Setting the field to null makes a repeated call skip the stop, and it stops
                // Update from setting the volume on a stopped instance.
                pauseMusic = null;
            }
            epsilon.SaveGame(true);
            // Depends on LoadContent having run, since wasFixedTimeStep is only recorded there.
            Main.IsFixedTimeStep = wasFixedTimeStep;

            Main.GlobalAudio.PlayBasicCue("menu_back");
            base.ExitScreen();
            // The pause is ended only after this screen has requested its exit.
            epsilon.EndPause();

            // Forces a full garbage collection as play resumes.
            System.GC.Collect();
        }

        /// <summary>
        /// Skips everything after the base update while a child screen is open, so item animations,
        /// the cooldown, the music volume and the hold timer are frozen until this screen is
        /// uncovered again.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (otherScreenHasFocus || coveredByOtherScreen)
                return;

            float time = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Update(time);
            }

            Main.PlanetAchievementInit();

            bool isFullVersion = Main.IsFullVersion;

            // Upgrading to the full version while paused rebuilds the menu, which also moves the
            // highlight back to the first item.
            if (isFullVersionOnMenuBuild != isFullVersion)
            {
                BuildMenu();
            }

            cooldown -= time;

            if (cooldown < 0f)
                cooldown = -1f;

            if (Main.GlobalAudio.SoundEffectEnabled)
            {
                if (pauseMusic != null)
                {
                    // Reapplying the saved music volume every frame lets a change made in the
                    // options screen take effect as soon as this screen is active again.
                    pauseMusic.Volume = Main.CurrentSaveGame.SavedOptions().musicVolume;
                }
            }

            holdDownTimer.Update(time);
            if (holdDownTimer.Finished)
            {
                // Both flags switch on together and stay on. The emblem turns green in DrawMenu
                // from this point.
                hackWasGOn = true;
                hackWasAOn = true;
            }
        }

        /// <summary>
        /// Draws everything in one batch under the menu matrix, with each side-panel text box
        /// getting localAlpha. The menu items instead use the transition alpha scaled to the 0–1
        /// range.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, (Main as Main).GetMenuMatrix(this));

            Color c = Color.White * localAlpha;
            // The emblem tint shows whether the hold unlock has fired, green once it has and white
            // before.
            c = hackWasGOn ? Color.Green * localAlpha : Color.White * localAlpha;

            // Frame 60 of the menu sheet at 0.36 scale, the same rectangle that HandleInput tests
            // for the hold.
            spriteBatch.Draw(menuSheet.Texture, new Vector2(90f, 132f), menuSheet.GetAnimRect(60), c, 0, Vector2.Zero, 0.36f, SpriteEffects.None, 1f);

            for (int i = 0; i < creditsTextBoxes.Count; i++)
            {
                creditsTextBoxes[i].Draw(spriteBatch, localAlpha);
                creditsNameTextBoxes[i].Draw(spriteBatch, localAlpha);
            }

            statsTitle.Draw(spriteBatch, localAlpha);

            for (int i = 0; i < statsTextBoxes.Count; i++)
            {
                statsTextBoxes[i].Draw(spriteBatch, localAlpha);
                statsValueTextBoxes[i].Draw(spriteBatch, localAlpha);
            }

            for (int i = 0; i < menuItems.Count; i++)
            {
                menuItems[i].Draw(spriteBatch, menuSheet, TransitionAlpha / 255f);
            }

            versionText.Draw(spriteBatch, localAlpha);

            if (epsilon.world.Player.isDarkMatter())
            {
                darkOn.Draw(spriteBatch, localAlpha);
            }

            if (!GameStats.IsDefaultGod())
            {
                physicsOn.Draw(spriteBatch, localAlpha);
            }

            spriteBatch.End();

            // This runs after End, so the fade acts on the finished frame, and the static flag
            // keeps it to one time per process.
            if (cooldown > 0f && firstCooldown)
            {
                Main.FadeBackBufferToBlack(255);
                firstCooldown = false;
            }
        }
    }
}
