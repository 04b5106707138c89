/*
 * Declares one read-only Vector2 Position for implementers to expose.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public interface IRelativePosition
    {
        Vector2 Position { get; }
    }
}
