/*
 * Holds gravity and steepness values, with defaults of 15 and 0.5.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public class PhysicsSettings
    {
        public float gravity = 15f;
        public float steepFactor = 0.5f;
    }
}
