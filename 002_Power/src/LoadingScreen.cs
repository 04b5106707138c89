using Microsoft.Xna.Framework;
using System;
using System.Diagnostics;
using System.Threading;
using Framework = Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using ExternalEngines;

namespace Power
{
    // The loading screen coordinates transitions between the menu system and the
    // game itself. Normally one screen will transition off at the same time as
    // the next is transitioning on, but for larger transitions that can take a
    // longer time to load their data, we want the menu system to be entirely
    // gone before we start loading the game. This is done as follows:
    //
    // - Tell all the existing screens to transition off.
    // - Activate a loading screen, which will transition on at the same time.
    // - The loading screen watches the state of the previous screens.
    // - When it sees they have finished transitioning off, it activates the real
    //   next screen, which may take a long time to load its data. The loading
    //   screen will be the only thing displayed while this load is taking place.
    internal class LoadingScreen : GameScreen
    {
        /// <summary>
        /// When true, a worker thread keeps drawing the loading animation while the next screens
        /// are added; when false, nothing is drawn during the load.
        /// </summary>
        private bool loadingIsSlow;
        private bool otherScreensAreGone;

        private GameScreen[] screensToLoad;

        private Thread backgroundThread;
        private EventWaitHandle backgroundThreadExit;
        private GraphicsDevice graphicsDevice;
        private GameTime loadStartTime;

        // The constructor is private: loading screens should
        // be activated via the static Load method instead.
        private LoadingScreen(PowerMain screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.2);
            TransitionOffTime = TimeSpan.FromSeconds(0.2);

            if (loadingIsSlow)
            {
                // The thread and exit event exist only for slow loads, so Update uses a null
                // backgroundThread to skip starting and joining.
                backgroundThread = new Thread(BackgroundWorkerThread);
                // A manual-reset event stays signalled once Set, so every later WaitOne in the
                // worker returns true and its loop ends.
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;
            }
        }


        /// Activates the loading screen.
        public static void Load(PowerMain screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                // ExitScreen only starts the transition off, so the screens stay listed until it
                // finishes; Draw relies on that to know when they are gone.
                screen.ExitScreen();
            }

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);
           
            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        public void SegmentFinished(int segmentIndex, AnimationController controller)
        {
        }

        public void SegmentEvent(int segmentIndex, int frame, AnimationController controller)
        {
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                // Start up a thread that will display the loading screen animation.
                if (backgroundThread != null)
                {
                    // This is set before Start because the worker reads loadStartTime as soon as
                    // it runs.
                    loadStartTime = gameTime;
                    // The thread starts before this screen is removed and the new screens are
                    // added, so the animation keeps drawing during that work.
                    backgroundThread.Start();
                }

                // Tell the screen manager to remove us.
                Main.RemoveScreen(this);

                // Tell the screen manager to add the screens we have chosen to load
                foreach (var screen in screensToLoad)
                {
                    if (screen != null)
                        Main.AddScreen(screen, ControllingPlayer);
                }

                // Wait for the loading to finish, so that the loading
                // animation will keep playing until the load is done.
                if (backgroundThread != null)
                {
                    // Set ends the worker's wait loop, and Join blocks until its last frame is
                    // done, so the device is no longer drawn from that thread once Update
                    // continues.
                    backgroundThreadExit.Set();
                    backgroundThread.Join();
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the game loop that any time it has been taking recently is
                // expected, and to avoid trying to "catch up" with large
                // updates at the end of the load procedure.
                Main.ResetElapsedTime();
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((this.ScreenState == Power.ScreenState.Active) && (Main.GetScreens().Length == 1))
            {
                // The flag is only acted on in the next Update, which guarantees at least one
                // frame was drawn without the old screens.
                otherScreensAreGone = true;
            }

            // The gameplay screen takes a while to load, so we display a loading
            // message while that is going on, but the menus load very quickly, and
            // it would look silly if we flashed this up for just a fraction of a
            // second while returning from the game to the menus. This parameter
            // tells us how long the loading is going to take, so we know whether
            // to bother drawing the message.
            if (loadingIsSlow)
            {
                // On the game thread this is the frame's elapsed time; when called from the worker
                // it is the stopwatch delta since its previous frame.
                float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
             
                DrawLoadingScreen(elapsed);
            }
        }

        /// <summary>
        /// Called from both the game thread and the worker thread; elapsed is in seconds.
        /// </summary>
        public virtual void DrawLoadingScreen(float elapsed)
        {
           
        }

        private void BackgroundWorkerThread()
        {
            // Timing starts when the thread starts, so the first frame's elapsed time is measured
            // from that point.
            long lastTime = System.Diagnostics.Stopwatch.GetTimestamp();

            // Wait until it is time to exit.
            while (!backgroundThreadExit.WaitOne(33))
            {
                GameTime gameTime = GetGameTime(ref lastTime);

                DrawLoadAnimation(gameTime);
            }
        }

        private GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long deltaTicks = currentTime - lastTime;
            lastTime = currentTime;

            // Multiplying before dividing keeps precision: with a Frequency of 10,000,000 and a
            // delta of 330,000, this gives 330,000 ticks, which is 33 ms.
            TimeSpan elapsedGameTime = TimeSpan.FromTicks(deltaTicks * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            // Total time stays at the load start for every frame; only the elapsed part advances.
            return new GameTime(loadStartTime.TotalGameTime, elapsedGameTime);
        }


        /// Draws the animation that is shown while the screen is loading.
        private void DrawLoadAnimation(GameTime gameTime)
        {
            if (graphicsDevice == null || graphicsDevice.IsDisposed) return;

            try
            {
                graphicsDevice.Clear(Color.Black);

                // This is the screen's own Draw, which calls DrawLoadingScreen with the worker's
                // elapsed time.
                Draw(gameTime);
                // Swap buffers, causing the loading screen animation to be shown.
                graphicsDevice.Present();
            }
            catch
            {
                // After any failure the device is dropped, so the check above skips every later
                // frame on this thread.
                graphicsDevice = null;
            }
        }
    }
}
