/*
 * A horizontal slider whose float value stays within minValue to maxValue and is rounded to a set
 * number of decimal places. The value changes through step calls or by pressing and dragging the
 * mouse across HitArea. The callback receives the new value and its ratio from 0 to 1, and only
 * when the value actually changes. Held steps are paced by a timer advanced in Update, which must
 * run once per frame so that released input resets the immediate first step.
 */
using Microsoft.Xna.Framework;
using System;

namespace Power
{
    public class SliderBox
    {
        private SliderRatioCallback  callback;
        public SliderDefaultCallback defaultCallback;
        private Vector2 position                         = Vector2.Zero;
        /// <summary>
        /// Built from position by HitAreaOnSliderWidth. SetPosition does not rebuild it, so call
        /// HitAreaOnSliderWidth after moving the slider.
        /// </summary>
        private Rectangle HitArea                        = new Rectangle();
        private float SliderWidth                        = 200;
        private int   height                             = 20;
        private float currentValue                       = 0.0f;
        private float minValue                           = 0.0f;
        private float maxValue                           = 0.0f;
        private float step;
        private int digits;
        private bool wasMouseDown                        = false;
        private bool isLeft                              = false;
        /// <summary>
        /// Reads TimePerHeldStep when each instance is created, so changing the static value later
        /// affects only sliders created afterwards.
        /// </summary>
        private Timer timePerStep                        = new Timer(TimePerHeldStep);
        private bool timeCanStep                         = false;
        private bool initialDown                         = true;
        private bool anyInput                            = false;
        public static float TimePerHeldStep              = 0.15f;

        public object parent                             = null;
        public float CurrentValue
        {
            get { return  currentValue; }
            set { currentValue = RoundAndSnapValue(value); }
        }

        public float CurrentRatio
        {
            // Example: a range of 0 to 10 with value 2.5 gives 0.25.
            get { return  (currentValue - minValue) / (maxValue - minValue); }
        }

        public Vector2 Position 
        { 
            get { return position; } 
        }

        public SliderBox(Vector2 position, float width, float height, SliderRatioCallback callback, SliderDefaultCallback defaultCallback, float startValue, float minValue, float maxValue, float step, int digits)
        {
            this.position          = position;
            SliderWidth            = width;
            this.height            = (int)height;
            this.callback          = callback;
            this.defaultCallback   = defaultCallback;
            this.minValue          = minValue;
            this.maxValue          = maxValue;
            this.step              = step;
            this.digits            = digits;

            HitAreaOnSliderWidth(0);

            // Snapping uses the fields assigned above, so minValue, maxValue and digits have to be
            // set before this call.
            currentValue = RoundAndSnapValue(startValue);
        }

        public void SetPosition(Vector2 position)
        {
            this.position = position;
        }

        public void HitAreaOnSliderWidth(int buffer)
        {
            HitArea          = new Rectangle((int)position.X, (int)position.Y, (int)SliderWidth, height);
            HitArea.X       -= buffer;
            HitArea.Y       -= buffer;
            HitArea.Width   += 2 * buffer;
            HitArea.Height  += 2 * buffer;
        }

        public void SetCallback(SliderRatioCallback callback)
        {
            this.callback = callback;
        }

        public bool InputStepLeft()
        {
            anyInput = true;
            // The first step call after a frame without input moves at once and restarts the
            // timer. While the input stays held, later calls move only in frames where Update's
            // timer reported a step.
            if (initialDown)
            {
                timeCanStep = true;
                timePerStep.Reset();
                initialDown = false;
            }
            else if (!timeCanStep)
            {
                return false;
            }
            isLeft = true;
            float newValue = RoundAndSnapValue(currentValue - step);
            // At either end of the range the snapped value equals the current one, so nothing
            // changes, no callback fires and false is returned.
            if (newValue != currentValue)
            {
                currentValue = newValue;
                if (callback != null)
                    callback(this, currentValue, CurrentRatio);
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
            else if (!timeCanStep)
            {
                return false;
            }
            isLeft = false;
            float newValue = RoundAndSnapValue(currentValue + step);
            if (newValue != currentValue)
            {
                currentValue = newValue;
                if (callback != null)
                    callback(this, currentValue, CurrentRatio);
                return true;
            }
            return false;
        }

        public void MouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            bool mouseOver    = HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);
            float mouseXRatio = (mousePosition.X - Position.X) / SliderWidth;

            // A drag starts only when a press begins over the hit area. It then continues while
            // the button stays down, even if the pointer leaves the area, and ends on release.
            if (mouseDown)
            {
                if (mouseOver && mouseClicked)
                    wasMouseDown = true;
            }
            else
            {
                wasMouseDown = false;
            }

            if (wasMouseDown || (mouseClicked && mouseOver))
            {
                // Example: Position.X 100, width 200 and mouse X 150 give ratio 0.25. A range of 0
                // to 10 maps that to 2.5, which with digits 0 rounds to 2 because Math.Round
                // rounds halves to the even number.
                float clampedRatio = MathHelper.Clamp(mouseXRatio, 0, 1);
                float newValue = RoundAndSnapValue(clampedRatio * (maxValue - minValue) + minValue);

                if (newValue != currentValue)
                {
                    currentValue = newValue;
                    if (callback != null)
                        callback(this, currentValue, CurrentRatio);
                }
            }
        }

        public void Update(float elapsed)
        {
            timeCanStep = timePerStep.Update(elapsed);
            // If no step call arrived since the previous Update, the next one counts as a fresh
            // press.
            if (!anyInput)
            {
                initialDown = true;
            }

            anyInput  = false;
        }

        public string GetStringRepresentation()
        {
            string format = "";
            // A digits value outside 0 to 4 leaves the format empty and yields an empty string.
            // String.Format here uses the current culture's decimal separator.
            switch(digits)
            {
            case 0:
                format = "{0:0}";
                break;
            case 1:
                format = "{0:0.0}";
                break;
            case 2:
                format = "{0:0.00}";
                break;
            case 3:
                format = "{0:0.000}";
                break;
            case 4:
                format = "{0:0.0000}";
                break;
            }
            return String.Format(format, currentValue);
        }

        private float RoundAndSnapValue(float newValue)
        {
            // make sure new value is within range passed in and optionally snap to nearest discrete value
            newValue  = MathHelper.Clamp(newValue, minValue, maxValue);
            // A negative digits count skips the rounding and leaves only the clamp.
            if (digits >= 0)
            {
                newValue = (float)Math.Round(newValue, digits);
            }
            return newValue;
        }

        public static float StepFromRange(float stepRatio, float minValue, float maxValue)
        {   
            // Example: a range of 0 to 10 with stepRatio 0.1 gives a step of 1.
            return ((maxValue - minValue) * stepRatio);
        }
    }
}
