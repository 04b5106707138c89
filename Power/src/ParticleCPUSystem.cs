using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power {

    /// <summary>
    /// Draws and updates particles taken from a pool. The loops here rely on particles.Count and
    /// the indexer covering handed-out particles, and on ReturnItem lowering Count. Otherwise
    /// ClearAllParticles would never end.
    /// </summary>
    public class ParticleCPUSystem<P> : IDrawableObject where P : ParticleCPU, new() {

        public GenericPool<P> particles;

        private CreateParticle<P> createNewParticle;
        private bool createMoreParticles = false;

        /// <summary>
        /// Create a new particle system
        /// </summary>
        /// <param name="totalParticles">amount of particles to create at this moment</param>
        /// <param name="createMoreParticles">should the particle system make more particles if needed?</param>
        public ParticleCPUSystem(int totalParticles, bool createMoreParticles) {
            this.createMoreParticles = createMoreParticles;
            // The default factory relies on the new() constraint.
            createNewParticle = () => {
                return new P();
            };
            CreateParticles(totalParticles);
        }

        /// <summary>
        /// Create a new particle system with a custom particle constructator
        /// </summary>
        /// <param name="totalParticles">amount of particles to create at this moment</param>
        /// <param name="createMoreParticles">should the particle system make more particles if needed?</param>
        /// <param name="createNewParticle">the constructator to use to create a new particle</param>
        public ParticleCPUSystem(int totalParticles, bool createMoreParticles, CreateParticle<P> createNewParticle) {
            this.createMoreParticles = createMoreParticles;
            this.createNewParticle = createNewParticle;
            CreateParticles(totalParticles);
        }

        /// <summary>
        /// Given an amount of particles, the system will create them all and put them in a new pool.
        /// </summary>
        public void CreateParticles(int count) {
            // Replaces the whole pool. Particles handed out from the old pool are no longer
            // updated or drawn by this system. With a count of 0 and no growth, every request
            // returns null.
            P[] particles = new P[count];
            for(int i = 0; i < count; i++) particles[i] = createNewParticle();
            this.particles = new GenericPool<P>(particles);
        }

        #region Create new particles

        /// <summary>
        /// Creates a new particle with a random rotation, but you can customize particle properties
        /// </summary>
        /// <param name="anim">The animation that the particle should render</param>
        /// <param name="position">Starting position of the particle</param>
        /// <param name="velocity">Velocity (move) of the particle</param>
        /// <param name="rotationSpeed">Rotate speed, how fast the particle should rotate</param>
        /// <param name="time">How long this particle should live for</param>
        /// <param name="startAlpha">The start alpha value (fades from this alpha to the end alpha value)</param>
        /// <param name="endAlpha">The end alpha value (fades from start alpha to this alpha value)</param>
        /// <param name="startScale">Start scale of the particle, where 1 is the size of the texture, .5f is half etc. (scales from this scale to the end scale)</param>
        /// <param name="endScale">End scale of the particle, where 1 is the size of the texture, .5f is half etc. (scales from the start scale to this scale)</param>
        /// <param name="mirror">How the particle should be mirrored when drawn</param>
        public void NewSimpleParticle(Anim anim, Vector2 position, Vector2 velocity, float rotationSpeed, float time, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror) {
            // A random rotation, with white scaled by alpha so that all channels fade. For
            // example, startAlpha 1 and endAlpha 0 fades white to transparent. The origin is half
            // the animation size, which is its centre. If the pool is exhausted, the particle is
            // silently not created.
            NewSimpleParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, Funk.RandAngle(), rotationSpeed, time, Color.White * startAlpha, Color.White * endAlpha, new Vector2(startScale), new Vector2(endScale), anim.GetSize() * 0.5f, mirror);
        }

        public void NewSimpleParticle(Anim anim, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror) {
            // A fixed rotation with no spin; the tint color is scaled by each alpha.
            NewSimpleParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, rotation, 0, time, color * startAlpha, color * endAlpha, new Vector2(startScale), new Vector2(endScale), anim.GetSize() * 0.5f, mirror);
        }

        public void NewSimpleParticle(Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror = SpriteEffects.None) {
            NewSimpleParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, 0, time, color * startAlpha, color * endAlpha, new Vector2(startScale), new Vector2(endScale), anim.GetSize() * 0.5f, mirror);
        }

        public void NewSimpleParticle(Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror) {
            NewSimpleParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, rotationSpeed, time, color * startAlpha, color * endAlpha, new Vector2(startScale), new Vector2(endScale), anim.GetSize() * 0.5f, mirror);
        }

        /// <summary>
        /// Returns null when the pool is empty and growth is disabled, so callers must check the
        /// result.
        /// </summary>
        public P NewSimpleParticle(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror) {
            P particle = GetRawParticle();
            if(particle == null) return null;
            particle.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, mirror);
            return particle;
        }

        public P NewSimpleParticle(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, Vector2 customOrigin, SpriteEffects mirror) {
            P particle = GetRawParticle();
            if(particle == null) return null;
            particle.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, customOrigin, mirror);
            return particle;
        }
        #endregion

        #region Utility
        public P GetRawParticle() {
            // Grows by one particle at a time, and only once every pooled particle is in use.
            if(particles.IsPoolEmpty()) {
                if(createMoreParticles) {
                    particles.AddToPool(createNewParticle());
                }
                else {
                    return null;
                }
            }

            return particles.GetNextItem();
        }

        public void ReturnParticle(P particle) {
            // The Removed hook runs before the particle goes back to the pool, so subclasses can
            // release state while it is still theirs.
            particle.Removed();
            particles.ReturnItem(particle);
        }

        public void ClearAllParticles() {
            while(particles.Count > 0) ReturnParticle(particles[0]);
        }
        #endregion

        public void Update(float elapsed) {
            // Walks backwards because ReturnParticle takes the particle out of the range being
            // iterated.
            for(int i = particles.Count - 1; i >= 0; i--) {
                particles[i].Update(elapsed);

                if(particles[i].Finished) ReturnParticle(particles[i]);
            }
        }

        /// <summary>
        /// Each particle draws from its own animation's sprite sheet.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet) {
            for(int i = 0; i < particles.Count; i++) {
                particles[i].Draw(spriteBatch);
            }
        }
    }
}
