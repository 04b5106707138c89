/*
 * Configures a ship smoke particle system. The constructor forwards the ContentManager to the base
 * class, and the InitializeSettings override fills the settings object with fixed values.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class ShipSmoke : ParticleGPUSystem
    {
        public ShipSmoke(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_smoke";
            settings.MaxParticles = 2000;
            settings.Duration = 1;
            settings.DurationRandomness = 1.5f;
            settings.InputVelocityMultiplier = 0.4f;
            settings.MinVelocityX = -20.0f;
            settings.MaxVelocityX = 20.0f;
            settings.MinVelocityY = -20.0f;
            settings.MaxVelocityY = 20.0f;
            settings.EndVelocity = 0.2f;
            settings.MinRotateSpeed = -1f;
            settings.MaxRotateSpeed = 1f;
            // Start size is fixed at 5 while end size spans 30 to 60, a growth of 6 to 12 times.
            // BodySmoke uses the same pattern with double these end sizes.
            settings.MinStartSize = 5.0f;
            settings.MaxStartSize = 5.0f;
            settings.MinEndSize = 30.0f;
            settings.MaxEndSize = 60.0f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
