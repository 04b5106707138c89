/*
 * Axis-aligned bounding box for 2D points, rebuilt from a point set and tested against other boxes
 * and single points, with edges counted as inside.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public class AABB
    {
        public Vector2 min = Vector2.Zero;
        public Vector2 max = Vector2.Zero;

        public AABB(Vector2[] points)
        {
            UpdateAABB(points);
        }

        public AABB(Vector2 min, Vector2 max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Starting from inverted extremes lets the first point set both corners. An empty array
        /// leaves the box inverted, so Intersects and Contains then return false for everything.
        /// </summary>
        public void UpdateAABB(Vector2[] points)
        {
            min.X = float.MaxValue;
            min.Y = float.MaxValue;
            max.X = float.MinValue;
            max.Y = float.MinValue;

            for (int i = 0; i < points.Length; i++)
            {
                Vector2 point = points[i];
                if (point.X < min.X) min.X = point.X;
                if (point.X > max.X) max.X = point.X;

                if (point.Y < min.Y) min.Y = point.Y;
                if (point.Y > max.Y) max.Y = point.Y;
            }
        }

        /// <summary>
        /// Touching boxes count as intersecting because every comparison is inclusive.
        /// </summary>
        public bool Intersects(AABB aabb)
        {
            return (min.X <= aabb.max.X &&
                    max.X >= aabb.min.X &&
                    min.Y <= aabb.max.Y &&
                    max.Y >= aabb.min.Y);
        }

        public bool Contains(Vector2 point)
        {
            return (min.X <= point.X &&
                    max.X >= point.X &&
                    min.Y <= point.Y &&
                    max.Y >= point.Y);
        }
    }
}
