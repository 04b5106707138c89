/*
 * Vector2 form of the timed tween. X and Y share one clock and one ease function, and each axis
 * uses its own start and change. Changing TransitionTime keeps the same fraction of progress, and
 * AbsoluteValue cancels any running tween.
 */
using Microsoft.Xna.Framework;

namespace Power
{
	public class EasedVector
	{
		Vector2 internalValue = Vector2.Zero, targetValue = Vector2.Zero, startValue = Vector2.Zero;
		EaseFunction ease = Ease.linear;
		bool isTransitioning = false;

		float currentTime = 0f, transitionTime;


		public Vector2 Value 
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

		public Vector2 AbsoluteValue 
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

		public EasedVector (float transitionTime) { this.transitionTime = transitionTime; this.ease = Ease.linear; }
		
		public EasedVector (float transitionTime, EaseFunction ease) { this.transitionTime = transitionTime; this.ease = ease; }

		public void Update (float elapsed)
		{
			if (isTransitioning)
			{
				currentTime += elapsed;
				
				// With a transition time of 0 or less, the first Update with positive elapsed
				// snaps straight to the target.
				if (currentTime > transitionTime)
				{
					isTransitioning = false;
					internalValue = targetValue;
				}
				else {
					// With an ease that returns start + change * t / d, a start of (0,0), a target
					// of (10,20) and 0.5 s into a 1 s tween give (5,10).
					internalValue.X = ease(currentTime, startValue.X, targetValue.X - startValue.X, transitionTime);
					internalValue.Y = ease(currentTime, startValue.Y, targetValue.Y - startValue.Y, transitionTime);
				}
			}
		}
	}
}
