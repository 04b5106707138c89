/*
 * Configures an additively blended particle system with up to 2000 particles that uses the
 * Particles/explosion_particle texture. The constructor just hands the content manager to the base
 * class, and InitializeSettings fills the settings object it is given.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class BodySmoke : ParticleGPUSystem
    {
        public BodySmoke(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/explosion_particle";

            settings.MaxParticles = 2000;

            settings.Duration = 1f;
            settings.DurationRandomness = 1f;
            settings.InputVelocityMultiplier = 0.4f;

            settings.MinVelocityX = -30;
            settings.MaxVelocityX = 30;

            settings.MinVelocityY = -30;
            settings.MaxVelocityY = 30;

            settings.EndVelocity = 0;

            settings.MinRotateSpeed = -1f;
            settings.MaxRotateSpeed = 1f;

            // Start size is fixed at 5 while the end size range is 60 to 120, so the end size is
            // 12 to 24 times the start size.
            settings.MinStartSize = 5;
            settings.MaxStartSize = 5;

            settings.MinEndSize = 60;
            settings.MaxEndSize = 120;

            settings.BlendState = BlendState.Additive;
        }
    }
}
