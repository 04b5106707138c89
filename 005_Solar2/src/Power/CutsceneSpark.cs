/*
 * Configures an additively blended particle system with the largest budget among these settings,
 * 14000 particles, using the Particles/ship_spark texture. The constructor forwards the content
 * manager, and InitializeSettings writes all values into the given settings.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Power
{
    public class CutsceneSpark : ParticleGPUSystem
    {
        public CutsceneSpark(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_spark";

            settings.MaxParticles = 14000;

            settings.Duration = 0.8f;
            // There is no duration randomness and no rotation range. Because the largest end size,
            // 0.5, is below the smallest start size, 1, every spark ends smaller than it started.
            settings.DurationRandomness = 0f;
            settings.InputVelocityMultiplier = 1f;

            settings.MinVelocityX = -14f;
            settings.MaxVelocityX = 14f;

            settings.MinVelocityY = -14f;
            settings.MaxVelocityY = 14f;

            settings.EndVelocity = 0.7f;

            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;

            settings.MinStartSize = 1;
            settings.MaxStartSize = 6;

            settings.MinEndSize = .1f;
            settings.MaxEndSize = .5f; 

            settings.BlendState = BlendState.Additive;
        }
    }
}
