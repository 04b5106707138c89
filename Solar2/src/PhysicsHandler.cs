/*
 * Stores the World passed to its constructor in a private field.
 */
using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
    public class PhysicsHandler
    {
        private World world;

        public PhysicsHandler(World world)
        {
            this.world = world;
        }
    }
}
