/*
 * Configures a spark particle system that reuses the ship spark texture. The constructor forwards
 * the ContentManager to the base class, and the InitializeSettings override sets every value.
 */
using Microsoft.Xna.Framework.Content;

namespace Power
{
    public class CutsceneSpark : ParticleGPUSystem
    {
        public CutsceneSpark(ContentManager content)
            : base(content)
        { }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/ship_spark";
            // At 14000, this is the largest particle cap among these eight systems.
            settings.MaxParticles = 14000;
            settings.Duration = 0.8f;
            settings.DurationRandomness = 0f;
            settings.InputVelocityMultiplier = 1f;
            settings.MinVelocityX = -14f;
            settings.MaxVelocityX = 14f;
            settings.MinVelocityY = -14f;
            settings.MaxVelocityY = 14f;
            settings.EndVelocity = 0.7f;
            settings.MinRotateSpeed = 0f;
            settings.MaxRotateSpeed = 0f;
            settings.MinStartSize = 1f;
            settings.MaxStartSize = 6f;
            // End sizes of 0.1 to 0.5 sit below the 1 to 6 start sizes, so these sparks finish
            // smaller than they begin.
            settings.MinEndSize = 0.1f;
            settings.MaxEndSize = 0.5f;
            settings.BlendState = Microsoft.Xna.Framework.Graphics.BlendState.Additive;
        }
    }
}
