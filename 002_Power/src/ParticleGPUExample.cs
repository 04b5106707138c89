/*
 * Sample GPU particle system that only overrides the base hook supplying its settings: at most 100
 * particles with a Duration of 2, rightward velocity with vertical spread, and sizes starting at
 * 10 and ending between 100 and 200.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	class ParticleGPUExample : ParticleGPUSystem
	{
		public ParticleGPUExample(ContentManager content) : base(content)
		{
		}

		protected override void InitializeSettings(ParticleGPUSettings settings) 
		{
			settings.TextureName = "PowerAssets/blankTexture";
			settings.MaxParticles = 100;

			settings.Duration = 2;
			settings.DurationRandomness = 1;
      
      
			settings.MinVelocityX = 20;
			settings.MaxVelocityX = 30;

			settings.MinVelocityY = -20;
			settings.MaxVelocityY = 20;

			settings.EndVelocity = 0;

			settings.MinRotateSpeed = -1;
			settings.MaxRotateSpeed = 1;

			settings.MinStartSize = 10;
			settings.MaxStartSize = 10;

			settings.MinEndSize = 100;
			settings.MaxEndSize = 200;

			// Additive blending sums overlapping particles instead of layering them, replacing the
			// AlphaBlend default from the settings class.
			settings.BlendState = BlendState.Additive;
		}
	}
}
