/*
 * Declares one read-only Vector2, VerletOrigin, for implementers to expose.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public interface IVerletOrigin
    {
        Vector2 VerletOrigin { get; }
    }
}
