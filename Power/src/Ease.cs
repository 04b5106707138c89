using System;

namespace Power
{
	/// <summary>
	/// Penner easing equations, each an EaseFunction: t is the current time, b the start value,
	/// c the change and d the total time; t = 0 gives b and t = d gives b + c.
	/// </summary>
	public static class Ease
	{
		public static float linear(float t, float b, float c, float d)
		{
			return c * t / d + b;
		}

		public static float quadEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t + b;
		}

		public static float quadEaseOut(float t, float b, float c, float d)
		{
			t /= d;
			return -c * t * (t - 2) + b;
		}

		public static float quadEaseInOut(float t, float b, float c, float d)
		{
			t /= d / 2;
			if (t < 1)
				return c / 2 * t * t + b;
			t--;
			return -c / 2 * (t * (t - 2) - 1) + b;
		}

		public static float cubicEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * t + b;
		}

		public static float cubicEaseOut(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return c * (t * t * t + 1) + b;
		}

		public static float quartEaseOut(float t, float b, float c, float d)
		{
			t = t / d - 1;
			return -c * (t * t * t * t - 1) + b;
		}

		public static float quartEaseInOut(float t, float b, float c, float d)
		{
			t /= d / 2;
			if (t < 1)
				return c / 2 * t * t * t * t + b;
			t -= 2;
			return -c / 2 * (t * t * t * t - 2) + b;
		}

		public static float quintEaseIn(float t, float b, float c, float d)
		{
			t /= d;
			return c * t * t * t * t * t + b;
		}

		public static float sineEaseInOut(float t, float b, float c, float d)
		{
			return -c / 2 * ((float)Math.Cos(Math.PI * t / d) - 1) + b;
		}
	}
}
