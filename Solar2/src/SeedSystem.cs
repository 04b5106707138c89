/*
 * Callback type that receives one XNA Vector2 position and returns nothing.
 */
using Microsoft.Xna.Framework;

namespace Solar2
{
    public delegate void SeedSystem(Vector2 position);
}
