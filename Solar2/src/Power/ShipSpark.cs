/*
 * Configures a ship spark particle system that shares its texture with CutsceneSpark. The
 * constructor forwards the ContentManager, and InitializeSettings writes fixed values.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class ShipSpark : ParticleGPUSystem
    {
        public ShipSpark(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_spark";
            settings.MaxParticles = 1000;
            settings.Duration = 1.5f;
            settings.DurationRandomness = 2f;
            settings.InputVelocityMultiplier = 0.4f;
            // Velocity bounds of -40 to 40 are the widest of these eight systems, while
            // EndVelocity here is 0.
            settings.MinVelocityX = -40f;
            settings.MaxVelocityX = 40f;
            settings.MinVelocityY = -40f;
            settings.MaxVelocityY = 40f;
            settings.EndVelocity = 0f;
            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;
            // Start and end sizes share the same 1 to 5 bounds.
            settings.MinStartSize = 1f;
            settings.MaxStartSize = 5f;
            settings.MinEndSize = 1f;
            settings.MaxEndSize = 5f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
