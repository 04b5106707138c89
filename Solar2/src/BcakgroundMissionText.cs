/*
 * Keeps a pool of faint background text labels near the camera. AddText takes an item from the
 * pool and starts it at a world position. Update returns to the pool any item whose position fails
 * the camera's on-screen test with a 4000 margin, and advances the rest. Draw renders every active
 * item in one additive sprite batch that uses the world's blur effect and camera matrix.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public class BcakgroundMissionText : PooledDepthContainer<BcakgroundMissionTextItem>
    {

        public World world;

        public BcakgroundMissionText(World world)
        {
            this.world = world;
        }

        public void AddText(string message, Vector2 position)
        {
            BcakgroundMissionTextItem newthing = GetNewObject();
            newthing.Activate(message, position);

        }

        public void Update(float elapsed)
        {
            // Iterating from the last index keeps the indexes of unvisited items valid if
            // ReturnObject takes an item out of objects.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                BcakgroundMissionTextItem item = objects[i];
                
                if (!world.Camera.OnScreen(item.position, 4000f))
                {
                    ReturnObject(item);
                    continue;
                }

                item.Update(elapsed);
                

            }
        }
        
        public override void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {            
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive, null, null, null, world.epsilon.blurEffect, world.Camera.GetCameraMatrix());            
            base.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
            
        }
    }
}
