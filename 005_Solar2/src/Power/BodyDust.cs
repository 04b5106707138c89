/*
 * Configures a particle system that loads the Particles/body_dust texture, allows up to 3000
 * particles and blends additively. The constructor only forwards the content manager to the base
 * class, and every tuning value is written into the settings object passed to the
 * InitializeSettings override.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Power
{
    public class BodyDust : ParticleGPUSystem
    {
        public BodyDust(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/body_dust";

            settings.MaxParticles = 3000;

            settings.Duration = 3f;
            settings.DurationRandomness = 2f;
            settings.InputVelocityMultiplier = 0.8f;

            settings.MinVelocityX = -10f;
            settings.MaxVelocityX = 10f;

            settings.MinVelocityY = -10f;
            settings.MaxVelocityY = 10f;

            settings.EndVelocity = 0.1f;

            settings.MinRotateSpeed = -.5f;
            settings.MaxRotateSpeed = .5f;

            settings.MinStartSize = 5;
            settings.MaxStartSize = 40;

            // The end size range of 5 to 50 is wider than the start size range of 5 to 40, so a
            // particle can finish larger than it began.
            settings.MinEndSize = 5;
            settings.MaxEndSize = 50;

            settings.BlendState = BlendState.Additive;
        }

       
    }
}
