using Microsoft.Xna.Framework;
namespace Solar2
{
    /// <summary>
    /// Used to tell the game to seed a system during loading.
    /// </summary>
    /// <param name="position">The position to seed the system at.</param>
    public delegate void SeedSystem(Vector2 position);
}
