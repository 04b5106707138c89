/*
 * Runs one play session on top of a World. LoadContent loads the shaders, the nebula texture and
 * the three sprite sheets, builds the World, and creates an off-screen pause target sized by the
 * static dimensions that LoadRenderTarget records; it also hooks device-reset and window focus
 * events, which UnloadContent unhooks. ScreenAdded either starts the intro Big Bang sequence or
 * restores the saved player body. While unpaused, Update advances the world, spawn timers,
 * play-time statistic and a 120-second autosave, and HandleInput merges gamepad, keyboard, mouse
 * and touch into flags that it applies to the player, interface, missions and CreateThing.
 * BeginPause and EndPause flip isPaused, and Draw then shows a single captured frame instead of
 * the live world.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using Power;
using SpriteSheetRuntime;
using System.Diagnostics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Solar2
{
	/// <summary>
	/// Holds the World, the pause render target and the input and spawn state; isPaused is read by
	/// HandleInput, Update and Draw, and within this class only BeginPause and EndPause change it.
	/// </summary>
	public class Epsilon : GameScreen
	{
		/// <summary>
		/// Size used for every pauseTarget allocation; static, so one LoadRenderTarget call covers
		/// every instance, and Draw rebuilds the target whenever its bounds stop matching these
		/// values.
		/// </summary>
		static int renderWidth;
		static int renderHeight;

		/// <summary>
		/// While true, EndPause returns without unpausing; it is set only through ForcePause.
		/// </summary>
		bool forcePause = false;

		public bool isPaused = false;

		/// <summary>
		/// False until Draw has rendered one paused frame into pauseTarget; BeginPause, DeviceReset
		/// and target recreation in Draw clear it so a fresh snapshot is taken.
		/// </summary>
		bool drawnToRenderTargetYet = false;

		/// <summary>
		/// Where Draw puts the cursor sprite; it starts far off-screen, so nothing visible is drawn
		/// until HandleInput reads a real mouse position.
		/// </summary>
		Vector2 latestMousePosition = new Vector2(-1000, -1000);

		/// <summary>
		/// Only records the size; the render target itself is built later, in LoadContent,
		/// DeviceReset or Draw, from these two values.
		/// </summary>
		public static void LoadRenderTarget(GraphicsDevice device, int width, int height)
		{
			renderWidth = width;
			renderHeight = height;
		}

		public ContentManager content;

		public Effect blurEffect;

		public Effect nebulaEffect;

		/// <summary>
		/// True only while LoadContent is running.
		/// </summary>
		public static bool BusyLoading;

		public World world;

		/// <summary>
		/// Set once a held touch starts steering the player, so later frames of that hold keep
		/// steering and skip the tap-absorb path even over interface elements; cleared when the
		/// touch ends or the virtual gamepad is used.
		/// </summary>
		private bool movementDragInProgress = false;
		public Epsilon()
		{
			TransitionOnTime = TimeSpan.FromSeconds(0.5);
			TransitionOffTime = TimeSpan.FromSeconds(0.5);
			firstMadeTime = 1.0f;
		}

		/// <summary>
		/// Remaining fade-in from black: Draw passes it to DrawScreenTexture while above zero, and
		/// Update drains it by dt, so starting at 1.0 it lasts about 60 frames at 1/60 s each.
		/// </summary>
		private float firstMadeTime;

		/// <summary>
		/// The order matters here: the sheets are loaded before World is constructed because World
		/// receives them, and the particle stagger counters are zeroed before World is constructed
		/// so a new session starts them from 0.
		/// </summary>
		public override void LoadContent()
		{
			BusyLoading = true;
			(this.Main as Main).LoadAudio();
			content = new ContentManager(this.Main.Services, "Content");
			neublaTexture = content.Load<Texture2D>("nebula_full");
			nebulaEffect = content.Load<Effect>("NebulaShader");
			SpriteSheet[] sheets = { content.Load<SpriteSheet>("Gameplay/gameplay"), content.Load<SpriteSheet>("Backgrounds/backgrounds"), content.Load<SpriteSheet>("Menus/menus") };

			ParticleGPUSystem.StaggeredParticleIndex = 0;
			ParticleGPUSystem.StaggeredParticleAssigned = 0;

			world = new World(this, sheets);
			// PreserveContents keeps the paused snapshot intact across frames, so Draw can redraw
			// it repeatedly without rendering the world again.
			pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

			// All three handlers are removed again in UnloadContent; otherwise the events would
			// keep this screen alive and go on saving and resuming audio after it is gone.
			Main.GraphicsDevice.DeviceReset += DeviceReset;
			Main.Deactivated += Main_Deactivated;
			Main.Activated += Main_Activated;

			// Forces a full collection once the bulk loading allocations are done, before play
			// begins.
			GC.Collect();

			BusyLoading = false;
		}

		/// <summary>
		/// If the saved visibility differs from the current one, a single Toggle makes them match;
		/// if they already match, two toggles return the interface to the same visible state.
		/// </summary>
		public override void ScreenAdded()
		{
			if (world.LeftInterface.InterfaceVisible != Solar2.Main.CurrentSaveGame.interfaceVisible)
				world.LeftInterface.Toggle();
			else
			{
				world.LeftInterface.Toggle();
				world.LeftInterface.Toggle();
			}

			// Until the intro mission is completed, the session starts with the Big Bang sequence
			// and an 8-second intro message instead of restoring a saved body.
			if (!MissionData.IsCompleted("m_introCutscene"))
			{
				world.God.BeginEndgame(GameStage.BigBang);
				world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_introcutscene"), 8.0f);
			}
			else
			{
				// The saved body is rebuilt at World.Start_Position and handed to the player
				// before the starting objects and ambient music are created.
				world.Player.SetControl(world.SavedBodies.LoadBodyFromSaveGame(Solar2.Main.CurrentSaveGame.player, World.Start_Position));
				world.CreateStartingObjects();
				world.Music.PlayAmbient();
			}
		}

		/// <summary>
		/// Saves every time the window loses focus, including the player body unless a challenge
		/// mission is active (see SaveGame). Audio is paused here only when the game is not already
		/// paused, because BeginPause has already paused it in that case.
		/// </summary>
		private void Main_Deactivated(object sender, EventArgs e)
		{
			SaveGame(true);

			if (!isPaused)
			{
				world.Audio.PauseAllSoundEffects();
				world.Music.GamePaused();
			}
		}

		/// <summary>
		/// Mirrors Main_Deactivated: while the pause menu is up, audio stays paused here and is
		/// resumed later by EndPause.
		/// </summary>
		private void Main_Activated(object sender, EventArgs e)
		{
			if (!isPaused)
			{
				world.Audio.ResumeAllSoundEffects();
				world.Music.GameResumed();
			}
		}

		/// <summary>
		/// A device reset loses GPU resources, so the pause target is rebuilt, marked for a new
		/// snapshot, and the GPU particles are reloaded from the world's graphics.
		/// </summary>
		void DeviceReset(object sender, EventArgs e)
		{
			pauseTarget.Dispose();
			pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
			drawnToRenderTargetYet = false;
			world.Particles.ReloadGPUParticles(world.Graphics);
		}

		public override void UnloadContent()
		{
			world.Audio.StopAllSoundEffects();
			world.Music.Unload();

			// The null check means a second UnloadContent call does not dispose the target again.
			if (pauseTarget != null)
			{
				pauseTarget.Dispose();
				pauseTarget = null;
			}

			Main.GraphicsDevice.DeviceReset -= DeviceReset;
			Main.Deactivated -= Main_Deactivated;
			Main.Activated -= Main_Activated;

			// Releases every asset loaded through this ContentManager in LoadContent.
			content.Unload();
		}

		/// <summary>
		/// saveSystem true also writes the controlled body into the save game. During an active
		/// challenge mission it is forced false, so only the rest of the save is written; for
		/// example, the 120 s autosave during a challenge leaves the stored player body unchanged.
		/// </summary>
		public void SaveGame(bool saveSystem)
		{
			if (world.God.Missions.HasActiveMission && world.God.Missions.IsChallengeMission)
				saveSystem = false;

			if (saveSystem && (world.Player.Control != null))
			{
				Solar2.Main.CurrentSaveGame.player = world.SavedBodies.SaveBodyForSaveGame(world.Player.Control);
			}
			(this.Main as Main).SaveTheGame();
		}

		/// <summary>
		/// Update(dt) is used as a tick signal. The three spawn timers limit how often each kind of
		/// body can spawn while its input is held: asteroids every 0.05 s, planets every 0.1 s, and
		/// stars and black holes together every 0.2 s.
		/// </summary>
		private Timer gameTimeTimer = new Timer(1.0f);
		private Timer asteroidSpawnTimer = new Timer(0.05f);
		private Timer planetSpawnTimer = new Timer(0.1f);
		private Timer starSpawnTimer = new Timer(0.2f);
		private bool canSpawnAsteroid = false;
		private bool canSpawnPlanet = false;
		private bool canSpawnStar = false;

		/// <summary>
		/// Gap between the first spawn of a press and repeated spawning: the first frame of a hold
		/// spawns at once, and further spawns wait until this 0.3 s timer reports Completed.
		/// </summary>
		private Timer spawnWaitTimer = new Timer(0.3f, 1);
		/// <summary>
		/// True once the first spawn of the current hold has happened; reset when every spawn input
		/// is released.
		/// </summary>
		private bool spawnWaitDoneFirst = false;

		public void ForcePause(bool isForcePause)
		{
			forcePause = isForcePause;
		}

		/// <summary>
		/// Returns null when already paused, so callers never stack a second pause menu. Otherwise
		/// it pauses audio, marks the snapshot as stale so Draw captures one frame, and pushes a
		/// PauseMenuScreen.
		/// </summary>
		public PauseMenuScreen BeginPause()
		{
			if (isPaused)
				return null;

			isPaused = true;
			drawnToRenderTargetYet = false;
			world.Audio.PauseAllSoundEffects();
			world.Music.GamePaused();

			// Pause the game.
			PauseMenuScreen pauseMenu = new PauseMenuScreen(this);
			// ControllingPlayer must have a value here, since reading Value on an empty nullable
			// throws.
			Main.AddScreen(pauseMenu, ControllingPlayer.Value);
			return pauseMenu;
		}

		/// <summary>
		/// Does nothing when not paused or while forcePause is set; otherwise it resumes audio,
		/// resets the virtual gamepad and refreshes mission indicators.
		/// </summary>
		public void EndPause()
		{
			if (!isPaused || forcePause)
				return;
			isPaused = false;
			world.Audio.ResumeAllSoundEffects();
			world.Music.GameResumed();
			world.TabletInterface.ResetVirtualGamepad();
			world.God.Missions.UpdateMissionIndicatorsIfRequired();
		}

		Vector2 relativeGamepadPosition = Vector2.Zero;

		Stopwatch elapsedTimer = new Stopwatch();
		/// <summary>
		/// Autosave every 120 seconds of active, unpaused play, because Update returns before
		/// ticking this timer while paused or inactive.
		/// </summary>
		Timer saveTimer = new Timer(120);

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

			// Everything below freezes together while inactive or paused: world simulation,
			// fade-in, spawn timers, the play-time statistic and autosave.
			if (!IsActive || isPaused)
				return;

			float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
			world.Update(dt);

			// The fade-in drains only while this screen is focused and uncovered.
			if (!otherScreenHasFocus && !coveredByOtherScreen && firstMadeTime > 0f)
				firstMadeTime -= dt;

			// These flags are recomputed from the timers every frame; HandleInput reads them and
			// forces all three true on the first frame of a spawn hold.
			canSpawnPlanet = planetSpawnTimer.Update(dt);
			canSpawnStar = starSpawnTimer.Update(dt);
			canSpawnAsteroid = asteroidSpawnTimer.Update(dt);
			spawnWaitTimer.Update(dt);

			// Every 1 second update the game time (statistic).
			if (gameTimeTimer.Update(dt))
				StatsData.IncrementInteger("s_time", 1);


			if(saveTimer.Update(dt))
            {
				SaveGame(true);
            }
		}

		/// <summary>
		/// Collects every input source into local flags in stages (menu taps, gamepad, direction
		/// keys, interface touches, spawn buttons, virtual gamepad, tap absorption, drag steering,
		/// keyboard actions) and applies them together near the end. Most stages OR into the flags,
		/// but relativeStick and the abort and toggle flags are overwritten at points noted below.
		/// </summary>
		public override void HandleInput(InputState newInput)
		{
			if (isPaused)
				return;

			PlayerIndex playerIndex = (ControllingPlayer.Value);
			KeyboardState keyboardState = newInput.CurrentKeyboardState;
			GamePadState gamePadState = newInput.CurrentGamePadStates[(int)playerIndex];
			bool goBack = false;
			if (newInput.IsPauseGame(ControllingPlayer) || goBack)
			{
				BeginPause();
			}
			else
			{
				bool usedOnMenu = false;
				// A tap over the menu button counts as used, so it does not also steer or absorb;
				// releasing over the button opens the pause menu and ends input handling for this
				// frame.
				if (newInput.IsTapDown())
				{
					if (world.TabletInterface.TappedOverMenu(newInput.TapPosition(), true, false))
						usedOnMenu = true;
				}
				if (newInput.IsTapClickUp())
				{
					if (world.TabletInterface.TappedOverMenu(newInput.TapPosition(), true, true))
					{
						BeginPause();
						return;
					}
				}
				else if (!newInput.IsTapDown())
				{
					// With no touch down, a point far off-screen is tested, so the menu button
					// sees nothing over it.
					world.TabletInterface.TappedOverMenu(new Vector2(-10000, -10000), true, false);
				}


				Vector2 relativeStick = Vector2.Zero;

				// CONTROL QUERIES
				bool absorbSmall = false;
				bool absorbAll = false;
				bool absorbSelected = false;
				bool toggleInterface = false;
				bool scrollDown = false;
				bool scrollUp = false;
				bool scrollPlanetUp = false;
				bool scrollPlanetDown = false;
				bool abortMission = false;
				bool missionContinue = false;
				bool missionConfirmYes = false;
				bool missionConfirmNo = false;
				bool modeShoot = false;
				bool spawn1 = false;
				bool spawn2 = false;
				bool spawn3 = false;
				bool spawn4 = false;
				bool spawn5 = false;

				ControlMap cm = Solar2.Main.ControlMap;

				// The configured stick steers, after a 0.05 dead zone; Y is negated because
				// stick-up is positive while screen Y grows downward.
				if (cm.GetJoystick("Joystick_Joystick=") == "RightJoystick") {
					relativeStick = newInput.CustomDeadZone(gamePadState.ThumbSticks.Right, 0.05f); relativeStick.Y = -relativeStick.Y; }
				else {
					relativeStick = newInput.CustomDeadZone(gamePadState.ThumbSticks.Left, 0.05f); relativeStick.Y = -relativeStick.Y; }

				absorbSmall = newInput.IsNewButtonPress(cm.GetButtons("GamePad_SmallestAbsorb="), ControllingPlayer, out playerIndex);
				absorbAll = newInput.IsNewButtonPress(cm.GetButtons("GamePad_AllAsteroidAbsorb="), ControllingPlayer, out playerIndex);
				absorbSelected = newInput.IsNewButtonPress(cm.GetButtons("GamePad_SelectedAbsorb="), ControllingPlayer, out playerIndex);
				toggleInterface = newInput.IsNewButtonPress(cm.GetButtons("GamePad_ToggleInterface="), ControllingPlayer, out playerIndex);
				scrollDown = newInput.IsNewButtonPress(cm.GetButtons("GamePad_InterfaceDown="), ControllingPlayer, out playerIndex);
				scrollUp = newInput.IsNewButtonPress(cm.GetButtons("GamePad_InterfaceUp="), ControllingPlayer, out playerIndex);
				scrollPlanetUp = false;
				scrollPlanetDown = false;
				// Pressing interface up and down together, or one while the other is held, becomes
				// a single interface toggle instead of two opposing scrolls.
				if ((scrollDown & scrollUp) || (scrollDown&&newInput.IsButtonDown(cm.GetButtons("GamePad_InterfaceUp="), ControllingPlayer, out playerIndex)) || (scrollUp && newInput.IsButtonDown(cm.GetButtons("GamePad_InterfaceDown="), ControllingPlayer, out playerIndex)))
				{
					toggleInterface = true; scrollDown = false; scrollUp = false;
				}
				missionContinue = newInput.IsNewButtonPress(cm.GetButtons("GamePad_MissionContinue="), ControllingPlayer, out playerIndex);
				abortMission = newInput.IsNewButtonPress(cm.GetButtons("GamePad_MissionAbort="), ControllingPlayer, out playerIndex);
				modeShoot = newInput.IsNewButtonPress(cm.GetButtons("GamePad_SpawnMode="), ControllingPlayer, out playerIndex);
				// Spawn inputs use held state rather than new presses, so holding one keeps
				// spawning at the rate its spawn timer allows.
				spawn1 = newInput.IsButtonDown(cm.GetButtons("GamePad_Spawn1="), ControllingPlayer, out playerIndex);
				spawn2 = newInput.IsButtonDown(cm.GetButtons("GamePad_Spawn2="), ControllingPlayer, out playerIndex);
				spawn3 = newInput.IsButtonDown(cm.GetButtons("GamePad_Spawn3="), ControllingPlayer, out playerIndex);
				spawn4 = newInput.IsButtonDown(cm.GetButtons("GamePad_Spawn4="), ControllingPlayer, out playerIndex);
				spawn5 = newInput.IsButtonDown(cm.GetButtons("GamePad_Spawn5="), ControllingPlayer, out playerIndex);

				// Direction keys
				if (newInput.IsKeyDown(cm.GetKeys("Keys_Left=")))
					relativeStick.X = -1f;
				// Keys set the axis to full deflection over the stick; when opposite keys are both
				// held, the later check wins, so Right beats Left and Down beats Up.
				if (newInput.IsKeyDown(cm.GetKeys("Keys_Right=")))
					relativeStick.X = 1f;
				if (newInput.IsKeyDown(cm.GetKeys("Keys_Up=")))
					relativeStick.Y = -1f;
				if (newInput.IsKeyDown(cm.GetKeys("Keys_Down=")))
					relativeStick.Y = 1f;

				// Mouse
				if (newInput.CurrentPointerInput == InputActive.Mouse)
				{
					latestMousePosition = newInput.MousePosition();
				}

				// Touch
				bool tappedOver = usedOnMenu;
				// A new touch that lands on abort, the interface toggle, a mission prompt or the
				// left interface is consumed and will not steer or absorb.
				if (!movementDragInProgress && newInput.IsTapDown())
				{
					if (world.TabletInterface.TappedOverAbort(newInput.TapPosition(), true, false) ||
						world.TabletInterface.TappedOverInterface(newInput.TapPosition(), true, false) ||
						world.God.Missions.Tapped(newInput.TapPosition(), true, false))
					{
						tappedOver = true;
					}
					else if (world.LeftInterface.TappedOver(newInput.TapPosition()))
					{
						tappedOver = true;
					}
				}

				if (!movementDragInProgress && newInput.IsTapClickUp())
				{
					// On release these two flags are replaced outright by the hit tests,
					// discarding any gamepad press this frame; keyboard presses are ORed in later.
					abortMission = world.TabletInterface.TappedOverAbort(newInput.TapPosition(), false, true);
					toggleInterface = world.TabletInterface.TappedOverInterface(newInput.TapPosition(), false, true);
				}
				else if (!newInput.IsTapDown())
				{
					world.TabletInterface.TappedOverAbort(new Vector2(-10000, -10000), true, false);
					world.TabletInterface.TappedOverInterface(new Vector2(-10000, -10000), true, false);
					world.God.Missions.Tapped(new Vector2(-10000, -10000), true, false);
				}

				if (Main.CurrentPointerInput == InputActive.Touch)
				{
					// A released touch over the visible left interface scrolls it up, and a
					// release over a mission prompt counts as continue.
					foreach (TouchLocation t in newInput.TouchCollection)
					{
						Vector2 pos = t.Position;
						bool released = t.State == TouchLocationState.Released;
						if (released)
						{
							if (world.LeftInterface.InterfaceVisible)
							{
								scrollUp = scrollUp || world.LeftInterface.TappedOver(pos);
							}

							missionContinue = missionContinue || world.God.Missions.Tapped(pos, false, true);
						}
					}
				}


				// If spawning...
				if (World.ShowSpawnMenu)
				{
					if (Main.CurrentPointerInput == InputActive.Touch)
					{
						// Any touches
						foreach (TouchLocation t in newInput.TouchCollection)
						{
							Vector2 pos = t.Position;
							bool released = t.State == TouchLocationState.Released;
							bool remained = true;
							if ((released | remained) && world.TabletInterface.TryTappedOverSpawn(pos, true, true, out int result))
							{
								tappedOver = true;
								if ((result != 0) && (!world.TabletInterface.SpawnOnButtonPress()))
								{
									released = false;
									remained = false;
								}
								switch (result)
								{
									case 0:
										if(released)
											world.TabletInterface.SpawnModeToggle(true);
										break;
									case 1:
										spawn1 |= remained;
										break;
									case 2:
										spawn2 |= remained;
										break;
									case 3:
										spawn3 |= remained;
										break;
									case 4:
										spawn4 |= remained;
										break;
									case 5:
										spawn5 |= remained;
										break;
								}
							}
						}
					}
					else
					{
						// With a mouse, holding the left button over body buttons 1 to 5 spawns,
						// and the mode button toggles only on release.
						Vector2 pos = newInput.MousePosition();
						bool released = newInput.IsLeftMouseClickUp();
						bool pressed = newInput.IsLeftMouseDown();
						if ((released | pressed) && world.TabletInterface.TryTappedOverSpawn(pos, true, true, out int result))
						{
							tappedOver = true;
							switch (result)
							{
								case 0:
									if(released)
										world.TabletInterface.SpawnModeToggle(true);
									break;
								case 1:
									spawn1 |= pressed;
									break;
								case 2:
									spawn2 |= pressed;
									break;
								case 3:
									spawn3 |= pressed;
									break;
								case 4:
									spawn4 |= pressed;
									break;
								case 5:
									spawn5 |= pressed;
									break;
							}

						}

						if (world.TabletInterface.SpawnModeSelect())
						{
							// Each 120-unit wheel notch cycles the place option once, forward for
							// positive ticks; for example, -240 gives two backward cycles, and
							// with integer division 100 gives none.
							int wheelTicks = (newInput.ScrollWheelTicks() / 120);
							int absTicks = Math.Abs(wheelTicks);
							if (absTicks != 0)
							{
								while (absTicks > 0)
								{
									absTicks--;
									world.TabletInterface.SpawnPlaceOptionCycle((wheelTicks > 0));
								}
							}
						}
					}
				}

				// Border
				float virtualGamepadBorder = 20f;
				// Tolerances passed to the player's select, absorb and drag tests; pcDragRange
				// scales with DPI, for example 0.3 × 96 = 28.8.
				float pcDragRange = Solar2.Main.DPI * 0.3f;
				float pcTapRange = 20f;
				float pcMouseRange = 1.0f;

				// With the virtual gamepad on, a release tests only the release point against the
				// absorb buttons, while otherwise every active touch is tested. Any touch replaces
				// relativeStick with the gamepad direction, and drag steering is always switched
				// off.
				if (world.TabletInterface.UseVirtualGamepad())
				{
					// Virtual Gamepad - Custom routine here instead of "DownInDirectionGamepad" as it's different
					if (newInput.IsTapClickUp())
					{
						absorbSmall = absorbSmall || world.TabletInterface.TappedGamepadButton(newInput.TapPosition(), true);
						absorbAll = absorbAll || world.TabletInterface.TappedGamepadButton(newInput.TapPosition(), false);
					}

					else
					{
						foreach (TouchLocation t in newInput.TouchCollection)
						{
							absorbSmall = absorbSmall || world.TabletInterface.TappedGamepadButton(t.Position, true);
							absorbAll = absorbAll || world.TabletInterface.TappedGamepadButton(t.Position, false);
						}
					}
					if (!newInput.NoTouch())
					{
						relativeStick = world.TabletInterface.DownRelativeGamepad(newInput.AllTouchPositions());
					}
					movementDragInProgress = false;
				}

				// Absorption routine when tapping on something
				if (!tappedOver && !movementDragInProgress && !world.Player.HasCooldownBody())
				{
					if (newInput.CurrentPointerInput == InputActive.Touch && newInput.IsTapDown())
					{
						// A touch double tap away from the gamepad absorbs all asteroids toward
						// that point.
						if (newInput.IsDoubleTap(out Vector2 tapLocation) && !world.TabletInterface.OverVirtualGamepad(tapLocation))
						{
							tappedOver = world.Player.TryAbsorbAllAsteroids(tapLocation, virtualGamepadBorder, pcDragRange, true) || tappedOver;
						}
					
						else if (!world.TabletInterface.OverVirtualGamepad(newInput.TapPosition()))
						{
							// Each call sits to the left of "|| tappedOver", so it always runs
							// even after an earlier test returned true; ScreenClick runs only when
							// neither select nor absorb claimed the tap.
							tappedOver = world.Player.TrySelectObject(newInput.TapPosition(), virtualGamepadBorder, pcDragRange, true) || tappedOver;
							tappedOver = world.Player.TryAbsorbAllAsteroids(newInput.TapPosition(), virtualGamepadBorder, pcDragRange, false) || tappedOver;
							if (!tappedOver)
							{
								world.Player.ScreenClick(newInput.TapPosition(), virtualGamepadBorder, pcDragRange);
							}
						}
					}
				else if (newInput.CurrentPointerInput == InputActive.Mouse)
				{
						// With a mouse, a right click absorbs all asteroids toward the cursor, and
						// a left click tries to select the object under it.
						if (newInput.IsRightMouseClickDown())
						{
							world.Player.TryAbsorbAllAsteroids(newInput.MousePosition(), virtualGamepadBorder, pcMouseRange, true);
						}
						else if (newInput.IsLeftMouseClickDown())
						{
							world.Player.TrySelectObject(newInput.MousePosition(), pcTapRange, pcMouseRange, false);
						}
					}
				}

				// Touch
				if (!world.Player.HasCooldownBody())
				{
					if (!world.TabletInterface.UseVirtualGamepad())
					{
						// Without the virtual gamepad, a held touch steers toward the touch point,
						// measured from screen centre, or from the controlled body on the
						// c_geometry mission. SafeNormalize makes it unit length, so a tap 100 px
						// right of centre gives (1, 0), the same as one 300 px right.
						if ((!tappedOver || movementDragInProgress) && newInput.IsTapDown())
						{
							if (world.God.Missions.CurrentMission != null && world.God.Missions.CurrentMission.Identifier == "c_geometry" && world.Player.Control != null)
							{
								// When on "Your world c_geometry" mission the radius changes, so these tests wont do for this activity.

								Vector2 relativePosition = world.Player.Control.RelativePosition;
								relativeStick = world.Camera.ScreenToCamera(newInput.TapPosition(), WorldCamera.DefaultWidth, WorldCamera.DefaultHeight) - relativePosition;
							}
							else
							{
								Vector2 halfScreen = new Vector2(WorldCamera.DefaultWidth * 0.5f, WorldCamera.DefaultHeight * 0.5f);
								relativeStick = (newInput.TapPosition() - halfScreen);
							}

							Funk.SafeNormalize(ref relativeStick);
							movementDragInProgress = true;
						}
						else
							movementDragInProgress = false;
					}
				}

				if (newInput.CurrentPointerInput == InputActive.Touch)
				{
					// While a touch is held, ScreenDrag gets the tap position each frame; when it
					// lifts, ScreenDrag is called once more with false, then completed, and drag
					// steering ends.
					if (!newInput.IsTapDown())
					{
						world.Player.ScreenDrag(newInput.TapPosition(), virtualGamepadBorder, pcDragRange, false);
						world.Player.ScreenDragComplete();
						world.TabletInterface.NoRelativeGamepad();
						movementDragInProgress = false;
					}
					else
					{
						world.Player.ScreenDrag(newInput.TapPosition(), virtualGamepadBorder, pcDragRange, true);
					}
				}

				// Keyboard and mouse actions are ORed onto the flags gathered above, so any source
				// can trigger an action.
				absorbSmall = (absorbSmall || newInput.IsNewKeyPress(cm.GetKeys("Keys_SmallestAbsorb=")));
				absorbAll = (absorbAll || newInput.IsNewKeyPress(cm.GetKeys("Keys_AllAsteroidAbsorb=")));
				absorbSelected = (absorbSelected || newInput.IsNewKeyPress(cm.GetKeys("Keys_SelectedAbsorb=")));
				toggleInterface = (toggleInterface || newInput.IsNewKeyPress(cm.GetKeys("Keys_ToggleInterface=")));
				scrollUp = (scrollUp || newInput.IsNewKeyPress(cm.GetKeys("Keys_InterfaceUp=")));
				scrollDown = (scrollDown || newInput.IsNewKeyPress(cm.GetKeys("Keys_InterfaceDown=")));
				scrollPlanetUp = (absorbSelected || newInput.IsNewKeyPress(cm.GetKeys("Keys_InterfaceUpPlanets=")));
				scrollPlanetDown = (absorbSelected || newInput.IsNewKeyPress(cm.GetKeys("Keys_InterfaceDownPlanets=")));
				toggleInterface = toggleInterface || newInput.IsMiddleMouseClick();
				// A left click on a mission prompt also counts as continue.
				missionContinue = (missionContinue || newInput.IsNewKeyPress(cm.GetKeys("Keys_MissionContinue=")) || (newInput.IsLeftMouseClickDown() && world.God.Missions.Tapped(newInput.MousePosition(), false, false)));
				abortMission = (abortMission || newInput.IsNewKeyPress(cm.GetKeys("Keys_MissionAbort=")));
				modeShoot = (modeShoot || newInput.IsNewKeyPress(cm.GetKeys("Keys_SpawnMode=")));
				spawn1 = (spawn1 || newInput.IsKeyDown(cm.GetKeys("Keys_Spawn1=")));
				spawn2 = (spawn2 || newInput.IsKeyDown(cm.GetKeys("Keys_Spawn2=")));
				spawn3 = (spawn3 || newInput.IsKeyDown(cm.GetKeys("Keys_Spawn3=")));
				spawn4 = (spawn4 || newInput.IsKeyDown(cm.GetKeys("Keys_Spawn4=")));
				spawn5 = (spawn5 || newInput.IsKeyDown(cm.GetKeys("Keys_Spawn5=")));
				if ((scrollDown & scrollUp) || (scrollDown && newInput.IsKeyDown(cm.GetKeys("Keys_InterfaceUp="))) || (scrollUp && newInput.IsKeyDown(cm.GetKeys("Keys_InterfaceDown="))))
				{
					toggleInterface = true; scrollDown = false; scrollUp = false;
				}

				if (World.ShowSpawnMenu)
				{
					world.TabletInterface.SpawnExtraFlash(spawn1, spawn2, spawn3, spawn4, spawn5);
				}

				// Flags are applied once, here, after every source is merged; scrolling down wins
				// over scrolling up when both remain set.
				world.Player.Input(relativeStick, absorbSmall, absorbAll);
				if (absorbSelected)
				{
					world.LeftInterface.AbsorbSelected();
				}
				if (toggleInterface)
				{
					world.LeftInterface.Toggle();
				}
				if (World.ShowSpawnMenu && modeShoot)
				{
					world.TabletInterface.SpawnModeToggle(true);
				}
				if (scrollDown)
				{
					world.LeftInterface.Cycle(false);
				}
				else if (scrollUp)
				{
					world.LeftInterface.Cycle(true);
				}
				if (scrollPlanetDown)
				{
					world.LeftInterface.CyclePlanets(false);
				}
				else if (scrollPlanetUp)
				{
					world.LeftInterface.CyclePlanets(true);
				}
				if (missionContinue)
				{
					world.God.Missions.SingleInputPressed();
				}
				if (abortMission)
				{
					world.God.Missions.AbortMission();
				}
				if (missionConfirmYes)
				{
					world.God.Missions.YesInputPressed();
				}
				if (missionConfirmNo)
				{
					world.God.Missions.NoInputPressed();
				}

				// Releasing every spawn input and the left mouse button rearms the sequence, so
				// the next press spawns immediately again.
				if(!spawn1 && !spawn2 && !spawn3 && !spawn4 && !spawn5 && !newInput.IsLeftMouseDown())
				{
					spawnWaitTimer.Reset();
					spawnWaitDoneFirst = false;
				}

				bool anySpawnDown = spawn1 | spawn2 | spawn3 | spawn4 | spawn5 || newInput.IsLeftMouseDown();

				// Spawning needs the spawn menu, a controlled body and no endgame; the switch
				// turns SpawnMode into CreateThing's mode numbers 0 to 3, leaving -1 for any other
				// value.
				if (World.ShowSpawnMenu && (world.Player.Control != null) && (!world.God.isEndgame))
				{
					int mode = -1;
					switch (World.SpawnMode)
					{
						case SpawnMode.Nearby:
							mode = 0;
							break;
						case SpawnMode.Shoot:
							mode = 1;
							break;
						case SpawnMode.PlaceAt:
							mode = 2;
							break;
						case SpawnMode.ShootAt:
							mode = 3;
							break;
					}

					// With no steering input, shots follow the body's current velocity instead.
					if (relativeStick == Vector2.Zero)
					{
						relativeStick = world.Player.Control.velocity;
					}

					// On the first frame of a hold, all three spawn flags are forced true and the
					// timers are reset, so every held body type spawns at once; later frames need
					// spawnWaitTimer completed plus that type's own timer tick.
					if(anySpawnDown && (spawnWaitTimer.Completed || !spawnWaitDoneFirst))
					{
						if(!spawnWaitDoneFirst)
						{
							canSpawnAsteroid = true;
							canSpawnPlanet = true;
							canSpawnStar = true;
							asteroidSpawnTimer.Reset();
							planetSpawnTimer.Reset();
							starSpawnTimer.Reset();
							spawnWaitDoneFirst = true;
						}

						// Dark matter asteroids stay disabled until god mode is unlocked or the
						// pause-menu hack flag is on.
						if (!Solar2.Main.CurrentSaveGame.godModeUnlocked && !PauseMenuScreen.hackOn)
						{
							spawn2 = false; // Darkmatter asteroids - after godmode achieved
						}

						// In Nearby and Shoot modes, buttons 1 to 5 spawn a normal asteroid, a
						// dark matter asteroid, a planet, a star and a black hole; stars and black
						// holes share one timer.
						switch (World.SpawnMode)
						{
							case SpawnMode.Nearby:
							case SpawnMode.Shoot:
								if (canSpawnAsteroid)
								{
									if (spawn1)
										CreateThing(BodyType.Asteroid, false, mode, relativeStick, Vector2.Zero);
									if (spawn2)
										CreateThing(BodyType.Asteroid, true, mode, relativeStick, Vector2.Zero);
								}
								if (canSpawnPlanet)
								{
									if (spawn3)
										CreateThing(BodyType.Planet, false, mode, relativeStick, Vector2.Zero);
								}
								if (canSpawnStar)
								{
									if (spawn4)
										CreateThing(BodyType.Star, false, mode, relativeStick, Vector2.Zero);
									if (spawn5)
										CreateThing(BodyType.BlackHole, false, mode, relativeStick, Vector2.Zero);
								}
								break;
						}
						// In PlaceAt and ShootAt, holding the left mouse spawns the type selected
						// in the interface at the cursor, rate-limited by that type's flag;
						// selection 2 is a dark matter asteroid.
						if (!tappedOver && (World.SpawnMode == SpawnMode.PlaceAt || World.SpawnMode == SpawnMode.ShootAt))
						{
							bool darkMatter = false;
							bool canSpawn = false;
							BodyType useType;
							switch (world.TabletInterface.SpawnBodyTypeSelected())
							{
								case 1:
									useType = BodyType.Asteroid;
									canSpawn = canSpawnAsteroid;
									break;
								case 2:
									useType = BodyType.Asteroid;
									canSpawn = canSpawnAsteroid;
									darkMatter = true;
									break;
								case 3:
									useType = BodyType.Planet;
									canSpawn = canSpawnPlanet;
									break;
								case 4:
									useType = BodyType.Star;
									canSpawn = canSpawnStar;
									break;
								case 5:
									useType = BodyType.BlackHole;
									canSpawn = canSpawnStar;
									break;
								default:
									useType = BodyType.None;
									break;
							}
							if (useType != BodyType.None)
							{
								if(canSpawn && newInput.IsLeftMouseDown())
								{
									CreateThing(useType, darkMatter, mode, relativeStick, newInput.MousePosition());
								}
							}
						}
					}
					
					// Whenever the spawn menu is active, a double tap in PlaceAt or ShootAt spawns
					// the selected type at the tap point; this block is not inside the hold gate
					// above, and the canSpawn value it computes is not consulted.
					if (!tappedOver && (World.SpawnMode == SpawnMode.PlaceAt || World.SpawnMode == SpawnMode.ShootAt))
					{
						bool darkMatter = false;
						BodyType useType;
						bool canSpawn = false;
						switch (world.TabletInterface.SpawnBodyTypeSelected())
						{
							case 1:
								useType = BodyType.Asteroid;
								canSpawn = canSpawnAsteroid;
								break;
							case 2:
								useType = BodyType.Asteroid;
								canSpawn = canSpawnAsteroid;
								darkMatter = true;
								break;
							case 3:
								useType = BodyType.Planet;
								canSpawn = canSpawnPlanet;
								break;
							case 4:
								useType = BodyType.Star;
								canSpawn = canSpawnStar;
								break;
							case 5:
								useType = BodyType.BlackHole;
								canSpawn = canSpawnStar;
								break;
							default:
								useType = BodyType.None;
								break;
						}

						if (useType != BodyType.None)
						{
							if (newInput.IsDoubleTap(out Vector2 doubleTap))
							{
								CreateThing(useType, darkMatter, mode, relativeStick, doubleTap);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// mode 0 drops the body near the player; mode 1 launches it along shootDirection; mode 2
		/// places it at the screen point converted to world space; mode 3 launches it toward that
		/// point. Any other mode keeps position zero. shootDirection is normalized to a non-zero
		/// unit vector first.
		/// </summary>
		private void CreateThing(BodyType bodyType, bool darkMatterAsteroid, int mode, Vector2 shootDirection, Vector2 placePos)
		{
			Vector2 position = Vector2.Zero;
			Funk.SafeNormalizeNeverZero(ref shootDirection);
			if (mode == 0)
			{
				if (bodyType == BodyType.BlackHole)
				{
					// Black holes use a 600 spread instead of 400.
					position = world.Player.Control.position + Funk.RandVector(600.0f);
				}
				else
				{
					position = world.Player.Control.position + Funk.RandVector(400.0f);
				}
			}
			Body newBody;
			switch (bodyType)
			{
				case BodyType.Asteroid:
					newBody = Asteroid.NewAsteroid(world.asteroids, position, darkMatterAsteroid ? AsteroidType.DarkMatter : AsteroidType.Normal);
					break;
				case BodyType.Planet:
					newBody = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());
					break;
				case BodyType.Star:
					newBody = Star.NewStar(world.stars, position, Create.RandStarMassWithNeutron());
					break;
				case BodyType.BlackHole:
					newBody = BlackHole.NewBlackHole(world.blackHoles, position, Create.RandBlackHoleMass());
					break;
				// Reached for any type outside the four spawnable ones, such as None.
				default:
					throw new Exception("wut? " + bodyType.ToString());
			}
			if (mode == 1)
			{
				if (bodyType == BodyType.BlackHole)
				{
					// Starts just outside both bodies: with player radius 50 and body radius 30,
					// it starts (50 + 30) × 2 = 160 units away, or (50 + 30 + 100) × 2 = 360 for a
					// black hole. Velocity is the player's plus 1000 along the direction.
					newBody.position = world.Player.Control.position + shootDirection * ((world.Player.Control.radius + newBody.radius + 100.0f) * 2.0f);
				}
				else
				{
					newBody.position = world.Player.Control.position + shootDirection * ((world.Player.Control.radius + newBody.radius) * 2.0f);
				}
				newBody.velocity = world.Player.Control.velocity + (shootDirection * 1000f);
			}
			else if (mode == 2)
			{
				newBody.position = world.Camera.ScreenToCamera(placePos, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight);
			}
			else if (mode == 3)
			{
				// Direction from the controlled body's screen-relative position toward the target
				// point; the launch offsets then match mode 1.
				Vector2 toDirection = (world.Camera.ScreenToCamera(placePos, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight) - world.Player.Control.RelativePosition);
				Funk.SafeNormalizeNeverZero(ref toDirection);
				if (bodyType == BodyType.BlackHole)
				{
					newBody.position = world.Player.Control.position + toDirection * ((world.Player.Control.radius + newBody.radius + 100.0f) * 2.0f);
				}
				else
				{
					newBody.position = world.Player.Control.position + toDirection * ((world.Player.Control.radius + newBody.radius) * 2.0f);
				}
				newBody.velocity = world.Player.Control.velocity + (toDirection * 1000f);
			}
		}

		/// <summary>
		/// Unpaused frames render the world straight to the back buffer. On the first paused frame
		/// the world is rendered once into pauseTarget and the back buffer is restored; every later
		/// paused frame only redraws that snapshot.
		/// </summary>
		public override void Draw(GameTime gameTime)
		{
			if (this.pauseTarget != null)
			{
				// Rebuilt when the render size changed or the GPU discarded its contents, and the
				// snapshot is retaken.
				if ((pauseTarget.Bounds.Width != renderWidth || pauseTarget.Bounds.Height != renderHeight) || pauseTarget.IsContentLost)
				{
					pauseTarget.Dispose();
					pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
					drawnToRenderTargetYet = false;
					world.Player.Update(0, world.Camera); // Recalculate camera since rendertarget geometry has been force-changed
				}
			}

			if (isPaused && !drawnToRenderTargetYet)
			{
				if (pauseTarget != null)
				{
					Main.SpriteBatch.GraphicsDevice.SetRenderTarget(pauseTarget);
					Main.SpriteBatch.GraphicsDevice.Clear(Color.Black);
				}
			}
			else
			{
				Main.SpriteBatch.GraphicsDevice.Clear(Color.Black);
			}

			Main.SetFullScreenViewport();

			if (!isPaused || (isPaused && !drawnToRenderTargetYet))
			{
				ParticleGPUSystem.UpdateStaggeredIndex();
				world.Draw(Main.SpriteBatch);
			}

			if(!isPaused)
            {
				// The cursor sprite is drawn only while unpaused and when the game reports mouse
				// activity.
				if(Main.MouseActivity)
                {
					Main.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, transformMatrix: Matrix.Identity);
					SpriteSheet sheetOne = world.Graphics.GetSheetOnName("menus");
					Anim frameTwo = sheetOne.GetAnim(32);
					Main.SpriteBatch.Draw(sheetOne.Texture, latestMousePosition, frameTwo.GetRectangle(), Color.White * 1.0f, 0.0f, Vector2.Zero, 1.0f,
					 SpriteEffects.None, 1f);
					Main.SpriteBatch.End();
				}
			}

			// Switches back to the back buffer after the capture; setting the flag lets the next
			// block draw the snapshot in this same frame.
			if (isPaused && !drawnToRenderTargetYet)
			{
				Main.SpriteBatch.GraphicsDevice.SetRenderTarget(null);
				drawnToRenderTargetYet = true;
			}

			if (isPaused && drawnToRenderTargetYet)
			{
				if (pauseTarget != null)
				{
					Main.SpriteBatch.Begin();
					Main.SpriteBatch.Draw(pauseTarget, Vector2.Zero, Color.White);
					Main.SpriteBatch.End();
				}
			}

			// Fade-in overlay drawn over everything with the remaining firstMadeTime value.
			if (firstMadeTime > 0)
			{
				Main.DrawScreenTexture(Color.Black, firstMadeTime);
			}
		}

		/// <summary>
		/// Nebula texture loaded in LoadContent.
		/// </summary>
		public Texture2D neublaTexture;

		/// <summary>
		/// Holds the paused snapshot; it is null only after UnloadContent.
		/// </summary>
		RenderTarget2D pauseTarget;
	}
}
