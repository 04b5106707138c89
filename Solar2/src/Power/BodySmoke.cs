/*
 * Configures a smoke-style GPU particle system. The constructor forwards the ContentManager to
 * ParticleGPUSystem, and the InitializeSettings override fills the settings object with fixed
 * values.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class BodySmoke : ParticleGPUSystem
    {
        public BodySmoke(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/explosion_particle";
            settings.MaxParticles = 2000;
            settings.Duration = 1;
            settings.DurationRandomness = 1f;
            settings.InputVelocityMultiplier = 0.4f;
            settings.MinVelocityX = -30.0f;
            settings.MaxVelocityX = 30.0f;
            settings.MinVelocityY = -30.0f;
            settings.MaxVelocityY = 30.0f;
            settings.EndVelocity = 0f;
            settings.MinRotateSpeed = -1f;
            settings.MaxRotateSpeed = 1f;
            // Start size is exactly 5 while the end size bounds are 60 to 120, so a particle's end
            // size is 12 to 24 times its start size.
            settings.MinStartSize = 5.0f;
            settings.MaxStartSize = 5.0f;
            settings.MinEndSize = 60.0f;
            settings.MaxEndSize = 120.0f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
