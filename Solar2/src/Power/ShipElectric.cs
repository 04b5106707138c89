/*
 * Configures a ship electric particle system. The constructor forwards the ContentManager to the
 * base class, and InitializeSettings writes fixed values into the settings object.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class ShipElectric : ParticleGPUSystem
    {
        public ShipElectric(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_electrics";
            // The cap of 100 is the lowest of these eight systems.
            settings.MaxParticles = 100;
            settings.Duration = 1;
            settings.DurationRandomness = 0f;
            // The input multiplier and all four velocity bounds are zero, leaving rotation speed,
            // between -10 and 10, as the only nonzero motion setting apart from EndVelocity.
            settings.InputVelocityMultiplier = 0f;
            settings.MinVelocityX = 0.0f;
            settings.MaxVelocityX = 0.0f;
            settings.MinVelocityY = 0.0f;
            settings.MaxVelocityY = 0.0f;
            settings.EndVelocity = 0.1f;
            settings.MinRotateSpeed = -10f;
            settings.MaxRotateSpeed = 10f;
            settings.MinStartSize = 40f;
            settings.MaxStartSize = 70f;
            settings.MinEndSize = 40f;
            settings.MaxEndSize = 70f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
