/*
 * Maps an input X to an output Y through a piecewise curve of control points kept sorted by X.
 * Each point is a Vector3 whose Z holds a whole-number shape code for the segment that starts at
 * that point, and GetY finds the enclosing segment and evaluates its shape. Inputs at or beyond
 * either end point return that end's Y, so the curve is flat outside its range.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Power
{
    public class RPCCurve
    {
        private List<Vector3> points = new List<Vector3>();

        public RPCCurve()
        { }

        public RPCCurve(params Vector3[] points)
        {
            // Z is truncated to an int, so 1.7 selects shape 1.
            for(int i = 0; i < points.Length; i++)
                AddPoint(points[i].X, points[i].Y, (int)points[i].Z);
        }


        public void AddPoint(float x, float y, int curve)
        {
            points.Add(new Vector3(x, y, curve));

            // Sorting after each insert lets points be added in any order; GetY relies on X being
            // ascending.
            points.Sort(PointSorter);
        }


        private int PointSorter(Vector3 left, Vector3 right)
        {
            return left.X.CompareTo(right.X);
        }


        public float GetY(float xPosition)
        {
            // An empty curve throws ArgumentOutOfRangeException here, and a single point returns
            // its Y for any input.
            if (xPosition <= points[0].X)
                return points[0].Y;
            else if (xPosition >= points[points.Count - 1].X)
                return points[points.Count - 1].Y;

            for (int i = 0; i < points.Count - 1; i++)
            {
                // A segment whose two points share an X can never match, so duplicate X values are
                // passed over; a NaN input matches nothing and reaches the exception at the end.
                if (xPosition >= points[i].X && xPosition < points[i + 1].X)
                {
                    //We encapsulate two points, so do a line fit!
                    Vector2 p0 = new Vector2(points[i].X, points[i].Y);
                    Vector2 p1 = new Vector2(points[i + 1].X, points[i + 1].Y);

                    switch ((int)points[i].Z)
                    {
                        // Shape 0 is a straight line, shape 1 a parabola flat at the end point,
                        // and shape 2 a parabola flat at the start point. For example, from (0,0)
                        // to (2,4) at x = 1, shape 0 gives 2, shape 1 gives −4/4 × 1 + 4 = 3, and
                        // shape 2 gives 4/4 × 1 = 1.
                        case 0:
                            return p0.Y + (xPosition - p0.X) * ((p1.Y - p0.Y) / (p1.X - p0.X));
                        case 1:
                            return ((p0.Y - p1.Y) / (float)Math.Pow(p0.X - p1.X, 2)) * (float)Math.Pow(xPosition - p1.X, 2) + p1.Y;
                        case 2:
                            return ((p1.Y - p0.Y) / (float)Math.Pow(p1.X - p0.X, 2)) * (float)Math.Pow(xPosition - p0.X, 2) + p0.Y;
                        case 3:
                            
                            // Quarter ellipse flat at the higher point: swapping both coordinates
                            // puts the lower point in p0, so the formula still passes through each
                            // original point.
                            if(p0.Y > p1.Y)
                            {
                                Vector2 temp = p0;
                                p0 = p1;
                                p1 = temp;
                            }
                            
                            return p0.Y + (p1.Y - p0.Y) * (float)Math.Sqrt(1f - (float)Math.Pow((xPosition - p1.X), 2) / (float)Math.Pow((p1.X - p0.X), 2));
                        
                        // For example, from (0,0) to (9,1), x = 9 gives log 10 / log 10 = 1 and x
                        // = 0 gives 0.
                        case 4:
                            float m = 1;
                            float offset = p0.Y;

                            if(p0.Y > p1.Y)
                            {
                                offset = p0.Y;
                                m = -1;
                                float tempFloat = p0.Y;
                                p0.Y = p1.Y;
                                p1.Y = tempFloat;
                            }
                            // Logarithm scaled so the value rises by (p1.Y - p0.Y) across the
                            // segment's width; the +1 keeps the logarithm at zero when x equals
                            // p0.X. A descending segment is mirrored by m = -1.
                            return m * (p1.Y - p0.Y) * (float)Math.Log(xPosition - p0.X + 1f) / (float)Math.Log(p1.X - p0.X + 1f) + offset;                        
                        // Exponential shape: the base is chosen so that base^(x − p0.X) runs from
                        // 1 to rise + 1 across the segment, and the offset of −1 (+1 when
                        // mirrored) shifts that onto the two Y values. For example, from (0,0) to
                        // (2,3) the base is 2, and x = 1 gives 2 − 1 = 1.
                        case 5:
                            m = 1;
                            offset = p0.Y - 1;

                            if(p0.Y > p1.Y)
                            {
                                m = -1;
                                offset = p0.Y + 1;
                                float tempFloat = p0.Y;
                                p0.Y = p1.Y;
                                p1.Y = tempFloat;
                            }
                            return m * (float)Math.Pow((float)Math.Exp((float)Math.Log(p1.Y - p0.Y + 1f) / (p1.X - p0.X)), xPosition - p0.X) + offset;
                        // Shape codes outside 0 to 5 throw only when a lookup lands in that
                        // point's segment.
                        default:
                            throw new Exception("Curve value not valid for point: " + (int)points[i].Z);
                    }
                }
            }

            throw new Exception("RPC curve error, didn't find xPosition on curve: " + xPosition);
        }
    }
}
