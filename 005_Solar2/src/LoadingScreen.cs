/*
 * Shows an animated "Loading" caption between screens and holds back a set of new screens until
 * loading work is done. One static Load overload tells every current screen to exit. The other
 * takes a load delegate and treats the old screens as already gone. Without a worker thread,
 * Update waits until the old screens are gone, then runs the delegate on the game thread, removes
 * this screen and adds the new ones. With threaded loading, a worker thread is started on the
 * first Update, and the swap happens once that thread has ended and the old screens are gone.
 * BusyLoading is a static flag raised for the length of the worker's run.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    class LoadingScreen : GameScreen
    {
        /// <summary>
        /// Set true by the worker thread at the start of its run and false at its end; the
        /// non-threaded path never changes it.
        /// </summary>
        public static bool BusyLoading;

        /// <summary>
        /// Signature of the load work passed to the second Load overload; it runs either inside
        /// Update on the game thread or on the worker thread, depending on what the constructor set
        /// up.
        /// </summary>
        public delegate void FunctionToLoad();

        /// <summary>
        /// Also decides whether Draw shows the caption at all; the second Load overload always
        /// passes true.
        /// </summary>
        bool loadingIsSlow;
        /// <summary>
        /// The screen swap may not happen until this is true; Draw sets it, or the second Load
        /// overload sets it up front.
        /// </summary>
        bool otherScreensAreGone;

        GameScreen[] screensToLoad;

        /// <summary>
        /// Non-null only when the constructor chose threaded loading; whether it is null is what
        /// picks the branch in Update.
        /// </summary>
        Thread backgroundThread;
        EventWaitHandle backgroundThreadExit;
        GraphicsDevice graphicsDevice;
        GameTime loadStartTime;
        TextBox loadingBox;
        /// <summary>
        /// Animation state for Draw: currentTime collects elapsed seconds, and currentTick, from 0
        /// to 6, is the number of dots shown.
        /// </summary>
        int currentTick = 0;
        float currentTime;
        /// <summary>
        /// Ensures the worker thread is started once, on the first threaded Update.
        /// </summary>
        bool loadStarted = false;
        /// <summary>
        /// Keeps the non-threaded path from running the load and the swap again on later Updates.
        /// </summary>
        bool doneLoad = false;
        FunctionToLoad loadingFunction = null;

        private LoadingScreen(PowerMain screenManager, bool loadingIsSlow, GameScreen[] screensToLoad)
        {
            this.loadingIsSlow = loadingIsSlow;
            this.screensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(2.0);

            // Threaded loading needs both a slow load and the flag on the Main instance; the
            // thread is only created here and is started later by Update.
            if (loadingIsSlow && (screenManager as Main).UseThreadedLoading)
            {
                backgroundThread = new Thread(BackgroundWorkerThread);
                backgroundThreadExit = new ManualResetEvent(false);
                graphicsDevice = screenManager.GraphicsDevice;
            }

            // Without this font, loadingBox stays null and Draw shows nothing.
            if (screenManager.FontsContent["venus_30"] != null)
            {
                loadingBox = new TextBox(screenManager.FontsContent["venus_30"], null, new Vector2(0.62f, 0.62f));
                loadingBox.Position = new Vector2(960, 580);
            }
        }

        /// <summary>
        /// Used when the old screens must go: each is told to exit, and Draw later notices when
        /// this screen is active and stands alone.
        /// </summary>
        public static void Load(PowerMain screenManager, bool loadingIsSlow, PlayerIndex? controllingPlayer,
            params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off.
            foreach (GameScreen screen in screenManager.GetScreens())
            {
                screen.ExitScreen();
            }

            LoadingScreen loadingScreen = new LoadingScreen(screenManager, loadingIsSlow, screensToLoad);

            screenManager.AddScreen(loadingScreen, controllingPlayer);
        }

        /// <summary>
        /// Skips exiting the current screens and marks them as gone, so the swap can run on the
        /// first Update; slow loading is always requested, so threaded loading depends only on the
        /// Main flag.
        /// </summary>
        public static void Load(PowerMain screenManager, FunctionToLoad load, params GameScreen[] screensToLoad)
        {
            LoadingScreen loadingScreen = new LoadingScreen(screenManager, true, screensToLoad);
            loadingScreen.loadingFunction = load;
            loadingScreen.otherScreensAreGone = true;

            screenManager.AddScreen(loadingScreen, null);
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // No worker thread: all loading happens here on the game thread once the old screens
            // have left.
            if (backgroundThread == null)
            {
                if (otherScreensAreGone && !doneLoad)
                {
                    if (backgroundThread != null)
                    {
                        loadStartTime = gameTime;
                        backgroundThread.Start();
                    }

                    if (loadingFunction != null)
                    {
                        // Runs synchronously, so the game thread is blocked and no frames are
                        // drawn until it returns.
                        loadingFunction();
                    }

                    // This screen is removed first, then the new screens are added in
                    // screensToLoad order; null entries are skipped.
                    Main.RemoveScreen(this);

                    foreach (GameScreen screen in screensToLoad)
                    {
                        if (screen != null)
                        {
                            Main.AddScreen(screen, ControllingPlayer);
                        }
                    }

                    // Wait until the background thread has shut down. If we don't do this, there'd appear to be 
                    // a gap in the time values between the end of loading and the first Update that runs.
                    if (backgroundThread != null)
                    {
                        backgroundThreadExit.Set();
                        backgroundThread.Join();
                    }

                    // Some games use elaborate transition effects, causing a long delay between the 
                    // final Update before a loading screen, and the first Update when the game runs 
                    // for real. This makes it hard to tell exactly how much time was spent loading. 

                    // To compensate, we can use ResetElapsedTime to ignore any somewhat arbitrary time
                    // delays that occurred while loading.
                    Main.ResetElapsedTime();

                    doneLoad = true;
                }
            }
            else // thread based loading screen
            {
                // First threaded Update only: the thread starts at once, even while the old
                // screens are still transitioning off.
                if (!loadStarted)
                {
                    loadStarted = true;

                    if (backgroundThread != null)
                    {
                        backgroundThread.Start();
                    }
                }
                else
                {
                    // The swap waits both for the worker to finish and for the old screens to be
                    // gone; unlike the other path, elapsed time is not reset here.
                    if (loadStarted && !backgroundThread.IsAlive && otherScreensAreGone)
                    {
                        Main.RemoveScreen(this);

                        foreach (GameScreen screen in screensToLoad)
                        {
                            if (screen != null)
                            {
                                Main.AddScreen(screen, ControllingPlayer);
                            }
                        }

                        doneLoad = true;
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            // Being active and the only screen left means every screen told to exit has finished
            // its transition off.
            if (ScreenState == ScreenState.Active && Main.GetScreens().Length == 1)
            {
                otherScreensAreGone = true;
            }

            if (loadingIsSlow)
            {
                if (loadingBox != null)
                {
                    SpriteBatch spriteBatch = Main.SpriteBatch;

                    float ls = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    currentTime += ls;

                    // Example: at 60 frames per second about 16.7 ms are added per frame, so the
                    // tick advances about every 16 frames and a full cycle of seven ticks takes
                    // roughly 1.75 s; time over 0.25 s is dropped when the counter resets.
                    if (currentTime > 0.25f)
                    {
                        currentTime = 0;
                        currentTick++;
                        if (currentTick > 6) currentTick = 0;
                    }

                    // The text is rebuilt in place each frame from the tick: tick n shows
                    // "Loading" followed by n dots.
                    switch (currentTick)
                    {
                        case 0:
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

                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null,
                        null, null, Main.GetMenuMatrix());

                    // The caption fades with the screen transition; a TransitionAlpha of 255 gives
                    // an alpha of 1.
                    loadingBox.Alpha = TransitionAlpha / 255f;
                    loadingBox.Draw(spriteBatch);

                    spriteBatch.End();
                }
            }
        }

        #region Background Thread Loading

        /// <summary>
        /// Body of the worker thread. With no delegate it loads the audio and a fixed set of
        /// textures and sprite sheets through the shared content manager, discarding the returned
        /// objects, so later Load calls for these assets come from the manager's cache.
        /// </summary>
        private void BackgroundWorkerThread()
        {
            BusyLoading = true;
            if (loadingFunction == null)
            {
                (Main as Main).LoadAudio();

                Main.Content.Load<Texture2D>("nebula_full");

                Main.Content.Load<SpriteSheetRuntime.SpriteSheet>("Backgrounds/backgrounds");
                Main.Content.Load<SpriteSheetRuntime.SpriteSheet>("Gameplay/gameplay");
                Main.Content.Load<SpriteSheetRuntime.SpriteSheet>("Menus/menus");
            }
            else
            {
                loadingFunction();
            }
            BusyLoading = false;
        }

        /// <summary>
        /// Builds a GameTime whose total time is the one captured when loading started; the
        /// stopwatch delta is computed, but the elapsed part ends up fixed at 30 ms, and lastTime
        /// still advances to now.
        /// </summary>
        private GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long dtick = currentTime - lastTime;
            lastTime = currentTime;
            TimeSpan totalG = TimeSpan.FromTicks(dtick * TimeSpan.TicksPerSecond / Stopwatch.Frequency);
            totalG = TimeSpan.FromMilliseconds(30);
            return new GameTime(loadStartTime.TotalGameTime, totalG);
        }

        /// <summary>
        /// Clears the device to black, runs Draw and presents the frame directly; any exception
        /// clears graphicsDevice, so later calls return at once.
        /// </summary>
        private void DrawLoadAnimation(GameTime gameTime)
        {
            if (graphicsDevice == null || graphicsDevice.IsDisposed)
            {
                return;
            }

            try
            {
                graphicsDevice.Clear(Color.Black);
                Draw(gameTime);
                graphicsDevice.Present();
            }
            catch
            {
                // If we weren't able to communicate with the device while trying to draw our load-animation, 
                // we just ignore that and continue with our work.
                graphicsDevice = null;
            }
        }

        #endregion
    }
}
