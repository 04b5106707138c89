/*
 * Pairs a polygon with a collision normal so both travel as one value.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public struct Collision
    {
        public Polygon polygon;
        public Vector2 normal;

        public Collision(Polygon polygon, Vector2 normal)
        {
            this.polygon = polygon;
            this.normal = normal;
        }
    }
}
