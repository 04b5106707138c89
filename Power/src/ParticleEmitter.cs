using Microsoft.Xna.Framework;
using System;

namespace Power {
    /// <summary>
    /// A particle emitter is a device which sits at a single location
    /// in space, casting out particles as it goes.
    /// </summary>
    public class ParticleEmitter {
        #region Fields


        // Particle System we work with.
        private readonly ParticleGPUSystem particleSystem;

        /// <summary>
        /// Seconds between particles. For example, 20 per second gives 0.05.
        /// </summary>
        private readonly float timeBetweenParticles;
        private Vector2 previousPosition;
        /// <summary>
        /// Time not spent in the last Update, carried over so that the emission rate does not
        /// depend on the frame rate.
        /// </summary>
        private float timeLeftOver;

        #endregion

        #region Initialization


        /// <summary>
        /// Constructs a new particle emitter object.
        /// </summary>
        /// <param name="particleSystem">The system that will create the particles.</param>
        /// <param name="particlesPerSecond">The amount of particles to emit.</param>
        /// <param name="initialPosition">Where the emitter starts.</param>
        public ParticleEmitter(
            ParticleGPUSystem particleSystem,
            float particlesPerSecond, Vector2 initialPosition)
        {
            this.particleSystem = particleSystem;


            // particlesPerSecond must be above zero. At 0 the interval is infinite and nothing is
            // ever emitted.
            timeBetweenParticles = 1.0f / particlesPerSecond;
            previousPosition = initialPosition;
        }


        #endregion

        #region Update


        /// <summary>
        /// Updates the emitter, creating new particles as necessary.
        /// </summary>
        /// <param name="gameTime">The game time that has passed.</param>
        /// <param name="newPosition">Where to move the emitter to.</param>
        public void Update(GameTime gameTime, Vector2 newPosition)
        {
            if (gameTime == null)
                throw new ArgumentNullException("gameTime");


            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;


            // Only create particles if we have any time to update.
            if (dt > 0)
            {
                // Work out how much we need to move since the last update.
                Vector2 movement = (newPosition - previousPosition) / dt;


                // If we had any time left over that we didn't use during the
                // previous update, add that to the current elapsed time.
                float timeToSpend = timeLeftOver + dt;


                // Counter for looping over the time interval.
                float currentTime = -timeLeftOver;


                // Create particles as long as we have a big enough time interval.
                while (timeToSpend > timeBetweenParticles)
                {
                    currentTime += timeBetweenParticles;
                    timeToSpend -= timeBetweenParticles;


                    // Work out the optimal position for this particle. This will produce
                    // evenly spaced particles regardless of the object speed, particle
                    // creation frequency, or game update rate.
                    float mu = currentTime / dt;


                    // Example: with 0.02 s left over, dt 0.1 and an interval of 0.05, currentTime
                    // becomes 0.03 and then 0.08. That gives mu 0.3 and 0.8, and 0.02 s carries
                    // over.
                    Vector2 position = Vector2.Lerp(previousPosition, newPosition, mu);


                    // Every particle gets the emitter's own velocity in units per second, not a
                    // velocity of its own.
                    particleSystem.AddParticle(position, movement);                
                }


                // Store any time we didn't use, so it can be part of the next update.
                timeLeftOver = timeToSpend;
            }


            // Updated even when dt is 0, so movement made during a pause is not spread as
            // particles on the next update.
            previousPosition = newPosition;
        }


        #endregion
    }
 
}
