/*
 * Maps a horizontal bar SliderWidth pixels wide onto a value between minValue and maxValue, stored
 * clamped and rounded to digits decimal places. The value moves by step through InputStepLeft and
 * InputStepRight, which add key-repeat timing from a per-call counter that NoStepInput resets, or
 * by dragging with MouseInput, which maps pointer X straight onto the range. Each change that
 * actually alters the value goes to the callback. GetStringRepresentation formats it with the same
 * digits.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Framework = Microsoft.Xna.Framework;

using ExternalEngines;
using Microsoft.Xna.Framework.Content;
using System;

namespace Power
{
    public class SliderBox
    {
        private SliderRatioCallback callback;

        private Vector2 position = Vector2.Zero;
        private Rectangle HitArea = Rectangle.Empty;

        private float SliderWidth = 200;
        private int height = 20;

        private float currentValue = 0.0f;
        private float minValue = 0;
        private float maxValue = 0;
        private float step = 0;
        private int digits = 2;

        /// <summary>
        /// Set when the button goes down inside HitArea and kept while it stays down, so a drag
        /// keeps working after the pointer leaves the bar.
        /// </summary>
        private bool wasMouseDown = false;
        /// <summary>
        /// Direction of the last step; switching direction restarts the repeat timing.
        /// </summary>
        private bool isLeft;
        /// <summary>
        /// Counts step calls in the current hold; 0 means NoStepInput marked the key released.
        /// </summary>
        private int downCount = 0;

        /// <summary>
        /// Calls to wait after the first step before repeating begins; after that, one step every
        /// framesPerConstantStep calls.
        /// </summary>
        const int framesPerConstant = 20;
        const int framesPerConstantStep = 3;

        public float CurrentValue
        {
            get 
            { 
                return this.currentValue;
            }

            set
            {
                this.currentValue = RoundAndSnapValue(value);
            } 
        }

        public float CurrentRatio
        {
            get
            {
                // Example: range 0 to 10 with value 2.5 gives 0.25.
                return (this.currentValue - this.minValue) / (this.maxValue - this.minValue);
            }
        }

        public Vector2 Position
        {
            get { return this.position; }
        }

        public SliderBox(Vector2 position, float width, float height, SliderRatioCallback callback, float startValue, float minValue, float maxValue, float step, int digits)
        {
            this.position = position;
            this.SliderWidth = width;
            this.height = (int)height;
            this.callback = callback;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.step = step;
            this.digits = digits;

            HitAreaOnSliderWidth(0);
            
            this.currentValue = RoundAndSnapValue(startValue);
        }

        public void SetPosition(Vector2 position)
        {
            // Moves only position; HitArea keeps its old place until HitAreaOnSliderWidth runs
            // again.
            this.position = position;
        }

        public void HitAreaOnSliderWidth(int buffer)
        {
            this.HitArea = new Rectangle((int)position.X, (int)position.Y, (int)SliderWidth, (int)this.height);
            this.HitArea.X -= buffer;
            this.HitArea.Y -= buffer;
            this.HitArea.Width += 2*buffer;
            this.HitArea.Height += 2*buffer;
        }


        /// <summary>
        /// Called once per frame while left is held. From a release, call 1 steps, calls 2 to 20
        /// return false, then calls 21, 24, 27 and so on step. A direction change sets the count to
        /// 1 and steps at once.
        /// </summary>
        public bool InputStepLeft()
        {
            if (this.isLeft == false)
            {
                this.downCount = 1;
            }
            else if (this.isLeft == true)
            {
                if (this.downCount == 0)
                {
                    this.downCount++;
                }
                else if (this.downCount > 0 && this.downCount < framesPerConstant)
                {
                    this.downCount++;
                    return false;
                }
                else if (this.downCount >= framesPerConstant)
                {
                    this.downCount++;
                    if (this.downCount % framesPerConstantStep != 0)
                    {
                        return false;
                    }
                }
            }

            this.isLeft = true;

            float newValue = RoundAndSnapValue(this.currentValue - this.step);


            // At a limit the clamp leaves the value unchanged, so no callback runs and false is
            // returned.
            if (newValue != this.currentValue)
            {
                this.currentValue = newValue;

                if (callback != null)
                {
                    callback(this.currentValue);
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Mirror of InputStepLeft, sharing downCount and isLeft.
        /// </summary>
        public bool InputStepRight()
        {
            if (this.isLeft)
            {
                this.downCount = 1;
            }
            else if (this.isLeft == false)
            {
                if (this.downCount == 0)
                {
                    this.downCount++;
                }
                else if (this.downCount > 0 && this.downCount < framesPerConstant)
                {
                    this.downCount++;
                    return false;
                }
                else if (this.downCount >= framesPerConstant)
                {
                    this.downCount++;
                    if (this.downCount % framesPerConstantStep != 0)
                    {
                        return false;
                    }
                }
            }

            this.isLeft = false;

            float newValue = RoundAndSnapValue(this.currentValue + this.step);
            
            if (newValue != this.currentValue)
            {
                this.currentValue = newValue;

                if (callback != null)
                {
                    callback(this.currentValue);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Must be called on frames without step input, or the next press counts as part of the old
        /// hold and waits for the repeat timing.
        /// </summary>
        public void NoStepInput()
        {
            this.downCount = 0;
        }

        public void MouseInput(Vector2 mousePosition, bool mouseClicked, bool mouseDown)
        {
            bool contains = HitArea.Contains((int)mousePosition.X, (int)mousePosition.Y);

            // Example: Position.X 100, width 200, pointer X 150 gives 0.25, which for range 0 to
            // 10 becomes 2.5; a pointer past either end clamps to 0 or 1.
            float newRat = (mousePosition.X - this.Position.X) / this.SliderWidth;

            if (mouseDown)
            {
                if (contains)
                {
                    this.wasMouseDown = true;
                }
            }
            else
            {
                this.wasMouseDown = false; 
            }

            if(wasMouseDown)
            {
                float clamp = MathHelper.Clamp(newRat, 0, 1);
                float newValue = RoundAndSnapValue(clamp * (this.maxValue - this.minValue) + this.minValue);

                if (newValue != this.currentValue)
                {
                    this.currentValue = newValue;
                    if (callback != null)
                    {
                        callback(this.currentValue);
                    }
                }
            }                
        }

        public string GetStringRepresentation()
        {
            string format = string.Empty;
            // Only digits 0 to 4 have a format; any other value leaves format empty and the result
            // is an empty string.
            switch (digits)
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

            return string.Format(format, this.currentValue);
        }

        private float RoundAndSnapValue(float newValue)
        {
            newValue = MathHelper.Clamp(newValue, this.minValue, this.maxValue);


            // Math.Round works on double with midpoint-to-even rounding and throws for digits
            // outside 0 to 15; the value is not snapped to multiples of step.
            return (float)Math.Round(newValue, this.digits);
        }

        /// <summary>
        /// Turns a fraction of the range into a step size: 0.05 of 0 to 10 gives 0.5.
        /// </summary>
        public static float StepFromRange(float stepRatio, float minValue, float maxValue)
        {
            return (maxValue - minValue) * stepRatio;
        }
    }
}
