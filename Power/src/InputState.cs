using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace Power
{
    /// <summary>
    /// Helper for reading input from keyboard and gamepad. This class tracks both
    /// the current and previous state of both input devices, and implements query
    /// properties for high level input actions such as "move up through the menu"
    /// or "pause the game".
    /// </summary>
    public class InputState
    {
        public static bool KeyboardError;

        public static bool GamepadError;

        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates;

        public readonly GamePadState[] CurrentGamePadStates;

        public readonly KeyboardState[] LastKeyboardStates;

        public readonly GamePadState[] LastGamePadStates;

        public readonly bool[] GamePadWasConnected;

        public MouseState CurrentMouseState;
        public MouseState LastMouseState;

        private Vector2 tapPosition = Vector2.Zero;
        private bool currentTapped;
        private bool previousTapped;

        private List<GestureSample> activeGestures = new List<GestureSample>();
        private List<GestureSample> previousActiveGestures = new List<GestureSample>();

        private TouchCollection touchCollection;

        private List<Vector2> activeTouchPositions = new List<Vector2>(10);

        /// <summary>
        /// The kind of input used last: Touch, Mouse, Keyboard or Xbox (a gamepad).
        /// </summary>
        public InputActive CurrentInput { get; private set; } = InputActive.Keyboard;

        /// <summary>
        /// Touch or Mouse, whichever pointer was used last, or Controller once keys or a gamepad
        /// are used after it.
        /// </summary>
        public InputActive CurrentPointerInput { get; private set; } = InputActive.Mouse;

        /// <summary>
        /// Touch or Mouse, whichever was used last; taps come from it, even while keys are used.
        /// </summary>
        private InputActive pointerDevice = InputActive.Mouse;

        /// <summary>
        /// Keyboard or Xbox, whichever of the two was used last.
        /// </summary>
        public InputActive CurrentButtonInput { get; private set; } = InputActive.Keyboard;

        /// <summary>
        /// True when the mouse moved, scrolled or changed a button since the last Update.
        /// </summary>
        public bool MouseUsed { get; private set; }

        /// <summary>
        /// The keyboard state of the first player, which on a computer is the only keyboard.
        /// </summary>
        public KeyboardState CurrentKeyboardState {
            get { return CurrentKeyboardStates[(int)PlayerIndex.One]; }
        }

        /// <summary>
        /// Constructs a new input state.
        /// </summary>
        public InputState()
        {
            CurrentKeyboardStates = new KeyboardState[MaxInputs];
            CurrentGamePadStates = new GamePadState[MaxInputs];

            LastKeyboardStates = new KeyboardState[MaxInputs];
            LastGamePadStates = new GamePadState[MaxInputs];

            GamePadWasConnected = new bool[MaxInputs];
        }

        /// <summary>
        /// This is the live list, replaced in place on every Update. Gestures are visible for
        /// exactly one frame.
        /// </summary>
        public List<GestureSample> ActiveGestures {
            get { return activeGestures; }
        }

        public TouchCollection TouchCollection {
            get { return touchCollection; }
        }

        /// <summary>
        /// Reads the latest state of the keyboard and gamepad.
        /// </summary>
        public void Update()
        {
            // Last must be copied from current before the new read. Swapping the order would make
            // current and last equal, and every IsNew* check would return false.
            for (int i = 0; i < MaxInputs; i++) {
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                if (!KeyboardError) {
                    try {
                        CurrentKeyboardStates[i] = Microsoft.Xna.Framework.Input.Keyboard.GetState((PlayerIndex)i);
                    } catch (Exception) {
                        // A failed read zeroes both the current and the last state, so this player
                        // sees no spurious press or release edge on the frame the device drops
                        // out.
                        CurrentKeyboardStates[i] = new KeyboardState();
                        LastKeyboardStates[i] = new KeyboardState();
                        // Once set, this static flag stops keyboard reads for every later player
                        // in this loop and for every InputState instance. Nothing in this class
                        // clears it again.
                        KeyboardError = true;
                    }
                }

                if (!GamepadError) {
                    try {
                        CurrentGamePadStates[i] = Microsoft.Xna.Framework.Input.GamePad.GetState((PlayerIndex)i);
                    } catch (Exception) {
                        CurrentGamePadStates[i] = new GamePadState();
                        LastGamePadStates[i] = new GamePadState();
                        // Same latch as the keyboard: after one exception no instance reads any
                        // gamepad again. Old states then get copied into the last states each
                        // frame, so no new presses are reported.
                        GamepadError = true;
                    }
                }

                // Keep track of whether a gamepad has ever been connected, so we can detect if it is unplugged.
                if (CurrentGamePadStates[i].IsConnected) {
                    // This is never reset to false. It records that the pad was connected at some
                    // point, so a later disconnect can be told apart from a pad that was never
                    // present.
                    GamePadWasConnected[i] = true;
                }
            }

            LastMouseState = CurrentMouseState;
            CurrentMouseState = Mouse.GetState();

            // The copy must happen before activeGestures is cleared below, or the previous frame's
            // gestures would be lost.
            previousActiveGestures.Clear();
            previousActiveGestures.AddRange(activeGestures);

            activeGestures.Clear();
            // Draining the whole queue each frame means a gesture is never carried over to the
            // next Update.
            while (TouchPanel.IsGestureAvailable) {
                activeGestures.Add(TouchPanel.ReadGesture());
            }

            touchCollection = TouchPanel.GetState();
            activeTouchPositions.Clear();

            MouseUsed = CurrentMouseState.X != LastMouseState.X || CurrentMouseState.Y != LastMouseState.Y ||
                CurrentMouseState.LeftButton != LastMouseState.LeftButton ||
                CurrentMouseState.RightButton != LastMouseState.RightButton ||
                CurrentMouseState.MiddleButton != LastMouseState.MiddleButton || ScrollWheelTicks() != 0;

            PlayerIndex anyPlayer;
            if (touchCollection.Count > 0) {
                CurrentInput = CurrentPointerInput = pointerDevice = InputActive.Touch;
            } else if (MouseUsed) {
                CurrentInput = CurrentPointerInput = pointerDevice = InputActive.Mouse;
            }
            if (AnyKeyPressed(out anyPlayer)) {
                CurrentInput = CurrentButtonInput = InputActive.Keyboard;
                CurrentPointerInput = InputActive.Controller;
            } else if (AnyButtonPressed(out anyPlayer)) {
                CurrentInput = CurrentButtonInput = InputActive.Xbox;
                CurrentPointerInput = InputActive.Controller;
            }

            // The previous value is saved before the new touch count is read. The tap helpers
            // depend on this pair to find the frame where contact starts or ends.
            previousTapped = currentTapped;
            if (touchCollection.Count > 0) {
                currentTapped = true;
                // Only the first touch sets tapPosition. When no touch is present it keeps the
                // last position, so TapPosition stays at the last contact point.
                tapPosition = touchCollection[0].Position;

                foreach (var touchLocation in touchCollection) {
                    activeTouchPositions.Add(touchLocation.Position);
                }
            } else if (pointerDevice == InputActive.Mouse) {
                // Without touch the mouse is the pointer: its left button taps where it points.
                currentTapped = CurrentMouseState.LeftButton == ButtonState.Pressed;
                tapPosition = MousePosition();
            } else {
                currentTapped = false;
            }
        }

        /// <summary>
        /// Vectors shorter than deadZone become zero and longer ones are returned at their own
        /// length, not rescaled. With deadZone 0.2, (0.1, 0.1) has length about 0.14 and gives
        /// zero; (0.3, 0.4) has length 0.5 and comes back as (0.3, 0.4).
        /// </summary>
        public Vector2 CustomDeadZone(Vector2 thumbstickVector, float deadZone)
        {
            // The zero vector is handled before normalizing, since it has no direction.
            if (thumbstickVector == Vector2.Zero) {
                return Vector2.Zero;
            }

            // Compute X and Y using a circular dead-zone calculation:
            float thumbstickMag = thumbstickVector.Length();
            Vector2 normalized = thumbstickVector;
            Funk.SafeNormalize(ref normalized);
            if (thumbstickMag < deadZone) {
                return Vector2.Zero;
            }
            else {
                return thumbstickMag * normalized;
            }
        }

        /// <summary>
        /// A tap is a touch, or the left mouse button while the mouse is the pointer. This is true
        /// only for the single frame in which every touch has lifted after at least one was
        /// present.
        /// </summary>
        public bool IsTapClickUp()
        {
            return !currentTapped && previousTapped;
        }

        public bool IsTapClickDown()
        {
            // True only on the first frame of contact. Holding a finger down gives true here once,
            // then IsTapDown on every frame.
            return currentTapped && !previousTapped;
        }

        public bool IsTapDown()
        {
            return currentTapped;
        }

        /// <summary>
        /// This returns the first touch point from the latest frame that had a touch (or the mouse
        /// position while the mouse is the pointer), and Vector2.Zero before any.
        /// </summary>
        public Vector2 TapPosition()
        {
            return tapPosition;
        }

        /// <summary>
        /// True on the frame a double tap gesture arrives, with its position.
        /// </summary>
        public bool IsDoubleTap(out Vector2 position)
        {
            GestureSample gesture;
            bool doubleTap = IsGesture(GestureType.DoubleTap, out gesture);
            position = gesture.Position;
            return doubleTap;
        }

        public bool IsLeftMouseClickUp()
        {
            return (CurrentMouseState.LeftButton == ButtonState.Released) &&
                (LastMouseState.LeftButton == ButtonState.Pressed);
        }

        public bool IsLeftMouseClickDown()
        {
            return (CurrentMouseState.LeftButton == ButtonState.Pressed) &&
                (LastMouseState.LeftButton == ButtonState.Released);
        }

        public bool IsLeftMouseDown()
        {
            return CurrentMouseState.LeftButton == ButtonState.Pressed;
        }

        public bool IsRightMouseClickDown()
        {
            return (CurrentMouseState.RightButton == ButtonState.Pressed) && 
                (LastMouseState.RightButton == ButtonState.Released);
        }

        public bool IsMiddleMouseClick()
        {
            return (CurrentMouseState.MiddleButton == ButtonState.Pressed) &&
                (LastMouseState.MiddleButton == ButtonState.Released);
        }

        public Vector2 MousePosition()
        {
            return new Vector2(CurrentMouseState.X, CurrentMouseState.Y);
        }

        public int ScrollWheelTicks()
        {
            // The wheel value is cumulative, so the per-frame change is the difference between
            // current and last.
            return CurrentMouseState.ScrollWheelValue - LastMouseState.ScrollWheelValue;
        }

        public bool IsGesture(GestureType type)
        {
            for (int i = 0; i < activeGestures.Count; i++) {
                if (activeGestures[i].GestureType == type) {
                    return true;
                }
            }

            return false;
        }

        private bool IsPreviousGesture(GestureType type)
        {
            for (int i = 0; i < previousActiveGestures.Count; i++) {
                if (previousActiveGestures[i].GestureType == type) {
                    return true;
                }
            }

            return false;
        }

        public bool IsGesture(GestureType type, out GestureSample gesture)
        {
            for (int i = 0; i < activeGestures.Count; i++) {
                if (activeGestures[i].GestureType == type) {
                    gesture = activeGestures[i];
                    return true;
                }
            }

            gesture = new GestureSample();
            return false;
        }

        /// <summary>
        /// This reads TouchPanel directly instead of the snapshot taken in Update, so it can
        /// disagree with IsTapDown and NoTouch within the same frame.
        /// </summary>
        public bool IsTouchDown(out Vector2 position)
        {
            TouchCollection tc = TouchPanel.GetState();
            if (tc.Count > 0) {
                position = tc[0].Position;
                return true;
            } else {
                position = Vector2.Zero;
                return false;
            }
        }

        public bool NoTouch()
        {
            return touchCollection.Count == 0;
        }

        /// <summary>
        /// This returns the internal list. The next Update clears and refills it, so callers that
        /// keep it across frames must copy it.
        /// </summary>
        public List<Vector2> AllTouchPositions()
        {
            return activeTouchPositions;
        }

        /// <summary>
        /// This threshold is applied to stick length in AnyButtonPressed and to a single axis in
        /// the menu checks.
        /// </summary>
        const float MenuStick = 0.3f;

        /// <summary>
        /// Stick movement is checked for all players before any button. On false, playerIndex is
        /// left as PlayerIndex.Four by the final any-player IsNewButtonPress call, not One as in
        /// AnyKeyPressed.
        /// </summary>
        public bool AnyButtonPressed(out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++) {
                if (CurrentGamePadStates[i].ThumbSticks.Left.Length() > MenuStick) {
                    // Strict less-than: a stick resting at exactly MenuStick last frame does not
                    // count as newly moved.
                    if (LastGamePadStates[i].ThumbSticks.Left.Length() < MenuStick) {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }

                if (CurrentGamePadStates[i].ThumbSticks.Right.Length() > MenuStick) {
                    if (LastGamePadStates[i].ThumbSticks.Right.Length() < MenuStick) {
                        playerIndex = (PlayerIndex)i;
                        return true;
                    }
                }
            }

            if (IsNewButtonPress(Buttons.A, null, out playerIndex) ||
                IsNewButtonPress(Buttons.B, null, out playerIndex) ||
                IsNewButtonPress(Buttons.Back, null, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadDown, null, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadLeft, null, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadRight, null, out playerIndex) ||
                IsNewButtonPress(Buttons.DPadUp, null, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftShoulder, null, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftThumbstickDown, null, out playerIndex) ||
                IsNewButtonPress(Buttons.LeftTrigger, null, out playerIndex) ||
                IsNewButtonPress(Buttons.RightShoulder, null, out playerIndex) ||
                IsNewButtonPress(Buttons.RightThumbstickDown, null, out playerIndex) ||
                IsNewButtonPress(Buttons.RightTrigger, null, out playerIndex) ||
                IsNewButtonPress(Buttons.Start, null, out playerIndex) ||
                IsNewButtonPress(Buttons.X, null, out playerIndex) ||
                IsNewButtonPress(Buttons.Y, null, out playerIndex)) {
                return true;
            }

            return false;
        }

        public bool AnyKeyPressed(out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++) {
                // This compares counts, not keys. Releasing one key while pressing another in the
                // same frame is not reported. Adding a key while others are held is reported.
                if (CurrentKeyboardStates[i].GetPressedKeys().Length > 
                    LastKeyboardStates[i].GetPressedKeys().Length) {
                    playerIndex = (PlayerIndex)i;
                    return true;
                }
            }

            // On false, the out value is PlayerIndex.One and carries no meaning.
            playerIndex = PlayerIndex.One;

            return false;
        }

        /// <summary>
        /// Helper for checking if a key was newly pressed during this update. The
        /// controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a keypress
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer,
                                                out PlayerIndex playerIndex)
        {
            // controllingPlayer must be PlayerIndex.One to Four, because it indexes arrays of
            // MaxInputs entries. When it is null and no player matches, playerIndex is left as
            // PlayerIndex.Four.
            if (controllingPlayer.HasValue) {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return (CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key));
            } else {
                // Accept input from any player.
                return (IsNewKeyPress(key, PlayerIndex.One, out playerIndex)    ||
                        IsNewKeyPress(key, PlayerIndex.Two, out playerIndex)   ||
                        IsNewKeyPress(key, PlayerIndex.Three, out playerIndex) ||
                        IsNewKeyPress(key, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// True if any of the keys was newly pressed during this update, by any player.
        /// </summary>
        public bool IsNewKeyPress(params Keys[] keys)
        {
            PlayerIndex playerIndex;
            for (int i = 0; i < keys.Length; i++) {
                if (IsNewKeyPress(keys[i], null, out playerIndex)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True while any of the keys is held on CurrentKeyboardState.
        /// </summary>
        public bool IsKeyDown(params Keys[] keys)
        {
            for (int i = 0; i < keys.Length; i++) {
                if (CurrentKeyboardState.IsKeyDown(keys[i])) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Helper for checking if a button was newly pressed during this update.
        /// The controllingPlayer parameter specifies which player to read input for.
        /// If this is null, it will accept input from any player. When a button press
        /// is detected, the output playerIndex reports which player pressed it.
        /// </summary>
        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue) {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;
                int i = (int)playerIndex;

                return (CurrentGamePadStates[i].IsButtonDown(button) &&
                        LastGamePadStates[i].IsButtonUp(button));
            } else {
                // Accept input from any player.
                return (IsNewButtonPress(button, PlayerIndex.One, out playerIndex)   ||
                        IsNewButtonPress(button, PlayerIndex.Two, out playerIndex)   ||
                        IsNewButtonPress(button, PlayerIndex.Three, out playerIndex) ||
                        IsNewButtonPress(button, PlayerIndex.Four, out playerIndex));
            }
        }

        /// <summary>
        /// True if any of the buttons was newly pressed; playerIndex is set as in the
        /// single-button form.
        /// </summary>
        public bool IsNewButtonPress(Buttons[] buttons, PlayerIndex? controllingPlayer,
                                                     out PlayerIndex playerIndex)
        {
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            for (int i = 0; i < buttons.Length; i++) {
                if (IsNewButtonPress(buttons[i], controllingPlayer, out playerIndex)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Like IsNewButtonPress, but true on every update the button is held.
        /// </summary>
        public bool IsButtonDown(Buttons button, PlayerIndex? controllingPlayer,
                                                 out PlayerIndex playerIndex)
        {
            if (controllingPlayer.HasValue) {
                // Read input from the specified player.
                playerIndex = controllingPlayer.Value;
                return CurrentGamePadStates[(int)playerIndex].IsButtonDown(button);
            } else {
                // Accept input from any player.
                return (IsButtonDown(button, PlayerIndex.One, out playerIndex)   ||
                        IsButtonDown(button, PlayerIndex.Two, out playerIndex)   ||
                        IsButtonDown(button, PlayerIndex.Three, out playerIndex) ||
                        IsButtonDown(button, PlayerIndex.Four, out playerIndex));
            }
        }

        public bool IsButtonDown(Buttons[] buttons, PlayerIndex? controllingPlayer,
                                                    out PlayerIndex playerIndex)
        {
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            for (int i = 0; i < buttons.Length; i++) {
                if (IsButtonDown(buttons[i], controllingPlayer, out playerIndex)) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Display name of a key: D0 to D9 give the digit, other names are split into words
        /// ("PageUp" gives "Page Up").
        /// </summary>
        public static string KeyToString(Keys key)
        {
            if (key >= Keys.D0 && key <= Keys.D9) {
                return ((int)(key - Keys.D0)).ToString();
            }
            return SplitWords(key.ToString());
        }

        /// <summary>
        /// Display name of a gamepad button, split into words ("LeftShoulder" gives
        /// "Left Shoulder").
        /// </summary>
        public static string ButtonToString(Buttons button)
        {
            return SplitWords(button.ToString());
        }

        /// <summary>
        /// Puts a space before each capital or digit that follows a lower-case letter.
        /// </summary>
        private static string SplitWords(string name)
        {
            var builder = new System.Text.StringBuilder(name.Length + 4);
            for (int i = 0; i < name.Length; i++) {
                if (i > 0 && char.IsLower(name[i - 1]) && (char.IsUpper(name[i]) || char.IsDigit(name[i]))) {
                    builder.Append(' ');
                }
                builder.Append(name[i]);
            }
            return builder.ToString();
        }

        /// <summary>
        /// Checks for a "menu select" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // The checks short-circuit in this order, so playerIndex comes from the first match.
            // Start also triggers IsPauseGame, so one press can both select and pause.
            return IsNewKeyPress(Keys.Space, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.Enter, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu cancel" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer,
                                 out PlayerIndex playerIndex)
        {
            // Back and Escape are also pause keys in IsPauseGame. A single press answers true to
            // both the cancel and the pause checks.
            if (IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex)) {
                return true;
            }

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Checks for a "menu up" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                // This fires only on the frame the stick crosses MenuStick upward along Y. Holding
                // the stick up does not repeat the move.
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.Y > MenuStick && 
                                                                 LastGamePadStates[i].ThumbSticks.Left.Y < MenuStick;

                return IsNewKeyPress(Keys.Up, controllingPlayer, out nPlayerIndex) ||
                       IsNewButtonPress(Buttons.DPadUp, controllingPlayer, out nPlayerIndex) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuUp(PlayerIndex.One)   ||
                        IsMenuUp(PlayerIndex.Two)   ||
                        IsMenuUp(PlayerIndex.Three) ||
                        IsMenuUp(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "menu down" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                // Down is negative Y, so both the sign and the comparison direction are flipped
                // relative to IsMenuUp.
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.Y < -MenuStick && 
                                                                 LastGamePadStates[i].ThumbSticks.Left.Y > -MenuStick;

                return IsNewKeyPress(Keys.Down, controllingPlayer, out nPlayerIndex) ||
                       IsNewButtonPress(Buttons.DPadDown, controllingPlayer, out nPlayerIndex) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuDown(PlayerIndex.One)   ||
                        IsMenuDown(PlayerIndex.Two)   ||
                        IsMenuDown(PlayerIndex.Three) ||
                        IsMenuDown(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "menu left" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuLeft(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                // Left is negative X. The last state must still be above -MenuStick for a new
                // crossing to count.
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.X < -MenuStick && 
                                                                 LastGamePadStates[i].ThumbSticks.Left.X > -MenuStick;

                return IsNewKeyPress(Keys.Left, controllingPlayer, out nPlayerIndex) ||
                       IsNewButtonPress(Buttons.DPadLeft, controllingPlayer, out nPlayerIndex) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuLeft(PlayerIndex.One)   ||
                        IsMenuLeft(PlayerIndex.Two)   ||
                        IsMenuLeft(PlayerIndex.Three) ||
                        IsMenuLeft(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "menu left" input action while it is held down.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuLeftDown(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                // There is no comparison with the last state here, so this is true on every frame
                // the input is held. It suits repeated scrolling, not single steps.
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.X < -MenuStick; 

                return CurrentKeyboardStates[i].IsKeyDown(Keys.Left) || 
                       CurrentGamePadStates[i].IsButtonDown(Buttons.DPadLeft) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuLeftDown(PlayerIndex.One)   ||
                        IsMenuLeftDown(PlayerIndex.Two)   ||
                        IsMenuLeftDown(PlayerIndex.Three) ||
                        IsMenuLeftDown(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "menu right" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuRight(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.X > MenuStick &&
                                                                 LastGamePadStates[i].ThumbSticks.Left.X < MenuStick; 

                return IsNewKeyPress(Keys.Right, controllingPlayer, out nPlayerIndex) ||
                       IsNewButtonPress(Buttons.DPadRight, controllingPlayer, out nPlayerIndex) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuRight(PlayerIndex.One)   ||
                        IsMenuRight(PlayerIndex.Two)   ||
                        IsMenuRight(PlayerIndex.Three) ||
                        IsMenuRight(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "menu right" input action while it is held down.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsMenuRightDown(PlayerIndex? controllingPlayer)
        {
            if (controllingPlayer != null) {
                // Read input from the specified player.
                PlayerIndex nPlayerIndex = controllingPlayer.Value;
                int i = (int)nPlayerIndex;
                // This is true on every frame while the stick, key or DPad stays right. Compare
                // IsMenuRight, which fires once per press.
                bool thumbstickMove = CurrentGamePadStates[i].ThumbSticks.Left.X > MenuStick;

                return CurrentKeyboardStates[i].IsKeyDown(Keys.Right) ||
                       CurrentGamePadStates[i].IsButtonDown(Buttons.DPadRight) ||
                       thumbstickMove;
            } else {
                // Accept input from any player.
                return (IsMenuRightDown(PlayerIndex.One)   ||
                        IsMenuRightDown(PlayerIndex.Two)   ||
                        IsMenuRightDown(PlayerIndex.Three) ||
                        IsMenuRightDown(PlayerIndex.Four));
            }
        }

        /// <summary>
        /// Checks for a "pause the game" input action.
        /// The controllingPlayer parameter controls which player is allowed to provide input.
        /// If this is null, input is accepted from any player.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;

            // Pause is accepted from Help, Back, Escape, F1 or gamepad Start. Each is checked as a
            // new press only.
            if (IsNewKeyPress(Keys.Help, controllingPlayer, out playerIndex)) {
                return true;
            }

            if (IsNewKeyPress(Keys.Back, controllingPlayer, out playerIndex)) {
                return true;
            }

            return IsNewKeyPress(Keys.Escape, controllingPlayer, out playerIndex) ||
                   IsNewKeyPress(Keys.F1, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
    }
}
