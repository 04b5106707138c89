/*
 * Tweens a float over a set time. Setting Value records the current value as the start and
 * restarts the clock. Update advances the clock and asks the ease function for the value in
 * between, then snaps to the target once the time has passed. The ease can be swapped during a
 * tween.
 */
using Microsoft.Xna.Framework;

namespace Power
{
	public class EasedFloat
	{
		float internalValue = 0f, targetValue = 0f, startValue = 0f;
		EaseFunction ease = Ease.linear;
		bool isTransitioning = false;
		
		float currentTime = 0f, transitionTime;

		public float Value 
		{
			get 
			{
				return internalValue; 
			}
			set {
				// The tween starts from the current eased value rather than the old target, so
				// retargeting during a tween continues without a jump.
				this.startValue = internalValue;
				targetValue = value;
				currentTime = 0f;
				isTransitioning = true;
			}
		}
		
		public float AbsoluteValue 
		{
			get { return this.targetValue; }
			set { internalValue = value; targetValue = value; if (isTransitioning) { isTransitioning = false; } }
		}
		
		public float TransitionTime {
			get{ return this.transitionTime; }
			set {
				if (isTransitioning && this.transitionTime > 0)
				{
					currentTime = (value * currentTime) / this.transitionTime;
				}
				
				this.transitionTime = value;
			}
		}

		public EaseFunction EaseFunction {
			get{ return ease; } 
			set{ ease = value; }
		}

		public EasedFloat (float transitionTime) { this.transitionTime = transitionTime; this.ease = Ease.linear; }
		
		public EasedFloat (float transitionTime, EaseFunction ease) { this.transitionTime = transitionTime; this.ease = ease; }
		
		public void Update (float elapsed)
		{			
			if (isTransitioning)
			{
				currentTime += elapsed;
				
				// The test is strict, so a clock exactly at the end still goes through the ease.
				// The exact target is assigned on the next Update that passes the end.
				if (currentTime > transitionTime)
				{
					isTransitioning = false;
					internalValue = targetValue;
				}
				else {
					internalValue = ease(currentTime, startValue, targetValue - startValue, transitionTime);
				}
			}
		}
	}
}
