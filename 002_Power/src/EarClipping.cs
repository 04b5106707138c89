/*
 * Splits a simple polygon into triangles by ear clipping, and can then greedily merge those
 * triangles back into larger convex polygons. TriangulatePolygon repeatedly asks isEar for the
 * first clippable corner, emits its triangle and drops that vertex. PolygonizeTriangles seeds a
 * polygon with an unused triangle and grows it with add, keeping each merge only while
 * Polygon.IsConvex accepts the result. Every polygon built here has a zero position, and shared
 * edges are found by exact vertex equality, so merging relies on triangles whose vertices are
 * copied from the same points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace Power
{
    public class EarClipping
    {
        public EarClipping()
        {

        }

        /// <summary>
        /// Needs at least three points, since the final triangle reads indices 0 to 2. A square of
        /// four points yields one clipped ear triangle and then the final triangle, two in all.
        /// </summary>
        public static Polygon[] TriangulatePolygon(Vector2[] points)
        {
            List<Polygon> triangles = new List<Polygon>();
            List<Vector2> ClippedPoints = new List<Vector2>(points);

            // Each pass removes exactly one vertex, so an n-point polygon gives n - 3 clipped
            // triangles plus the final one.
            while (ClippedPoints.Count > 3)
            {
                int ear = -1;
                for (int i = 0; i < ClippedPoints.Count; i++)
                {
                    if (isEar(i, ClippedPoints.ToArray()))
                    {
                        ear = i;
                        break;
                    }
                }

                // If no corner passes isEar, for example because the winding makes every corner
                // fail the cross-product test, triangulation stops with an exception rather than
                // looping forever.
                if (ear == -1)
                {
                    throw new Exception("Ear not found in ear clipping");
                }
                else
                {
                    int prev = (ear != 0 ? ear - 1 : ClippedPoints.Count - 1);
                    int next = (ear != ClippedPoints.Count - 1 ? ear + 1 : 0);

                    // The triangle keeps the order ear, next, prev, which matches the order isEar
                    // uses for its containment triangle.
                    Vector2[] tri = new Vector2[3] { ClippedPoints[ear], ClippedPoints[next], ClippedPoints[prev] };
                    Polygon polygon = new Polygon(tri, Vector2.Zero);
                    triangles.Add(polygon);
                    
                    ClippedPoints.RemoveAt(ear);
                }
            }

            Vector2[] final = new Vector2[3] { ClippedPoints[1], ClippedPoints[2], ClippedPoints[0] };
            Polygon finalPolygon = new Polygon(final, Vector2.Zero);
            triangles.Add(finalPolygon);
            return triangles.ToArray();
        }

        /// <summary>
        /// Greedy and single pass. Each seed tries every other unused triangle once, in index
        /// order, so a triangle rejected early is not retried after later merges. The outer loop
        /// ends once every triangle is marked used, and each triangle lands in exactly one output
        /// polygon.
        /// </summary>
        public static Polygon[] PolygonizeTriangles(Polygon[] triangulated)
        {
            List<Polygon> polys = new List<Polygon>();
            bool[] used = new bool[triangulated.Length];

            for (int i = 0; i < used.Length; i++) used[i] = false;

            bool cont = true;
            while (cont)
            {
                int index = -1;
                for (int i = 0; i < triangulated.Length; i++)
                {
                    if(used[i])continue;
                    index = i;
                    break;
                }

                if (index == -1) cont = false;
                else
                {
                    Polygon poly = new Polygon(triangulated[index].points, Vector2.Zero);
                    used[index] = true;

                    // A merge is accepted only when add finds a shared edge and the grown polygon
                    // stays convex. Otherwise the candidate stays unused for a later seed.
                    for (int i = 0; i < triangulated.Length; i++)
                    {
                        if (used[i]) continue;
                        Polygon t = add(triangulated[i], poly);
                        if (t == null) continue;
                        if (Polygon.IsConvex(t.points))
                        {
                            poly = t;
                            used[i] = true;
                        }
                    }

                    polys.Add(poly);
                }
            }

            return polys.ToArray();
        }

        /// <summary>
        /// A corner is an ear when it does not turn the positive way relative to its neighbours and
        /// no other vertex lies inside the triangle it forms. Out-of-range indices or fewer than
        /// three points return false.
        /// </summary>
        public static bool isEar(int i, Vector2[] points)
        {
            if (i >= points.Length || i < 0 || points.Length < 3) return false;

            int upper = (i + 1) % points.Length;
            int lower = (i != 0 ? i - 1 : points.Length - 1);

            float x1 = points[i].X - points[lower].X;
            float y1 = points[i].Y - points[lower].Y;
            float x2 = points[upper].X - points[i].X;
            float y2 = points[upper].Y - points[i].Y;

            float cross = (x1 * y2) - (x2 * y1);
            // Cross product of the incoming and outgoing edges. Positive values are rejected, so
            // zero (collinear) still counts, and the input winding must make convex corners come
            // out zero or negative.
            if (cross > 0) return false;

            Vector2[] tri = new Vector2[3] { points[i], points[upper], points[lower] };
            Polygon triangle = new Polygon(tri, Vector2.Zero);
            // The corner and its two neighbours are skipped because they are the triangle's own
            // vertices.
            for (int j = 0; j < points.Length; j++)
            {
                if (j == i || j == lower || j == upper) continue;
                if (triangle.PointInObject(points[j])) return false;    
            }

            return true;
        }

        /// <summary>
        /// Returns null unless at least two vertices of tri exactly equal vertices of poly. A later
        /// match overwrites the second one, so only the first and last matches are used.
        /// </summary>
        public static Polygon add(Polygon tri, Polygon poly)
        {
            int edge = -1;
            int edge_2 = -1;
            int tri_index_1 = -1;
            int tri_index_2 = -1;
            for (int i = 0; i < poly.points.Length; i++)
            {
                for (int t = 0; t < tri.points.Length; t++)
                {
                    if (poly.points[i].Equals(tri.points[t]))
                    {
                        if (edge == -1)
                        {
                            edge = i;
                            tri_index_1 = t;
                        }
                        else
                        {
                            edge_2 = i;
                            tri_index_2 = t;
                        }
                    }
                }
            }

            // Matches at index 0 and the last index mean the shared edge wraps around the end of
            // the polygon, so the insert index becomes 0.
            if (edge == 0 && edge_2 == poly.points.Length - 1)
            {
                edge = poly.points.Length - 1;
                edge_2 = 0;
            }

            if (edge_2 == -1)
                return null;

            // Picks the triangle vertex not among the matched ones. For example, matches at 0 and
            // 2 move the choice from 0 to 1, and 1 is unmatched, so it stays 1.
            int point_to_add = 0;
            if (point_to_add == tri_index_1 || point_to_add == tri_index_2) point_to_add = 1;
            if (point_to_add == tri_index_1 || point_to_add == tri_index_2) point_to_add = 2;

            List<Vector2> points = new List<Vector2>(poly.points);
            // Inserting at the second match places the new vertex between the two shared vertices
            // in poly's order.
            points.Insert(edge_2, tri.points[point_to_add]);

            return new Polygon(points.ToArray(), Vector2.Zero);
        }
    }
}
