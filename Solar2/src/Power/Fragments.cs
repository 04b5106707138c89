/*
 * Configures a fragment particle system. The ContentManager goes straight to ParticleGPUSystem,
 * and the InitializeSettings override writes fixed values into the settings object.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class Fragments : ParticleGPUSystem
    {
        public Fragments(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/fragment";
            settings.MaxParticles = 2000;
            settings.Duration = 5.0f;
            // A randomness of 6 exceeds the base Duration of 5 itself.
            settings.DurationRandomness = 6.0f;
            settings.InputVelocityMultiplier = 0.2f;
            settings.MinVelocityX = -10.0f;
            settings.MaxVelocityX = 10.0f;
            settings.MinVelocityY = -10.0f;
            settings.MaxVelocityY = 10.0f;
            settings.EndVelocity = 0.8f;
            settings.MinRotateSpeed = -7.0f;
            settings.MaxRotateSpeed = 7.0f;
            settings.MinStartSize = 3.0f;
            settings.MaxStartSize = 12.0f;
            settings.MinEndSize = 3.0f;
            settings.MaxEndSize = 12.0f;
            // Unlike the other seven systems, which use Additive, NonPremultiplied blends by the
            // texture's straight alpha, so fragments can hide what lies behind them instead of
            // only brightening it.
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.NonPremultiplied;
        }
    }
}
