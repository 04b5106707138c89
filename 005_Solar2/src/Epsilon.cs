/*
 * Runs one gameplay screen of the game: it builds the World, turns keyboard, mouse, gamepad and
 * touch input into player, interface, mission and spawn actions, ticks the world, and draws it.
 * LoadContent must run before the rest, because it creates the world, the pause render target and
 * the device-reset and deactivation handlers, which UnloadContent removes again. Update advances
 * the world and its timers only while the screen is active and not paused. HandleInput gathers
 * every input source into one set of flags per frame and then dispatches them in a fixed order.
 * Draw renders live frames, or a single captured frame held in pauseTarget while paused.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using Power;
using System.Collections.Generic;
using System.Linq;
namespace Solar2
{
	/// <summary>
	/// Gameplay screen that owns the World, the pause freeze-frame and the periodic save; input and
	/// update stop while isPaused is set, but drawing continues from the captured frame.
	/// </summary>
	public class Epsilon : GameScreen
    {
        /// <summary>
        /// Static flag set for the whole of LoadContent and cleared at its end, so other code can
        /// tell that a level is still being built.
        /// </summary>
        public static bool BusyLoading;
        /// <summary>
        /// Seconds of fade-in left; it starts at 1 and Update lowers it only while no other screen
        /// covers or has focus, so at 60 frames a second the fade lasts about 60 uncovered frames.
        /// </summary>
        private float firstMadeTime;
        #region Fields

        public ContentManager content;
        public Effect blurEffect;
        public Effect nebulaEffect;
        /// <summary>
        /// Each time Update gets a true result from this timer, the "s_time" statistic is
        /// incremented by one.
        /// </summary>
        private Timer gameTimeTimer = new Timer(1f);
        /// <summary>
        /// Built with 1/10 and polled every Update; its result is stored in canSpawnPlanet, which
        /// gates held-down planet spawning.
        /// </summary>
        private Timer planetSpawnTimer = new Timer(1f / 10f);
        /// <summary>
        /// Built with 1/5; its result, stored in canSpawnStar, gates held-down star and black hole
        /// spawning.
        /// </summary>
        private Timer starSpawnTimer = new Timer(1f / 5f);
        private Vector2 relativeGamepadPosition = Vector2.Zero;

        public World world;
        /// <summary>
        /// Set only through ForcePause; while true, EndPause does nothing, so the game stays
        /// paused.
        /// </summary>
        private bool forcePause;
        /// <summary>
        /// Set by BeginPause and cleared by EndPause; Update and HandleInput return at once while
        /// it is true, and Draw shows the frozen frame.
        /// </summary>
        public bool isPaused;
        /// <summary>
        /// this is cause our draw is being confused with transitioning
        /// </summary>
        private bool drawnToRenderTargetYet;
        /// <summary>
        /// Off-screen copy of the last live frame, shown while paused; it is created with
        /// PreserveContents so its contents survive switching the render target back to the back
        /// buffer.
        /// </summary>
        private RenderTarget2D pauseTarget;
        public Texture2D neublaTexture;
        /// <summary>
        /// Static size used every time pauseTarget is created; Draw rebuilds the target whenever
        /// its bounds stop matching these values.
        /// </summary>
        private static int renderWidth;
        private static int renderHeight;

        private System.Diagnostics.Stopwatch elapsedTimer = new System.Diagnostics.Stopwatch();
        /// <summary>
        /// Each true result from this timer in Update triggers SaveGame(true).
        /// </summary>
        private Timer saveTimer = new Timer(120f); // 120 seconds... 2 minutes
        /// <summary>
        /// Copied from the spawn timers each Update and read by HandleInput in the hold-down spawn
        /// modes.
        /// </summary>
        private bool canSpawnPlanet;
        private bool canSpawnStar;
        #endregion

        /// <summary>
        /// Sets half-second screen transitions and starts the fade-in at one full second, which
        /// Draw maps to a fully black overlay.
        /// </summary>
        public Epsilon()
        {
            // Both transitions take 0.5 seconds, during which the screen manager fades the level
            // in and out.
            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
            firstMadeTime = 1f;
        }

        /// <summary>
        /// Only records the render size; no target is made here, so the size in effect when
        /// LoadContent or Draw next creates pauseTarget is the one used.
        /// </summary>
        public static void LoadRenderTarget(GraphicsDevice device, int width, int height)
        {
            Epsilon.renderWidth = width;
            Epsilon.renderHeight = height;

        }

        // Load graphics content for the game.
        public override void LoadContent()
        {
            // Raised before any loading work and lowered as the last step, so a throw during
            // loading leaves the flag set.
            Epsilon.BusyLoading = true;
            //IMPORTANT: This can't/shouldn't be moved to the "main" LoadContent, since the sound effect player is called from main :/
            (Main as Main).LoadAudio();

            content = Main.Content;
            // Loads the nebula texture through the shared content manager taken from Main.
            neublaTexture = content.Load<Texture2D>("nebula_full");
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            // The nebula shader is read from a manifest resource embedded in this assembly, not
            // from the content pipeline; if that resource name is absent,
            // GetManifestResourceStream returns null and the CopyTo call below throws.
            var effectStream = assembly.GetManifestResourceStream("Solar2.Assets.MonoContent.NebulaShader.mgfxo");

            var memoryStream = new System.IO.MemoryStream();
            // The Effect constructor takes a byte array, so the resource stream is first copied
            // whole into memory.
            effectStream.CopyTo(memoryStream);
            nebulaEffect = new Effect(Main.GraphicsDevice, memoryStream.ToArray());

            var gameplayBind =content.Load<SpriteSheetRuntime.SpriteSheet>("Gameplay/gameplay");
            var bindBG = content.Load<SpriteSheetRuntime.SpriteSheet>("Backgrounds/backgrounds");
            var uiBind = content.Load<SpriteSheetRuntime.SpriteSheet>("Menus/menus");

            // The gameplay, background and menu sheets are handed to World together as one array
            // in this order.
            SpriteSheetRuntime.SpriteSheet[] sheets = { gameplayBind, bindBG,uiBind };

            // Both staggered particle counters are reset to zero before the new World is built, so
            // its particles start counting from the beginning.
            ParticleGPUSystem.StaggeredParticleIndex = 0;
            ParticleGPUSystem.StaggeredParticleAssigned = 0;

            world = new World(this, sheets);
            // Until the intro cutscene mission is completed, the level opens in the Big Bang
            // endgame stage with a timed intro message; after that, the player body is restored
            // from the save at World.Start_Position and the normal starting objects and ambient
            // music are set up.
            if (!MissionData.IsCompleted("m_introCutscene"))
            {
                world.God.BeginEndgame(GameStage.BigBang);
                world.God.Missions.AddTimedMessageToQueue(0, -1, Strung.Get("missions_introcutscene"), 8f);
            }
            else
            {
                // The saved player body is loaded and handed to the player as the controlled body,
                // placed at World.Start_Position.
                world.Player.SetControl(world.SavedBodies.LoadBodyFromSaveGame(Solar2.Main.CurrentSaveGame.player, World.Start_Position));

                world.CreateStartingObjects();
                world.Music.PlayAmbient();
            }

            // When the saved visibility differs from the current one, a single Toggle brings them
            // in line.
            if (world.LeftInterface.InterfaceVisible != Solar2.Main.CurrentSaveGame.interfaceVisible)
            {
                world.LeftInterface.Toggle();
            }
            else //god fuck you is the whole this needs to be called so the set height is done properly
            {
                // Toggling twice leaves visibility unchanged but still runs Toggle's own layout
                // work, which the first branch gets from its single call.
                world.LeftInterface.Toggle();
                world.LeftInterface.Toggle();
            }


            var pixelFormat = SurfaceFormat.Color;
            // Created at the static render size with no depth buffer; PreserveContents keeps the
            // captured frame across later render target switches.
            pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, pixelFormat, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);

            if (pauseTarget != null)
            {
                // The new target is cleared to black and the back buffer is bound again right
                // away, so drawing continues on screen.
                Main.SpriteBatch.GraphicsDevice.SetRenderTarget(pauseTarget);
                Main.SpriteBatch.GraphicsDevice.Clear(Color.Black);
                Main.SpriteBatch.GraphicsDevice.SetRenderTarget(null);
            }

            // These handlers must be paired with the removals in UnloadContent; without them, a
            // reset or deactivation after this screen is gone would still call into it.
            Main.GraphicsDevice.DeviceReset += new EventHandler<EventArgs>(DeviceReset);
            Main.Deactivated += new EventHandler<EventArgs>(Main_Deactivated);  

            // Forces a garbage collection once loading is done, before gameplay starts.
            GC.Collect();
            Epsilon.BusyLoading = false;
        }

        /// <summary>
        /// Saves the game, player body included unless a challenge mission is running, whenever
        /// Main raises Deactivated.
        /// </summary>
        void Main_Deactivated(object sender, EventArgs e)
        {
            SaveGame(true);
        }

        /// <summary>
        /// After a graphics device reset, the pause target is rebuilt at the stored size and the
        /// GPU particles are reloaded.
        /// </summary>
        private void DeviceReset(object sender, EventArgs e)
        {
            pauseTarget.Dispose();
            pauseTarget = new RenderTarget2D(Main.GraphicsDevice, renderWidth, renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
            // Clearing the flag makes the next paused Draw render the world into the new target
            // again, instead of showing an empty texture.
            drawnToRenderTargetYet = false; // mmm maybe.
            this.world.Particles.ReloadGPUParticles(this.world.Graphics);
        }

        /// <summary>
        /// Stops sounds and music, frees the pause target, and detaches the two handlers attached
        /// in LoadContent.
        /// </summary>
        public override void UnloadContent()
        {
            world.AudioXACT.StopAllSoundEffects();
            world.Music.Unload();

            if (this.pauseTarget != null)
            {
                this.pauseTarget.Dispose();
            }

            Main.GraphicsDevice.DeviceReset -= DeviceReset;
            Main.Deactivated -= Main_Deactivated;
        }

        /// <summary>
        /// Writes the save; the player body is stored only when saveSystem is true, no challenge
        /// mission is active and the player controls a body, but SaveTheGame runs in every case.
        /// </summary>
        public void SaveGame(bool saveSystem)
        {
            // During an active challenge mission the player's body is never written to the save,
            // whatever the caller asked for.
            if (world.God.Missions.HasActiveMission && world.God.Missions.IsChallengeMission)
            {
                saveSystem = false;
            }

            if (saveSystem)
            {

                // With no controlled body, the previously saved player entry is kept as it was.
                if (world.Player.Control != null)
                {
                    Solar2.Main.CurrentSaveGame.player = world.SavedBodies.SaveBodyForSaveGame(world.Player.Control);
                }
            }
            (Main as Main).SaveTheGame();
        }

        /// <summary>
        /// Sets the flag that EndPause checks, letting other code hold the game paused until it is
        /// cleared.
        /// </summary>
        public void ForcePause(bool isForcePause)
        {
            forcePause = isForcePause;
        }

        /// <summary>
        /// Pauses audio and media playback, pushes a PauseMenuScreen and returns it; a second call
        /// while already paused returns null and adds no second menu.
        /// </summary>
        public PauseMenuScreen BeginPause()
        {
            if (isPaused) return null;

            isPaused = true;
            // Clearing the flag makes the next Draw capture one fresh frame into pauseTarget,
            // which is then shown for the rest of the pause.
            drawnToRenderTargetYet = false;

            // audio
            world.AudioXACT.PauseCategory("IngameSounds");
            world.AudioXACT.PauseCategory("IngameSoundLoops");
            world.AudioXACT.PauseCategory("Music");
            world.AudioXACT.PauseAllSoundEffects();

            MediaPlayer.Pause();

            var pauseScreen = new PauseMenuScreen(this);
            // ControllingPlayer is nullable, so reading Value here throws
            // InvalidOperationException if the screen has no controlling player.
            this.Main.AddScreen(pauseScreen, ControllingPlayer.Value);

            return pauseScreen;
        }

        /// <summary>
        /// Undoes BeginPause's audio pausing and resets the touch gamepad; it does nothing when not
        /// paused or while forcePause is set.
        /// </summary>
        public void EndPause()
        {
            if (!isPaused || forcePause) return;

            isPaused = false;

            //audio
            world.AudioXACT.ResumeCategory("IngameSounds");
            world.AudioXACT.ResumeCategory("IngameSoundLoops");
            world.AudioXACT.ResumeCategory("Music");
            world.AudioXACT.ResumeAllSoundEffects();
            MediaPlayer.Resume();

            // The touch gamepad is reset so touch state held from before the pause is not carried
            // over.
            world.TabletInterface.ResetGamepad();
            // because the interface may be outdated by now
            world.God.Missions.UpdateMissionIndicatorsIfRequired();
        }

        #region Update/Input


        /// <summary>
        /// Runs the base screen update every frame, then advances the world, the fade-in, the spawn
        /// timers, the play-time statistic and the autosave, but only while active and not paused.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            //Note; was if (!isPaused && IsActive ), but since endgame needs to continue when paused, this must happen regardless
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (!IsActive || isPaused) return;

            // One frame's elapsed game time in seconds drives the world update and every timer
            // below.
            var gameSeconds = (float)(gameTime.ElapsedGameTime.TotalSeconds);

            world.Update(gameSeconds);

            // fade in since this is the level screen
            if (!otherScreenHasFocus && !coveredByOtherScreen && firstMadeTime > 0f)
            {
                // Example: with firstMadeTime at 1 and frames of 0.0167 seconds, it reaches 0.5
                // after about 30 uncovered frames, and Draw then fades at strength 127.
                firstMadeTime -= gameSeconds;
            }

            // The timer results are kept in fields because HandleInput, which runs separately, is
            // the method that uses them.
            canSpawnPlanet = planetSpawnTimer.Update(gameSeconds);
            canSpawnStar = starSpawnTimer.Update(gameSeconds);

            if (gameTimeTimer.Update(gameSeconds))
            {
                StatsData.IncrementInteger("s_time", 1);
            }

            if (saveTimer.Update(gameSeconds))
            {
                SaveGame(true);
            }
        }

        /// <summary>
        /// Builds one set of action flags per frame from gamepad, keyboard, mouse and touch, then
        /// passes movement and the flags to the player, the left interface, missions and spawning;
        /// it does nothing while paused.
        /// </summary>
        public override void HandleInput(InputState newInput)
        {
            if (isPaused) return;

            var playerIndex = ControllingPlayer.Value;
            PlayerIndex pressedPlayer;
            var keyboard = newInput.CurrentKeyboardStates[(int)playerIndex];
            var gamepad = newInput.CurrentGamePadStates[(int)playerIndex];

            //NOTE: Touch panel and pause
            var isTouchPauseOverride = false;

            // A pause request returns at once, so no other input is processed in the frame that
            // opens the pause menu.
            if (newInput.IsPauseGame(playerIndex) || isTouchPauseOverride)
            {
                BeginPause();
                return;
            }

            bool isTappingMenu = false;
            // Holding the mouse over the menu area marks the press as a menu tap, which stops it
            // being treated as a world tap or a movement touch later on.
            if ( newInput.IsLeftMouseDown() && world.TabletInterface.TappedOverMenu(newInput.MousePosition(), true, false))
            {
                isTappingMenu = true;
            }

            if (newInput.IsLeftMouseClick())
            {
                // A click that lands on the menu opens the pause menu and ends input handling for
                // this frame.
                if (world.TabletInterface.TappedOverMenu(newInput.MousePosition(), true, true))
                {
                    var isPausedAccordingToPower = BeginPause();
                    return;
                }
            }
            else if (!newInput.IsLeftMouseDown())
            {
                // When the mouse is released, the menu is sent a point far off screen so it drops
                // any pressed state it kept from the last press.
                world.TabletInterface.TappedOverMenu(new Vector2(-10000, -10000), true, false);
            }

            // The left stick, with a 0.05 dead zone, is the base movement vector that keyboard and
            // touch may override below.
            var leftStickPressed = newInput.CustomDeadZone(gamepad.ThumbSticks.Left, 0.05f);
            // The stick reports up as positive Y, while screen movement uses down as positive, so
            // Y is flipped; pushing up gives -1, the same as the Up key below.
            leftStickPressed.Y = -leftStickPressed.Y;

            // for menu navigation as well
            var absorbPressed = newInput.IsNewButtonPress(Buttons.A, playerIndex, out pressedPlayer);
            var interfaceToggle = newInput.IsNewButtonPress(Buttons.B, playerIndex, out pressedPlayer);
            var interfaceSelect = newInput.IsNewButtonPress(Buttons.Y, playerIndex, out pressedPlayer);
            var interfaceToggleMenu = newInput.IsNewButtonPress(Buttons.LeftTrigger, playerIndex, out pressedPlayer);
            var interfaceCycleLeft = newInput.IsNewButtonPress(Buttons.LeftShoulder, playerIndex, out pressedPlayer);
            var interfaceCycleRight = newInput.IsNewButtonPress(Buttons.RightShoulder, playerIndex, out pressedPlayer);
            var interfaceCyclePlanet = false;
            var interfaceCyclePlanetBack = false;

            // new mission keys
            var missionSingleInput = newInput.IsNewButtonPress(Buttons.X, playerIndex, out pressedPlayer);
            var missionYesInput = newInput.IsNewButtonPress(Buttons.X, playerIndex, out pressedPlayer);
            var missionDeclineInput = newInput.IsNewButtonPress(Buttons.Y, playerIndex, out pressedPlayer);
            var missionAbortInput = newInput.IsNewButtonPress(Buttons.Back, playerIndex, out pressedPlayer);

            // the idea is this isn't a proper analog control, hold the button down to continue spawning things
            var canSpawnN = newInput.IsNewButtonPress(Buttons.DPadUp, playerIndex, out pressedPlayer);
            var canSpawnN1 = gamepad.IsButtonDown(Buttons.DPadUp);
            var canSpawnO = false;
            var canSpawnO1 = false;
            var canSpawnP = newInput.IsNewButtonPress(Buttons.DPadLeft, playerIndex, out pressedPlayer);
            var canSpawnP1 = gamepad.IsButtonDown(Buttons.DPadLeft);
            var canSpawnP2 = newInput.IsNewButtonPress(Buttons.DPadRight, playerIndex, out pressedPlayer);
            var canSpawnP3 = gamepad.IsButtonDown(Buttons.DPadRight);
            var canSpawnP4 = newInput.IsNewButtonPress(Buttons.DPadDown, playerIndex, out pressedPlayer);
            var canSpawnP5 = gamepad.IsButtonDown(Buttons.DPadDown);


            // Held direction keys replace a stick axis with a full -1 or 1; if opposite keys are
            // both held, Right and Down win because they are checked last.
            if (!Solar2.Main.isCustomControls)
            {
                if (keyboard.IsKeyDown(Keys.Left) || keyboard.IsKeyDown(Keys.A)) leftStickPressed.X = -1f;
                if (keyboard.IsKeyDown(Keys.Right) || keyboard.IsKeyDown(Keys.D)) leftStickPressed.X = 1f;
                if (keyboard.IsKeyDown(Keys.Up) || keyboard.IsKeyDown(Keys.W)) leftStickPressed.Y = -1f;
                if (keyboard.IsKeyDown(Keys.Down) || keyboard.IsKeyDown(Keys.S)) leftStickPressed.Y = 1f;
            }
            else
            {
                if (keyboard.IsKeyDown(Solar2.Main.customControls.Left)) leftStickPressed.X = -1f;
                if (keyboard.IsKeyDown(Solar2.Main.customControls.Right)) leftStickPressed.X = 1f;
                if (keyboard.IsKeyDown(Solar2.Main.customControls.Up)) leftStickPressed.Y = -1f;
                if (keyboard.IsKeyDown(Solar2.Main.customControls.Down)) leftStickPressed.Y = 1f;
            }

            if (newInput.IsLeftMouseDown())
            {
                // A held press over the abort button, the interface button or a mission prompt
                // also counts as a menu tap.
                if (world.TabletInterface.TappedOverAbort(newInput.MousePosition(), true, false) || world.TabletInterface.TappedOverInterface(newInput.MousePosition(), true, false) || world.God.Missions.Tapped(newInput.MousePosition(), true, false))
                {
                    isTappingMenu = true;
                }
            }
            // On a click, these three flags are replaced by the tap results, so a gamepad press of
            // the same action in this frame is overwritten.
            if (newInput.IsLeftMouseClick())
            {
                missionAbortInput = world.TabletInterface.TappedOverAbort(newInput.MousePosition(), false, true);
                interfaceToggleMenu = world.TabletInterface.TappedOverInterface(newInput.MousePosition(), false, true);
                missionSingleInput = world.God.Missions.Tapped(newInput.MousePosition(), false, true);
            }
            // we let go while tapping
            else if (!newInput.IsLeftMouseDown())
            {
                // Each tap target gets the same off-screen point on release, so its pressed state
                // is cleared.
                world.TabletInterface.TappedOverAbort(new Vector2(-10000, -10000), true, false);// touchstate needs to be off, can't override
                world.TabletInterface.TappedOverInterface(new Vector2(-10000, -10000), true, false);
                world.God.Missions.Tapped(new Vector2(-10000, -10000), true, false);
            }

            // A click that is not over any menu goes to the world: ScreenTap is tried first, and
            // only when it returns false is the click passed to ScreenClick.
            if (!isTappingMenu)
            {
                if (newInput.IsLeftMouseClickDown())
                {
                    isTappingMenu = world.Player.ScreenTap(newInput.MousePosition()); // if this is true, we're creating a node instead of normal action
                    if (!isTappingMenu)
                    {
                        world.Player.ScreenClick(newInput.MousePosition());
                    }
                }
            }
            // While the on-screen gamepad is visible, every touch point is checked against its two
            // buttons, one for absorb and one for the interface toggle; a true result is never
            // cleared by a later touch.
            if ((Main as Main).GetVirtualGamepad() != VirtualGamepadState.Hidden)
            {
                foreach (var touchLocation in newInput.TouchCollection)
                {
                    if (!absorbPressed)
                    {
                        absorbPressed = world.TabletInterface.TappedGamepadButton(touchLocation.Position, true);
                    }

                    if (!interfaceToggle)
                    {
                        interfaceToggle = world.TabletInterface.TappedGamepadButton(touchLocation.Position, false);
                    }
                }
            }

            // Touch steering applies only when the press is not on a menu and the player has no
            // body cooling down.
            if (!isTappingMenu && !world.Player.HasCooldownBody()) // lame I know.
            {
                // When the rumble option is off, touches drive the relative touch gamepad; when it
                // is on, movement points from a fixed origin toward the touch.
                var touchGamepad = !Solar2.Main.CurrentSaveGame.SavedOptions().rumbleActive;
                if (touchGamepad)
                {
                    if (!newInput.NoTouch())
                    {
                        leftStickPressed = world.TabletInterface.DownRelativeGamepad(newInput.AllTouchPositions());
                    }
                }
                else
                {
                    Vector2 touchpos;
                    if (newInput.IsTouchDown(out touchpos))
                    {
                        Vector2 wut;

                        // In the "c_geometry" mission the direction runs from the controlled
                        // body's position to the touch mapped into camera space; otherwise it runs
                        // from the screen centre, so a touch 100 pixels right of centre gives
                        // (100, 0) before Funk.SafeNormalize.
                        if (world.God.Missions.CurrentMission != null
                            && world.God.Missions.CurrentMission.Identifier == "c_geometry" && world.Player.Control != null)
                        {
                            var pos = world.Player.Control.Position;
                            wut = world.Camera.ScreenToCamera(touchpos, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight) - pos;

                        }
                        else
                        {
                            Vector2 mid = new Vector2(WorldCamera.DefaultWidth * 0.5f, WorldCamera.DefaultHeight * 0.5f);
                            wut = touchpos - mid;

                        }
                        Funk.SafeNormalize(ref wut);
                        leftStickPressed = wut;
                    }
                }
            }

            // Releasing the mouse ends any drag and the relative gamepad; while it is held, the
            // drag is updated with the mouse position every frame.
            if (!newInput.IsLeftMouseDown())
            {
                world.Player.ScreenDragComplete();
                world.TabletInterface.NoRelativeGamepad();
            }
            else
            {
                world.Player.ScreenDrag(newInput.MousePosition());
            }

            // Each keyboard fallback below is read only when the gamepad or a tap has not already
            // set that flag; with custom controls on, the result is replaced by the check on the
            // one custom key.
            if (!absorbPressed)
            {
                absorbPressed = newInput.IsNewKeyPress(Keys.Space, playerIndex, out pressedPlayer);
                absorbPressed = absorbPressed || newInput.IsNewKeyPress(Keys.Q, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.K, playerIndex, out pressedPlayer);

                if (Solar2.Main.isCustomControls)
                {
                    absorbPressed = newInput.IsNewKeyPress(Solar2.Main.customControls.SmallestAbsorb, playerIndex, out pressedPlayer);
                }
            }

            if (!interfaceToggle)
            {
                interfaceToggle = newInput.IsNewKeyPress(Keys.LeftControl, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.RightControl, playerIndex, out pressedPlayer);
                interfaceToggle = interfaceToggle || newInput.IsNewKeyPress(Keys.E, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.L, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    interfaceToggle = newInput.IsNewKeyPress(Solar2.Main.customControls.AllAsteroidAbsorb, playerIndex, out pressedPlayer);
                }
            }

            if (!interfaceSelect)
            {
                interfaceSelect = newInput.IsNewKeyPress(Keys.LeftShift, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.RightShift, playerIndex, out pressedPlayer);
                interfaceSelect = interfaceSelect || newInput.IsNewKeyPress(Keys.J, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.R, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    interfaceSelect = newInput.IsNewKeyPress(Solar2.Main.customControls.SelectedAbsorb, playerIndex, out pressedPlayer);
                }
            }

            if (!interfaceToggleMenu)
            {
                interfaceToggleMenu = newInput.IsNewKeyPress(Keys.OemPipe, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.OemBackslash, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.OemQuestion, playerIndex, out pressedPlayer)
                    || newInput.IsNewKeyPress(Keys.I, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.D3, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    interfaceToggleMenu = newInput.IsNewKeyPress(Solar2.Main.customControls.ToggleInterface, playerIndex, out pressedPlayer);
                }
            }

            if (!interfaceCycleLeft)
            {
                interfaceCycleLeft = newInput.IsNewKeyPress(Keys.OemOpenBrackets, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.OemComma, playerIndex, out pressedPlayer)
                    || newInput.IsNewKeyPress(Keys.Y, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.D1, playerIndex, out pressedPlayer);

                if (Solar2.Main.isCustomControls)
                {
                    interfaceCycleLeft = newInput.IsNewKeyPress(Solar2.Main.customControls.InterfaceDown, playerIndex, out pressedPlayer);
                }
            }
            if (!interfaceCycleRight)
            {
                interfaceCycleRight = newInput.IsNewKeyPress(Keys.OemCloseBrackets, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.OemPeriod, playerIndex, out pressedPlayer) || newInput.IsNewKeyPress(Keys.U, playerIndex, out pressedPlayer)
                    || newInput.IsNewKeyPress(Keys.D2, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    interfaceCycleRight = newInput.IsNewKeyPress(Solar2.Main.customControls.InterfaceUp, playerIndex, out pressedPlayer);
                }
            }
            // The 4 and 5 keys step through planets forward and back; they have no gamepad or
            // custom binding.
            if (!interfaceCyclePlanet)
            {
                interfaceCyclePlanet = newInput.IsNewKeyPress(Keys.D4, playerIndex, out pressedPlayer);
            }
            if (!interfaceCyclePlanetBack)
            {
                interfaceCyclePlanetBack = newInput.IsNewKeyPress(Keys.D5, playerIndex, out pressedPlayer);
            }

            // The wheel total is turned into whole steps; a reading of 240 gives 2, so the
            // interface cycles forward twice, while a negative total cycles backward the same
            // number of times.
            var scroll = newInput.ScrollWheelTicks() / 120; // there's probably an api for this properly, instead of converting to detents
            var scrollAbs = Math.Abs(scroll);

            // A middle click toggles the interface menu when nothing else has done so this frame.
            if (!interfaceToggleMenu)
            {
                interfaceToggleMenu = newInput.IsMiddleMouseClick();
            }

            if (scrollAbs != 0) 
            {
                while (scrollAbs > 0)
                {
                    scrollAbs--;
                    world.LeftInterface.Cycle(scroll > 0); // forward one or 2 times
                }
            }


            if (!missionSingleInput)
            {
                missionSingleInput = newInput.IsNewKeyPress(Keys.Enter, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    missionSingleInput = newInput.IsNewKeyPress(Solar2.Main.customControls.MissionContinue, playerIndex, out pressedPlayer);
                }
            }
            if (!missionYesInput)
            {
                missionYesInput = newInput.IsNewKeyPress(Keys.Y, playerIndex, out pressedPlayer);
            }
            if (!missionDeclineInput)
            {
                missionDeclineInput = newInput.IsNewKeyPress(Keys.N, playerIndex, out pressedPlayer);
            }
            // Spawning has two flags per button: a new-press flag for the per-press modes and a
            // held-down flag for the hold-down modes, and the same key feeds both.
            if (!canSpawnN)
            {
                canSpawnN = newInput.IsNewKeyPress(Keys.Z, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnN = newInput.IsNewKeyPress(Solar2.Main.customControls.Spawn1, playerIndex, out pressedPlayer);
                }
            }

            if (!canSpawnN1)
            {
                canSpawnN1 = keyboard.IsKeyDown(Keys.Z);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnN1 = keyboard.IsKeyDown(Solar2.Main.customControls.Spawn1);
                }
            }

            if (!canSpawnO)
            {
                canSpawnO = newInput.IsNewKeyPress(Keys.X, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnO = newInput.IsNewKeyPress(Solar2.Main.customControls.Spawn2, playerIndex, out pressedPlayer);
                }
            }
            if (!canSpawnO1)
            {
                canSpawnO1 = keyboard.IsKeyDown(Keys.X);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnO1 = keyboard.IsKeyDown(Solar2.Main.customControls.Spawn2);
                }
            }

            if (!canSpawnP)
            {
                canSpawnP = newInput.IsNewKeyPress(Keys.C, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP = newInput.IsNewKeyPress(Solar2.Main.customControls.Spawn3, playerIndex, out pressedPlayer);
                }
            }
            if (!canSpawnP1)
            {
                canSpawnP1 = keyboard.IsKeyDown(Keys.C);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP1 = keyboard.IsKeyDown(Solar2.Main.customControls.Spawn3);
                }
            }
            if (!canSpawnP2)
            {
                canSpawnP2 = newInput.IsNewKeyPress(Keys.V, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP2 = newInput.IsNewKeyPress(Solar2.Main.customControls.Spawn4, playerIndex, out pressedPlayer);
                }
            }
            if (!canSpawnP3)
            {
                canSpawnP3 = keyboard.IsKeyDown(Keys.V);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP3 = keyboard.IsKeyDown(Solar2.Main.customControls.Spawn4);
                }
            }
            if (!canSpawnP4)
            {
                canSpawnP4 = newInput.IsNewKeyPress(Keys.B, playerIndex, out pressedPlayer);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP4 = newInput.IsNewKeyPress(Solar2.Main.customControls.Spawn5, playerIndex, out pressedPlayer);
                }
            }
            if (!canSpawnP5)
            {
                canSpawnP5 = keyboard.IsKeyDown(Keys.B);
                if (Solar2.Main.isCustomControls)
                {
                    canSpawnP5 = keyboard.IsKeyDown(Solar2.Main.customControls.Spawn5);
                }
            }


            // do these events always: this could fuck the game shit up
            world.Player.Input(leftStickPressed, absorbPressed, interfaceToggle);

            if (interfaceSelect)
            {
                world.LeftInterface.AbsorbSelected();
            }

            if (interfaceToggleMenu)
            {
                world.LeftInterface.Toggle();
            }
            // When both cycle directions are pressed in one frame, left (backward) wins; the
            // planet cycle below does the same with 4 over 5.
            if (interfaceCycleLeft)
            {
                world.LeftInterface.Cycle(false);
            }
            else if (interfaceCycleRight)
            {
                world.LeftInterface.Cycle(true);
            }

            if (interfaceCyclePlanet)
            {
                world.LeftInterface.CyclePlanets(false);
            }
            else if (interfaceCyclePlanetBack)
            {
                world.LeftInterface.CyclePlanets(true);
            }

            if (missionSingleInput)
            {
                world.God.Missions.SingleInputPressed();
            }
            if (missionYesInput)
            {
                world.God.Missions.YesInputPressed();
            }
            if (missionDeclineInput)
            {
                world.God.Missions.NoInputPressed();
            }
            if (missionAbortInput)
            {
                world.God.Missions.AbortMission();
            }

            // Spawning is skipped when the player controls no body, since CreateThing reads its
            // position, and during the endgame.
            if (world.Player.Control != null && !world.God.isEndgame)
            {
                var spawnMode = World.SpawnMode;
                // The two shoot modes launch spawned bodies from the player; the other two place
                // them at a random point near the player.
                var shoot = spawnMode == SpawnMode.PerPressShoot || spawnMode == SpawnMode.HoldDownShoot;

                // Without god mode unlocked, dark-matter asteroid spawning is turned off in every
                // mode.
                if (!Solar2.Main.CurrentSaveGame.godModeUnlocked)
                {
                    canSpawnO1 = false;
                    canSpawnO = false;
                }

                switch (spawnMode)
                {
                    case SpawnMode.HoldDown:
                    case SpawnMode.HoldDownShoot:
                        // Held asteroids spawn on every frame the key is down, while planets also
                        // need canSpawnPlanet and stars and black holes need canSpawnStar to be
                        // true for this frame.
                        if (canSpawnN1)
                        {
                            CreateThing(BodyType.Asteroid, false, shoot, leftStickPressed);
                        }
                        if (canSpawnO1)
                        {
                            CreateThing(BodyType.Asteroid, true, shoot, leftStickPressed);
                        }
                        if (canSpawnPlanet)
                        {
                            if (canSpawnP1)
                            {
                                CreateThing(BodyType.Planet, false, shoot, leftStickPressed);
                            }
                        }
                        if (canSpawnStar)
                        {
                            if (canSpawnP3)
                            {
                                CreateThing(BodyType.Star, false, shoot, leftStickPressed);
                            }
                            if (canSpawnP5)
                            {
                                CreateThing(BodyType.BlackHole, false, shoot, leftStickPressed);
                            }
                        }
                        break;

                    case SpawnMode.PerPress:
                    case SpawnMode.PerPressShoot:
                        // Each new press spawns one body of the matching type, with no timer
                        // check.
                        if (canSpawnN)
                        {
                            CreateThing(BodyType.Asteroid, false, shoot, leftStickPressed);
                        }
                        if (canSpawnO)
                        {
                            CreateThing(BodyType.Asteroid, true, shoot, leftStickPressed);
                        }
                        if (canSpawnP)
                        {
                            CreateThing(BodyType.Planet, false, shoot, leftStickPressed);
                        }
                        if (canSpawnP2)
                        {
                            CreateThing(BodyType.Star, false, shoot, leftStickPressed);
                        }
                        if (canSpawnP4)
                        {
                            CreateThing(BodyType.BlackHole, false, shoot, leftStickPressed);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Creates one body of the given type through its type's factory, either at a random point
        /// near the player or launched from in front of the player along its velocity when shoot is
        /// true.
        /// </summary>
        private void CreateThing(BodyType bodyType, bool darkMatterAsteroid, bool shoot, Vector2 shootDirection)
        {
            var randPosition = Vector2.Zero;
            Funk.SafeNormalizeNeverZero(ref shootDirection);
 
            if (!shoot)
            {
                // The random offset from Funk.RandVector(400) is added to the controlled body's
                // position; in shoot mode the body starts at zero and is placed again below.
                randPosition = world.Player.Control.position + Funk.RandVector(400);
            }

            Body body;

            switch (bodyType)
            {
                case BodyType.Asteroid:
                    // The dark-matter flag picks AsteroidType.DarkMatter, otherwise
                    // AsteroidType.Large.
                    body = Asteroid.NewAsteroid(world.asteroids, randPosition, !(darkMatterAsteroid) ? AsteroidType.Large : AsteroidType.DarkMatter);
                    break;
                case BodyType.Planet:
                    // Each body type draws its mass from its own random generator in Create.
                    body = Planet.NewPlanet(world.planets, randPosition, (float)Create.RandPlanetMass.Invoke());
                    break;
                case BodyType.Star:
                    body = Star.NewStar(world.stars, randPosition, Create.RandStarMassWithNeutron.Invoke());
                    break;
                case BodyType.BlackHole:
                    body = BlackHole.NewBlackHole(world.blackHoles, randPosition, Create.RandBlackHoleMass.Invoke());
                    break;
                default:
                    // Any other body type throws, so only these four types can be spawned.
                    throw new Exception("wut? " + bodyType);
            }

            if (shoot)
            {
                // The player's velocity, run through Funk.SafeNormalizeNeverZero, sets the launch
                // direction.
                var velocityDir = world.Player.Control.velocity;
                Funk.SafeNormalizeNeverZero(ref velocityDir);
                // The body is placed two combined radii ahead; for a player of radius 50 and a
                // body of radius 20 that is 140 units along the direction, clear of both.
                body.position = world.Player.Control.position + velocityDir * ((world.Player.Control.radius + body.radius) * 2);
                // The launched body gets the player's velocity plus 1000 along the same direction,
                // so it always moves away faster than the player.
                body.velocity = world.Player.Control.velocity + velocityDir * 1000f;
            }
        }
        #endregion

        #region Draw

        /// <summary>
        /// Draws the world live when not paused; on the first paused frame it draws into
        /// pauseTarget and then shows that one frame for as long as the pause lasts, with the
        /// fade-in overlay added last.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {

            // reset render target is device reset
            if (this.pauseTarget != null)
            {

                var colorTargetTest = this.pauseTarget.Bounds;
                // The target is rebuilt when the render size changed or its contents were lost;
                // clearing the flag makes a paused screen capture again, and a zero-time player
                // update runs against the camera.
                if (colorTargetTest.Width != Epsilon.renderWidth || this.pauseTarget.Bounds.Height != Epsilon.renderHeight || this.pauseTarget.IsContentLost)
                {
                    this.pauseTarget.Dispose();
                    this.pauseTarget = new RenderTarget2D(Main.GraphicsDevice, Epsilon.renderWidth, Epsilon.renderHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents);
                    this.drawnToRenderTargetYet = false; // mmm maybe.
                    world.Player.Update(0f, world.Camera);
                }
              }

            // On the capture frame the world is drawn into pauseTarget; in every other case the
            // back buffer is cleared instead.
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

            // The world is drawn, and the staggered particle index advanced, on live frames and on
            // the one capture frame only; later paused frames skip both.
            if (!isPaused || (isPaused && !drawnToRenderTargetYet))
            {
                ParticleGPUSystem.UpdateStaggeredIndex(); // loops

                world.Draw(Main.SpriteBatch);

            }

            if (isPaused && !drawnToRenderTargetYet)
            {
                // The back buffer is bound again and the capture is marked done, so the blit below
                // runs in this same frame.
                Main.SpriteBatch.GraphicsDevice.SetRenderTarget(null);

                drawnToRenderTargetYet = true;
            }

            if (isPaused && drawnToRenderTargetYet && pauseTarget != null)
            {
                Main.SpriteBatch.Begin();
                // The frozen frame is drawn at the top-left at its stored size, with no tint.
                Main.SpriteBatch.Draw(pauseTarget, Vector2.Zero, Color.White);
                Main.SpriteBatch.End();
            }

            // fade the level from black before showing it, fading the backbuffer back to black, and the screen fading will fade it back into existence
            if (firstMadeTime > 0f)
            {
                // The fade amount is firstMadeTime scaled to 0 to 255: 1 second left gives 255,
                // fully black, and 0.5 gives 127.
                Main.FadeBackBufferToBlack((int)(firstMadeTime / (1f) * 255f));
            }
        }
        #endregion
    }
}
