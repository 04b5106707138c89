/*
 * Contract for CPU particle managers: remove one particle, advance by elapsed time, and draw from
 * a sprite sheet.
 */
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
    public interface IParticleCPUManager
    {
        void RemoveParticle(ParticleCPU particle);
        void Update(float elapsed);
        void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet sheet);
    }
}
