/*
 * Holds a list of active particles of one type, advances them each frame and draws them in
 * insertion order. Update passes every particle its elapsed time. Any particle that reports
 * Finished is handed to the callback set by SetRemoveParticle and then removed, so that callback
 * must be set before such an Update. AddParticle and ClearAllParticles don't call it.
 */
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using System.Collections.Generic;

namespace Power {

    public class DistributedParticleCPUContainer<P> where P : ParticleCPU, new() {

        private List<P> particles;
        private ManagerReturnParticle<P> returnParticle;

        internal bool HasParticles { get { return particles.Count > 0; } }

        public bool IsActive { get { return isActive; } }

        internal bool isActive = false;

        public DistributedParticleCPUContainer() {
            this.particles = new List<P>();
        }

        public void SetRemoveParticle(ManagerReturnParticle<P> returnParticle) {
            this.returnParticle = returnParticle;
        }

        internal void AddParticle(P particle) {
            particles.Add(particle);
        }

        internal void ClearAllParticles() {
            particles.Clear();
        }

        internal void Update(float elapsed) {
            // Walking from the end lets RemoveAt drop the current entry without shifting the ones
            // still to visit.
            for(int i = particles.Count - 1; i >= 0; i--) {
                particles[i].Update(elapsed);

                if(particles[i].Finished) {
                    // The callback runs before removal, while the particle is still in the list.
                    returnParticle(particles[i]);
                    particles.RemoveAt(i);
                }
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet) {
            for(int i = 0; i < particles.Count; i++) {
                particles[i].Draw(spriteBatch);
            }
        }
    }
}
