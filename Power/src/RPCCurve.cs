using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Power
{
	/// <summary>
    /// A curve you can use to modify RPC inputs or outputs.
    /// To set, add individual points where curves change (or it's at the beginning or end). The curve type (between 0 and 5) describes the type of curve between that point and the next point
	/// After it's been set, public function exists to see what Y value would be, relative to an input X
	/// </summary>
	public class RPCCurve
	{
		/// <summary>
		/// X, Y and the curve type in Z. The list is re-sorted by X after every AddPoint so GetY
		/// can scan adjacent pairs.
		/// </summary>
		List<Vector3> points = new List<Vector3>();

		/// <summary>
		/// Creates a new RPCCurve, with no points
		/// </summary>
		public RPCCurve()
		{
		}

		/// <summary>
		/// Creates a new RPCCurve, with listed points but doing no error checking of that.
		/// Points listed in format of X, Y, curve
		/// </summary>
		/// <param name="points">List of points for this curve</param>
		public RPCCurve(params Vector3[] points)
		{
			for (int x = 0; x < points.Length; x++)
				AddPoint(points[x].X, points[x].Y, (int)points[x].Z);
		}

		/// <summary>
		/// Adds a new point to the curve
		/// </summary>
		/// <param name="x">x position</param>
		/// <param name="y">y position</param>
		/// <param name="curve">0: linear, 1: sink, 2: slide, 3: quarter-circle sink, 4: logarithmic, 5: exponential</param>
		public void AddPoint(float x, float y, int curve)
		{
			points.Add(new Vector3(x, y, curve));
			// List.Sort is not stable, so points with equal X may end up in either order.
			points.Sort(PointSorter);
		}

		int PointSorter(Vector3 left, Vector3 right)
		{
			return left.X.CompareTo(right.X);
		}

		/// <summary>
		/// Gets where along the line the X value is, returns Y
		/// </summary>
		/// <param name="xPosition">x position to check along curve for</param>
		public float GetY(float xPosition)
		{
			// Needs at least one point, or the indexer throws. Inputs outside the range clamp to
			// the first or last Y.
			if (xPosition <= points[0].X)
				return points[0].Y;
			else if (xPosition >= points[points.Count - 1].X)
				return points[points.Count - 1].Y;

			for (int x = 0; x < points.Count - 1; x++)
			{
                // Each segment is half-open, [x_i, x_i+1), and uses the curve type of its left
                // point.
                if(!(xPosition < points[x].X || xPosition >= points[x + 1].X))
				{
					Vector2 p1 = new Vector2(points[x].X, points[x].Y);
					Vector2 p2 = new Vector2(points[x + 1].X, points[x + 1].Y);
					int curveType = (int)points[x].Z;

					switch (curveType)
					{
						//straight-line
						case 0:
							return p1.Y + (xPosition - p1.X) * ((p2.Y - p1.Y) / (p2.X - p1.X));
						//sink
						case 1:
							// A parabola with its vertex at p2. For example, p1=(0,10), p2=(10,0),
							// x=5 gives 0.1 * 25 = 2.5.
							return ((p1.Y - p2.Y) / (float)Math.Pow(p1.X - p2.X, 2)) * (float)Math.Pow(xPosition - p2.X, 2) + p2.Y;
						//slide
						case 2:
							// A parabola with its vertex at p1. The same points at x=5 give -0.1 *
							// 25 + 10 = 7.5.
							return ((p2.Y - p1.Y) / (float)Math.Pow(p2.X - p1.X, 2)) * (float)Math.Pow(xPosition - p1.X, 2) + p1.Y;
						//quarter-circle sink (uses p2.Y as full radius, and p1.Y as minimum)
						case 3:
							if (p1.Y > p2.Y)
							{
								Vector2 swap = p1;
								p1 = p2;
								p2 = swap;
							}
							return p1.Y + (p2.Y - p1.Y) * (float)Math.Sqrt(1 - (float)Math.Pow(xPosition - p2.X, 2) / (float)Math.Pow(p2.X - p1.X, 2));
						//logarithmic ease
						case 4:
							float lmodifier = 1;
							float loffset = p1.Y;
							if (p1.Y > p2.Y)
							{
								loffset = p1.Y;
								lmodifier = -1;
								float swap = p1.Y;
								p1.Y = p2.Y;
								p2.Y = swap;
							}
							return lmodifier * (float)Math.Log(xPosition - p1.X + 1, (float)Math.Exp((float)Math.Log(p2.X - p1.X + 1) / (p2.Y - p1.Y))) + loffset;
						//exponential
						case 5:
							float emodifier = 1;
							float eoffset = p1.Y - 1;
							if (p1.Y > p2.Y)
							{
								emodifier = -1;
								eoffset = p1.Y + 1;
								float swap = p1.Y;
								p1.Y = p2.Y;
								p2.Y = swap;
							}

							// The base satisfies base^(p2.X-p1.X) = p2.Y-p1.Y+1, so the curve
							// meets both Y values. For example, (0,0) to (2,3) has base 2, and x=1
							// gives 1.
							return emodifier * (float)Math.Pow((float)Math.Exp((float)Math.Log(p2.Y - p1.Y + 1) / (p2.X - p1.X)), xPosition - p1.X) + eoffset;
						default:
							throw new Exception("Curve value not valid for point: " + curveType);
					}
				}
			}

			throw new Exception("RPC curve error, didn't find xPosition on curve: " + xPosition);
		}
	}
}
