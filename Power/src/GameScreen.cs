using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace Power {
    /// <summary>
    /// Base for full-screen views that fade in and out; TransitionPosition runs from 1 (off screen)
    /// to 0 (fully on).
    /// </summary>
    public abstract class GameScreen {
        /// <summary> Exposed. Defines if the screen consumes all screens behind it, or just the one directly behind it.</summary>
        bool isPopup = false;
        /// <summary> Exposed. Defines how long the animation takes for onscreen transitions.</summary>
        TimeSpan transitionOnTime = TimeSpan.Zero;
        /// <summary> Exposed. Defines how long the animation takes for offscreen transitions.</summary>
        TimeSpan transitionOffTime = TimeSpan.Zero;
        /// <summary> Exposed. Defines the percentage of completion of the screen transition between 0 (completed) and 1 (not completed)</summary>
        float transitionPosition = 1;
        /// <summary> Exposed. The current transition state of the screen. </summary>
        ScreenState screenState = ScreenState.TransitionOn;
        /// <summary> If leaving the screen. </summary>
        bool isExiting = false;
        /// <summary> True if another screen currently has the focus.</summary>
        bool otherScreenHasFocus;
        /// <summary> References PowerMain. </summary>
        PowerMain main;
        /// <summary> Given a gamer ID (player), this class is locked up under a multiple controller setting. If null, any controller can unlock this. </summary>
        PlayerIndex? controllingPlayer;

        /// <summary> Exposed. If true, the screen takes on the stay-up properties. The closer a screen is to the back (the lower the index in the screens list) the farther back it renders, 
        /// and the higher quieries and inputs.</summary>
        public bool IsPopup { get { return isPopup; } protected set { isPopup = value; } }
        /// <summary> Exposed. Transition in time. </summary>
        public TimeSpan TransitionOnTime { protected set { transitionOnTime = value; } get { return transitionOnTime; } }
        /// <summary> Exposed. Transition out time. </summary>
        public TimeSpan TransitionOffTime { protected set { transitionOffTime = value; } get { return transitionOffTime; } }
        /// <summary> Exposed. Position of the transition. 0 is fully on screen, 1 is fully off screen. </summary>
        public float TransitionPosition { get { return transitionPosition; } protected set { transitionPosition = value; } }
        /// <summary> Exposed. Alpha. </summary>
        public float TransitionAlpha { get { return 1f - TransitionPosition; } }
        /// <summary> Exposed. State. </summary>
        public ScreenState ScreenState { get { return screenState; } protected set { screenState = value; } }
        /// <summary> Exposed. Is exiting. </summary>
        public bool IsExiting { get { return isExiting; } protected internal set { isExiting = value; } } 
        /// <summary> Is the screen actively transitioned to and not exiting. </summary>
        public bool IsActive { get { return !otherScreenHasFocus && (screenState == ScreenState.TransitionOn || screenState == ScreenState.Active); } }
        /// <summary> References PowerMain. </summary>
        public PowerMain Main { get { return main; } internal set { main = value; } }
        public PlayerIndex? ControllingPlayer { get { return controllingPlayer; } internal set { controllingPlayer = value; } }

        /// <summary> Called after added to screen list. Not called if transitioning. </summary>
        public virtual void LoadContent() {
        }
        /// <summary> Called after added to screen list. Not called if transitioning from a previous instance of self.</summary>
        public virtual void ScreenAdded() {
        }
        /// <summary> Called when removing from screen list. Not called if transitioning to another of the same instance. </summary>
        public virtual void UnloadContent() {
        }

        /// <summary> Always called before the HandleInput function and UpdateScreen function. Should be used to give cool entrance/exit animations
        /// and to toggle if this screen is being overriden by another screen. </summary>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen) {
            this.otherScreenHasFocus = otherScreenHasFocus;
            if (isExiting) {
                screenState = ScreenState.TransitionOff;
                // Removed only once the fade-out reaches 1.
                if(!UpdateTransition(gameTime, transitionOffTime, 1)) {
                    Main.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen) {
                // Covered screens fade out toward 1 but are kept; they become Hidden when the fade
                // completes.
                if (UpdateTransition(gameTime, transitionOffTime, 1)) {
                    screenState = ScreenState.TransitionOff;
                } else {
                    screenState = ScreenState.Hidden;
                }
            }  else {
                if (UpdateTransition(gameTime, transitionOnTime, -1)) {
                    screenState = ScreenState.TransitionOn;
                } else {
                    screenState = ScreenState.Active;
                }
            }
        }

        bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction) {
            float transitionDelta;
            // A zero duration finishes in one frame with a step of 1. Example: a 16ms frame with
            // 500ms time gives 0.032.
            if (time == TimeSpan.Zero) transitionDelta = 1; else transitionDelta = (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);
            transitionPosition += transitionDelta * direction;
            // Returns false once the fade reaches its end, with the position clamped to 0..1.
            if ((direction < 0 && transitionPosition <= 0) || (direction > 0 && transitionPosition >= 1)) {
                transitionPosition = MathHelper.Clamp(transitionPosition, 0, 1);
                return false;
            }
            return true;
        }   
        /// <summary> Called after Update. Overriden like a normal input reciever. </summary>
        public virtual void HandleInput(InputState input) {
        }
        /// <summary> Equivalent to OnGUI in unity, but requires a SpriteBatch. Mostly handled by the control system.
        /// Includes a GameTime as an argument to make this function compatible with features like drawing trails and adding delays to items. </summary>
        public virtual void Draw(GameTime gameTime) {
        }

        public void ExitScreen() {
            // With no fade-out, removal happens at once instead of waiting for Update.
            if (TransitionOffTime == TimeSpan.Zero) {
                Main.RemoveScreen(this);
            } else {
                isExiting = true;
            }
        }
    }
}
