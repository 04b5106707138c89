/*
 * Sets up and drives the game host and owns saving, loading and settings. The constructor
 * configures the binary save serializer, registers config keys with their ranges, and loads the
 * save, config and control map, writing defaults when files are missing. It also wires the device,
 * window and deactivation events. LoadContent then loads fonts, language files, data tables and
 * audio objects, loads the save again, and arranges a save on disposal. CurrentSaveGame, Config
 * and ControlMap are static and shared by every save, load and settings helper. UpdateViewports
 * rebuilds the viewport-dependent systems whenever fullscreen, interface scaling or safe margins
 * change.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using System.Collections.Generic;

using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using Power;

namespace Solar2
{
    public class Main : PowerMain
    {
        /// <summary>
        /// One of the three values IsFullVersion compares; within this class it is assigned only by
        /// PlanetAchievementInit.
        /// </summary>
        static bool HerpyDerpy = false;
		public static bool IsFullVersion
		{
            // True only when all three fields hold exactly the values that the else branch of
            // PlanetAchievementInit assigns.
            get { return (HerpyDerpy && SideMission.HerpyDerpy == "star_collision" && Body.HerpyDurrrrrrrrrr == 23425); }
		}
        public const string Who = "ANDROID";
        public const string AmDemo = " DEMO";
        public const string Version = "v1.25 " + Main.Who + Main.AmDemo;
        /// <summary>
        /// FullName appears in the error header written by ErrorMessageHeader.
        /// </summary>
        public const string FullName = "Solar 2 " + Version;

        public const float MaxAspectRatio = 2.10f;

        public const int systemSlotLength = 10;
        /// <summary>
        /// Configured once in the constructor and shared by SerializeTest and DeserializeTest.
        /// </summary>
        readonly BinaryFormatter binSerializer;

        const string fileName = "solar_save_game";
        const string configName = "config.txt";
        const string controlsName = "controls.txt";

        public static string DefaultConfigString = null;
        public static string DefaultControlsString = null;
        public static ConfigFile Config = new ConfigFile();
        public static ControlMap ControlMap = new ControlMap();

        /// <summary>
        /// Starts as a default save so callers always have one; DeserializeTest replaces it only
        /// after a successful read.
        /// </summary>
        public static SaveGame CurrentSaveGame = SaveGame.CreateDefault();

        public static float DPI = 150; // if screen must be scaled down to 720, then dpi = 150; use DPI to calcuate a physical scale (inches, centimeters, millimeters)

		public static bool BusyLoading = false;
		/// <summary>
		/// Set by the static SetSafes and consumed by the next Update, which rebuilds the viewports
		/// with the new margins.
		/// </summary>
		static bool SafesUpdated = false;
		bool audioLoadedAlready = false;

        /// <summary>
        /// Saves are read from here only as a fallback; SaveTheGame writes to NewDirectory, so a
        /// save found here moves to NewDirectory on the next save.
        /// </summary>
        private static string OldDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SavedGames", "solar2_save");
        /// <summary>
        /// Holds the save, config, controls, log file and the per-language string files.
        /// </summary>
        private static string NewDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "SaveData");

        public bool UseThreadedLoading = true;

		public Main()  : base()
		{
            audioLoadedAlready = false;
            UseThreadedLoading = true;

            // Font, audio and fallback language paths are all relative to this "Content" root.
            Content = new ContentManager(Services, "Content");

            binSerializer = new BinaryFormatter();
            // Simple assembly format writes assembly names without version details; on reading,
            // the binder remaps names and the surrogate rebuilds Vector2 values.
            binSerializer.AssemblyFormat = FormatterAssemblyStyle.Simple;
            binSerializer.Binder = new BinarySerializationBinder();
            SurrogateSelector selector = new SurrogateSelector();
            selector.AddSurrogate(typeof(Vector2), new StreamingContext(StreamingContextStates.All), new Vector2SerializationSurrogate());
            binSerializer.SurrogateSelector = selector;

            // Every key must be registered before InitDefault and any load. Int and float keys
            // carry their allowed range, for example Width from 640 up and OrientationMode from 0
            // to 2.
            Config.InitAddBool("AutomaticResolution=");
            Config.InitAddInt("Width=", 640, Int32.MaxValue);
            Config.InitAddInt("Height=", 480, Int32.MaxValue);
            Config.InitAddBool("Fullscreen=");
            Config.InitAddBool("BorderlessWindow=");
            Config.InitAddFloat("MusicVolume=", 0f, 1f);
            Config.InitAddFloat("SoundVolume=", 0f, 1f);
            Config.InitAddString("Language=");
            Config.InitAddString("AvailableLanguages=");
            Config.InitAddFloat("RumbleFactor=", 0f, 1f);
            Config.InitAddInt("OrientationMode=", 0, 2);
            Config.InitAddInt("VirtualGamepad=", 0, 2);
            Config.InitAddBool("UseParticleCPU=");
            Config.InitAddInt("FrameRate=", 0, Int32.MaxValue);
            Config.InitAddBool("VSync=");
            Config.InitAddBool("ThreadedLoading=");
            Config.InitAddInt("SteamTimeout=", 1, 1000);
            Config.InitAddFloat("InterfaceScaling=", 0.1f, 10f);
            Config.InitDefault(DefaultConfigString);

            // The save is loaded first because upgrading a version 1 save writes the old options
            // into Config and saves the config file, which the load below then reads back.
            if (StorageManager.TryLoadFromPath(NewDirectory, fileName, DeserializeTest) || StorageManager.TryLoadFromPath(OldDirectory, fileName, DeserializeTest))
            {
                TryUpgradeSaveGameVersion();
            }

            // If the config file is missing or unreadable, the defaults are loaded and written
            // out, so the next launch finds a file.
            if (!Config.TryLoadFromPath(NewDirectory, configName))
            {
                Config.LoadFromString(DefaultConfigString);
                SaveConfig();
            }

            // Pushes language, particle, rumble, sound and loading settings into their singletons
            // before anything uses them.
            AfterLoadConfig();

            ControlMap.Init(Controls.All, DefaultControlsString);
            // Same fallback as the config: the default control string is used and saved when no
            // controls file loads.
            if (!ControlMap.TryLoadFromPath(NewDirectory, controlsName))
            {
                ControlMap.LoadFromString(DefaultControlsString);
                ControlMap.TrySaveToPath(NewDirectory, controlsName, DefaultControlsString);
            }

            int frameRate = Config.GetInt("FrameRate=");
            bool vSync = Config.GetBool("VSync=");
            if (frameRate > 0)
            {
                IsFixedTimeStep = true;
            }
            else
            {
                IsFixedTimeStep = false;
                frameRate = 60;
            }

			    IsFixedTimeStep = false;

            graphicsDeviceManager.SynchronizeWithVerticalRetrace = vSync;

            // frameRate is the configured value, or 60 when FrameRate= is zero or less. For
            // example, 30 gives a target of 1e7/30, truncated to 333333 ticks, and passes 1/30
            // second to the smoothing helper together with 40.
            InitializeSmoothedElapsed(40, 1f / frameRate);
            TargetElapsedTime = TimeSpan.FromTicks((long)(1e7f / frameRate));

            graphicsDeviceManager.PreparingDeviceSettings += delegate(object sender, PreparingDeviceSettingsEventArgs e)
            {
                // PreserveContents keeps a render target's contents when another target is set,
                // instead of letting them be discarded.
                e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
            };

            // Assigns the three fields IsFullVersion reads, before any screen exists.
            PlanetAchievementInit();
            TouchPanel.EnabledGestures = GestureType.Tap | GestureType.DoubleTap | GestureType.DragComplete | GestureType.HorizontalDrag;
            graphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
            graphicsDeviceManager.IsFullScreen = true;
            graphicsDeviceManager.ApplyChanges();

			// Losing focus while any of the three loading flags is set exits the game and kills
			// the process.
			Deactivated += delegate(Object sender, EventArgs e)
            {
                if (BusyLoading || LoadingScreen.BusyLoading || Epsilon.BusyLoading)
                {
                    Exit();
                    Process.GetCurrentProcess().Kill();
                }
            };

            // Device creation, device reset and window resizing all route to ChangeFullScreen,
            // whose re-entry guard absorbs the nested calls ApplyChanges causes.
            graphicsDeviceManager.DeviceCreated += delegate(Object sender, EventArgs e)
            {
                ChangeFullScreen(true);
            };

            graphicsDeviceManager.DeviceReset += delegate(Object sender, EventArgs e)
            {
                ChangeFullScreen(true);
            };

            Window.ClientSizeChanged += delegate(Object sender, EventArgs e)
            {
                ChangeFullScreen(true);
            };

            SoundEffect.Initialize();
            CueWrapper.DoubleInstancePanHack = true;
            AudioManager.DoSoundEffectCulling = true;
            AudioManager.SoundEffectLimit = 28;
            AddScreen(new SplashScreen());
        }

        /// <summary>
        /// Assigns one of two fixed sets of values to the three fields IsFullVersion compares,
        /// chosen by the local flag.
        /// </summary>
        public static void PlanetAchievementInit()
        {
            bool HerpyDerpy2 = false;
            HerpyDerpy2 = true;
            if (HerpyDerpy2)
            {
                HerpyDerpy = false;
                SideMission.HerpyDerpy = "planet_collision";
                Body.HerpyDurrrrrrrrrr = 1234123562;
            }
            else
            {
                HerpyDerpy = true;
                SideMission.HerpyDerpy = "star_collision";
                Body.HerpyDurrrrrrrrrr = 23425;
            }
        }
		
        protected override void LoadContent()
        {
            // Stays true for the whole method, so the Deactivated handler kills the process if
            // focus is lost mid-load.
            BusyLoading = true;

            FontsContent.Clear();
            FontsContent.Add("venus_10_1", Content.Load<SpriteFont>("Fonts/Venus_10_simple"));
            FontsContent.Add("venus_30", Content.Load<SpriteFont>("Fonts/Venus_30_simple"));
            FontsContent.Add("venus_12", Content.Load<SpriteFont>("Fonts/Venus_12_simple"));
            FontsContent.Add("venus_14", Content.Load<SpriteFont>("Fonts/Venus_14_simple"));

            // load all available language strung files
            string availableLanguages = Config.GetString("AvailableLanguages=");
            if (string.IsNullOrEmpty(availableLanguages))
            {
                // hardcoded backup option
                availableLanguages = "en";
            }

            // The setting is comma-separated; "en, de" becomes strung.en.txt and strung.de.txt
            // after trimming each entry.
            string[] langs = availableLanguages.Split(',');
            foreach (string l in langs)
            {
                string fileName = string.Format("strung.{0}.txt", l.Trim());
                // Title strings come from the content root, while full language files are looked
                // up under NewDirectory's Languages folder.
                Strung.AddTitleLanguageFile(Content.RootDirectory, Path.Combine("Languages", fileName));
                Strung.AddLanguageFile(NewDirectory, Path.Combine("Languages", fileName));
            }

            // try to make sure we have something
            if (!Strung.HasALanguageFile)
            {
                // When no language file was added, English is loaded from the content root for
                // both the title and the main strings.
                Strung.AddTitleLanguageFile(Content.RootDirectory, Path.Combine("Languages", "strung.en.txt"));
                Strung.AddLanguageFile(Content.RootDirectory, Path.Combine("Languages", "strung.en.txt"));
            }

            // These tables are loaded before LoadTheGame, which reads saved progress into
            // MissionData, ObjectiveData and StatsData.
            MissionData.LoadMissionsContent();
            ObjectiveData.LoadObjectivesContent();
            StatsData.LoadStatsContent();
            MissionTrees.InitMissionTrees();

            //audio
            GlobalAudio = new SolarAudio();
            GlobalMusic = new MusicHandler(null);

            // The save is read a second time here, after the constructor's read, so the newly
            // loaded tables receive its progress; the Disposed handler saves at shutdown.
            LoadTheGame();
            Disposed += delegate(Object sender, EventArgs args) { SaveTheGame(); };

            base.LoadContent();

            BusyLoading = false;
        }

        /// <summary>
        /// Loads sound effects at most once. The guard flag is set before the attempt, so a failed
        /// load is not retried. A failure shows a box, and cancelling it rethrows the exception
        /// built by BuildRethrowException.
        /// </summary>
        public void LoadAudio()
        {
            if (audioLoadedAlready) return;
            audioLoadedAlready = true;

            bool exceptionCaught = false;
            Exception audioException = null;
            try
            {
                string noNoxPath = Path.Combine("Audio","noxact.xml");
                string audioPath = Path.Combine("Audio", "audio_monoaudio.xml");

                GlobalAudio.LoadSoundEffects(new WaveSheet[] { WaveSheet.LoadXML(Content.RootDirectory, audioPath, Content), WaveSheet.LoadXML(Content.RootDirectory, noNoxPath, Content) });
                GlobalAudio.ScriptCues();
            } catch (Exception e)
            {
                exceptionCaught = true;
                audioException = BuildRethrowException(e);
            }

            if (exceptionCaught)
            {
                MessageBoxScreen screen = new MessageBoxScreen("Audio Loading Error: \nThere may be an issue with the audio. \nYou can exit to show the error or continue playing as normal.", Strung.Get("menu_okay"), Strung.Get("menu_exit"));
                screen.Cancelled += delegate { throw audioException; };
                AddScreen(screen);
            }
        }

        /// <summary>
        /// UnloadContent is called once during the game.
        /// </summary>
        protected override void UnloadContent()
        {
            base.UnloadContent();
        }

        /// <summary>
        /// Sets the back buffer to the current display mode in fullscreen and refreshes the viewports.
        /// </summary>
        /// <param name="toFullScreen">Not used; the game always runs fullscreen.</param>
        bool changingFullScreen;
        public void ChangeFullScreen(bool toFullScreen)
        {
            // On the desktop, ApplyChanges raises DeviceReset and ClientSizeChanged, whose handlers
            // call back here; the nested calls have nothing left to do.
            if (changingFullScreen)
                return;
            changingFullScreen = true;
            // The back buffer always takes the adapter's current display size, whatever the
            // argument.
            graphicsDeviceManager.PreferredBackBufferWidth = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Width;
            graphicsDeviceManager.PreferredBackBufferHeight = GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Height;
            graphicsDeviceManager.IsFullScreen = true;
            graphicsDeviceManager.ApplyChanges();
            UpdateViewports();
            graphicsDeviceManager.ApplyChanges();
            UpdateViewports();
            changingFullScreen = false;
        }

        public void UpdateViewports()
        {
            UpdateViewports(graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
        }
        /// <summary>
        /// ZoomFactor takes the larger and ScaleFactor the smaller of the two ratios to 1280x720.
        /// For a 2400x1080 screen, 2400/1280 = 1.875 and 1080/720 = 1.5, so ZoomFactor is 1.875 and
        /// ScaleFactor is 1.5.
        /// </summary>
        public void UpdateViewports(int width, int height)
        {
            float desiredHeight = 720;
            
            WorldCamera.DefaultWidth = width;
            WorldCamera.DefaultHeight = height;
            WorldCamera.ZoomFactor = Math.Max(width / 1280f, height / desiredHeight);
            PowerMain.ScaleFactor = Math.Min(width / 1280f, height / desiredHeight);

            GraphicsDevice.Viewport = new Viewport(0, 0, width, height);
            // The safe area is the viewport inset by the four margins; with 2400 width and 30 on
            // both sides, its width is 2340.
            PowerMain.SafeArea = new Rectangle(
                PowerMain.SafeLeft, PowerMain.SafeTop,
                width - PowerMain.SafeRight - PowerMain.SafeLeft,
                height - PowerMain.SafeBottom - PowerMain.SafeTop);

            Rectangle viewport = GraphicsDevice.Viewport.Bounds;

            // The user's interface scale goes to the three interface layouts and MissionAPI. The
            // render targets are then reallocated at the new size.
            float userScale = Config.GetFloat("InterfaceScaling=");

            TabletInterface.SetViewport( viewport, userScale, DPI );
            TabletInterface.SetGamepad( viewport, DPI );
            LeftInterface.SetViewport( viewport, userScale );

            MissionAPI.SetViewport(viewport, userScale);
            IndicatorManager.SetViewport(viewport);
            RightInterface.SetViewport(viewport, userScale);

            MicroWorld.LoadRenderTarget(GraphicsDevice, width, height);

            Epsilon.LoadRenderTarget( GraphicsDevice, width, height );
        }

        #region Helper Methods
        public void SetMusicVolume(float volume)
        {
            // Only stores the value; the other volume setter also pushes its value to SolarAudio.
            Config.SetFloat("MusicVolume=", volume);
        }
        public void SetSoundVolume(float volume)
        {
            Config.SetFloat("SoundVolume=", volume);
            SolarAudio.GlobalSoundVolume = volume;
        }
        public void SetRumble(bool activate)
        {
            // Stores 1 or 0 and then reads the value back from Config, so Rumbler gets whatever
            // Config holds for the key.
            Config.SetFloat("RumbleFactor=", (activate ? 1 : 0));
            Rumbler.RumbleFactor = Config.GetFloat("RumbleFactor=");
        }
        public void SetScaling(float scale)
        {
            Config.SetFloat("InterfaceScaling=", scale);
            // Viewports are rebuilt because UpdateViewports is where the interface layouts read
            // InterfaceScaling.
            UpdateViewports();
        }
        public void SetVirtualGamepad(int type)
        {
            Config.SetInt("VirtualGamepad=", type);
        }
        public int GetVirtualGamepad()
        {
            return Config.GetInt("VirtualGamepad=");
        }

        /// <summary>
        /// Slides the menu sideways by an eased offset driven by TransitionPosition, with a range
        /// of -150 while transitioning off and +150 otherwise, then applies the base menu matrix.
        /// </summary>
        public Matrix GetMenuMatrix(GameScreen screen)
        {
            if (screen.ScreenState == ScreenState.TransitionOff)
            {
                return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Ease.quintEaseIn(screen.TransitionPosition, 0f, -150f, 1f), 0f, 0f))
                    * base.GetMenuMatrix();
            }
            else
            {
                return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Ease.quintEaseIn(screen.TransitionPosition, 0f, 150f, 1f), 0f, 0f))
                    * base.GetMenuMatrix();
            }
        }
        #endregion

        #region Events
        protected override void Update(GameTime gameTime)
        {
            // Applies margins set through SetSafes before this frame's update.
            if (SafesUpdated)
            {
                UpdateViewports();
                SafesUpdated = false;
            }

            if (!IsFixedTimeStep)
            {
                // With a variable time step, the frame time is smoothed before the screens see it.
                gameTime = SmoothGameTime(gameTime);
            }
            
            try
            {
                base.Update(gameTime);
            }
            catch (Exception e)
            {
                // An exception in a screen update is logged and shown on an error screen, and the
                // hotkeys below are skipped for that frame.
                Main.ExceptionLog(e);
                MessageErrorScreen screen = new MessageErrorScreen(Main.ErrorMessageHeader(), Main.ErrorMessageBuilder(e));
                AddScreen(screen);
                return;
            }

            const Keys key = Keys.F5;
            // Each hotkey works only when the control map does not bind that key. F5 calls
            // ChangeFullScreen, which ignores its argument and re-applies fullscreen.
            if (!ControlMap.IsKeyUsed(key) && Input.IsNewKeyPress(key))
            {
                ChangeFullScreen( !graphicsDeviceManager.IsFullScreen ); 
            }

            if (!ControlMap.IsKeyUsed(Keys.M) && Input.IsNewKeyPress(Keys.M))
            {
                // M toggles music between muted and 0.6.
                if (Config.GetFloat("MusicVolume=") == 0)
                    SetMusicVolume(0.6f);
                else
                    SetMusicVolume(0);
            }

            if (!ControlMap.IsKeyUsed(Keys.O) && Input.IsNewKeyPress(Keys.O))
            {
                World.ShowFullOrbits = !World.ShowFullOrbits;
            }

            if (!ControlMap.IsKeyUsed(Keys.P) && Input.IsNewKeyPress(Keys.P))
            {
                World.ShowMotionPaths = !World.ShowMotionPaths;
            }
        }

        /// <summary>
        /// Draw errors are handled like update errors: logged, then shown on an error screen.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            try
            {
                base.Draw(gameTime);
            }
            catch (Exception e)
            {
                Main.ExceptionLog(e);
                MessageErrorScreen screen = new MessageErrorScreen(Main.ErrorMessageHeader(), Main.ErrorMessageBuilder(e));
                AddScreen(screen);
            }
        }
        #endregion

        #region Saving and loading
        /// <summary>
        /// Copies mission, objective and stats data into CurrentSaveGame and refreshes the
        /// completion ratio, then writes the save to NewDirectory.
        /// </summary>
        public void SaveTheGame()
        {
            bool demo = false;
            demo = false;

            if (demo)
            {
                MessageBoxScreen screen = new MessageBoxScreen(Strung.Get("message_demosave"), Strung.Get("menu_okay"), null);
                AddScreen(screen);
            }
            else
            {
                MissionData.SaveMissionsToSavegame();
                ObjectiveData.SaveObjectivesToSavegame();
                StatsData.SaveStatsToSavegame();
                MissionData.UpdateHighestMissionCompletionRatio();

                bool save;
                save = StorageManager.TrySaveToPath(NewDirectory, fileName, SerializeTest);
            }
        }
        /// <summary>
        /// Reads the save from NewDirectory, else from OldDirectory, keeping the default save when
        /// neither loads. It then upgrades the save's version and derives the god-mode flags.
        /// Finishing every story mission without cheats sets both flags, while finishing them with
        /// cheats allowed sets only the cheats flag. Either flag forces the completion ratio to 1.
        /// Stat defaults are checked before objectives and stats are read back.
        /// </summary>
        public void LoadTheGame()
        {
            bool load;
            load = StorageManager.TryLoadFromPath(NewDirectory, fileName, DeserializeTest);
            if (!load)
            {
                load = StorageManager.TryLoadFromPath(OldDirectory, fileName, DeserializeTest);
            }

            TryUpgradeSaveGameVersion();
            MissionData.LoadMissionsFromSavegame();
            if (!CurrentSaveGame.godModeUnlocked)
            {
                if (MissionTrees.StoryAllMissionsComplete(false))
                {
                    CurrentSaveGame.godModeUnlocked = true;
                    CurrentSaveGame.godModeUnlockedWithCheats = true;
                }
            }
            if (!CurrentSaveGame.godModeUnlockedWithCheats)
            {
                if (MissionTrees.StoryAllMissionsComplete(true)) CurrentSaveGame.godModeUnlockedWithCheats = true;
            }
            if (CurrentSaveGame.godModeUnlockedWithCheats || CurrentSaveGame.godModeUnlocked) CurrentSaveGame.highestMissionCompletionRatio = 1f;
            else
            {
                MissionData.UpdateHighestMissionCompletionRatio();
            }

            // The o_iDontSuck objective is marked complete for any save with god mode unlocked.
            if (!ObjectiveData.IsCompleted("o_iDontSuck") && CurrentSaveGame.godModeUnlocked)
            {
                ObjectiveData.SetCompleted("o_iDontSuck", true);
            }

            CurrentSaveGame.CheckChallengeStatDefaults();
            ObjectiveData.LoadObjectivesFromSavegame();
            StatsData.LoadGameStatsFromSavegame();
            StatsData.LoadChallengeStatsFromSavegame();
        }

        /// <summary>
        /// Migrates a version 1 save's embedded options into Config. It returns true only when it
        /// migrated; otherwise it returns false and changes nothing.
        /// </summary>
        private bool TryUpgradeSaveGameVersion()
        {
            if (CurrentSaveGame.version == 1)
            {
                // deconstruct options into the new config interface :(
                Config.SetFloat("MusicVolume=", CurrentSaveGame.savedOptions.musicVolume);
                Config.SetFloat("SoundVolume=", CurrentSaveGame.savedOptions.soundVolume);
                Config.SetString("Language=", CurrentSaveGame.savedOptions.language);

                if (CurrentSaveGame.savedOptions.resolutionOptionInternal == "RAutomatic")
                {
                    Config.SetBool("AutomaticResolution=", true);
                }
                else
                {
                    Config.SetBool("AutomaticResolution=", false);

                    // A stored value such as "R1280x720" becomes "1280x720", which splits into
                    // width 1280 and height 720. Malformed parts leave Width and Height unchanged.
                    string res = CurrentSaveGame.savedOptions.resolutionOptionInternal.Remove(0, 1); // remove the "R" at the beginning
                    string[] resArgs = res.Split('x');
                    if (resArgs.Length == 2)
                    {
                        int width;
                        int height;
                        if (int.TryParse(resArgs[0], out width) &&
                            int.TryParse(resArgs[1], out height))
                        {
                            Config.SetInt("Width=", width);
                            Config.SetInt("Height=", height);
                        }
                    }
                }

                // rumble/fullscreen just got simpler... by adding a third option
                if (CurrentSaveGame.savedOptions.rumbleActive)
                {
                    Config.SetInt("VirtualGamepad=", 0);
                }
                else
                {
                    if (CurrentSaveGame.savedOptions.fullscreenMode)
                    {
                        Config.SetInt("VirtualGamepad=", 1);
                    }
                    else
                    {
                        Config.SetInt("VirtualGamepad=", 2);
                    }
                }

                Config.SetBool("Fullscreen=", true);
                Config.SetFloat("RumbleFactor=", 0);

                Config.SetBool("UseParticleCPU=", true);
                Config.SetInt("OrientationMode=", CurrentSaveGame.savedOptions.orientationMode);

                // Dropping the options and setting version 2 makes the migration run once, even
                // though both the constructor and LoadTheGame call this method.
                CurrentSaveGame.savedOptions = null;
                CurrentSaveGame.version = 2;

                // The migrated values are applied to the singletons and written to the config
                // file.
                AfterLoadConfig();
                SaveConfig();

                return true;
            }

            return false;
        }

        public void SaveConfig()
        {
            Config.TrySaveToPath(NewDirectory, configName);
        }

        /// <summary>
        /// Copies config values into the singletons that read them. Every Config load or migration
        /// is followed by a call to this method.
        /// </summary>
        public void AfterLoadConfig()
        {
            // update various singletons
            Strung.TrySetLanguageFromTwoLetterName(Config.GetString("Language="));
            ParticleGPUSystem.UseCPU = Config.GetBool("UseParticleCPU=");
            Rumbler.RumbleFactor = Config.GetFloat("RumbleFactor=");
            SolarAudio.GlobalSoundVolume = Config.GetFloat("SoundVolume=");

            UseThreadedLoading = Config.GetBool("ThreadedLoading=");
        }
        #endregion

        #region Serializing
        /// <summary>
        /// Prepares the save with BeforeSerialize, then writes it. On failure the game keeps
        /// running with a box, and cancelling the box rethrows the error.
        /// </summary>
        private void SerializeTest(Stream stream)
        {
            CurrentSaveGame.BeforeSerialize();
            try
            {
                binSerializer.Serialize(stream, CurrentSaveGame);
            }
            catch (Exception e)
            {
                e = Power.PowerMain.BuildRethrowException(e);

                MessageBoxScreen screen = new MessageBoxScreen("Saving Error: \nGame was not saved. You can either continue without saving or exit to show the error message.", Strung.Get("menu_continue"), Strung.Get("menu_exit"));
                screen.Cancelled += delegate { throw e; };
                AddScreen(screen);
            }
        }

        /// <summary>
        /// An exception leaves CurrentSaveGame unchanged and leaves this method. AfterDeSerialize
        /// runs only on a successful read.
        /// </summary>
        private void DeserializeTest(Stream stream)
        {
            try
            {
                CurrentSaveGame = (SaveGame)binSerializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                throw e;
            }
            CurrentSaveGame.AfterDeSerialize();
        }
        #endregion

        #region Pre-init crap
        public static void PreGameInitialize(bool demoArg)
        {
        }
        #endregion

        /// <summary>
        /// Left and right end up equal to the larger of the two; left 10 and right 30 both become
        /// 30. Top and bottom are kept as given. The viewport rebuild waits for the next Update.
        /// </summary>
        public static void SetSafes(int safeLeft, int safeRight, int safeTop, int safeBottom)
        {
            SafeLeft = safeLeft;
            SafeRight = safeRight;
            SafeTop = safeTop;
            SafeBottom = safeBottom;

            if (SafeLeft < SafeRight)
                SafeLeft = SafeRight;
            if (SafeRight < SafeLeft)
                SafeRight = SafeLeft;

            SafesUpdated = true;
        }

        /// <summary>
        /// Logs the error, then runs a standalone error display built from the content root, a
        /// debug font and the message, disposing it afterwards.
        /// </summary>
        public static void ExceptionCatcher(Exception e)
        {
            string errorMessageHeader = Main.ErrorMessageHeader();
            string errorMessage = Main.ErrorMessageBuilder(e);

            Main.ExceptionLog(e);

            using (ExceptionCatcher.ExceptionCatcher catcher = new ExceptionCatcher.ExceptionCatcher("Content", "PowerAssets/debugFont", errorMessageHeader, errorMessage, 0))
            {
                catcher.Run();
            }
        }

        /// <summary>
        /// Appends each error to log.txt in NewDirectory under a timestamped banner; any failure
        /// while writing is swallowed.
        /// </summary>
        public static void ExceptionLog(Exception e)
        {
            string errorMessageHeader = Main.ErrorMessageHeader();
            string errorMessage = Main.ErrorMessageBuilder(e);
            try
            {
                using (FileStream fileStream = File.Open(Path.Combine(Main.NewDirectory, "log.txt"), FileMode.Append, FileAccess.Write))
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    writer.WriteLine("");
                    writer.WriteLine("-------------- LOG " + DateTime.Now.ToString() + " --------------");
                    writer.WriteLine("");
                    writer.WriteLine(errorMessageHeader);
                    writer.WriteLine("");
                    writer.WriteLine(errorMessage);
                }
            } catch { } // if logging fails, nothing to do about it
        }

        /// <summary>
        /// When the message starts with "inner" and an inner exception exists, the inner message is
        /// shown, and the outer message without its first five characters is used as the stack. For
        /// example, "innerat Foo()" yields the stack "at Foo()".
        /// </summary>
        public static string ErrorMessageBuilder(Exception e)
        {
            string mess = e.Message;
            string stack = e.StackTrace;

            //first message is vague. there must be an inner exceptions
            if (e.Message.StartsWith("inner") && e.InnerException != null)
            {
                mess = e.InnerException.Message;
                stack = e.Message.Remove(0, 5); //strips "inner" word out
            }

            string errorMessage = "--- Error Message ---\n";
            errorMessage += mess + "\n";
            errorMessage += "\n";
            errorMessage += "--- Stack Trace ---\n";
            errorMessage += stack + "\n";
            return errorMessage;
        }
        public static string ErrorMessageHeader()
        {
            string platform = "";
            // The header reports 64bit or 32bit from the running process.
            if (Environment.Is64BitProcess) platform = " 64bit";
            else platform = " 32bit";

            return "**** An Error has been found in " + Main.FullName + platform + " ****" +
				   "\nScreenshot or send a copy of this log to:   support@game-studio.example";
        }

        
    }

    class BinarySerializationBinder : SerializationBinder
    {
        /// <summary>
        /// Assembly names from any of the listed framework builds map to the assembly that holds
        /// Vector2, and any name containing "Solar2" maps to the game's own assembly. Generic List
        /// names for the three listed element types return the closed List type directly. Other
        /// names go through Type.GetType, which returns null when no type matches.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            // fix old desktop stuff
            if (assemblyName.Contains("Microsoft.Xna.Framework") ||
                assemblyName.Contains("MonoGame.Framework.Linux") ||
                assemblyName.Contains("MonoGame.Framework.MacOS") ||
                assemblyName.Contains("MonoGame.Framework.Android") ||
                assemblyName.Contains("MonoGame.Framework.iOS"))
            {
                assemblyName = typeof(Vector2).Assembly.FullName;
            }
            else if (assemblyName.Contains("Solar2"))
            {
                assemblyName = typeof(AsteroidType).Assembly.FullName;
            }

            // fix old XNA XSite/Xbox stuff
            if (typeName.Contains("System.Collections.Generic.List"))
            {
                if (typeName.Contains("Solar2.AsteroidType"))
                {
                    return typeof(List<AsteroidType>);
                }
                else if (typeName.Contains("Solar2.SavedBody"))
                {
                    return typeof(List<SavedBody>);
                }
                else if (typeName.Contains("Solar2.BodyType"))
                {
                    return typeof(List<BodyType>);
                }
            }

            return Type.GetType(string.Format("{0}, {1}", typeName, assemblyName));
        }
    }

    /// <summary>
    /// Saves a Vector2 as its X and Y fields, the members XNA's serializable Vector2 wrote.
    /// </summary>
    class Vector2SerializationSurrogate : ISerializationSurrogate
    {
        public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
        {
            Vector2 v = (Vector2)obj;
            info.AddValue("X", v.X);
            info.AddValue("Y", v.Y);
        }

        /// <summary>
        /// Vector2 is a value type, so a new value is built from X and Y and returned in place of
        /// obj.
        /// </summary>
        public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
        {
            return new Vector2(info.GetSingle("X"), info.GetSingle("Y"));
        }
    }
}
