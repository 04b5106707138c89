/*
 * Supplies fixed settings for a GPU particle system: up to 100 additive-blended particles drawn
 * with a blank texture, moving right at 20–30 with a vertical spread of ±20, and sized from 10 at
 * the start to 100–200 at the end.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	internal class ParticleGPUExample : ParticleGPUSystem
	{
		public ParticleGPUExample(ContentManager content) : base(content) { }

		protected override void InitializeSettings(ParticleGPUSettings settings)
		{
			settings.TextureName = "PowerAssets/blankTexture";
			settings.MaxParticles = 100;
			settings.Duration = 2f;
			settings.DurationRandomness = 1f;
			settings.MinVelocityX = 20f;
			settings.MaxVelocityX = 30f;
			settings.MinVelocityY = -20f;
			settings.MaxVelocityY = 20f;
			settings.EndVelocity = 0f;
			settings.MinRotateSpeed = -1f;
			settings.MaxRotateSpeed = 1f;
			settings.MinStartSize = 10f;
			settings.MaxStartSize = 10f;
			settings.MinEndSize = 100f;
			settings.MaxEndSize = 200f;
			settings.BlendState = BlendState.Additive;
		}
	}
}
