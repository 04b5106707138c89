using System;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Diagnostics;
using Power;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. Normally one screen will transition off at the same time as
    /// the next screen is transitioning on, but for larger transitions that can
    /// take a longer time to load their data, we want the menu system to be entirely
    /// gone before we start loading the game. This is done as follows:
    /// 
    /// - Tell all the existing screens to transition off.
    /// - Activate a loading screen, which will transition on at the same time.
    /// - The loading screen watches the state of the previous screens.
    /// - When it sees they have finished transitioning off, it activates the real
    ///   next screen, which may take a long time to load its data. The loading
    ///   screen will be the only thing displayed while this load is taking place.
    /// </summary>
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// Set only while the background thread runs so that other code can tell a threaded load is
        /// in progress.
        /// </summary>
        public static bool BusyLoading = false;

        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        GraphicsDevice graphicsDevice;
        GameTime loadStartTime;

        private int currentTick = 0;
        private float currentTime = 0f;
        private bool loadStarted = false;
        private bool doneLoad = false;

        TextBox loadingBox;

        LoadingScreen.FunctionToLoad loadingFunction = null;

        public delegate void FunctionToLoad();

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(PowerMain screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);
            TransitionOffTime = TimeSpan.FromSeconds(1);

            // If this is going to be a thread loading screen,
            // remember the current thread and graphics device.
            if (loadingIsSlow && (screenManager as Main).UseThreadedLoading)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;
            }

            // The loading text is optional; if the font is not there, Draw shows only the black
            // fill.
            if (screenManager.FontsContent["venus_30"] != null)
            {
                loadingBox = new TextBox(screenManager.FontsContent["venus_30"])
                {
                    Position = new Vector2(960, 640 - 60),
                    Scale = 0.62f,
                };
            }
        }

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(PowerMain screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public static void Load(PowerMain screenManager, FunctionToLoad load,
            params GameScreen[] screensToLoad)
        {
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, true, screensToLoad);
            loadingScreen.loadingFunction = load;

            // This overload leaves the current screens in place, so it marks them gone to allow
            // the load without waiting.
            loadingScreen.otherScreensAreGone = true;

            screenManager.AddScreen(loadingScreen, null);
        }

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            if (backgroundThread == null)
            {
                if (otherScreensAreGone && !doneLoad)
                {
                    if (loadingFunction != null)
                    {
                        loadingFunction();
                    }

                    // Removing this screen before adding the new ones keeps it from drawing on top
                    // of them.
                    Main.RemoveScreen(this);

                    foreach (GameScreen screen in screensToLoad)
                    {
                        if (screen != null)
                        {
                            Main.AddScreen(screen, ControllingPlayer);
                        }
                    }

                    // Once the load has finished, we use ResetElapsedTime to tell
                    // the game loop that it should drop any time accumulated while
                    // we were loading; otherwise the next Update immediately
                    // afterward would see a huge wodge of time, and it would be
                    // forced to process lots of expensive high-speed update
                    // steps to make up for the lost time.
                    Main.ResetElapsedTime();

                    // Guards against loading the screens a second time on a later Update before
                    // the removal takes effect.
                    doneLoad = true;
                }
            }
            else
            {
                // If we haven't started the loading, start it.
                if (!loadStarted)
                {
                    loadStarted = true;
                    if (backgroundThread != null)
                    {
                        backgroundThread.Start();
                    }


                }
                // If we have started the loading, once it's finished
                // and all other screens are gone (remember, this is
                // a transition screen), launch the screen and leave.
                else if (loadStarted && !backgroundThread.IsAlive && otherScreensAreGone)
                {
                    Main.RemoveScreen(this);

                    foreach (GameScreen screen in screensToLoad)
                    {
                        if (screen != null)
                        {
                            Main.AddScreen(screen, ControllingPlayer, true);
                        }
                    }
                    doneLoad = true;
                }
            }
        }

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) && (Main.GetScreens().Length == 1))
            {
                // This is what lets Update go ahead; until a frame has been drawn with this screen
                // alone, the load waits.
                otherScreensAreGone = true;
                // Clear the backbuffer in case the buffers have been swapped this frame
                this.Main.GraphicsDevice.Clear(Color.Black);
            }

            
            Main.DrawScreenTexture(Color.Black, TransitionAlpha);
            
            // Draw the animated loading text.
            if (loadingIsSlow)
            {
                if (loadingBox != null)
                {
                    SpriteBatch spriteBatch = Main.SpriteBatch;

                    float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    currentTime += elapsed;
                    // A quarter-second step on ticks 0 to 6 gives a cycle of seven frames, about
                    // 1.75 seconds, from "Loading" up to six dots.
                    if (currentTime > 0.25f)
                    {
                        currentTime = 0;
                        currentTick++;

                        if (currentTick > 6)
                            currentTick = 0;
                    }

                    switch (currentTick)
                    {
                        case 0:
                            // The shared builder is cleared before each append so the dots do not
                            // pile up from frame to frame.
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading");
                            break;
                        case 1:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading.");
                            break;
                        case 2:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading..");
                            break;
                        case 3:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading...");
                            break;
                        case 4:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading....");
                            break;
                        case 5:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading.....");
                            break;
                        case 6:
                            loadingBox.TextBuilder.Remove(0, loadingBox.TextBuilder.Length);
                            loadingBox.TextBuilder.Append("Loading......");
                            break;
                    }

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Main.GetMenuMatrix());
                    // The text fades with the screen's own transition.
                    loadingBox.Alpha = TransitionAlpha;
                    loadingBox.Draw(spriteBatch);
                    spriteBatch.End();
                }
            }
        }

        private void BackgroundWorkerThread()
        {
            // This runs on the worker thread, so BusyLoading is read by other threads while it is
            // set.
            BusyLoading = true;

            if (loadingFunction == null)
            {
                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        Main.LoadScreen(screen, ControllingPlayer);
                    }
                }
            }
            else
            {
                loadingFunction();
            }

            BusyLoading = false;
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            long now = Stopwatch.GetTimestamp();

            long delta = now - lastTime;

            lastTime = now;

            // The measured delta is replaced just below by a fixed 30 ms step.
            TimeSpan elapsedTime = TimeSpan.FromTicks(delta * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            // Fake it
            elapsedTime = TimeSpan.FromMilliseconds(30);

            return new GameTime(
                loadStartTime.TotalGameTime,
                elapsedTime);
        }

        private void DrawLoadAnimation(GameTime gameTime)
        {
            // Once drawing has failed, the device is set to null so that later calls skip drawing.
            if ((graphicsDevice == null) || graphicsDevice.IsDisposed)
                return;

            try
            {
                graphicsDevice.Clear(Color.Black);
                Draw(gameTime);
                graphicsDevice.Present();
            }
            catch
            {
                // Any drawing error from this thread turns off further animation instead of ending
                // the load.
                graphicsDevice = null;
            }
        }
    }
}
