/*
 * Tweens a Color from its current value to a new target over a set time. Setting Value records the
 * current colour as the start and restarts the clock. Update advances the clock and blends start
 * and target through the ease function. AbsoluteValue skips the tween.
 */
using Microsoft.Xna.Framework;

namespace Power
{
	public class EasedColor
	{
		Color internalValue = Color.White, targetValue = Color.White, startValue = Color.White;
		EaseFunction ease = Ease.linear;
		bool isTransitioning = false;

		float currentTime = 0f, transitionTime;


		public Color Value 
		{
			get 
			{
				return internalValue; 
			}
			set {
				this.startValue = internalValue;
				targetValue = value;
				currentTime = 0f;
				isTransitioning = true;
			}
		}

		public Color AbsoluteValue 
		{
			get { return this.targetValue; }
			set { internalValue = value; targetValue = value; if (isTransitioning) { isTransitioning = false; } }
		}

		public float TransitionTime {
			get{ return this.transitionTime; }
			set {
				if (isTransitioning && this.transitionTime > 0)
				{
					// Rescales the elapsed time so the same fraction of the tween stays done: 0.5
					// s into a 1 s tween becomes 1 s into a 2 s tween.
					currentTime = (value * currentTime) / this.transitionTime;
				}

				this.transitionTime = value;
			}
		}

		public EasedColor (float transitionTime) { this.transitionTime = transitionTime; this.ease = Ease.linear; }
		
		public EasedColor (float transitionTime, EaseFunction ease) { this.transitionTime = transitionTime; this.ease = ease; }

		public void Update (float elapsed)
		{
			if (isTransitioning)
			{
				currentTime += elapsed;
				
				if (currentTime > transitionTime)
				{
					isTransitioning = false;
					internalValue = targetValue;
				}
				else {
					// The ease is called with a start of 0 and a change of 1, and Lerp applies its
					// result to the two colours.
					internalValue = Color.Lerp(startValue, targetValue, ease(currentTime, 0f, 1f, transitionTime));
				}
			}
		}
	}
}
