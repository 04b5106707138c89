/*
 * Configures a particle system with up to 2000 particles that uses the Particles/fragment texture
 * and non-premultiplied blending, unlike the additive systems beside it. The constructor forwards
 * the content manager, and InitializeSettings sets every value on the given settings.
 */
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace Power
{
    public class Fragments : ParticleGPUSystem
    {
        public Fragments(ContentManager content)
            : base(content)
        {
        }

        protected override void InitializeSettings(ParticleGPUSettings settings)
        {
            settings.TextureName = "Particles/fragment";

            settings.MaxParticles = 2000;

            settings.Duration = 5f;
            settings.DurationRandomness = 6f;
            settings.InputVelocityMultiplier = 0.2f;

            settings.MinVelocityX = -10;
            settings.MaxVelocityX = 10;

            settings.MinVelocityY = -10;
            settings.MaxVelocityY = 10;

            settings.EndVelocity = 0.8f;

            // The rotate speed range of ±7 is the widest of these systems, and start and end sizes
            // share the same 3 to 12 range.
            settings.MinRotateSpeed = -7f;
            settings.MaxRotateSpeed = 7f;

            settings.MinStartSize = 3;
            settings.MaxStartSize = 12;

            settings.MinEndSize = 3;
            settings.MaxEndSize = 12;

            settings.BlendState = BlendState.NonPremultiplied;
        }
    }
}
