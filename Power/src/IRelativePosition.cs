using Microsoft.Xna.Framework;

namespace Power
{
    /// <summary>
    /// Interface for things that have a relative position
    /// </summary>
    public interface IRelativePosition
    {
        /// <summary>
        /// Read-only here; implementers decide what it is measured from.
        /// </summary>
        Vector2 RelativePosition { get; }
    }
}
