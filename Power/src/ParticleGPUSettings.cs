using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power {
    /// <summary>
    /// Settings class describes all the tweakable knobs used
    /// to control the appearance of a particle system.
    /// </summary>
    public class ParticleGPUSettings {
        // Name of the texture used by the particle system.
        public string TextureName = null;


        // Maximum number of particles that can be displayed at one time.
        public int MaxParticles = 100;

        //The time in seconds particles will live for at the most
        public float Duration = 1f;

        //Maximum time variation in seconds.
        public float DurationRandomness = 0;
        
        
        // Controls how much initial velocity is choosen randomly by the Added method.
        public float InputVelocityMultiplier = 1f;


        // Range of values controlling the particle velocity in the X direction.
        // Velocities will be randomly chosen within this range.
        public float MinVelocityX = 0f;
        /// <summary>
        /// Both values default to 0, so no random X velocity is added.
        /// </summary>
        public float MaxVelocityX = 0f;
        
        // Range of values controlling the particle velocity in the Y direction.
        // Velocities will be randomly chosen within this range.
        public float MinVelocityY = 0f;
        /// <summary>
        /// Both values default to 0, so no random Y velocity is added.
        /// </summary>
        public float MaxVelocityY = 0f;

        // Acceleration to apply to particles over their lifetime
        // This is good for things like gravity
        public Vector2 Force = Vector2.Zero;

        // Param to control if the particles should move faster, the more longer they have been alive
        // (Basically they are acting as a rocket going up)
        public float EndVelocity = 1f;


        // Range of values controlling how fast the particles rotate.
        // Values are chosen at random from within this range.
        public float MinRotateSpeed = 0f;
        /// <summary>
        /// Both values default to 0, so particles do not spin.
        /// </summary>
        public float MaxRotateSpeed = 0f;

        // Range of values controlling how big particles are when first created.
        // Values are chosen at random from within this range.
        public float MinStartSize = 100f;
        /// <summary>
        /// Equal bounds give every particle the same start size.
        /// </summary>
        public float MaxStartSize = 100f;

        // Range of values controlling how big particles are when they finish rendering.
        // Values are chosen at random from within this range.
        public float MinEndSize = 100f;
        /// <summary>
        /// With the same defaults as the start size, particles keep a constant size of 100.
        /// </summary>
        public float MaxEndSize = 100f;

        // Blend state, controls how particles are composited onto the backbuffer.
        public BlendState BlendState = BlendState.AlphaBlend;
    }
}
