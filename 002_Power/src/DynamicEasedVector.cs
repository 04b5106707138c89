/*
 * Eases a Vector2 toward a target on each Update, one axis at a time. Value sets only the target,
 * while AbsoluteValue moves the current value and the target together.
 */
using Microsoft.Xna.Framework;

namespace Power
{
	public class DynamicEasedVector
	{
		private Vector2 value = Vector2.Zero, targetValue = Vector2.Zero;
		private float easeFactor;
		private float maxChange; // The maximum amount of change between updates. 

		public Vector2 Value { get { return value; } set { targetValue = value; } }

		public Vector2 AbsoluteValue
		{
			get { return targetValue; }
			set { this.value = value; targetValue = value; }
		}

		public DynamicEasedVector(float easeFactor) { this.easeFactor = easeFactor; }
		public DynamicEasedVector(float easeFactor, float maxChange) { this.easeFactor = easeFactor; this.maxChange = maxChange; }

		public void Update(float elapsed)
		{
			if (maxChange > 0f)
			{
				// Each axis is clamped on its own, so a diagonal move can step up to maxChange /
				// easeFactor on X and on Y in the same Update.
				value.X += MathHelper.Clamp(targetValue.X - value.X, -maxChange, maxChange) / easeFactor;
				value.Y += MathHelper.Clamp(targetValue.Y - value.Y, -maxChange, maxChange) / easeFactor;
			}
			else
			{
				Funk.EasedFloat(ref this.value.X, targetValue.X, easeFactor);
				Funk.EasedFloat(ref this.value.Y, targetValue.Y, easeFactor);
			}
		}
	}
}
