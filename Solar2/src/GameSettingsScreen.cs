/*
 * Settings menu for music and sound volume, rumble, interface scaling and virtual-gamepad mode,
 * with entries that wipe save progress or reset the tutorials. Each slider or selector callback
 * pushes its change straight to Main as it happens, and the back item calls SaveConfig and closes
 * the screen. The clearing entries only open a MessageBoxScreen; the real work runs in the handler
 * attached to its Accepted event. A full clear replaces the save with a default while carrying the
 * saved options across, reloads mission, objective and stats data, resets the World god flags and
 * restarts through LoadingScreen. Update keeps the pause screen's music at the configured
 * MusicVolume each frame.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    class GameSettingsScreen : OptionsScreen
    {
        #region Fields
        
        /// <summary>
        /// Field initializers run when the screen object is built, so these labels come from
        /// Strung.Get at that moment.
        /// </summary>
        string[] displayMode = { Strung.Get("options_fullscreen"), Strung.Get("options_windowed"), Strung.Get("options_borderless") };
        string[] resolutionOptions;
        int localResolutionOption;
        Dictionary<string, Point> resolutionRepresentation;

        int localDisplayMode;

        /// <summary>
        /// Index 0 means rumble on: RumbleChanged passes newOption == 0 to SetRumble, and
        /// LoadContent selects 0 when RumbleFactor is above zero.
        /// </summary>
        string[] rumbleMode = { Strung.Get("options_rumble1"), Strung.Get("options_rumble2") };

        /// <summary>
        /// The selected index goes unchanged to SetVirtualGamepad, and LoadContent seeds the
        /// selection from GetVirtualGamepad, so both use the same numbering.
        /// </summary>
        string[] virtualGamepadMode = { Strung.Get("options_relative0"), Strung.Get("options_relative1"), Strung.Get("options_relative2")};
        int localVirtualGamepad;

        string[] languageOptions;
        int localLanguageOption;

        string[] orientationMode = { Strung.Get("options_orientation0"), Strung.Get("options_orientation1"), Strung.Get("options_orientation2") };

        /// <summary>
        /// Dereferenced without a null check in ActuallyClearAll and Update, so it must be
        /// supplied.
        /// </summary>
        private PauseMenuScreen pauseScreen;

        bool showGodMode = false;
        bool isFullGodMode = false;
        
        #endregion

        #region Initialization
        public GameSettingsScreen(Epsilon epsilon, PauseMenuScreen pauseScreen, bool showGodMode, bool isFullGodMode)
            : base(epsilon)
        {            
            this.pauseScreen = pauseScreen;
            this.showGodMode = showGodMode;
            this.isFullGodMode = isFullGodMode;
        }

        /// <summary>
        /// Items are appended to options in display order and InitMenu runs only after all of them
        /// are added. The volume sliders show the stored 0–1 config value scaled to 0–100 in steps
        /// of 5, so a MusicVolume of 0.6 starts at 60; the scaling slider uses the raw config value
        /// over 0.1–2.0 in steps of 0.1.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            
            AddBackItem(new MenuItemSelected(ApplySettingsAndDuck), Strung.Get("menu_applyandexit"));
            AddHeader(Strung.Get("options_title"));

            // Music Volume
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont, Strung.Get("options_musicvolume"), Strung.Get("options_musicvolume_description"),
               new SliderRatioCallback(MusicVolumeChanged), new SliderDefaultCallback(MusicVolumeDefault), Solar2.Main.Config.GetFloat("MusicVolume=") * 100, 0, 100, 5, 0));

            // Sound Volume
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont, Strung.Get("options_soundvolume"), Strung.Get("options_soundvolume_description"),
               new SliderRatioCallback(SoundVolumeChanged), new SliderDefaultCallback(SoundVolumeDefault), Solar2.Main.Config.GetFloat("SoundVolume=") * 100, 0, 100, 5, 0));

            // Rumble is only offered when the current button input is the Xbox pad.
            if (Main.CurrentButtonInput == InputActive.Xbox)
            {
                // Rumble
                options.Add(new OptionsMenuItem(Main.GlobalAudio, new MenuItemSelected(CreateMiniMenuWithCurrent), menuFont, Strung.Get("options_rumble"), Strung.Get("options_rumble_description"), new SelectedOptionChanged(RumbleChanged), rumbleMode, (Solar2.Main.Config.GetFloat("RumbleFactor=") > 0) ? 0 : 1));
            }

            // UI Scaling 
            options.Add(new OptionsMenuItem(Main.GlobalAudio, menuFont, Strung.Get("options_scaling"), Strung.Get("options_scaling_description"),
               new SliderRatioCallback(ScalingChanged), new SliderDefaultCallback(ScalingDefault), Solar2.Main.Config.GetFloat("InterfaceScaling="), 0.1f, 2.0f, 0.1f, 1));

            // Virtual Gamepad
            options.Add(new OptionsMenuItem(Main.GlobalAudio, new MenuItemSelected(CreateMiniMenuWithCurrent), menuFont, Strung.Get("options_relative"), Strung.Get("options_relative_description"), new SelectedOptionChanged(RelativeChanged), virtualGamepadMode, ((Main)Main).GetVirtualGamepad()));

            // Clear All
            options.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(ClearAllSelected), menuFont, Strung.Get("options_clearall"), Strung.Get("options_clearall_description")));
            // Both clear entries only ask for confirmation; the data changes in the matching
            // Actually handler when it is accepted.
            options.Add(new StandardMenuItem(Main.GlobalAudio, new MenuItemSelected(ClearTutorialsSelected), menuFont, Strung.Get("options_tutorials"), Strung.Get("options_tutorials_description")));

            InitMenu();
        }

        private void ResolutionChanged(int newOption)
        {
            localResolutionOption = newOption;
        }

        private void DisplayModeChanged(int newOption)
        {
            localDisplayMode = newOption;
        }

        private void LanguageChanged(int newOption)
        {
            localLanguageOption = newOption;
        }

        private void RumbleChanged(int newOption)
        {
            ((Main)Main).SetRumble(newOption == 0);
        }

        private void RelativeChanged(int newOption)
        {
            ((Main)Main).SetVirtualGamepad(newOption);
        }

        /// <summary>
        /// Writes the new index to OrientationMode before calling ChangeFullScreen(true), so the
        /// config already holds it when that call runs.
        /// </summary>
        private void OrientationChanged(int newOption)
        {
            Solar2.Main.Config.SetInt("OrientationMode=", newOption);
            ((Main)Main).ChangeFullScreen(true);
        }

        /// <summary>
        /// Passes the slider's ratio to Main, not its absolute 0–100 value.
        /// </summary>
        private void MusicVolumeChanged(SliderBox sliderBox, float absoluteValue, float ratio)
        {
            ((Main)Main).SetMusicVolume(ratio);
        }

        /// <summary>
        /// Sets the volume and the slider separately, keeping them at the same level: 0.6 volume is
        /// 60 on the 0–100 slider.
        /// </summary>
        private void MusicVolumeDefault(SliderBox sliderBox)
        {
            ((Main)Main).SetMusicVolume(0.6f);
            sliderBox.CurrentValue = 0.6f * 100;
        }

        private void SoundVolumeChanged(SliderBox sliderBox, float absoluteValue, float ratio)
        {
            ((Main)Main).SetSoundVolume(ratio);

        }

        /// <summary>
        /// Default is full volume: 1.0 to Main and 100 on the slider.
        /// </summary>
        private void SoundVolumeDefault(SliderBox sliderBox)
        {
            ((Main)Main).SetSoundVolume(1.0f);
            sliderBox.CurrentValue = 100;
        }

        /// <summary>
        /// Uses absoluteValue rather than ratio because the slider's 0.1–2.0 range is already the
        /// scale factor; a slider at 1.5 passes 1.5.
        /// </summary>
        private void ScalingChanged(SliderBox sliderBox, float absoluteValue, float ratio)
        {
            ((Main)Main).SetScaling(absoluteValue);
        }

        /// <summary>
        /// The default scale of 1.0 is also the slider value, since this slider is not scaled by
        /// 100.
        /// </summary>
        private void ScalingDefault(SliderBox sliderBox)
        {
            ((Main)Main).SetScaling(1.0f);
            sliderBox.CurrentValue = 1;

        }

        /// <summary>
        /// God mode
        /// </summary>
        void GodSelected()
        {
           
        }

        /// <summary>
        /// Asks for confirmation before clearing saved data
        /// </summary>
        void ClearAllSelected()
        {            
            // Only Accepted is handled, so declining the prompt runs nothing from this class.
            MessageBoxScreen confirmationMenu = new MessageBoxScreen(Strung.Get("options_clearareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmationMenu.Accepted += ActuallyClearAll;            
            Main.AddScreen(confirmationMenu, ControllingPlayer);
        }

        /// <summary>
        /// Clears saved data (might take a while!)
        /// </summary>
        void ActuallyClearAll(object s, PlayerIndexEventArgs pIndex)
        {
            pauseScreen.BackToGame();
            // This copy of savedOptions is taken before the save is replaced, and is put back
            // into the fresh save.
            SavedOptions newOptions = Solar2.Main.CurrentSaveGame.savedOptions;
            // The savedOptions reference is taken before CurrentSaveGame is replaced and then
            // attached to the default save, so progress is wiped but options survive.
            Solar2.Main.CurrentSaveGame = SaveGame.CreateDefault();
            Solar2.Main.CurrentSaveGame.savedOptions = newOptions;
            // Each data class reloads from the new save so its in-memory state matches it.
            MissionData.LoadMissionsFromSavegame();
            ObjectiveData.LoadObjectivesFromSavegame();
            StatsData.LoadGameStatsFromSavegame();
            StatsData.LoadChallengeStatsFromSavegame();
            // Resets physics and the static World god flags to the same Normal and false values
            // GodModeScreen.ApplyDefault uses, and also turns SpawnMode off.
            GameStats.DefaultPhysics();
            World.StarColorMode = StarColorMode.Normal;
            World.SpawnMode = SpawnMode.Off;
            World.FireOnAction = false;
            World.ShowSpawnMenu = false;

            // Restarts through the loading screen with a fresh Epsilon, for the player who
            // accepted the prompt.
            LoadingScreen.Load(Main, true, pIndex.PlayerIndex, new Epsilon());
        }

        /// <summary>
        /// Asks for confirmation before clearing mission data
        /// </summary>
        void ClearMissionsSelected()
        {
            // Same confirmation pattern as ClearAllSelected, handled by ActuallyClearMissions.
            MessageBoxScreen confirmationMenu = new MessageBoxScreen(Strung.Get("options_clearmissionsareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmationMenu.Accepted += ActuallyClearMissions;
            Main.AddScreen(confirmationMenu, ControllingPlayer);
        }

        /// <summary>
        /// Clears mission data
        /// </summary>
        void ActuallyClearMissions(object s, PlayerIndexEventArgs pIndex)
        {
            // Writes in-memory mission data into the save, empties the completed list, re-adds
            // m_introCutscene so it stays complete, then reloads so memory matches the save.
            MissionData.SaveMissionsToSavegame();
            Solar2.Main.CurrentSaveGame.completeMissions.Clear();
            Solar2.Main.CurrentSaveGame.completeMissions.Add("m_introCutscene");
            MissionData.LoadMissionsFromSavegame();
        }

        
        /// <summary>
        /// Asks for confirmation before clearing tutorial data
        /// </summary>
        void ClearTutorialsSelected()
        {
            MessageBoxScreen confirmationMenu = new MessageBoxScreen(Strung.Get("options_cleartutorialsareyousure"), Strung.Get("menu_confirm"), Strung.Get("menu_cancel"));
            confirmationMenu.Accepted += ActuallyClearTutorials;
            Main.AddScreen(confirmationMenu, ControllingPlayer);
        }

        /// <summary>
        /// Clears tutorial data
        /// </summary>
        void ActuallyClearTutorials(object s, PlayerIndexEventArgs pIndex)
        {
            // The seven intro missions are removed from both the normal and the cheat completion
            // lists, so a tutorial finished with cheats is reset as well; the reload afterwards
            // updates mission data in memory.
            MissionData.SaveMissionsToSavegame();
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introduction");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introPlanet");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introLife");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introRespawn");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introStar");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introBlackHole");
            Solar2.Main.CurrentSaveGame.completeMissions.Remove("m_introSaved");

            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introduction");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introPlanet");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introLife");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introRespawn");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introStar");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introBlackHole");
            Solar2.Main.CurrentSaveGame.completeMissionsWithCheats.Remove("m_introSaved");
            MissionData.LoadMissionsFromSavegame();
        }

        /// <summary>
        /// Persists the config and closes; the changes were already applied to Main by the
        /// callbacks as they happened.
        /// </summary>
        public void ApplySettingsAndDuck()
        {
            ((Main)Main).SaveConfig();
            ExitScreen();
        }
        #endregion

        #region Updating
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The pause screen's music volume is copied from MusicVolume every frame while this
            // screen is open; the null check covers a pause screen with no music.
            if (pauseScreen.pauseMusic != null)
            {
                pauseScreen.pauseMusic.Volume = Solar2.Main.Config.GetFloat("MusicVolume=");
            }
        }
        #endregion

        #region Drawing
        public override void DrawMenu(SpriteBatch spriteBatch, float localAlpha)
        {
            base.DrawMenu(spriteBatch, localAlpha);           
        }
        #endregion
    }
}
