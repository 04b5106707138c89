/*
 * Shows a transitional screen while one set of screens is replaced by another. Load tells every
 * current screen to exit and adds this screen, and this screen's Draw notices when it has become
 * the only screen and is active. The next Update then removes it and adds the requested screens.
 * For slow loads, a background thread meanwhile clears the device, calls Draw and presents in a
 * loop, and Update stops and joins that thread before it returns.
 */
using System;
using System.Diagnostics;
using System.Threading;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Power
{
    internal class LoadingScreen : GameScreen
    {
        bool loadingIsSlow;
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;

        GraphicsDevice graphicsDevice;
        GameTime loadStartTime;

        #region Initialization

        /// <summary>
        /// Only slow loads get a worker thread and a captured device. For fast loads both stay
        /// null, and Update just swaps the screens.
        /// </summary>
        private LoadingScreen(PowerMain screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            if (loadingIsSlow)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);

                graphicsDevice = screenManager.GraphicsDevice;
            }
        }

        public static void Load(PowerMain screenManager, bool loadingIsSlow,
                                PlayerIndex? controllingPlayer,
                                params GameScreen[] screensToLoad)
        {
            foreach (GameScreen screen in screenManager.GetScreens())
                screen.ExitScreen();

            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public void SegmentFinished(int segmentIndex, AnimationController controller) { }
        public void SegmentEvent(int segmentIndex, int frame, AnimationController controller) { }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (otherScreensAreGone)
            {
                if (backgroundThread != null)
                {
                    // The captured time supplies the total game time for every frame the worker
                    // draws.
                    loadStartTime = gameTime;
                    backgroundThread.Start();
                }

                Main.RemoveScreen(this);

                foreach (GameScreen screen in screensToLoad)
                {
                    if (screen != null)
                    {
                        Main.AddScreen(screen, ControllingPlayer);
                    }
                }

                // Setting the event ends the worker's wait loop, and Join blocks until its last
                // frame is finished, so no drawing on that thread overlaps what follows.
                if (backgroundThread != null)
                {
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                Main.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Set from Draw, and only once this screen is active and is the sole screen left.
            if (this.ScreenState == ScreenState.Active &&
                Main.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                var elapsed = (float)(gameTime.ElapsedGameTime.TotalSeconds);

                DrawLoadingScreen(elapsed);
            }
        }

        public virtual void DrawLoadingScreen(float elapsed)
        {

        }

        #endregion

        #region Load Animation

        void BackgroundWorkerThread()
        {
            long lastTime = Stopwatch.GetTimestamp();

            // WaitOne with a 33 ms timeout (1000 / 30 in integer milliseconds) returns false on
            // each timeout. That gives about 30 frames a second until the exit event is set.
            while (!backgroundThreadExit.WaitOne(1000 / 30))
            {
                GameTime drawGameTime = GetGameTime(ref lastTime);
                DrawLoadAnimation(drawGameTime);
            }
        }

        GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long elapsedTime = currentTime - lastTime;
            lastTime = currentTime;

            // Converts Stopwatch ticks to TimeSpan ticks. With a frequency of 10,000,000 the two
            // match one to one, so 330,000 ticks become 33 ms.
            var elapsed = TimeSpan.FromTicks(elapsedTime * TimeSpan.TicksPerSecond /
                                             Stopwatch.Frequency);

            return new GameTime(loadStartTime.TotalGameTime, elapsed);
        }

        void DrawLoadAnimation(GameTime gameTime)
        {
            if (graphicsDevice == null || graphicsDevice.IsDisposed) return;

            try
            {
                graphicsDevice.Clear(Color.Black);

                Draw(gameTime);

                graphicsDevice.Present();
            }
            catch
            {
                // Any failure while drawing on this thread drops the device reference, so later
                // iterations return at once without touching the device.
                graphicsDevice = null;
            }
        }

        #endregion
    }
}
