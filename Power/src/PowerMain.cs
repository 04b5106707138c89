/*
 * Runs the game on the framework's Game loop and keeps an ordered list of GameScreen objects, with
 * the last one on top. Each Update polls one shared InputState and then walks the screens from top
 * to bottom. While the window is active, the first screen that is active or transitioning on gets
 * HandleInput, and each non-popup screen in those states marks the screens below it as covered;
 * every screen is still updated. Draw paints the screens bottom to top. It can add a debug
 * overlay, toggled with the tilde key, that shows frame rate, garbage collections, and the update
 * and draw times measured by one shared Stopwatch. Menu layout uses a 1280 by menuHeight space
 * that is scaled by ScaleFactor and centred in the back buffer, and pointer positions are mapped
 * back into that space. Screens added before initialization load their content in LoadContent;
 * screens added later load in AddScreen.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using System.IO;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	public class PowerMain : Game
	{

        #region Vars
        /// <summary>
        /// Scale from the 1280-wide menu space to back buffer pixels, used by MenuPointerAdjust and
        /// GetMenuMatrix. At the default of 1, menu units equal pixels.
        /// </summary>
        public static float ScaleFactor = 1f;

        /// <summary>
        /// Insets in pixels from each screen edge that the interface keeps clear (set by the
        /// platform start), and the area inside them, which the game computes from the viewport.
        /// </summary>
        public static int SafeLeft, SafeRight, SafeTop, SafeBottom;
        public static Rectangle SafeArea;

        public SpriteBatch SpriteBatch;
        public AudioManager GlobalAudio;
        public MusicHandler GlobalMusic;
        public GraphicsDeviceManager graphicsDeviceManager;

        public Dictionary<string, SpriteFont> FontsContent = new Dictionary<string, SpriteFont>();


        /// <summary>
        /// Shared by all screens. It is polled once at the top of each Update and then handed only
        /// to the topmost screen that takes input.
        /// </summary>
        protected InputState Input = new InputState();

        /// <summary>
        /// The kind of input used last (Touch, Mouse, Keyboard or Xbox), the pointer in use
        /// (Touch or Mouse, or Controller once keys or a pad are used), and the button device
        /// used last (Keyboard or Xbox).
        /// </summary>
        public InputActive CurrentInput { get { return Input.CurrentInput; } }
        public InputActive CurrentPointerInput { get { return Input.CurrentPointerInput; } }
        public InputActive CurrentButtonInput { get { return Input.CurrentButtonInput; } }

        /// <summary>
        /// True while the mouse has moved or clicked within the last MouseActivityDuration
        /// seconds, so the cursor can be hidden once it rests.
        /// </summary>
        public bool MouseActivity { get { return mouseActivityTime > 0f; } }
        private const float MouseActivityDuration = 2f;
        /// <summary>
        /// Seconds left before MouseActivity turns false. Update resets it to MouseActivityDuration
        /// on any mouse use and otherwise subtracts elapsed seconds while it is positive, so it can
        /// end slightly below zero.
        /// </summary>
        private float mouseActivityTime = 0f;
        /// <summary>
        /// Ordered bottom to top: Draw paints index 0 first, and Update offers input to the last
        /// entry first.
        /// </summary>
        private List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Per-frame copy that Update walks, so a screen can add or remove screens from inside its
        /// own Update without breaking the loop.
        /// </summary>
        private List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// A 4x4 white texture made in LoadContent, then stretched and tinted for every filled
        /// rectangle drawn here. It is null until LoadContent runs.
        /// </summary>
        protected static Texture2D blankTexture;
        public static Texture2D BlankTexture
        {
            get { return blankTexture; }
        }

        /// <summary>
        /// Height of the menu space, whose width is fixed at 1280. AspectRatioAdjust centres this
        /// area in the back buffer.
        /// </summary>
        protected float menuHeight = 720f;
        private int fps = 60;
        /// <summary>
        /// Points to an object that nothing else holds, so once that object has been collected a
        /// garbage collection has happened. Update then counts one collection and makes a new
        /// tracker, so at most one collection is counted per update.
        /// </summary>
        private WeakReference gcTracker = new WeakReference(new object());
        private TimeSpan debugElapsedTime = TimeSpan.Zero;
        /// <summary>
        /// Capacity and maximum capacity are both 512, so overlay text longer than 512 characters
        /// makes an append throw.
        /// </summary>
        private StringBuilder debugStringBuilder = new StringBuilder(512, 512);
        public SpriteFont debugFont;
        private Stopwatch stopWatch = new Stopwatch();
        /// <summary>
        /// Static, so values set through SetDebugValue from anywhere each get one line below the
        /// first two lines of the overlay.
        /// </summary>
        private static Dictionary<string, float> debugCustomValues = new Dictionary<string, float>(10);

        public Effect ParticleEffect;

        public volatile bool CompilerCheckBegun = false;
        public volatile bool CompilerCheckPassed = false;

        private Thread executingThread;
        #endregion

        /// <summary>
        /// The GraphicsDeviceManager must exist from the constructor, because the base Game creates
        /// the graphics device from it before Initialize.
        /// </summary>
        public PowerMain()
        {
            this.graphicsDeviceManager = new GraphicsDeviceManager(this);
        }

        #region Initialize
        private bool traceEnabled;
        private bool isInitialized = false;

        protected override void Initialize()
        {
            // base.Initialize calls LoadContent, which loads the screens already in the list. The
            // flag is set only afterwards, so AddScreen loads content itself only for screens
            // added later.
            base.Initialize();
            this.isInitialized = true;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            this.SpriteBatch = new SpriteBatch(GraphicsDevice);
            try
            {
                // Created first because DrawLineSquare, the debug overlay and the fade methods all
                // stretch this texture.
                blankTexture = CreateBlankTexture(GraphicsDevice, 4, 4, Color.White);

               
                debugFont = Content.Load<SpriteFont>("PowerAssets/debugFont");

                var assemblyPower = Assembly.GetCallingAssembly();

                // The compiled particle effect is read from an embedded manifest resource and
                // copied whole into a byte array for the Effect constructor. A missing resource
                // gives a null stream, which fails at CopyTo.
                var streamPower = assemblyPower.GetManifestResourceStream("Solar2.Assets.MonoContent.PowerAssets.ParticleEffect.mgfxo");
                MemoryStream memStreamPower = new MemoryStream();
                streamPower.CopyTo(memStreamPower);
                ParticleEffect = new Effect(this.GraphicsDevice, memStreamPower.ToArray());
            }
            catch (Exception e)
            {
                // Any load failure is rethrown as a plain Exception whose message carries the
                // original exception's text. The original is not kept as InnerException.
                throw new Exception("Have you added the PowerAssets folder?" + e);
            }

			// Both systems take the device and the loaded effect, so they start only after the
			// block above has succeeded.
			ParticleGPUSystem.Initialize(ParticleEffect, GraphicsDevice);
            DebugShapeRenderer.Initialize(this.GraphicsDevice);

            // Screens added before initialization were neither loaded nor told ScreenAdded by
            // AddScreen, so they get both here, in list order.
            foreach (GameScreen screen in screens)
            {
                screen.LoadContent();
                screen.ScreenAdded();
            }

        }

        protected override void UnloadContent()
        {
            // The shared content manager is unloaded first, and then each screen releases its own
            // content.
            Content.Unload();

            foreach (GameScreen screen in screens)
            {
                screen.UnloadContent();
            }

            base.UnloadContent();
        }

        public Thread GetExecutingThread()
        {
            return this.executingThread;
        }

        /// <summary>
        /// Adds the name on first use and overwrites its value afterwards, so each name has exactly
        /// one overlay line.
        /// </summary>
        public static void SetDebugValue(string valueName, float value)
        {
            if(!debugCustomValues.ContainsKey(valueName))
                debugCustomValues.Add(valueName, value);

            debugCustomValues[valueName] = value;
        }
 

        public GraphicsAdapter GetCurrentAdapter()
        {
            return GraphicsAdapter.DefaultAdapter;
        }

        /// <summary>
        /// True only when some supported mode of the default adapter matches both width and height
        /// exactly, whatever its surface format.
        /// </summary>
        public bool IsSupportedResolution(int width, int height)
        {
            var adapter = this.GetCurrentAdapter();
            foreach (var mode in adapter.SupportedDisplayModes)
            {
                if (mode.Width == width && mode.Height == height)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The new message is "inner" followed by e's own stack trace and then the current stack
        /// with its top two frames skipped, without file information. e stays attached as
        /// InnerException.
        /// </summary>
        public static Exception BuildRethrowException(Exception e){
            StackTrace trueTrace = new StackTrace(e);
            StackTrace immediateTrace = new StackTrace(2, false);

            Exception newException = new Exception("inner" + trueTrace.ToString() + immediateTrace.ToString(), e);

            return newException;
        }

        #endregion

        #region Update

        protected override void Update(GameTime gameTime)
        {
            // Draw uses this same Stopwatch, so each method stops and resets it at the end. Its
            // whole milliseconds become updateLag.
            this.stopWatch.Start();

            base.Update(gameTime);


            Input.Update();

            if (Input.MouseUsed)
                mouseActivityTime = MouseActivityDuration;
            else if (mouseActivityTime > 0f)
                mouseActivityTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            PlayerIndex player;
            // The tilde key toggles the debug overlay.
            if (Input.IsNewKeyPress(Keys.OemTilde, null, out player))
            {
                showDebug = !showDebug;
                showLines = showDebug;
            }

            // The counters refresh every half second. Subtracting 0.5 s rather than zeroing
            // carries leftover time into the next window, and the frames drawn in a window are
            // doubled, so 31 draws show 62 FPS. The lag values are copied so the overlay holds
            // still between refreshes.
            debugElapsedTime += gameTime.ElapsedGameTime;

            if (this.debugElapsedTime > TimeSpan.FromSeconds(.5))
            {
                this.debugElapsedTime -= TimeSpan.FromSeconds(0.5);
                this.fps = frameCounter * 2;
                this.internalUpdateLag = this.updateLag;
                this.internalDrawLag = this.drawLag;
                this.frameCounter = 0;
            }

            if (!gcTracker.IsAlive)
            {
                this.garbageCollections++;
                this.gcTracker = new WeakReference(new object());
            }

            if (showDebug)
            {
                // Only while the overlay is shown, every Keys value is checked for a new press. If
                // several keys go down in one frame, the last one in enum order is recorded.
                foreach (Keys key in (IEnumerable)Enum.GetValues(typeof(Keys)))
                {                    
                    if(Input.IsNewKeyPress(key, null, out player))
                    {
                        this.lastKeyPressed = key;
                    }
                }
            }

            // Rebuilt each frame, so a screen added during this update waits until the next
            // update.
            screensToUpdate.Clear();

            foreach (GameScreen screen in screens)
            {
                screensToUpdate.Add(screen);
            }

            // When the game window is not active this starts as true, so no screen gets input,
            // although every screen still updates.
            bool otherScreenHasFocus = !base.IsActive;
            bool coveredByOtherScreen = false;

            // While there 
            // are more than 0 screens in screensToUpdate, loop through
            // and remove them from the list
            while (screensToUpdate.Count > 0)
            {
                
                // Screens are taken from the top down.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // capture OtherScreenHasFocus first
                bool cacheHasFocus = otherScreenHasFocus;
                // Each screen learns only about the screens above it. For example, with the window
                // active and an active popup over an active gameplay screen, the popup updates
                // with (false, false) and takes input; gameplay then updates with
                // otherScreenHasFocus true but not covered, because the popup sets no cover.
                bool cacheCovered = coveredByOtherScreen;

                // Screen State of TransitionOn or Active and OtherScreenHasFocus is false
                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    // Only the first transitioning-on or active screen from the top gets
                    // HandleInput. Every screen below it sees otherScreenHasFocus as true.
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(this.Input);
                        otherScreenHasFocus = true;
                    }

                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }

                // Every screen is updated each frame, whatever its state; the two flags describe
                // the screens above it.
                screen.Update(gameTime, cacheHasFocus, cacheCovered);
            }

            // Audio and music are optional and are skipped while null. Music receives elapsed
            // seconds, and audio receives the full GameTime.
            if (GlobalAudio != null)
            {
                GlobalAudio.Update(gameTime);
            }

            if (GlobalMusic != null)
            {
                GlobalMusic.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
            }

            if (traceEnabled)
            {
                TraceScreens();
            }

            this.stopWatch.Stop();
            this.updateLag = this.stopWatch.ElapsedMilliseconds;
            this.stopWatch.Reset();

        }

        private void TraceScreens()
        {
            var screenNames = new List<string>();
            foreach (var screen in screens)
                screenNames.Add(screen.GetType().Name);
        }

        public Vector2 GetMenuMouse(InputState input)
        {
            return MenuPointerAdjust(input.MousePosition());
        }

        /// <summary>
        /// Maps a pointer position in back buffer pixels into the 1280-wide menu space, as
        /// GetMenuMouse does for the mouse.
        /// </summary>
        public Vector2 MenuPointerAdjust(Vector2 mousePosition)
        {
            float XAdjust, YAdjust;

            // For example, a 1920x1200 preferred back buffer with ScaleFactor 1.5 and menuHeight
            // 720 gives offsets of (0, 60). A pointer at (960, 660) becomes (960, 600) and then
            // (640, 400) in menu space, which undoes GetScreenMatrix at the same scale.
            AspectRatioAdjust(ScaleFactor, out XAdjust, out YAdjust);

            mousePosition.Y -= YAdjust;
            mousePosition.X -= XAdjust;

            mousePosition.X /= Power.PowerMain.ScaleFactor;
            mousePosition.Y /= Power.PowerMain.ScaleFactor;
            return mousePosition;
        }

        /// <summary>
        /// Starts the URL with the system's default handler. If that throws anything other than a
        /// Win32Exception (compared by type name), it tries once more by launching a named browser
        /// executable with the URL as its argument. A failure there is ignored, and a
        /// Win32Exception is ignored outright.
        /// </summary>
        public static void OpenLink(string sUrl)
        {
            try
            {
                System.Diagnostics.Process.Start(sUrl);

            }
            catch (System.Exception ex)
            {
                if (ex.GetType().ToString() != "System.ComponentModel.Win32Exception")
                {

                    try
                    {
                        System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo("IExplore.exe", sUrl);

                        System.Diagnostics.Process.Start(sInfo);

                        sInfo = null;
                    }
                    catch (System.Exception)
                    {

                    }
                }
            }
        }

        public Matrix GetMenuMatrix()
        {
            return GetScreenMatrix(ScaleFactor);
        }

        public Matrix GetScreenMatrix(float scaleFactor)
        {
            float XAdjust, YAdjust;
            AspectRatioAdjust(scaleFactor, out XAdjust, out YAdjust);
            // Scales first and then translates, so at scale 1.5 with offsets (0, 60) the menu
            // point (640, 400) lands at (960, 660). A Z scale of 0 flattens depth.
            return Matrix.Identity * Matrix.CreateScale(new Vector3(scaleFactor, scaleFactor, 0)) * Matrix.CreateTranslation(XAdjust, YAdjust, 0);
        }

        /// <summary>
        /// Computes the offsets that centre the 1280 by menuHeight area, scaled by scaleFactor,
        /// inside the preferred back buffer size rather than the current device size. An offset
        /// goes negative when the scaled area is larger than the buffer on that axis.
        /// </summary>
        public void AspectRatioAdjust(float scaleFactor, out float xAdjust, out float yAdjust)
        {
            float ratioW, ratioH;
            ratioW = (float)this.graphicsDeviceManager.PreferredBackBufferWidth / 1280f;
            ratioH = (float)this.graphicsDeviceManager.PreferredBackBufferHeight / menuHeight;
            xAdjust = 0;
            yAdjust = 0;

            if (ratioW > ratioH)
            {
                xAdjust = (this.graphicsDeviceManager.PreferredBackBufferWidth - 1280f * scaleFactor) / 2f;
                yAdjust = (this.graphicsDeviceManager.PreferredBackBufferHeight - menuHeight * scaleFactor) / 2f;
            }
            else
            {
                yAdjust = (this.graphicsDeviceManager.PreferredBackBufferHeight - menuHeight * scaleFactor) / 2f;
                xAdjust = (this.graphicsDeviceManager.PreferredBackBufferWidth - 1280f * scaleFactor) / 2f;
            }
        }


        #endregion

        #region GameTime

        /// <summary>
        /// Window of recent elapsed times in seconds, oldest first. InitializeSmoothedElapsed must
        /// fill it before SmoothGameTime runs.
        /// </summary>
        List<float> elapsedSmoother;

        /// <summary>
        /// Fills the window with movingAverageCount copies of the starting value. The count must be
        /// at least 1, because SmoothGameTime divides by the count and indexes the list.
        /// </summary>
        protected void InitializeSmoothedElapsed(int movingAverageCount, float inititalElapsedTime)
        {
            this.elapsedSmoother = new List<float>();
            for (int i = 0; i < movingAverageCount; i++)
            {
                this.elapsedSmoother.Add(inititalElapsedTime);
            }
        }

        /// <summary>
        /// The newest elapsed time goes in and the oldest comes out, so the length stays fixed. The
        /// largest and smallest entries are pulled 15 percent toward the mean and stored back, so
        /// spikes also weigh less in later frames. The mean of the adjusted window becomes
        /// ElapsedGameTime, while total time and IsRunningSlowly pass through unchanged.
        /// </summary>
        protected GameTime SmoothGameTime(GameTime gameTime)
        {

            this.elapsedSmoother.Add((float)gameTime.ElapsedGameTime.TotalSeconds);
            this.elapsedSmoother.RemoveAt(0);

            float averageElapsedMillis = 0;
            int indexOfWorst =0, indexOfBest = 0;
            float maxTime = 0f, minTime = float.MaxValue;
            for (int i = 0; i < this.elapsedSmoother.Count; i++)
            {
                averageElapsedMillis += this.elapsedSmoother[i];
                if (this.elapsedSmoother[i] < minTime)
                {
                    minTime = this.elapsedSmoother[i];
                    indexOfBest = i;
                }
                if (this.elapsedSmoother[i] > maxTime)
                {
                    maxTime = this.elapsedSmoother[i];
                    indexOfWorst = i;
                }
            }
            // For example, with a window of 0.016, 0.016, 0.016 and 0.05 the mean is 0.0245. The
            // 0.05 becomes 0.046175, the first 0.016 becomes 0.017275, and the new mean of
            // 0.0238625 s is returned.
            averageElapsedMillis /= this.elapsedSmoother.Count;

            this.elapsedSmoother[indexOfWorst] = (float)MathHelper.Lerp(maxTime, averageElapsedMillis, 0.15f);
            this.elapsedSmoother[indexOfBest] = (float)MathHelper.Lerp(minTime, averageElapsedMillis, 0.15f);


            averageElapsedMillis = 0;
            for (int i = 0; i < this.elapsedSmoother.Count; i++)
            {
                averageElapsedMillis += this.elapsedSmoother[i];
            }
            averageElapsedMillis /= this.elapsedSmoother.Count;
            // A TimeSpan tick is 100 ns, so seconds times 10,000,000 gives ticks: 0.0238625 s is
            // 238625 ticks.
            return new GameTime(gameTime.TotalGameTime, new TimeSpan((long)(10000000f * (averageElapsedMillis))), gameTime.IsRunningSlowly);
        }

        #endregion

        #region Draw

        private bool showDebug = false;
        private bool showLines = false;
        private float updateLag = 0;
        private float drawLag = 0;
        private float internalUpdateLag = 0;
        private float internalDrawLag = 0;

        private int frameCounter = 0;
        private int garbageCollections = 0;
        private Keys lastKeyPressed = Keys.None;

        /// <summary>
        /// Resets the viewport to cover the whole back buffer at its current size, with a depth
        /// range of 0 to 1.
        /// </summary>
        public void SetFullScreenViewport()
        {
            GraphicsDevice.Viewport = new Viewport()
            {
                X = 0,
                Y = 0,
                Width = GraphicsDevice.PresentationParameters.BackBufferWidth,
                Height = GraphicsDevice.PresentationParameters.BackBufferHeight,
                MinDepth = 0f,
                MaxDepth = 1f
            };
        }

        protected override void Draw(GameTime gameTime)
        {
            this.stopWatch.Start();

            // Only the colour target is cleared, to black; depth and stencil keep their contents.
            GraphicsDevice.Clear(Microsoft.Xna.Framework.Graphics.ClearOptions.Target, Color.Black, 0, 0);

            // Screens are drawn bottom to top, so later screens paint over earlier ones. Every
            // screen is drawn, whatever its state.
            foreach (GameScreen screen in screens)
            {
                screen.Draw(gameTime);
            }


            // Counts draws for the half-second FPS figure that Update computes.
            this.frameCounter++;
            if (showDebug)
            {
                Vector2 debugTextPosition = new Vector2(20, 20);

                // The identity matrix places the overlay in back buffer pixels rather than scaled
                // menu space.
                SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity);
                {
                    this.debugStringBuilder.Remove(0, this.debugStringBuilder.Length);
                    this.debugStringBuilder.ConcatFormat("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", fps, this.garbageCollections, this.internalUpdateLag, this.internalDrawLag);
                    this.debugStringBuilder.Append("\n");
                    this.debugStringBuilder.AppendFormat("Last Key Pressed: {0}", Enum.GetName(typeof(Keys), this.lastKeyPressed));
                  
                    foreach (KeyValuePair<string,float> debugValues in debugCustomValues)
                    {
                        this.debugStringBuilder.Append("\n");
                        this.debugStringBuilder.Append(debugValues.Key);
                        this.debugStringBuilder.Append("  :  ");
                        this.debugStringBuilder.ConcatFormat("{0}", debugValues.Value);
                    }

                    Vector2 sizeOfText = this.debugFont.MeasureString(this.debugStringBuilder);
                    // A 90 percent black panel behind the measured text, padded 6 pixels left and
                    // right and 2 pixels above and below.
                    SpriteBatch.Draw(blankTexture, new Microsoft.Xna.Framework.Rectangle((int)debugTextPosition.X - 6, (int)debugTextPosition.Y - 2, (int)sizeOfText.X + 12, (int)sizeOfText.Y + 4), new Color(0, 0, 0) * .9f);
                    SpriteBatch.DrawString(this.debugFont, this.debugStringBuilder, debugTextPosition, Color.White);

                    // The first line is rebuilt and drawn again in pink over its white copy, so
                    // the statistics line stands out.
                    this.debugStringBuilder.Remove(0, this.debugStringBuilder.Length);
                    this.debugStringBuilder.ConcatFormat("FPS: {0} GC: {1} Update: {2}ms Draw: {3}ms", fps, this.garbageCollections, this.internalUpdateLag, this.internalDrawLag);
                    SpriteBatch.DrawString(this.debugFont, this.debugStringBuilder, debugTextPosition, Color.Pink);
                }

                SpriteBatch.End();
            }

            // Runs after the screens and the overlay, so the framework's drawable components draw
            // on top of them.
            base.Draw(gameTime);

            this.stopWatch.Stop();
            // Whole milliseconds taken by this Draw call, copied to the overlay every half second.
            this.drawLag = this.stopWatch.ElapsedMilliseconds;
            this.stopWatch.Reset();
        }

        #endregion

        #region Screens

        /// <summary>
        /// The new screen goes on top. Its content loads here only after initialization (and not
        /// when contentLoaded says LoadScreen already loaded it); before that, LoadContent loads
        /// it. ScreenAdded follows once the screen is loaded and in the list.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer = null, bool contentLoaded = false)
        {
            screen.ControllingPlayer = controllingPlayer;

            screen.Main = this;

            screen.IsExiting = false;

            if (this.isInitialized && !contentLoaded)
            {
                screen.LoadContent();
            }

            this.screens.Add(screen);

            if (this.isInitialized)
                screen.ScreenAdded();
        }

        /// <summary>
        /// Loads a screen's content without adding it, so a loading thread can prepare it; it is
        /// then added with AddScreen and contentLoaded set.
        /// </summary>
        public void LoadScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            screen.ControllingPlayer = controllingPlayer;
            screen.Main = this;
            screen.LoadContent();
        }

        /// <summary>
        /// Content is released only after initialization. List.Remove ignores a screen that is not
        /// in the list, but UnloadContent is still called on it.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            if (this.isInitialized)
            {
                screen.UnloadContent();
            }

            this.screens.Remove(screen);
            // Removing it here too means that a screen removed while Update walks the copy is not
            // updated later in that frame.
            this.screensToUpdate.Remove(screen);
        }

        public GameScreen[] GetScreens()
        {
            // Returns a copy, so callers can add or remove screens while looping over the result.
            return this.screens.ToArray();
        }

        /// <summary>
        /// alpha runs from 0 to 255 and is scaled to 0 to 1, so 128 gives about 50 percent black.
        /// The method begins and ends this.SpriteBatch itself, so it must not be called while that
        /// batch is already begun.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            this.SpriteBatch.Begin();

            SpriteBatch.Draw(blankTexture, new Microsoft.Xna.Framework.Rectangle(0, 0, viewport.Width, viewport.Height), Color.Black * ((float)alpha/255f));

            this.SpriteBatch.End();
        }

        /// <summary>
        /// Covers the current viewport with the color at the given opacity, 0 to 1.
        /// </summary>
        public void DrawScreenTexture(Color color, float alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;

            this.SpriteBatch.Begin();

            SpriteBatch.Draw(blankTexture, new Microsoft.Xna.Framework.Rectangle(0, 0, viewport.Width, viewport.Height), color * alpha);

            this.SpriteBatch.End();
        }

        /// <summary>
        /// Outlines the area inside its edges: the left and right lines are lineWidth wide, the
        /// top and bottom ones lineHeight high. Draws into a batch that is already begun.
        /// </summary>
        public void DrawLineSquare(SpriteBatch spriteBatch, Rectangle area, int lineWidth, int lineHeight, Color color)
        {
            spriteBatch.Draw(blankTexture, new Rectangle(area.X, area.Y, area.Width, lineHeight), color);
            spriteBatch.Draw(blankTexture, new Rectangle(area.X, area.Bottom - lineHeight, area.Width, lineHeight), color);
            spriteBatch.Draw(blankTexture, new Rectangle(area.X, area.Y, lineWidth, area.Height), color);
            spriteBatch.Draw(blankTexture, new Rectangle(area.Right - lineWidth, area.Y, lineWidth, area.Height), color);
        }

        /// <summary>
        /// Fills a width by height array with one colour and uploads it to a new texture. Both
        /// sizes must be positive.
        /// </summary>
        public static Texture2D CreateBlankTexture(GraphicsDevice GraphicsDevice, int width, int height, Color pixelColor)
        {
            Texture2D blankTexture = new Texture2D(GraphicsDevice, width, height);

            Color[] pixels = new Color[width * height];

            for (int i = 0; i < pixels.Length; ++i)
            {
                pixels[i] = pixelColor;
            }

            blankTexture.SetData<Color>(pixels);

            return blankTexture;
        }

        #endregion

    }
}
