/*
 * Spawns particles into a GPU particle system at a steady rate along the path an object moves.
 * Leftover time is carried between frames, so the spawn rate does not depend on frame length. Each
 * Update turns the move since the last call into a velocity and spreads the particles due this
 * frame along that segment.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	public class ParticleEmitter
	{
		ParticleGPUSystem particleSystem;
		float timeBetweenParticles;
		Vector2 previousPosition;
		float timeLeftOver;

		public ParticleEmitter(ParticleGPUSystem particleSystem, float particlesPerSecond, Vector2 initialPosition)
		{
			this.particleSystem = particleSystem;
			timeBetweenParticles = 1f / particlesPerSecond;
			previousPosition = initialPosition;
		}

		public void Update(GameTime gameTime, Vector2 newPosition)
		{
			if (gameTime == null)
			{
				throw new ArgumentNullException("gameTime");
			}

			float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;

			// A frame of zero length spawns nothing and avoids a division by zero, but still
			// records the new position.
			if (elapsedTime > 0)
			{
				Vector2 velocity = (newPosition - previousPosition) / elapsedTime;
				float newTimeLeftover = timeLeftOver + elapsedTime;
				float storedPassedTime = -timeLeftOver;

				while (newTimeLeftover > timeBetweenParticles)
				{
					storedPassedTime += timeBetweenParticles;
					newTimeLeftover -= timeBetweenParticles;

					// alpha places each particle along the move. With 0.01 s left over, 0.05 s
					// between particles and a 0.1 s frame, particles land at alpha 0.4 and 0.9,
					// and 0.01 s carries over.
					float alpha = storedPassedTime / elapsedTime;
					Vector2 position = Vector2.Lerp(previousPosition, newPosition, alpha);
					particleSystem.AddParticle(position, velocity);
				}
				timeLeftOver = newTimeLeftover;
			}
			previousPosition = newPosition;
		}
	}
}
