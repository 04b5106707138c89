/*
 * Eases a float toward a target by a fixed fraction of the remaining gap on each Update, with an
 * optional cap on the gap used per step. The elapsed argument is unused, so speed depends on how
 * often Update runs.
 */
using Microsoft.Xna.Framework;

namespace Power
{
	public class DynamicEasedFloat
	{
		private float value = 0, targetValue = 0;
		private float easeFactor;
		private float maxChange; // The maximum amount of change between updates. 

		public float Value { get { return value; } set { targetValue = value; } }

		public float AbsoluteValue
		{
			get { return targetValue; }
			set { this.value = value; targetValue = value; }
		}

		public DynamicEasedFloat(float easeFactor) { this.easeFactor = easeFactor; }
		public DynamicEasedFloat(float easeFactor, float maxChange) { this.easeFactor = easeFactor; this.maxChange = maxChange; }

		public void Update(float elapsed)
		{
			if (maxChange > 0f)
			{
				// Example: value 0, target 10, maxChange 4 and easeFactor 2 give a step of 4 / 2 =
				// 2.
				value += MathHelper.Clamp(targetValue - value, -maxChange, maxChange) / easeFactor;
			}
			else
			{
				value += (targetValue - value) / easeFactor;
			}
		}
	}
}
