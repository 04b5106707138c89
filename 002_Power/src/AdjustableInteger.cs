/*
 * Integer form of the clamped adjustable value with no override: writes through Value are clamped
 * to the range, and SetDefault restores the default.
 */
using Microsoft.Xna.Framework;

using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	public class AdjustableInteger
	{
		private int value;
		private int defaultValue;
		private int minValue, maxValue;

		public int Value { 
			get { return this.value; }
			set { 
				this.value = value; 
				if (this.value < this.minValue) { this.value = this.minValue; }
				else if (this.value > this.maxValue) { this.value = this.maxValue; }
			}
		}

		public int DefaultValue { get { return defaultValue; } }
		public int MinValue { get { return minValue; } }
		public int MaxValue { get { return maxValue; } }
		/// <summary>
		/// value is not assigned here, so it stays 0 until Value or SetDefault is called, and
		/// IsDefault is false right after construction unless the default is 0.
		/// </summary>
		public AdjustableInteger(int defaultValue, int minValue, int maxValue) { this.defaultValue = defaultValue; this.minValue = minValue; this.maxValue = maxValue; }

		public void SetDefault() { this.value = defaultValue; }
		public bool IsDefault() { return this.value == this.defaultValue; }
	}
}
