/*
 * Holds small value wrappers that a game loop updates each frame. AdjustableFloat and
 * AdjustableInteger keep a value clamped to a range set at construction, with a stored default to
 * reset to, and the float version can show a separate unclamped override instead.
 * DynamicEasedFloat and DynamicEasedVector chase a target by a part of the remaining distance on
 * each Update. EasedColor, EasedFloat and EasedVector run a timed transition through an
 * EaseFunction, from the value shown at the moment of retargeting to the new target. In each eased
 * type, writing Value sets the target and reading it gives the current value, and nothing moves
 * until Update is called.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    //Used for Developer tools
    public class AdjustableFloat
    {
        //What the get value should return given the state of the class
        public float Value
        {
            // While the override is on, overrideValue is returned as it is, and the clamped value
            // stays stored underneath, so turning the override off brings that value back
            // unchanged.
            get
            {
                if (isOverride) return overrideValue;
                return value;
            }

            set
            {
                this.value = value;

                // Clamps into [minValue, maxValue]. With a range of 0 to 10, assigning 12 stores
                // 10 and assigning -3 stores 0. The override value is not touched here.
                if (this.value < minValue) this.value = minValue;
                else if (this.value > maxValue) this.value = maxValue;
            }
        }

        public float DefaultValue { get { return defaultValue; } }
        public float MinValue { get { return minValue; } }
        public float MaxValue { get { return maxValue; } }

        //a variable the player can control for debugging purposes 
        private float value = 0;
        private float defaultValue = 0;
        private float minValue = 0;
        private float maxValue = 0;
        /// <summary>
        /// Set only through SetOverride and never checked against minValue or maxValue.
        /// </summary>
        private float overrideValue = 0;
        private bool isOverride = false;

        //Create a new stat that is able to be controlled by the debugger
        public AdjustableFloat(float defaultValue, float minValue, float maxValue)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            // The starting value is the default exactly as given, because clamping only happens in
            // the Value setter.
            this.value = defaultValue;
        }

        public void SetDefault()
        {
            value = defaultValue;
        }

        /// <summary>
        /// Stores the override value even when overrideOn is false, so a later SetOverride(true)
        /// shows it.
        /// </summary>
        public void SetOverride(bool overrideOn, float value)
        {
            overrideValue = value;
            SetOverride(overrideOn);
        }

        public void SetOverride(bool overrideOn)
        {
            isOverride = overrideOn;
        }

        /// <summary>
        /// Checks the stored value, not overrideValue, so this can be true while an override is
        /// showing a different number.
        /// </summary>
        public bool IsDefault()
        {
            return value == defaultValue;
        }

        public bool IsOverride()
        {
            return isOverride;
        }
    }

    //Used for Developer tools
    public class AdjustableInteger
    {
        //What the get value should return given the state of the class
        public int Value
        {
            get
            {
                return value;
            }

            set
            {
                this.value = value;

                // Same clamping as the float version: with a range of 1 to 5, assigning 9 stores
                // 5.
                if (this.value < minValue) this.value = minValue;
                else if (this.value > maxValue) this.value = maxValue;
            }
        }

        public int DefaultValue { get { return defaultValue; } }
        public int MinValue { get { return minValue; } }
        public int MaxValue { get { return maxValue; } }

        //a variable the player can control for debugging purposes 
        private int value = 0;
        private int defaultValue = 0;
        private int minValue = 0;
        private int maxValue = 0;

        //Create a new stat that is able to be controlled by the debugger
        public AdjustableInteger(int defaultValue, int minValue, int maxValue)
        {
            this.defaultValue = defaultValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.value = defaultValue;
        }

        public void SetDefault()
        {
            // Writes the field directly and so skips the clamp in the Value setter.
            value = defaultValue;
        }

        public bool IsDefault()
        {
            return value == defaultValue;
        }
    }



    //Use to gradually ease towards target value. Useful for values changing instead of jumping.
    public class DynamicEasedFloat
    {
        //Used by calling code to get/set value
        public float Value
        {
            get
            {
                return value;
            }
            set
            {
                // Only the target moves here, and the readable value catches up over later Update
                // calls. Use AbsoluteValue to jump instead.
                targetValue = value;
            }
        }

        public float AbsoluteValue
        {
            // Reading returns the target, not the current value. Writing sets both, which ends any
            // easing in progress.
            get { return targetValue; }
            set
            {
                this.value = value;
                targetValue = value;
            }
        }

        //How fast Value travels towards TargetValue
        public float EaseFactor
        {
            get { return easeFactor; }
            set { easeFactor = value; }
        }

        //Used internally
        private float value = 0;
        private float targetValue = 0;

        //How quickly the value approaches targetvalue overtime. Higher is slower.
        //2 covers 50% of the remaining distance each update until its reached and is about right
        private float easeFactor = 0;

        /// <summary>
        /// Zero or less means no limit. A positive value caps movement per second, because Update
        /// multiplies it by elapsed.
        /// </summary>
        private float maxChange = 0;

        public DynamicEasedFloat(float easeFactor)
        {
            this.easeFactor = easeFactor;
        }

        public DynamicEasedFloat(float easeFactor, float maxChange)
        {
            this.easeFactor = easeFactor;
            this.maxChange = maxChange;
        }

        //Call in update
        public void Update(float elapsed)
        {
            // Caps the step time at 0.05 seconds, so after a long frame the value moves no further
            // than it would in a 0.05 second step.
            if (elapsed > 0.05f) elapsed = 0.05f;
            if (maxChange > 0)
            {
                // The step is the remaining distance times the factor returned by Funk.FIDividor,
                // then clamped to plus or minus maxChange*elapsed. With maxChange 10 and elapsed
                // 0.02, no single update moves more than 0.2.
                value += MathHelper.Clamp((targetValue - value) * Funk.FIDividor(easeFactor, elapsed, 60f), -maxChange * elapsed, maxChange * elapsed);

            }
            else
            {
                value += (targetValue - value) * Funk.FIDividor(easeFactor, elapsed, 60f);
            }


        }
    }

    /// <summary>
    /// Vector form of the chasing value. Its Update takes elapsed but does not use it, so each call
    /// moves by the same rule whatever the frame time.
    /// </summary>
    public class DynamicEasedVector
    {
        //Used by calling code to get/set value
        public Vector2 Value
        {
            get
            {
                return value;
            }
            set
            {
                targetValue = value;
            }
        }

        public Vector2 AbsoluteValue
        {
            // As in DynamicEasedFloat, reading gives the target and writing snaps both the current
            // value and the target.
            get { return targetValue; }
            set
            {
                this.value = value;
                targetValue = value;
            }
        }

        //Used internally
        private Vector2 value = Vector2.Zero;
        private Vector2 targetValue = Vector2.Zero;

        //How quickly the value approaches targetvalue overtime. Higher is slower.
        //2 covers 50% of the remaining distance each update until its reached and is about right
        private float easeFactor = 0;

        /// <summary>
        /// When positive, limits each axis's remaining distance before the division by easeFactor.
        /// Unlike the float version, it is not scaled by time.
        /// </summary>
        private float maxChange = 0;


        public DynamicEasedVector(float easeFactor)
        {
            this.easeFactor = easeFactor;
        }

        public DynamicEasedVector(float easeFactor, float maxChange)
        {
            this.easeFactor = easeFactor;
            this.maxChange = maxChange;
        }

        //Call in update
        public void Update(float elapsed)
        {
            if (maxChange > 0)
            {
                // Each axis moves by its clamped distance divided by easeFactor. A distance of 30
                // with maxChange 10 and easeFactor 2 gives a step of 5.
                value.X += (MathHelper.Clamp(targetValue.X - value.X, -maxChange, maxChange) / easeFactor);
                value.Y += (MathHelper.Clamp(targetValue.Y - value.Y, -maxChange, maxChange) / easeFactor);

            }
            else
            {
                // The components of value are passed by ref so that Funk.EasedFloat can update
                // them in place.
                Funk.EasedFloat(ref value.X, targetValue.X, easeFactor);
                Funk.EasedFloat(ref value.Y, targetValue.Y, easeFactor);
            }
        }
    }



    /// <summary>
    /// Timed transition of a Color, in which the eased amount drives Color.Lerp between the start
    /// and target colors.
    /// </summary>
    public class EasedColor
    {

        private EaseFunction ease;
        //Used by calling code to get/set value
        public Color Value
        {
            get
            {
                return internalValue;
            }
            set
            {
                // Starting from the color currently shown, rather than the old target, lets a
                // retarget during a transition carry on without a jump. currentTime restarts at
                // zero, so the new transition lasts the full transitionTime.
                startValue = internalValue;
                targetValue = value;
                currentTime = 0;
                isTransitioning = true;
            }
        }

        //Internally used floats
        private Color internalValue = Color.White;
        private Color targetValue = Color.White;
        private Color startValue = Color.White;
        private bool isTransitioning = false;
        private float currentTime = 0;
        private float transitionTime = 0;



        public Color AbsoluteValue
        {
            // Reading returns the target. Writing jumps straight to the color and cancels any
            // running transition.
            get { return targetValue; }
            set
            {
                internalValue = value;
                targetValue = value;

                if (isTransitioning) isTransitioning = false;
            }
        }


        public float TransitionTime
        {
            get { return transitionTime; }
            set
            {
                //keep the interpolation the same even though the transition time has changed
                if (isTransitioning && transitionTime > 0)
                {
                    // Rescales the time already spent so the progress stays the same. Halfway
                    // through a 2 second transition (currentTime 1), setting 4 makes currentTime
                    // 2. The transitionTime > 0 check keeps this from dividing by zero.
                    currentTime = value * currentTime / transitionTime;
                }
                transitionTime = value;
            }
        }



        public EasedColor(float transitionTime)
        {
            this.transitionTime = transitionTime;
            // Falls back to Ease.linear when no EaseFunction is given.
            ease = new EaseFunction(Ease.linear);
        }
        public EasedColor(float transitionTime, EaseFunction ease)
        {
            this.transitionTime = transitionTime;
            this.ease = ease;
        }



        public void Update(float elapsed)
        {
            if (isTransitioning)
            {
                currentTime += elapsed;

                // The test is strictly greater, so the snap to targetValue happens on the first
                // update past transitionTime. Until then the color comes from Lerp.
                if (currentTime > transitionTime)
                {
                    isTransitioning = false;
                    internalValue = targetValue;
                }
                else
                {
                    // The ease is called with start 0 and change 1, and its result serves as the
                    // Lerp amount between startValue and targetValue.
                    internalValue = Color.Lerp(startValue, targetValue, ease(currentTime, 0, 1, transitionTime));
                }
            }
        }
    }

    public class EasedFloat
    {

        private EaseFunction ease;

        //Used by calling code to get/set value
        public float Value
        {
            get
            {
                return internalValue;
            }
            set
            {
                // Same retargeting as in EasedColor: the transition restarts from the current
                // value and takes the full transitionTime again.
                startValue = internalValue;
                targetValue = value;
                currentTime = 0;
                isTransitioning = true;
            }
        }

        //Internally used floats
        private float internalValue = 0;
        private float targetValue = 0;
        private float startValue = 0;
        private bool isTransitioning = false;
        private float currentTime = 0;
        private float transitionTime = 0;



        public float AbsoluteValue
        {
            get { return targetValue; }
            set
            {
                internalValue = value;
                targetValue = value;

                // Cancels any running transition so that Update cannot overwrite the jumped-to
                // value.
                if (isTransitioning) isTransitioning = false;
            }
        }


        public float TransitionTime
        {
            get { return transitionTime; }
            set
            {
                //keep the interpolation the same even though the transition time has changed
                if (isTransitioning && transitionTime > 0)
                {
                    currentTime = value * currentTime / transitionTime;
                }
                transitionTime = value;
            }
        }

        public bool IsTransitioning { get { return isTransitioning; } }
        public EaseFunction EaseFunction { get { return ease; } set { ease = value; } }



        public EasedFloat(float transitionTime)
        {
            this.transitionTime = transitionTime;
            ease = new EaseFunction(Ease.linear);
        }
        public EasedFloat(float transitionTime, EaseFunction ease)
        {
            this.transitionTime = transitionTime;
            this.ease = ease;
        }



        public void Update(float elapsed)
        {
            if (isTransitioning)
            {
                currentTime += elapsed;

                if (currentTime > transitionTime)
                {
                    isTransitioning = false;
                    internalValue = targetValue;
                }
                else
                {
                    // Unlike EasedColor, the ease receives the real start and change (targetValue
                    // - startValue). Start 2 with target 10 passes 2 and 8.
                    internalValue = ease(currentTime, startValue, targetValue - startValue, transitionTime);
                }
            }
        }
    }

    /// <summary>
    /// Per-axis version of EasedFloat, with one shared clock and transition length for X and Y.
    /// </summary>
    public class EasedVector
    {

        private EaseFunction ease;
        //Used by calling code to get/set value
        public Vector2 Value
        {
            get
            {
                return internalValue;
            }
            set
            {
                startValue = internalValue;
                targetValue = value;
                currentTime = 0;
                isTransitioning = true;
            }
        }

        //Internally used floats
        private Vector2 internalValue = Vector2.Zero;
        private Vector2 targetValue = Vector2.Zero;
        private Vector2 startValue = Vector2.Zero;
        private bool isTransitioning = false;
        private float currentTime = 0;
        private float transitionTime = 0;



        public Vector2 AbsoluteValue
        {
            get { return targetValue; }
            set
            {
                internalValue = value;
                targetValue = value;

                if (isTransitioning) isTransitioning = false;
            }
        }


        public float TransitionTime
        {
            get { return transitionTime; }
            set
            {
                //keep the interpolation the same even though the transition time has changed
                if (isTransitioning && transitionTime > 0)
                {
                    currentTime = value * currentTime / transitionTime;
                }
                transitionTime = value;
            }
        }



        public EasedVector(float transitionTime)
        {
            this.transitionTime = transitionTime;
            ease = new EaseFunction(Ease.linear);
        }
        public EasedVector(float transitionTime, EaseFunction ease)
        {
            this.transitionTime = transitionTime;
            this.ease = ease;
        }



        public void Update(float elapsed)
        {
            if (isTransitioning)
            {
                currentTime += elapsed;

                if (currentTime > transitionTime)
                {
                    isTransitioning = false;
                    internalValue = targetValue;
                }
                else
                {
                    // Both axes use the same currentTime and transitionTime, so X and Y finish
                    // together.
                    internalValue.X = ease(currentTime, startValue.X, targetValue.X - startValue.X, transitionTime);
                    internalValue.Y = ease(currentTime, startValue.Y, targetValue.Y - startValue.Y, transitionTime);
                }
            }
        }
    }
}
