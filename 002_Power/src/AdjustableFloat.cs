/*
 * Holds a float that every write through Value clamps into a fixed range, keeps a default to
 * return to, and can be masked by an override. While the override is on, reads return the override
 * value but writes still change the hidden value, so turning the override off shows the latest
 * clamped value.
 */
using Microsoft.Xna.Framework;

using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	public class AdjustableFloat
	{
		private float value;
		private float defaultValue;
		private float minValue, maxValue;

		private float overrideValue;
		private bool isOverride = false;

		public float Value { 
			// The override value is returned as given and is not clamped.
			get { return this.isOverride ? overrideValue : this.value; }
			set { 
				this.value = value; 
				if (this.value < this.minValue) { this.value = this.minValue; }
				else if (this.value > this.maxValue) { this.value = this.maxValue; }
			}
		}

		public float DefaultValue { get { return defaultValue; } }
		public float MinValue { get { return minValue; } }
		public float MaxValue { get { return maxValue; } }
		public AdjustableFloat(float defaultValue, float minValue, float maxValue) { this.defaultValue = defaultValue; this.minValue = minValue; this.maxValue = maxValue; value = defaultValue; }

		public void SetDefault() { this.value = defaultValue; }
		public void SetOverride(bool overrideOn, float value) { this.overrideValue = value; SetOverride(overrideOn); }
		public void SetOverride(bool overrideOn) { this.isOverride = overrideOn; }
		public bool IsDefault() { return this.value == this.defaultValue; }
		public bool IsOverride() { return this.isOverride; }
	}
}
