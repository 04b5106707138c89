/*
 * Configures a ship exhaust particle system drawn with the ai_bullet texture. The ContentManager
 * passes to ParticleGPUSystem, and InitializeSettings writes fixed values.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class ShipExhaust : ParticleGPUSystem
    {
        public ShipExhaust(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ai_bullet";
            settings.MaxParticles = 6000;
            settings.DurationRandomness = 0f;
            // An input multiplier of 2 is the highest here; the other seven systems use values
            // from 0 to 1.
            settings.InputVelocityMultiplier = 2f;
            settings.Duration = 0.2f;
            // All four size bounds are 3, so start and end sizes match and no size value can vary.
            settings.MinStartSize = 3f;
            settings.MaxStartSize = 3f;
            settings.MinEndSize = 3f;
            settings.MaxEndSize = 3f;
            settings.MinVelocityX = -16f;
            settings.MaxVelocityX = 16f;
            settings.MinVelocityY = -16f;
            settings.MaxVelocityY = 16f;
            settings.EndVelocity = 1f;
            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
