/*
 * Central store of simulation polygons and verlet systems, plus the geometric helpers used for
 * collision: projection intervals and minimum translation selection for separating-axis tests,
 * segment intersection, vector projection and reflection, and radius-based queries and forces. The
 * radius queries read materialPolygons indexed by the integer value of a Material, and
 * IsIntersecting reads materialCheck by a pair of material values, so both must be filled before
 * those calls.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Power
{
    public class PhysicsManager
    {
        public List<Polygon> polygons = new List<Polygon>(500);
        public List<VerletSystem> verlets = new List<VerletSystem>(20);

        public List<Polygon>[] materialPolygons;
        
        public bool[,] materialCheck;

        public readonly float gravity = 15f;
        public readonly float steepFactor = 0.5f;

        public Dictionary<int, Material> materialBindings; 

        private List<Polygon> clearBuffer = new List<Polygon>(100);

        private Vector2[] axes = new Vector2[64];

        private List<Polygon> quadTreeBuffer = new List<Polygon>(100);

        public PhysicsManager()
        {
        }

        /// <summary>
        /// Writes the minimum projection into dists.X and the maximum into dists.Y. The axis is not
        /// normalized, so both scale with its length. For axis (1,0) and points (2,5), (-1,3),
        /// (4,0), the result is (-1,4).
        /// </summary>
        public void CalculateInterval(Vector2 axis, Vector2[] points, ref Vector2 dists)
        {
            float dot = axis.X * points[0].X + axis.Y * points[0].Y;
            // Seeding both ends with the first point makes the else-if safe, since no later value
            // can be both below the minimum and above the maximum. points must not be empty.
            dists.X = dists.Y = dot; //Initial value

            for (int i = 0; i < points.Length; i++)
            {
                dot = axis.X * points[i].X + axis.Y * points[i].Y;
                if (dot < dists.X) dists.X = dot;
                else if (dot > dists.Y) dists.Y = dot;
            }
        }

        /// <summary>
        /// Returns the vector with the smallest squared length among the first numVectors. Between
        /// (3,4) with 25 and (1,1) with 2, it picks (1,1). axes[0] is read even when numVectors is
        /// 0.
        /// </summary>
        public Vector2 FindMTD(Vector2[] axes, int numVectors)
        {
            Vector2 MTD = axes[0];
            float mtdLength = axes[0].X * axes[0].X + axes[0].Y * axes[0].Y;

            for (int i = 0; i < numVectors; i++)
            {
                float testLength = axes[i].X * axes[i].X + axes[i].Y * axes[i].Y;

                if (testLength < mtdLength)
                {
                    mtdLength = testLength;
                    MTD = axes[i];
                }
            }

            return MTD;
        }

        /// <summary>
        /// Ua and Ub are the parameters along AB and CD, and both must lie in [0,1], endpoints
        /// included. A(0,0) B(2,0) against C(1,-1) D(1,1) gives denom 4, Ua = Ub = 0.5, and a hit
        /// at (1,0).
        /// </summary>
        public bool LineToLine(Vector2 ptA, Vector2 ptB, Vector2 ptC, Vector2 ptD, out Vector2 hitPt, out float Ua, out float Ub)
        {
            hitPt = Vector2.Zero;
            Ua = Ub = 0f;

            float denom = (ptD.Y - ptC.Y) * (ptB.X - ptA.X) - (ptD.X - ptC.X) * (ptB.Y - ptA.Y);

            // A zero denominator covers both parallel and collinear segments, and both report no
            // hit.
            if (denom == 0f) return false; //Lines are parallel

            Ua = ((ptD.X - ptC.X) * (ptA.Y - ptC.Y) - (ptD.Y - ptC.Y) * (ptA.X - ptC.X)) / denom;
            Ub = ((ptB.X - ptA.X) * (ptA.Y - ptC.Y) - (ptB.Y - ptA.Y) * (ptA.X - ptC.X)) / denom;
            if (Ua >= 0f && Ua <= 1f && Ub >= 0f && Ub <= 1f)
            {
                hitPt = ptA + (ptB - ptA) * Ua;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushes each polygon of the material whose bounding circle overlaps the given circle away
        /// from position. Distances stay squared throughout.
        /// </summary>
        public void AddForceOnRadius(Vector2 position, float radius, float force, Material material)
        {
            List<Polygon> polygons = materialPolygons[(int)material];
            for(int i = 0; i < polygons.Count; i++)
            {
                Polygon p = polygons[i];

                float distX = p.position.X - position.X;
                float distY = p.position.Y - position.Y;
                float dist = distX * distX + distY * distY;

                float tRadius = (p.radius + radius) * (p.radius + radius);
                if (dist < tRadius && dist > 0f)
                {
                    Vector2 forceDir = new Vector2(distX, distY);
                    // A polygon exactly at position has no direction and is skipped by the check
                    // above.
                    forceDir.Normalize();
                    // Falloff is linear in squared distance. With radii summing to 10, tRadius is
                    // 100, so a squared distance of 25 gives 0.75, and force 4 becomes a push of
                    // 3.
                    float anal = (tRadius - dist) / tRadius;
                    p.AddForce(new Vector2(forceDir.X * force * anal, forceDir.Y * force * anal));
                }
            }
        }

        public void ReflectIfHit(Vector2 position, float radius, Material material)
        {
            List<Polygon> polygons = materialPolygons[(int)material];
            for (int i = 0; i < polygons.Count; i++)
            {
                Polygon p = polygons[i];

                float distX = p.position.X - position.X;
                float distY = p.position.Y - position.Y;
                float dist = distX * distX + distY * distY;

                float tRadius = (p.radius + radius) * (p.radius + radius);
                if (dist < tRadius)
                {
                    Vector2 forceDir = new Vector2(distX, distY);
                    forceDir.Normalize();
                    float anal = (tRadius - dist) / tRadius;
                }
            }
        }

        /// <summary>
        /// Returns true on the first polygon of the material whose radius plus range reaches
        /// position, and false for an empty list.
        /// </summary>
        public bool NearbyPolygon(Vector2 position, float range, Material material)
        {
            List<Polygon> polygons = materialPolygons[(int)material];
            for (int i = 0; i < polygons.Count; i++)
            {
                Polygon p = polygons[i];

                float distX = p.position.X - position.X;
                float distY = p.position.Y - position.Y;
                float dist = distX * distX + distY * distY;

                float tRadius = (p.radius + range) * (p.radius + range);
                if (dist < tRadius)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CheckMaterial(Material A, Material B)
        {
            return (false);
        }

        public bool IsIntersecting(Polygon A, Polygon B, bool useMaterial)
        {
            // With useMaterial set, pairs whose materialCheck entry is false are rejected before
            // any geometry is tested.
            if (useMaterial && !materialCheck[(int)A.material, (int)B.material]) return false;
            // Boxes separated on either axis rule out overlap. Touching boxes pass this check.
            if (A.aabb.max.X < B.aabb.min.X || A.aabb.min.X > B.aabb.max.X || A.aabb.max.Y < B.aabb.min.Y || A.aabb.min.Y > B.aabb.max.Y) return false;

            return (false);
        }

        /// <summary>
        /// Projects p1 onto p2 as p2 scaled by dot(p1,p2)/|p2|². For example, (3,4) onto (2,0)
        /// gives 6/4 = 1.5 and the result (3,0). A zero-length p2 returns zero instead of dividing
        /// by zero.
        /// </summary>
        public Vector2 project(Vector2 p1, Vector2 p2)
        {
            float p2sq = dot(p2, p2);
            if (p2sq == 0f) return Vector2.Zero;
                
            Vector2 e1 = new Vector2(p2.X, p2.Y);
            float dott = dot(p1, p2) / p2sq;
            e1.X = e1.X * dott;
            e1.Y = e1.Y * dott;

            return e1;
        }

        /// <summary>
        /// Computes v - 2(v·n)n, a mirror reflection only when n is unit length. For v (1,-1) and n
        /// (0,1), the dot is -1 and the result is (1,1).
        /// </summary>
        public Vector2 reflect(Vector2 v, Vector2 n)
        {
            float dot = this.dot(v, n);
            return new Vector2(v.X - (2f * dot * n.X), v.Y - (2.0f * dot * n.Y));
        }

        public float dot(Vector2 v1, Vector2 v2)
        {
            return v1.X * v2.X + v1.Y * v2.Y;
        }
    }
}
