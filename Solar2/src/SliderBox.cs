/*
 * A numeric slider whose value is always clamped to the range set at construction, then rounded to
 * a digit count. The value changes in two ways: a mouse press and drag inside the hit area maps
 * the pointer X onto the range, and step input moves it by a fixed step with held-key repeat. Each
 * change that alters the value calls the ratio callback with the new value and its 0 to 1 ratio.
 * Per frame, step input calls should come before Update, because Update decides from them whether
 * the next press counts as a fresh one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    
    public delegate void SliderRatioCallback(SliderBox sliderBox, float absoluteValue, float ratio);
    public delegate void SliderDefaultCallback(SliderBox sliderBox);

    public class SliderBox
    {
        /// <summary>
        /// Read when each slider's timer is created, so changing it later affects only sliders
        /// built afterwards.
        /// </summary>
        public static float TimePerHeldStep = 0.15f;

        public object parent = null;
        private SliderRatioCallback callback = null;
        public SliderDefaultCallback defaultCallback = null;

        private float currentValue = 0;
        private float minValue = 0;
        private float maxValue = 1;
        private float step = 0;
        /// <summary>
        /// A negative value skips rounding, and GetStringRepresentation then has no format.
        /// </summary>
        private int digits = -1;

        /// <summary>
        /// The setter clamps and rounds but does not call the callback.
        /// </summary>
        public float CurrentValue { get { return currentValue; } set { currentValue = RoundAndSnapValue(value); } }
        public float CurrentRatio { get { return (currentValue - minValue) / (maxValue - minValue); } }

        private Vector2 position = Vector2.Zero;
        public Vector2 Position { get { return position; } }
        private Rectangle HitArea = Rectangle.Empty;
        private float SliderWidth = 200;
        private int height = 20;
        private Timer timePerStep = new Timer(TimePerHeldStep);

        private bool wasMouseDown = false;
        private bool isLeft = false;
        private bool timeCanStep = false;
        private bool initialDown = true;
        private bool anyInput = false;

        public SliderBox(Vector2 position, float width, float height, SliderRatioCallback callback, SliderDefaultCallback defaultCallback, float startValue, float minValue, float maxValue, float step, int digits)
        {
            this.position = position;
            this.SliderWidth = width;
            this.height = (int)height;
            this.callback = callback;
            this.defaultCallback = defaultCallback;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.step = step;
            this.digits = digits;
            // Uses position, width and height assigned just above, so this call must stay after
            // them.
            HitAreaOnSliderWidth(0);

            // Snapped after min, max and digits are set, so an out-of-range start value is
            // clamped. Example: start 1.5 with range 0 to 1 becomes 1.
            currentValue = RoundAndSnapValue(startValue);
        }

        public void SetPosition(Vector2 position)
        {
            // HitArea is not rebuilt here; call HitAreaOnSliderWidth afterwards so pointer tests
            // follow the new position.
            this.position = position;
        }

        /// <summary>
        /// This makes the HitArea the height of the SliderBox and the width of the SliderWidth, and can also add some buffer layer around this.
        /// </summary>
        public void HitAreaOnSliderWidth(int buffer)
        {
            HitArea = new Rectangle((int)position.X, (int)position.Y, (int)SliderWidth, height);
            HitArea.X -= buffer;
            HitArea.Y -= buffer;
            HitArea.Width += 2 * buffer;
            HitArea.Height += 2 * buffer;
        }

        public void SetCallback(SliderRatioCallback callback)
        {
            this.callback = callback;
        }

        public bool InputStepLeft()
        {
            anyInput = true;
            // The first call after a frame with no step input steps at once and restarts the
            // repeat timer. Later calls while the input is held step only when the last Update set
            // timeCanStep from the timer.
            if (initialDown)
            {
                timeCanStep = true;
                timePerStep.Reset();
                initialDown = false;
            }
            else if (!timeCanStep) return false;

            isLeft = true;
            float newValue = RoundAndSnapValue(currentValue - step);
            // At a range end the snapped value equals the current one, so no callback runs and
            // false is returned.
            if (newValue != currentValue)
            {
                currentValue = newValue;

                if (callback != null) callback(this, currentValue, CurrentRatio);
                return true;
            }
            return false;
        }

        public bool InputStepRight()
        {
            anyInput = true;
            if (initialDown)
            {
                timeCanStep = true;
                timePerStep.Reset();
                initialDown = false;
            }
            else if (!timeCanStep) return false;

            isLeft = false;
            float newValue = RoundAndSnapValue(currentValue + step);
            if (newValue != currentValue)
            {
                currentValue = newValue;

                if (callback != null) callback(this, currentValue, CurrentRatio);
                return true;
            }
            return false;
        }

        public void MouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            bool isRollover = HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
            // Example: Position.X 100, width 200 and mouse X 150 give ratio 0.25. With range 0 to
            // 10, that maps to 2.5 before rounding.
            float mouseRatio = (mousePosition.X - Position.X) / SliderWidth;

            // A drag starts only with a click inside the hit area. It then continues while the
            // button stays down, even outside the area, and ends on release.
            if (mouseDown) { if (isRollover && mouseClicked) wasMouseDown = true; }
            else wasMouseDown = false;

            if (wasMouseDown || (mouseClicked && isRollover))
            {
                // Clamping keeps a drag past either end pinned at min or max.
                float clampMouseRatio = MathHelper.Clamp(mouseRatio, 0, 1);
                float newValue = RoundAndSnapValue(clampMouseRatio * (maxValue - minValue) + minValue);

                if (newValue != currentValue)
                {
                    currentValue = newValue;

                    if (callback != null) callback(this, currentValue, CurrentRatio);
                }
            }
        }

        public void Update(float elapsed)
        {
            // The step permission for the next frame's input comes from the timer here.
            timeCanStep = timePerStep.Update(elapsed);
            if (!anyInput)
            {
                // No step input since the last Update means the key was released, so the next
                // press steps immediately.
                initialDown = true;
            }
            anyInput = false;
        }

        public string GetStringRepresentation()
        {
            string format = "";
            // Digit counts outside 0 to 4 leave the format empty.
            switch (digits)
            {
                case 0: format = "{0:0}"; break;
                case 1: format = "{0:0.0}"; break;
                case 2: format = "{0:0.00}"; break;
                case 3: format = "{0:0.000}"; break;
                case 4: format = "{0:0.0000}"; break;
            }
            return String.Format(format, currentValue);
        }

        private float RoundAndSnapValue(float newValue)
        {
            newValue = MathHelper.Clamp(newValue, minValue, maxValue);
            // Example: digits 2 turns 0.4567 into 0.46. Clamping happens first, so rounding cannot
            // push the value outside the range.
            if (digits >= 0) newValue = (float)Math.Round(newValue, digits);
            return newValue;
        }

        /// <summary>
        /// Converts a fraction of the range into a step size. Example: ratio 0.1 over 0 to 50 gives
        /// 5.
        /// </summary>
        public static float StepFromRange(float stepRatio, float minValue, float maxValue)
        {
            return ((maxValue - minValue) * stepRatio);
        }
    }
}
