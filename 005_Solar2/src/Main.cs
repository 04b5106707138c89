/*
 * Runs the Android build of the game. The constructor sets up timing, touch gestures, the save
 * device and the first splash screen. LoadContent loads fonts, strings, mission data and audio
 * objects and then restores the save. Update ticks the save device and handles hotkeys each frame.
 * Persistent progress and options live in the static CurrentSaveGame, which LoadTheGame fills
 * through DeserializeTest and SaveTheGame writes through SerializeTest, both by binary
 * serialization into one container and file name. The option setters write into the saved options
 * and push the value into the live audio, rumble or display systems.
 */
using System;
using System.IO;
using System.Linq;

using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using Power.Core;
using Solar2;

using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

using EasyStorage;

using Android.Views;

namespace Solar2
{
	public class Main : PowerMain
	{
		public const String Who = "ANDROID";
		
		public const string AmDemo = "";
		public const string Version = "v1.13 ANDROID";
		public const string FullName = "Solar 2 v1.13 ANDROID";
		public const int systemSlotLength = 10;
		
        /// <summary>
        /// Created in the constructor as a SharedSaveDevice and cast back to that type for
        /// prompting and per-frame updates; every read and write is gated on its IsReady flag.
        /// </summary>
        ISaveDevice saveDevice;

        /// <summary>
        /// Configured again inside each serialize and deserialize call, with Simple assembly format
        /// and the binder below, so both directions resolve types the same way.
        /// </summary>
        BinaryFormatter binSerializer;
        BinarySerializationBinder binder = new BinarySerializationBinder();

        static bool HerpyDerpy = false;


		/// <summary>
		/// True only while all three statics hold exactly the values that PlanetAchievementInit
		/// writes in its else branch, which the constructor reaches because fix is set to false.
		/// </summary>
		public static bool IsFullVersion
		{
			get
			{
				return HerpyDerpy && SideMission.HerpyDerpy == "star_collision" && Body.HerpyDurrrrrrrrrr == 23425;
			}
		}


        /// <summary>
        /// Starts as a default save so option reads work before LoadTheGame runs, and also when the
        /// save device never becomes ready.
        /// </summary>
        public static SaveGame CurrentSaveGame = SaveGame.CreateDefault();

		public static bool XboxControls = false;
        public static bool MouseControls = false;
		public static bool BusyLoading = false;
		
		/// <summary>
		/// Container and file names shared by SaveTheGame and LoadTheGame; changing either makes
		/// existing saves unreachable.
		/// </summary>
		const string containerName = "solar2_save";
        const string fileName = "solar_save_game";

        /// <summary>
        /// Copied into the saved options on every SaveTheGame.
        /// </summary>
        public ResolutionOption CurrentResolution;
		/// <summary>
		/// When set, ChangeFullScreen ignores its argument and uses overrideIsFullscreen instead.
		/// </summary>
		bool resolutionOverrideActive = false;
		int overrideWidth = 0;
		int overrideHeight = 0;
		bool overrideIsFullscreen = false;
		
		int steamTimeout = 5;

		bool vsyncMessageDisplayed = false;
		bool keyboardMessageDisplayed = false;

		bool audioLoadedAlready = false;
		
		public bool UseThreadedLoading = true;

		public static bool isCustomControls = false;
		public static CustomControls customControls = null;
		
		public Main()
		{
            binSerializer = new BinaryFormatter();

			Content.RootDirectory = "MonoContent";
			
			int fps = 60;
			bool vsync = true;
			
			// With a variable time step, Update passes each frame's time through SmoothGameTime;
			// F8 flips this at runtime.
			IsFixedTimeStep = false;
			fps = 60;
			
			graphicsDeviceManager.SynchronizeWithVerticalRetrace = vsync;
			InitializeSmoothedElapsed(40, 1.0f / fps);
			
			// 10,000,000 ticks per second divided by 60 gives 166,666 ticks, about 16.67 ms, which
			// paces frames once fixed time step is switched on.
			TargetElapsedTime = TimeSpan.FromTicks((long)(10000000.0f / fps));
			
			EasyStorageSettings.SetSupportedLanguages(Language.English);
			
			graphicsDeviceManager.PreparingDeviceSettings += (object sender, PreparingDeviceSettingsEventArgs e) =>
			{
				{
					// PreserveContents keeps a render target's pixels when it is set again instead
					// of discarding them.
					e.GraphicsDeviceInformation.PresentationParameters.RenderTargetUsage = RenderTargetUsage.PreserveContents;
				}
			};
			
		  saveDevice = new SharedSaveDevice();
			(saveDevice as SharedSaveDevice).PromptForDevice();
			
			(saveDevice as SharedSaveDevice).Update(new GameTime(System.TimeSpan.FromSeconds(0.0), System.TimeSpan.FromSeconds(1.0f/60.0f)));
			
			// Must run before anything reads IsFullVersion, since it writes the three statics that
			// property compares.
			PlanetAchievementInit();
			
			isCustomControls = false;
			
			Microsoft.Xna.Framework.Input.Touch.TouchPanel.EnabledGestures = 
				Microsoft.Xna.Framework.Input.Touch.GestureType.HorizontalDrag
				| Microsoft.Xna.Framework.Input.Touch.GestureType.DoubleTap 
				| Microsoft.Xna.Framework.Input.Touch.GestureType.Tap 
				| Microsoft.Xna.Framework.Input.Touch.GestureType.DragComplete;
			
			UseThreadedLoading = true;
			
			string name = "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime, Version=2.0.0.0, Culture=neutral";
			
			// Registers a factory under this exact assembly-qualified reader name, so content
			// files that reference it can be read without reflection lookup.
			ContentTypeReaderManager.AddTypeCreator(name, () => new SpriteSheetRuntime.SpriteSheetReader());
			
			AddScreen(new SplashScreen());
			
			
			// If the app is deactivated while any of the four loading flags is set, it finishes
			// the activity, closes the window, exits and kills the process instead of leaving a
			// half-finished load to resume.
			this.Deactivated += (object sender, System.EventArgs e) =>
			{
				if (BusyLoading || LoadingScreen.BusyLoading|| Epsilon.BusyLoading || Microsoft.Xna.Framework.AndroidGameWindow.BusyLoading)
				{
					System.Console.WriteLine("Loading Exit");
					Microsoft.Xna.Framework.Game.Activity.Finish();
					Window.Close();
					this.Exit();
					System.Diagnostics.Process.GetCurrentProcess().Kill(); 
				}
			};
			
			graphicsDeviceManager.HasResetClientBounds += delegate(object sender, System.EventArgs e)
			{
				// Copies the new client size into the preferred back buffer first, because
				// UpdateViewports derives camera, layout and render target sizes from those
				// preferred values.
				graphicsDeviceManager.PreferredBackBufferHeight = Window.ClientBounds.Height; //Android Screen Res Always Changing  
				graphicsDeviceManager.PreferredBackBufferWidth = Window.ClientBounds.Width;  
				UpdateViewports();
			};
			
			graphicsDeviceManager.IsFullScreen = true;
		}
		
		public static void PlanetAchievementInit()
		{
			bool fix = false;
			fix = false;

			if (fix)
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
		
		/// <summary>
		/// Order matters: audio objects must exist before LoadTheGame, which sets category volumes,
		/// and the save must be loaded before ChangeFullScreen reads orientationMode from it.
		/// </summary>
		protected override void LoadContent()
		{
			// Checked by the Deactivated handler, so leaving the app during this method ends the
			// process.
			BusyLoading = true;
			
			Texture2D blankTexture = null;

			// Cleared first so a repeated LoadContent starts from an empty set before the four
			// fonts are added again.
			FontsContent.Clear();
			
			FontsContent.Add("venus_10_1", Content.Load<SpriteFont>("Fonts/Venus_10"));
			FontsContent.Add("venus_30", Content.Load<SpriteFont>("Fonts/Venus_30"));
			FontsContent.Add("venus_12", Content.Load<SpriteFont>("Fonts/Venus_12"));
			FontsContent.Add("venus_14", Content.Load<SpriteFont>("Fonts/Venus_14"));
			
			// Strings are reset and the English file loaded before anything that calls Strung.Get.
			Strung.ClearAll();
			
			Strung.AddLanguageFile("Languages/strung.en.txt");
			LoadTheGameSkin();
			
			MissionData.LoadMissionsContent();
			ObjectiveData.LoadObjectivesContent();
			StatsData.LoadStatsContent();
			
			MissionTrees.InitMissionTrees();

			GlobalAudio = new SolarAudio(false);
			GlobalMusic = new MusicHandler();
			
			LoadTheGame();
			
			ChangeFullScreen(true);
			
			// The shared blank texture is released before the device resets and rebuilt as a 4x4
			// white texture after it, so it always belongs to the current device.
			GraphicsDevice.DeviceResetting += delegate(object sender, EventArgs args)
			{
				if (PowerMain.blankTexture != null)
				{
					PowerMain.blankTexture.Dispose();
					PowerMain.blankTexture = null;
				}
			};
			
			GraphicsDevice.DeviceReset += delegate(object sender, EventArgs args)
			{
				if (PowerMain.blankTexture != null)
				{
					PowerMain.blankTexture.Dispose();
					PowerMain.blankTexture = null;
				}
				
				PowerMain.blankTexture = PowerMain.CreateBlankTexture(GraphicsDevice, 4, 4, Color.White);
			};
			Window.SetResumer(new ResumeManager(GraphicsDevice, new SpriteBatch(GraphicsDevice), Content, blankTexture, 1.0f, 0.02f));
			
			base.LoadContent();
			
			BusyLoading = false;
		}
		
		/// <summary>
		/// Runs at most once, since the flag is set before the try block; a failed load is not
		/// retried.
		/// </summary>
		public void LoadAudio()
		{
			if (audioLoadedAlready)
			{
				return;
			}
			
			audioLoadedAlready = true;
			bool exception = false;
			Exception audioException = null;
			
			try
			{
                String newXactProject = "AudioXACT/noxact.xml";

                String newWaveBank = "AudioSoundEffect/audio.xml";
				
				GlobalAudio.LoadSoundEffects(WaveSheet.LoadXML(newWaveBank, Content), WaveSheet.LoadXML(newXactProject, Content));
				GlobalAudio.ScriptCues();
			}
			catch(Exception e)
			{
				exception = true;
				// The error is kept instead of thrown so the game can continue; only the message
				// box's Cancelled handler rethrows it.
				audioException = BuildRethrowException(e);
			}
			
			if (exception)
			{
				MessageBoxScreen message = new MessageBoxScreen("Audio Loading Error: " + "\nThere may be an issue with the audio. " + "\nYou can exit to show the error or continue playing as normal.",
					Strung.Get(STRings.Okay), Strung.Get(STRings.Exit));
				
				message.Cancelled += (object d, PlayerIndexEventArgs n) => { throw audioException; };
				
				AddScreen(message);
			}
		}
		
		protected override void UnloadContent()
		{
			base.UnloadContent();
		}
    
		/// <summary>
		/// Applies orientation and full-screen settings, then calls ApplyChanges and
		/// UpdateViewports so every size-dependent system picks up the result.
		/// </summary>
		public void ChangeFullScreen(bool toFullScreen)
		{
			bool badResolutionOption = false;

			if (resolutionOverrideActive)
			{
				toFullScreen = overrideIsFullscreen;
			}
			
			if (!toFullScreen)
			{
			}
			else
			{
                // Mode 0 allows both landscape directions, 1 only LandscapeLeft, 2 only
                // LandscapeRight; any other value leaves the supported orientations as they were.
                switch (CurrentSaveGame.SavedOptions().orientationMode)
                {
                    case 0: //auto
                        graphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeLeft | DisplayOrientation.LandscapeRight;
                        break;

                    case 1: //flip
                        graphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeLeft;
                        break;

                    case 2: //normal
                        graphicsDeviceManager.SupportedOrientations = DisplayOrientation.LandscapeRight;
                        break;
                }
				
				graphicsDeviceManager.IsFullScreen = true;
			}
			
			graphicsDeviceManager.ApplyChanges();
			UpdateViewports();
			
			if (badResolutionOption)
			{
				MessageBoxScreen message = new MessageBoxScreen("Resolution Error: " + "\nYour graphics card can't run the game at such a high resolution. " + 
					"\nYou may need to select a new resolution in the options screen.", Strung.Get(STRings.Okay));
				AddScreen(message);
			}
		}
		
		public void UpdateViewports()
		{
			WorldCamera.DefaultWidth = graphicsDeviceManager.PreferredBackBufferWidth;
			WorldCamera.DefaultHeight = graphicsDeviceManager.PreferredBackBufferHeight;
			
			// Zoom takes the larger of the two ratios and ScaleFactor the smaller; for a 1920-wide
			// buffer the width ratio is 1920 / 1280 = 1.5, and the height ratio is set against
			// menuHeight.
			WorldCamera.ZoomFactor = Math.Max(graphicsDeviceManager.PreferredBackBufferWidth / 1280.0f, graphicsDeviceManager.PreferredBackBufferHeight / menuHeight);
			PowerMain.ScaleFactor = Math.Min(graphicsDeviceManager.PreferredBackBufferWidth / 1280.0f, graphicsDeviceManager.PreferredBackBufferHeight / menuHeight);
			
			GraphicsDevice.Viewport = new Viewport(0, 0, graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
			
			Android.Util.DisplayMetrics metrics = new Android.Util.DisplayMetrics();
			Microsoft.Xna.Framework.Game.Activity.WindowManager.DefaultDisplay.GetMetrics(metrics);
			
			// Averages horizontal and vertical dpi, so a 320 by 320 dpi screen gives 320 and a tap
			// radius of 80 pixels, about a quarter inch.
			float ydpi = (metrics.Xdpi + metrics.Ydpi) * 0.5f;
			
			Player.TapHitAreaRadius = ydpi * 0.25f;
			
			TabletInterface.SetViewport(GraphicsDevice.Viewport);

            TabletInterface.SetGamepad(GraphicsDevice.Viewport, ydpi);
            
            LeftInterface.SetViewport(GraphicsDevice.Viewport);
			MissionAPI.SetViewport(GraphicsDevice.Viewport);
			IndicatorManager.SetViewport(GraphicsDevice.Viewport);
			RightInterface.SetViewport(GraphicsDevice.Viewport);
			// Render targets are recreated at the current back buffer size, so this must follow
			// every size change.
			MicroWorld.LoadRenderTarget(GraphicsDevice, graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
			
			Epsilon.LoadRenderTarget(GraphicsDevice, graphicsDeviceManager.PreferredBackBufferWidth, graphicsDeviceManager.PreferredBackBufferHeight);
		}
		
		/// <summary>
		/// RAutomatic takes the adapter's current display mode; every other option maps to fixed
		/// sizes, and an unlisted value throws, since each path must assign both out values.
		/// </summary>
		public void GetScreenDimensionsOnResolution(ResolutionOption option, GraphicsAdapter adapter, out int width, out int height)
		{
			switch(option)
			{
				case ResolutionOption.RAutomatic:
					width = adapter.CurrentDisplayMode.Width;
					height = adapter.CurrentDisplayMode.Height;
				break;
				
				case ResolutionOption.R2560x1600:
					width = 2560;
					height = 1600;
				break;
				
				case ResolutionOption.R2560x1440:
					width = 2560;
					height = 1440;
				break;
				
				case ResolutionOption.R1920x1200:
					width = 1920;
					height = 1200;
				break;

				case ResolutionOption.R1920x1080:
					width = 1920;
					height = 1080;
				break;
			
				case ResolutionOption.R1600x900:
					width = 1600;
					height = 900;
				break;

				case ResolutionOption.R1680x1050:
					width = 1680;
					height = 1050;
				break;
				
				case ResolutionOption.R1600x1200:
					width = 1600;
					height = 1200;
				break;

				case ResolutionOption.R1440x900:
					width = 1440;
					height = 900;
				break;

				case ResolutionOption.R1366x768:
					width = 1366;
					height = 768;
				break;
				
				case ResolutionOption.R1360x768:
					width = 1360;
					height = 768;
				break;

				case ResolutionOption.R1280x1024:
					width = 1280;
					height = 1024;
				break;

				case ResolutionOption.R1280x960:
					width = 1280;
					height = 960;
				break;

				case ResolutionOption.R1280x800:
					width = 1280;
					height = 800;
				break;

				case ResolutionOption.R1280x768:
					width = 1280;
					height = 768;
				break;

				case ResolutionOption.R1280x720:
					width = 1280;
					height = 720;
				break;

				case ResolutionOption.R1280x600:
					width = 1280;
					height = 600;
				break;

				case ResolutionOption.R1152x864:
					width = 1152;
					height = 864;
				break;
				
				case ResolutionOption.R1024x768:
					width = 1024;
					height = 768;
				break;

				case ResolutionOption.R1024x600:
					width = 1024;
					height = 600;
				break;

				case ResolutionOption.R640x480:
					width = 640;
					height = 480;
				break;

				default:
					throw new Exception("Resoluewption whawappt???" + option);
			}
		}
		
        /// <summary>
        /// Sets the same volume on both the Music and MusicPause categories and stores it in the
        /// save options.
        /// </summary>
        public void SetMusicVolume(float volume)
        {
            CurrentSaveGame.SavedOptions().musicVolume = volume;
            GlobalAudio.SetCategoryVolume("Music", volume);
			GlobalAudio.SetCategoryVolume("MusicPause", volume);
        }
        /// <summary>
        /// Applies one volume to three sound categories and to SolarAudio.GlobalSoundVolume.
        /// </summary>
        public void SetSoundVolume(float volume)
        {
            CurrentSaveGame.SavedOptions().soundVolume = volume;
			GlobalAudio.SetCategoryVolume("IngameSounds", volume);
			GlobalAudio.SetCategoryVolume("IngameSoundLoops", volume);
			GlobalAudio.SetCategoryVolume("MenuSounds", volume);
			SolarAudio.GlobalSoundVolume = volume;
        }

        public void SetRumble(bool activate)
        {
            CurrentSaveGame.SavedOptions().rumbleActive = activate;
			Rumbler.RumbleActive = activate;
        }

		/// <summary>
		/// Stores the gamepad type across two saved flags: 0 sets rumbleActive; 1 clears it and
		/// sets fullscreenMode; 2 clears both. Other values change nothing. LoadTheGame later
		/// passes rumbleActive to SetRumble, so this also affects live rumble after a reload.
		/// </summary>
		public void SetVirtualGamepad(int type)
		{
			switch(type)
			{
				case 0:
					CurrentSaveGame.SavedOptions().rumbleActive = true;
					break;
				case 1:
					CurrentSaveGame.SavedOptions().rumbleActive = false;
					CurrentSaveGame.SavedOptions().fullscreenMode = true;
					break;
				case 2:
					CurrentSaveGame.SavedOptions().rumbleActive = false;
					CurrentSaveGame.SavedOptions().fullscreenMode = false;
					break;
			}
			
		}
		/// <summary>
		/// Reverses SetVirtualGamepad in the same priority, so rumbleActive true reads as 0
		/// whatever fullscreenMode holds.
		/// </summary>
		public int GetVirtualGamepad()
		{
			if (CurrentSaveGame.SavedOptions().rumbleActive) 
			{
				return 0;
			}
			else if (CurrentSaveGame.SavedOptions().fullscreenMode)
			{
				return 1;
			}
			else
			{
				return 2;
			}
		}
		
		/// <summary>
		/// Slides menus sideways during transitions, passing TransitionPosition with 0 and -150
		/// when transitioning off, or 150 otherwise, to Ease.quintEaseIn for the x offset, then
		/// applies the base menu matrix.
		/// </summary>
		public Matrix GetMenuMatrix(GameScreen screen)
		{
			if (screen.ScreenState == ScreenState.TransitionOff)
			{
					return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Power.Ease.quintEaseIn(screen.TransitionPosition, 0, -150, 1.0f), 0, 0)) * base.GetMenuMatrix();
			}
			else
			{
					return Matrix.Identity * Matrix.CreateTranslation(new Vector3(Power.Ease.quintEaseIn(screen.TransitionPosition, 0, 150, 1.0f), 0, 0)) * base.GetMenuMatrix();
			}
		}
		
		
		/// <summary>
		/// The save device is updated every frame so its prompts and pending operations advance.
		/// </summary>
		protected override void Update(GameTime gameTime)
		{
			(saveDevice as SharedSaveDevice).Update(gameTime);
			
			if (!IsFixedTimeStep)
			{
				gameTime = SmoothGameTime(gameTime);
				
				if(!vsyncMessageDisplayed)
				{
					// Below 2 ms per smoothed frame, which is above 500 frames per second, the
					// VSync warning is shown once per run.
					if (gameTime.ElapsedGameTime.TotalSeconds < 0.0020f)
					{
						vsyncMessageDisplayed = true;
						
						MessageBoxScreen message = new MessageBoxScreen("VSync Warning: " + "\nThe game doesn't run well faster than 120hz. If strange things happen turn on reduce FPS or turn on VSync.", Strung.Get(STRings.Okay));
						AddScreen(message);
					}
				}
			}

			
			// Shown at most once per run, guarded by keyboardMessageDisplayed.
			if (InputState.KeyboardError && !keyboardMessageDisplayed)
			{
				keyboardMessageDisplayed = true;
				
				MessageBoxScreen message = new MessageBoxScreen("Keyboard Error: " + "\nThere was an error reading your keyboard. " + "\nTry allowing Solar 2 through your firewall and restarting your computer. " + "\nXbox 360 controllers will still work.", Strung.Get(STRings.Okay));
				AddScreen(message);
			}
			
			base.Update(gameTime);
			
			PlayerIndex pi;


            Keys fullscreen = Keys.F4;


            Keys fullfloat = Keys.F8;

			// F4 toggles full screen through ChangeFullScreen, so override and orientation rules
			// still apply.
			if (Input.IsNewKeyPress(fullscreen, null, out pi))
			{
				ChangeFullScreen(!graphicsDeviceManager.IsFullScreen);
			}

			if (Input.IsNewKeyPress(Keys.M, null, out pi))
			{
				// M mutes music if it is playing; otherwise it sets 0.6, not the volume that was
				// active before muting.
				if (CurrentSaveGame.SavedOptions().musicVolume != 0.0f)
				{
					SetMusicVolume(0.0f);
				}
				else
				{
					SetMusicVolume(0.6f);
				}
			}
			
			if (Input.IsNewKeyPress(Keys.O, null, out pi))
			{
				World.ShowFullOrbits = !World.ShowFullOrbits;
			}
			
			if (Input.IsNewKeyPress(Keys.P, null, out pi))
			{
				World.ShowMotionPaths = !World.ShowMotionPaths;
			}
			
			
			// F8 switches between fixed and smoothed time steps; with fixed steps the smoothing
			// and VSync check above are skipped.
			if (Input.IsNewKeyPress(fullfloat, null, out pi))
			{
				IsFixedTimeStep = !IsFixedTimeStep;
			}
		}
		
		/// <summary>
		/// Copies live mission, objective and stats data into CurrentSaveGame before writing, then
		/// hands SerializeTest to the device; if the device is not ready nothing is written and no
		/// message is shown.
		/// </summary>
		public void SaveTheGame()
		{
			bool isDemo = false;
			
        	isDemo = false;
			
			if (isDemo)
			{
				MessageBoxScreen message = new MessageBoxScreen(Strung.Get(STRings.Message_DemoSave), Strung.Get(STRings.Okay));
				AddScreen(message);
				return;
			}
			
			CurrentSaveGame.SavedOptions().resolutionOption = CurrentResolution;

			MissionData.SaveMissionsToSavegame();
			ObjectiveData.SaveObjectivesToSavegame();
			StatsData.SaveStatsToSavegame();
			// Recomputed here too, so the saved ratio reflects the data just copied in.
			MissionData.UpdateHighestMissionCompletionRatio();
			
            if (saveDevice.IsReady)
            {
				saveDevice.Save(containerName, fileName, SerializeTest);
			}
		}
		
		public void LoadTheGame()
		{
            // If the device is not ready, CurrentSaveGame keeps its current contents and the
            // option values below come from it.
            if (saveDevice.IsReady)
            {
				if (saveDevice.FileExists(containerName, fileName))
				{
					saveDevice.Load(containerName, fileName, DeserializeTest);
				}
				else
				{
					CurrentSaveGame = SaveGame.CreateDefault();
				}
            }
			// Reapplies the stored options to live systems, including language and the particle
			// CPU fallback taken from safeMode.
			SetMusicVolume(CurrentSaveGame.SavedOptions().musicVolume);
			SetSoundVolume(CurrentSaveGame.SavedOptions().soundVolume);
			SetRumble(CurrentSaveGame.SavedOptions().rumbleActive);
            Strung.TrySetLanguageFromTwoLetterName(CurrentSaveGame.SavedOptions().language);

            ParticleGPUSystem.UseCPU = CurrentSaveGame.SavedOptions().safeMode;

			// Missions are restored before the god-mode checks, which read mission completion.
			MissionData.LoadMissionsFromSavegame();
			
            {
                // Completing all story missions under the false argument sets both flags;
                // completing them under the true argument sets only godModeUnlockedWithCheats.
                if (!CurrentSaveGame.godModeUnlocked && MissionTrees.StoryAllMissionsComplete(false))
                {
                    CurrentSaveGame.godModeUnlocked = true;
                    CurrentSaveGame.godModeUnlockedWithCheats = true;
                }

                if (!CurrentSaveGame.godModeUnlockedWithCheats && MissionTrees.StoryAllMissionsComplete(true))
                {
                    CurrentSaveGame.godModeUnlockedWithCheats = true;
                }

                // Either flag forces the completion ratio to 1.0; otherwise it is recomputed from
                // mission data.
                if (CurrentSaveGame.godModeUnlockedWithCheats || CurrentSaveGame.godModeUnlocked)
                {
                    CurrentSaveGame.highestMissionCompletionRatio = 1.0f;
                }
                else
                {
                    MissionData.UpdateHighestMissionCompletionRatio();
                }
            }


            // Marks the o_iDontSuck objective complete whenever godModeUnlocked is set and it is
            // not already done.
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
        /// Called by the save device with its output stream; BeforeSerialize runs first so the save
        /// object is prepared before it is written.
        /// </summary>
        void SerializeTest(Stream stream)
        {
            CurrentSaveGame.BeforeSerialize();
            try
            {
                binSerializer.AssemblyFormat = FormatterAssemblyStyle.Simple;
                binSerializer.Binder = binder;
                binSerializer.Serialize(stream, CurrentSaveGame);
            }
            catch(Exception e)
            {
                e = Power.PowerMain.BuildRethrowException(e);

                MessageBoxScreen message = new MessageBoxScreen("Saving Error: " + "\nGame was not saved. You can either continue without saving" + 
                " or exit to show the error message.",
                    Strung.Get(STRings.Continue), Strung.Get(STRings.Exit));
                
                AddScreen(message);
                
                // The handler is attached after AddScreen; choosing the cancel action rethrows the
                // built exception and stops the game.
                message.Cancelled += (object d, PlayerIndexEventArgs n) => { throw e; };
            }
        }
        
        /// <summary>
        /// Any deserialization exception, or a result that is not a SaveGame, falls back to a fresh
        /// default save; AfterDeSerialize runs only on a successful load.
        /// </summary>
        void DeserializeTest(Stream stream)
        {
            binSerializer.AssemblyFormat = FormatterAssemblyStyle.Simple;
            binSerializer.Binder = binder;
            SaveGame loaded = null;
            try
            {
                loaded = binSerializer.Deserialize(stream) as SaveGame;
            }
            catch (Exception)
            {
                loaded = null;
            }
            if (loaded == null)
            {
                CurrentSaveGame = SaveGame.CreateDefault();
                return;
            }
            CurrentSaveGame = loaded;
			CurrentSaveGame.AfterDeSerialize();
        }

	}
}
