/*
 * Every field has a default except TextureName, which stays null until a subclass sets it. Random
 * ranges are given as Min/Max pairs, and equal pairs such as the start sizes give a fixed value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	/// <summary>
	/// Settings class controls the appearance and animation of a particle system.
	/// </summary>
	public class ParticleGPUSettings
	{
		public int MaxParticles = 100;

		public string TextureName;

		public float Duration = 1f;
		public float DurationRandomness = 0;

		public float InputVelocityMultiplier = 1;

		public float MinVelocityX = 0;
		public float MaxVelocityX = 0;
		
		public float MinVelocityY = 0;
		public float MaxVelocityY = 0;

		public Vector2 Force = Vector2.Zero;

		public float EndVelocity = 1f;

		public float MinRotateSpeed = 0;
		public float MaxRotateSpeed = 0;

		public float MinStartSize = 100;
		public float MaxStartSize = 100;

		public float MinEndSize = 100;
		public float MaxEndSize = 100;

		public BlendState BlendState = BlendState.AlphaBlend;
	}
}
