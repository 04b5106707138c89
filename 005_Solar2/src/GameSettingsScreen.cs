/*
 * Shows the in-game settings menu and a nested god-mode menu, both built on OptionsScreen.
 * GameSettingsScreen adds volume sliders, choice lists and confirmation actions, and each control
 * calls a callback that applies its change as soon as it is made, so leaving only closes the
 * screen. Destructive actions open a MessageBoxScreen and run the real work from its Accepted
 * event. The work saves mission state, edits the save game's completed-mission lists and then
 * reloads mission data. GodModeScreen changes static World settings and can respawn the player as
 * a dark matter asteroid, closing itself, the settings screen and the pause menu in turn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;
using Solar2;

namespace Solar2
{
    /// <summary>
    /// Opened from the pause menu; the pause screen reference lets it return to the game and adjust
    /// the pause music.
    /// </summary>
    class GameSettingsScreen : OptionsScreen
    {
        private string[] resolutionOptions;
        private int localResolutionOption;
        private Dictionary<string, ResolutionOption> resolutionRepresentation;

        /// <summary>
        /// In each label array, a label's index is the integer passed to its option callback.
        /// </summary>
        private string[] displayMode = new string[2]{Strung.Get("options_fullscreen"),
                Strung.Get("options_windowed")};
        private int localDisplayMode;

        /// <summary>
        /// Index 0 means rumble on and index 1 means rumble off, matching how LoadContent picks the
        /// start index and how RumbleChanged reads it.
        /// </summary>
        private string[] rumbleMode = new string[2]{Strung.Get("options_rumble1"),
                Strung.Get("options_rumble2")};

        private string[] languageOptions;
        private int localLanguageOption;

        /// <summary>
        /// Three labels; the chosen index is passed directly to SetVirtualGamepad.
        /// </summary>
        private string[] virtualGamepadMode = new string[3]{Strung.Get("options_relative0"),
                Strung.Get("options_relative1"), Strung.Get("options_relative2")};
        private int localVirtualGamepad;

        /// <summary>
        /// Three labels; the chosen index is stored as the saved orientationMode.
        /// </summary>
        private string[] orientationMode = new string[3]{Strung.Get("options_orientation0"),
                Strung.Get("options_orientation1"), Strung.Get("options_orientation2")};

        private PauseMenuScreen pauseScreen;
        /// <summary>
        /// showGodMode decides whether the god entry appears; isFullGodMode is passed on to
        /// GodModeScreen.
        /// </summary>
        private bool showGodMode;
        private bool isFullGodMode;

        public GameSettingsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool showGodMode, bool isFullGodMode)
            : base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.showGodMode = showGodMode;
            this.isFullGodMode = isFullGodMode;
        }

        public override void LoadContent()
        {
            base.LoadContent();

            // The back item is labelled apply-and-exit, but settings are already applied by their
            // callbacks, so it only closes the screen.
            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_applyandexit"));
            AddHeader(Strung.Get("options_title"));
            // Saved volumes are stored from 0 to 1 and shown from 0 to 100 in steps of 5; a saved
            // 0.35 starts the slider at 35.
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont,
                                                Strung.Get("options_musicvolume"),
                                                Strung.Get("options_musicvolume_description"),
                                                MusicVolumeChanged,
                                                Main.CurrentSaveGame.SavedOptions().musicVolume * 100.0f,
                                                0.0f, 100.0f, 5.0f, 0));

            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont,
                                                Strung.Get("options_soundvolume"),
                                                Strung.Get("options_soundvolume_description"),
                                                SoundVolumeChanged,
                                                Main.CurrentSaveGame.SavedOptions().soundVolume * 100.0f,
                                                0.0f, 100.0f, 5.0f, 0));

            // The rumble entry exists only with Xbox controls, so the items after it sit one place
            // later in the menu when it is present.
            if (Main.XboxControls)
                options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                                Strung.Get("options_rumble"),
                                                Strung.Get("options_rumble_description"),
                                                RumbleChanged,
                                                rumbleMode, Main.CurrentSaveGame.SavedOptions().rumbleActive ? 0 : 1));

            // Starts on the current virtual gamepad setting from Main rather than from the saved
            // options.
            options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                                Strung.Get("options_relative"),
                                                Strung.Get("options_relative_description"),
                                                RelativeChanged,
                                                virtualGamepadMode, (Main as Main).GetVirtualGamepad()));

            options.Add(new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                                Strung.Get("options_orientation"),
                                                Strung.Get("options_orientation_description"),
                                                OrientationChanged,
                                                orientationMode, Main.CurrentSaveGame.SavedOptions().orientationMode));

            // Plain items run their handler when selected; both of these only open a confirmation
            // box.
            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearAllSelected, menuFont,
                                               Strung.Get("options_clearall"),
                                               Strung.Get("options_clearall_description")));

            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearTutorialsSelected, menuFont,
                                   Strung.Get("options_tutorials"),
                                   Strung.Get("options_tutorials_description")));

            // Marked Special, the god entry is added last and only when the constructor asked for
            // it.
            if (showGodMode)
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio, GodSelected, menuFont,
                                   Strung.Get("options_god"),
                                   Strung.Get("options_god_description")) { Special = true });
            }

            // Called after all items are added so the menu is set up from the full list.
            InitMenu();
        }

        /// <summary>
        /// Keeps resolution and display mode consistent: choosing anything other than the first
        /// resolution while fullscreen is selected switches the display mode to windowed.
        /// </summary>
        private void ResolutionChanged(int newOption)
        {
            localResolutionOption = newOption;
            // Automatically change display mode to windowed if needed
            if (newOption != 0 && localDisplayMode == 0)
            {
                (options[1] as OptionsMenuItem).SetSelectedSelection(1); // Switch to windowed
                localDisplayMode = 1;
            }
        }

        /// <summary>
        /// The reverse rule: choosing fullscreen (0) while a non-first resolution is set resets the
        /// resolution to the first option.
        /// </summary>
        private void DisplayModeChanged(int newOption)
        {
            localDisplayMode = newOption;
            // Automatically change resolution to maximum if needed
            if (newOption == 0 && localResolutionOption != 0)
            {
                (options[0] as OptionsMenuItem).SetSelectedSelection(0); // Switch to maximum
                localResolutionOption = 0;
            }
        }

        /// <summary>
        /// Values match the display mode indices: 0 for fullscreen, 1 for windowed.
        /// </summary>
        private enum InternalDisplayMode
        {
            Fullscreen = 0,
            Windowed = 1
        }

        /// <summary>
        /// Only stores the choice; nothing is applied when the option changes.
        /// </summary>
        private void LanguageChanged(int newOption)
        {
            // Hold off till you leave.
            localLanguageOption = newOption;
        }

        /// <summary>
        /// Index 0 turns rumble on, any other index turns it off.
        /// </summary>
        private void RumbleChanged(int newOption)
        {
            ((Main as Main).SetRumble(newOption == 0));
        }

        private void RelativeChanged(int newOption)
        {
            (Main as Main).SetVirtualGamepad(newOption);
        }

        /// <summary>
        /// The new mode is written to the saved options before ChangeFullScreen(true) runs.
        /// </summary>
        private void OrientationChanged(int newOption)
        {
            Main.CurrentSaveGame.SavedOptions().orientationMode = newOption;
            (Main as Main).ChangeFullScreen(true);
                
        }

        /// <summary>
        /// Slider value is converted back to 0 to 1, so 75 becomes 0.75, and applied at once so the
        /// change can be heard while adjusting.
        /// </summary>
        private void MusicVolumeChanged(float newVolume)
        {
            // We can and should preview this one. Its nice.
            (Main as Main).SetMusicVolume(newVolume / 100f);
        }
        private void SoundVolumeChanged(float newVolume)
        {
            // Its nice to hear.
            (Main as Main).SetSoundVolume(newVolume / 100f);
        }

        /// <summary>
        /// Opens the god menu on top of this one and passes itself, so the god menu can close this
        /// screen too.
        /// </summary>
        private void GodSelected()
        {
            Main.AddScreen(new GodModeScreen(epsilon, pauseScreen, this, isFullGodMode), ControllingPlayer);
        }

        /// <summary>
        /// Nothing is cleared here; ActuallyClearAll runs only if the player accepts the
        /// confirmation.
        /// </summary>
        private void ClearAllSelected()
        {
            MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("options_clearareyousure"),
                    Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
            message.Accepted += ActuallyClearAll;
            Main.AddScreen(message, ControllingPlayer);
        }

        /// <summary>
        /// Resets all progress while keeping the player's options, then reloads the game.
        /// </summary>
        private void ActuallyClearAll(object s, PlayerIndexEventArgs pIndex)
        {
            // Go back to game to prevent quiting.
            pauseScreen.BackToGame();

            // Clear all the progress.
            SavedOptions pastOptions = Main.CurrentSaveGame.savedOptions;
            // The old options were captured just before, because this line replaces the whole save
            // game; they are then put back into the new one.
            Main.CurrentSaveGame = SaveGame.CreateDefault();
            Main.CurrentSaveGame.savedOptions = pastOptions;
            // Each in-memory store is reloaded from the fresh save, so it must come after the save
            // is replaced.
            MissionData.LoadMissionsFromSavegame();
            ObjectiveData.LoadObjectivesFromSavegame();
            StatsData.LoadGameStatsFromSavegame();
            StatsData.LoadChallengeStatsFromSavegame();
            // God-mode settings live in static World fields outside the save, so they are reset by
            // hand to their defaults.
            GameStats.DefaultPhysics();
            World.StarColorMode = StarColorMode.Normal;
            World.SpawnMode = SpawnMode.Off;
            World.FireOnAction = false;
            // Starts a load with a new Epsilon, using the player index from the confirmation
            // event.
            LoadingScreen.Load(Main, true, pIndex.PlayerIndex, new Epsilon());
        }

        private void ClearMissionsSelected()
        {
            MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("options_clearmissionsareyousure"),
                   Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
            message.Accepted += ActuallyClearMissions;
            Main.AddScreen(message, ControllingPlayer);
        }

        /// <summary>
        /// Clears completed missions except the intro cutscene id, which is put back as completed.
        /// </summary>
        private void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            // Mission state is written into the save first, so the edit below works on current
            // data rather than being overwritten by it later.
            MissionData.SaveMissionsToSavegame();
            Main.CurrentSaveGame.completeMissions.Clear();

            // Show intro cut scene back again.
            Main.CurrentSaveGame.completeMissions.Add("m_introCutscene");
            // Reloads so the in-memory mission data matches the edited list.
            MissionData.LoadMissionsFromSavegame();
        }

        private void ClearTutorialsSelected()
        {
            MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("options_cleartutorialsareyousure"),
                   Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
            message.Accepted += ActuallyClearTutorials;
            Main.AddScreen(message, ControllingPlayer);
        }

        /// <summary>
        /// Marks the seven tutorial missions as not completed so they can play again; other
        /// progress is kept.
        /// </summary>
        private void ActuallyClearTutorials(object s, PlayerIndexEventArgs pIndex)
        {
            MissionData.SaveMissionsToSavegame();
            
            // Remove specific contained missions
            Main.CurrentSaveGame.completeMissions.Remove("m_introduction");
            Main.CurrentSaveGame.completeMissions.Remove("m_introPlanet");
            Main.CurrentSaveGame.completeMissions.Remove("m_introLife");
            Main.CurrentSaveGame.completeMissions.Remove("m_introRespawn");
            Main.CurrentSaveGame.completeMissions.Remove("m_introStar");
            Main.CurrentSaveGame.completeMissions.Remove("m_introBlackHole");
            Main.CurrentSaveGame.completeMissions.Remove("m_introSaved");

            // The same ids are also removed from the list of missions completed with cheats, so
            // neither list still records them.
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introduction");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introPlanet");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introLife");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introRespawn");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introStar");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introBlackHole");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introSaved");
            MissionData.LoadMissionsFromSavegame();
        }

        /// <summary>
        /// Closes the screen; every setting was already applied when it was changed.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            ExitScreen();
        }

        /// <summary>
        /// Updates the background music's volume.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Base update runs first, then the pause music volume is synced.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // Each frame the pause music volume is set from the saved music volume, but only while
            // sound effects are enabled and the pause screen has music.
            if (Main.GlobalAudio.SoundEffectEnabled && pauseScreen.pauseMusic != null)
            {
                pauseScreen.pauseMusic.Volume = Main.CurrentSaveGame.SavedOptions().musicVolume;
            }
        }

        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);
        }
    }

    /// <summary>
    /// Menu of cheat-style world settings, opened from GameSettingsScreen.
    /// </summary>
    class GodModeScreen : OptionsScreen
    {
        /// <summary>
        /// Kept as fields so ApplyDefault can reset their shown selections as well as the world
        /// values.
        /// </summary>
        private OptionsMenuItem starColorOption;
        private OptionsMenuItem spawnModeOption;
        private OptionsMenuItem actionModeOption;
        private PauseMenuScreen pauseScreen;
        private GameSettingsScreen settingsScreen;
        private bool fullGodMode;

        /// <summary>
        /// Label indices are cast straight to StarColorMode and SpawnMode, so the order here must
        /// match those enums; for the action labels, index 1 means FireOnAction is true.
        /// </summary>
        private string[] starColorOptions = new string[4]{Strung.Get("god_starcolor0"), Strung.Get("god_starcolor1"),
                Strung.Get("god_starcolor2"), Strung.Get("god_starcolor3")};
        private string[] spawnModeOptions = new string[5]{Strung.Get("god_spawnmode0"), Strung.Get("god_spawnmode1"),
                Strung.Get("god_spawnmode2"), Strung.Get("god_spawnmode3"), Strung.Get("god_spawnmode4")};
        private string[] actionModeOptions = new string[2]{Strung.Get("god_actionmode0"), Strung.Get("god_actionmode1")};

        public GodModeScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, GameSettingsScreen settingsScreen, bool fullGodMode) :
            base(epsilon)
        {
            this.pauseScreen = pauseScreen;
            this.settingsScreen = settingsScreen;
            this.fullGodMode = fullGodMode;
        }
        #region Initialization

        public override void LoadContent()
        {
            base.LoadContent();

            AddBackItem(ApplySettingsAndDuck, Strung.Get("menu_back"));
            AddHeader(Strung.Get("god_title"));

            starColorOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                               Strung.Get("god_starcolor"),
                                               Strung.Get("god_starcolor_description"),
                                               StarColorChanged,starColorOptions, (int)World.StarColorMode);

            // Xbox controls keep this description; otherwise the choice depends on whether full
            // god mode is on.
            var spawnDescription = Strung.Get("god_spawnmode_descriptionx");
            if (Main.XboxControls == false)
            {
                spawnDescription = Strung.Get(!fullGodMode ? "god_spawnmode_description" : "god_spawnmode_description2");
            }

            spawnModeOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                               Strung.Get("god_spawnmode"),
                                               spawnDescription,
                                               SpawnModeChanged, spawnModeOptions, (int)World.SpawnMode);

            actionModeOption = new OptionsMenuItem(Main.GlobalAudio, CreateMiniMenuWithCurrent, menuFont,
                                               Strung.Get("god_actionmode"),
                                               Strung.Get("god_actionmode_description"),
                                               ActionModeChanged, actionModeOptions, World.FireOnAction ? 1 : 0);

            // Item order in the menu: clear boss progress, star color, action mode, dark matter
            // when in full god mode, then restore defaults.
            options.Add(new StandardMenuItem(Main.GlobalAudio, ClearBossProgressSelected, menuFont,
                                          Strung.Get("god_clearboss"),
                                          Strung.Get("god_clearboss_description")));

            options.Add(starColorOption);
            options.Add(actionModeOption);

            if (fullGodMode)
            {
                options.Add(new StandardMenuItem(Main.GlobalAudio, DarkMatterModeSelected, menuFont,
                                        Strung.Get("god_darkmatter"),
                                        Strung.Get("god_darkmatter_description")) { Special = true });
            }

            options.Add(new StandardMenuItem(Main.GlobalAudio, DefaultSelected, menuFont,
                                   Strung.Get("god_default"),
                                   Strung.Get("god_default_description")));

            InitMenu();
        }

        #region Menu Item Preperation

        /// <summary>
        /// Builds a slider over an AdjustableFloat's range, starting at its current value; the step
        /// comes from SliderBox.StepFromRange with a fixed 0.025 and the range bounds.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableFloat(string name, string description,
            SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat)
        {
            OptionsMenuItem returnItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
                sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue,
                SliderBox.StepFromRange(0.025f, adjustableFloat.MinValue, adjustableFloat.MaxValue), 2);
            return returnItem;
        }

        /// <summary>
        /// Same as the float version, but the caller supplies the value passed to StepFromRange,
        /// and the last argument is 0 instead of 2.
        /// </summary>
        private OptionsMenuItem MenuItemOnAdjustableInt(string name, string description,
                    SliderRatioCallback sliderCallback, AdjustableFloat adjustableFloat,
                    float stepRatio)
        {
            OptionsMenuItem returnItem = new OptionsMenuItem(Main.GlobalAudio, menuFont, name, description,
                sliderCallback, adjustableFloat.Value, adjustableFloat.MinValue, adjustableFloat.MaxValue,
                SliderBox.StepFromRange(stepRatio, adjustableFloat.MinValue, adjustableFloat.MaxValue), 0);
            return returnItem;
        }

        #endregion

        #endregion

        #region Handle Input
        /// <summary>
        /// Changes apply to World at once; there is no separate apply step.
        /// </summary>
        private void StarColorChanged(int newOption)
        {
            World.StarColorMode = (StarColorMode)newOption;
        }

        private void SpawnModeChanged(int newOption)
        {
            World.SpawnMode = (SpawnMode)newOption;
        }

        /// <summary>
        /// Index 1 turns FireOnAction on, index 0 turns it off.
        /// </summary>
        private void ActionModeChanged(int newOption)
        {
            World.FireOnAction = newOption == 1;
        }

        /// <summary>
        /// During the endgame, only an error box with a back button is shown; otherwise the player
        /// must confirm first.
        /// </summary>
        private void DarkMatterModeSelected()
        {
            if (epsilon.world.God.isEndgame)
            {
                MessageBoxScreen errorMessage = new MessageBoxScreen(Power.Strung.Get("pause_cannotrespawn"),
                   null, Power.Strung.Get("menu_back"));
                Main.AddScreen(errorMessage, ControllingPlayer);
            }
            else
            {
                MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("god_darkmatterareyousure"),
                       Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
                message.Accepted += ApplyDarkMatterMode;
                Main.AddScreen(message, ControllingPlayer);
            }
        }

        /// <summary>
        /// Creates a dark matter asteroid at the origin, saves it as a body and respawns the player
        /// as that body.
        /// </summary>
        private void ApplyDarkMatterMode(object s, PlayerIndexEventArgs pIndex)
        {
            // Create dark matter asteroid
            Asteroid returnAsteroid = Asteroid.NewAsteroid(epsilon.world.asteroids,
                Vector2.Zero, AsteroidType.DarkMatter);
            // Mass is set before the body is saved, so the saved body carries this mass.
            returnAsteroid.mass = 2.0f;
            SavedBody createdBody = epsilon.world.SavedBodies.SaveBodyForSaveGame(returnAsteroid);
            // The player respawns from the saved record, not from the live asteroid.
            epsilon.world.Player.ManualRespawnPlayer(createdBody);

            // It worked, exit.
            ExitScreen();
            // After the respawn, this screen, the settings screen and the pause menu are closed in
            // turn so play resumes straight away.
            settingsScreen.ExitScreen();
            pauseScreen.BackToGame();
        }

        private void ClearBossProgressSelected()
        {
            MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("god_clearbossareyousure"),
                   Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
            message.Accepted += ApplyClearBossProgress;
            Main.AddScreen(message, ControllingPlayer);
        }

        /// <summary>
        /// Marks the final boss message as done and removes the final boss from both completed
        /// lists, then reloads mission data.
        /// </summary>
        private void ApplyClearBossProgress(object s, PlayerIndexEventArgs pIndex)
        {
            // Basically adds imgaginary progress to prevent this mission from appearing in the future.
            MissionData.SaveMissionsToSavegame();
            // The Contains check keeps the id from being added twice.
            if (!Main.CurrentSaveGame.completeMissions.Contains("m_finalBossMessage"))
            {
                Main.CurrentSaveGame.completeMissions.Add("m_finalBossMessage");
            }
            // Removed from both the normal and the with-cheats lists so neither still records the
            // boss as completed.
            Main.CurrentSaveGame.completeMissions.Remove("m_finalBoss");
            Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_finalBoss");
            MissionData.LoadMissionsFromSavegame();
        }

        private void DefaultSelected()
        {
            MessageBoxScreen message = new MessageBoxScreen(Power.Strung.Get("god_defaultareyousure"),
                   Power.Strung.Get("menu_confirm"), Power.Strung.Get("menu_cancel"));
            message.Accepted += ApplyDefault;
            Main.AddScreen(message, ControllingPlayer);
        }

        /// <summary>
        /// Each option's displayed selection and the World value it controls are set separately, so
        /// the menu and the world stay in step.
        /// </summary>
        private void ApplyDefault(object s, PlayerIndexEventArgs pIndex)
        {
            // Star Color
            starColorOption.SetSelectedSelection(0);
            World.StarColorMode = StarColorMode.Normal;

            // Spawn Mode
            spawnModeOption.SetSelectedSelection(0);
            World.SpawnMode = SpawnMode.Off;

            // Action Mode
            actionModeOption.SetSelectedSelection(0);
            World.FireOnAction = false;
        }

        /// <summary>
        /// Closes only this screen; the settings screen below it stays open.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            ExitScreen();
        }
        #endregion
        #region Draw
        /// <summary>
        /// Draws the menu.
        /// </summary>
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            // Drawing is left entirely to OptionsScreen.
            base.DrawMenu(spriteBatch, localAlpha);
        }
        #endregion
    }
}
