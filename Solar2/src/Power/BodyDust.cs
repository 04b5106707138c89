/*
 * Configures a body dust GPU particle system. The constructor passes the ContentManager straight
 * to ParticleGPUSystem, and the InitializeSettings override writes every tuning value into the
 * supplied settings object, so the class stores nothing of its own.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class BodyDust : ParticleGPUSystem
    {
        public BodyDust(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/body_dust";
            settings.MaxParticles = 3000;
            settings.Duration = 0.6f;
            settings.DurationRandomness = 1f;
            settings.InputVelocityMultiplier = 0.8f;
            settings.MinVelocityX = -10.0f;
            settings.MaxVelocityX = 10.0f;
            settings.MinVelocityY = -10.0f;
            settings.MaxVelocityY = 10.0f;
            settings.EndVelocity = 0.1f;
            settings.MinRotateSpeed = -0.5f;
            settings.MaxRotateSpeed = 0.5f;
            settings.MinStartSize = 5.0f;
            settings.MaxStartSize = 40.0f;
            settings.MinEndSize = 5.0f;
            settings.MaxEndSize = 50.0f;
            // Additive blending adds each particle's colour to what is already drawn, so
            // overlapping dust brightens the scene rather than covering what lies beneath.
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
