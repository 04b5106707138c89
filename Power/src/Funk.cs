using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Power
{
	public static class Funk
	{
		/// <summary>
		/// Each thread gets its own Random, since Random is not safe to share. A field initializer
		/// would only run for one thread, so GetR creates it lazily.
		/// </summary>
		[ThreadStatic]
		static Random R;
		public static Random GetR { get { if (R == null) { R = new Random(); } return R; } }

		public const float pi = MathHelper.Pi;

		//calculate the shooter needed to fire her plasma kitty fangs very very fast
		//by defining a little spread based on speed, so the spread gets wider with very high speed, and narrower with slow speed
		public static Vector2 RandSpread(Vector2 dir, float speed, float spreadMagnitude)
		{
			Vector2 returning = Vector2.Zero;
			// This is dir turned a quarter turn, so the random amount pushes sideways: (1,0) gives
			// (0,-1).
			Vector2 spreadPoint = new Vector2(dir.Y, -dir.X);

			//random amound between -spreadSize and spreadSize
			float randSpreadAmount = (float)GetR.NextDouble() * spreadMagnitude - spreadMagnitude / 2;

			// The sideways part is not scaled by speed. Its amount lies in [-m/2, m/2), so m = 4
			// gives -2 to 2.
			returning.X = dir.X * speed + spreadPoint.X * randSpreadAmount;
			returning.Y = dir.Y * speed + spreadPoint.Y * randSpreadAmount;

			return returning;
		}

		//Spread the direction in an angle spread instead of cartesian space
		public static Vector2 RandAngleSpread(Vector2 vector, float angleSpread)
		{
			RotateVector(ref vector, RandFloat(-angleSpread * .5f, angleSpread * .5f));
			return vector;
		}

		//returns the point where the shooting object should aim in order to hit the moving target
		public static Vector2 LeadingPosition(Vector2 shootingPosition, float bulletSpeed, Vector2 targetPosition, Vector2 targetVelocity)
		{
			// These solve a*t^2 + b*t + c = 0 for the flight time t at which the bullet, moving at
			// bulletSpeed, reaches the target's moved position, with D = targetPosition -
			// shootingPosition. Here a = speed^2 - |v|^2 and c = -|D|^2.
			double a = bulletSpeed * bulletSpeed - Dot(targetVelocity, targetVelocity);
			double b = -2 * Dot(targetVelocity, targetPosition - shootingPosition);
			double c = Dot(-(targetPosition - shootingPosition), targetPosition - shootingPosition);
			// The aim point is where the target will be after that time t.
			return targetPosition + (float)largest_root_of_quadratic_equation(a, b, c) * targetVelocity;
		}

		/// <summary>
		/// The + root is used. When a is zero this divides by zero, and a negative discriminant
		/// makes Math.Sqrt return NaN, which carries into the aim point.
		/// </summary>
		private static double largest_root_of_quadratic_equation(double A, double B, double C)
		{
			//Negative b plus the square root of b^2 minus four a c, all over two a
			return (-B + Math.Sqrt(B * B - 4 * A * C)) / (2 * A);
		}

		//This sets up the origin for effect 
		public static Vector2 FlippedOrigin(SpriteEffects effect, Vector2 origin, Vector2 trimFactor, Rectangle sourceRect)
		{
			//this first one is a special case that we cannot simplify into the effects variable
			if (effect == SpriteEffects.None)
				return origin + trimFactor;
			else if (effect == SpriteEffects.FlipVertically)
			{
				// Only the single-axis flips add trimFactor. Both flags together fall to the last
				// branch and come back with no trim. The trim is added before mirroring: height
				// 32, origin.Y 10 and trim 2 give 20.
				origin += trimFactor;
				origin.Y = sourceRect.Height - origin.Y;
				return origin;
			}
			else if (effect == SpriteEffects.FlipHorizontally)
			{
				origin += trimFactor;
				origin.X = sourceRect.Width - origin.X;
				return origin;
			}
			else
				return origin;
		}

		//This sets up the origin for effect for the super spritebatch
		public static Vector2 FlippedOrigin(SpriteEffects effect, Vector2 origin, Rectangle sourceRect)
		{
			// Both flags together hit default and return origin unchanged.
			switch (effect)
			{
				//this one is the doozy
				case SpriteEffects.FlipVertically:
					origin.Y = sourceRect.Height - origin.Y;
					break;
				case SpriteEffects.FlipHorizontally:
					origin.X = sourceRect.Width - origin.X;
					break;
				default:
					break;
			}

			return origin;
		}

		//Suppose this image is mirrored, then we would need to adjust, both by factors based on miroring and also redefining the position
		//This function does just that
		public static Vector2 SuperFlippedOrigin(SpriteEffects effect, Vector2 origin, Vector2 position, Vector2 trimFactor, Rectangle sourceRect)
		{
			//this first one is a special case that we cannot simplify into the effects variable
			if (effect == SpriteEffects.None)
				return origin + trimFactor - position;

			// None was handled above. The default branch returns origin with neither trim nor
			// position applied.
			switch (effect)
			{
				//this one is the doozy
				case SpriteEffects.FlipVertically:
					origin += trimFactor;
					// The position is removed before mirroring. With width 16, origin.X 4, trim 1
					// and position 2, X becomes 16 - 3 = 13.
					origin -= position;
					origin.Y = sourceRect.Height - origin.Y;
					break;
				case SpriteEffects.FlipHorizontally:
					origin += trimFactor;
					origin -= position;
					origin.X = sourceRect.Width - origin.X;
					break;
				default:
					break;
			}

			return origin;
		}

		//Returns a random float between 0 and maxX and 0 and maxY
		public static Vector2 RandPosition(float maxX, float maxY) { return new Vector2(RandFloat(0, maxX), RandFloat(0, maxY)); }
		public static Vector2 RandPosition(float minX, float maxX, float minY, float maxY) { return new Vector2(RandFloat(minX, maxX), RandFloat(minY, maxY)); }

		//Returns a vector of some magnitude in a random direction
		public static Vector2 RandVector(float magnitude)
		{
			return Polar(RandAngle(), magnitude);
		}

		//Returns a vector of some magnitude in a random direction
		public static Vector2 RandVector(float minMagnitude, float maxMagnitude)
		{
			return RandVector(RandFloat(minMagnitude, maxMagnitude));
		}

		//Computes the polar vector
		public static Vector2 Polar(float angle, float magnitude)
		{
			return new Vector2
			{
				X = (float)(magnitude * Math.Cos(angle)),
				Y = (float)(magnitude * Math.Sin(angle))
			};
		}

		//Computes the polar vector
		public static Vector2 Polar(float angle, float minMagnitude, float maxMagnitude)
		{
			return Polar(angle, RandFloat(minMagnitude, maxMagnitude));
		}

		//Gets a polar intvector2
		//Implementing roundMode so I can select different rouding modes to have more control over how I want to round
		//Whenever there is an "is equal to" case, I will define how I want to round that instead of let the computer spit out what he guesses to be the better answer
		//0 = truncating, 1 = natural rounding with .5 being rounded away from zero
		public static IntVector2 Polar(float angle, float magnitude, int roundMode)
		{
			// Mode 0 truncates toward zero, so 2.7 and -2.7 become 2 and -2. Mode 1 gives 3 and
			// -3. Any other mode throws.
			Vector2 preReturn = default(Vector2);

			preReturn.X = (float)(magnitude * Math.Cos(angle));
			preReturn.Y = (float)(magnitude * Math.Sin(angle));

			//computer compliant
			if (roundMode == 0) return new IntVector2((int)preReturn.X, (int)preReturn.Y); //just default
			else if (roundMode == 1) return new IntVector2((int)Math.Round(preReturn.X, MidpointRounding.AwayFromZero), (int)Math.Round(preReturn.Y, MidpointRounding.AwayFromZero)); //defined rounding
			else throw new Exception("Found mode not support: Funk Polar IntVector2");
		}

		////Computes the dot product from two vec2s
		public static float Dot(Vector2 vec1, Vector2 vec2)
		{
			return (vec1.X * vec2.X) + (vec1.Y * vec2.Y);
		}

		public static void SafeNormalize(ref Vector2 vector)
		{
			// Zero is skipped because normalizing it divides by a zero length, so zero comes back
			// as zero.
			if (vector != Vector2.Zero) vector.Normalize();
		}

		//Normalized if not equal to (0, 0)
		public static Vector2 SafeNormalize(Vector2 vector)
		{
			if (vector != Vector2.Zero) vector.Normalize();
			return vector;
		}

		//Normalized if not equal to (0, 0) (and is set to (1, 0) if it is zero)
		public static void SafeNormalizeNeverZero(ref Vector2 vector)
		{
			// The result always has unit length, with zero mapped to +X.
			if (vector == Vector2.Zero) vector = new Vector2(1f, 0f);
			else vector.Normalize();
		}

		//Rotate a vector in place by an amount (in radians)
		public static void RotateVector(ref Vector2 vector, float angle) //this one is in place, like normalization
		{
			//essentially we have four coordinate to adjust, vector.x * sin(a), vector.x * cos(a), vector.y * sin(a), vector.y * cos(a), where a is a specified angle in radians
			//we will make a new x and y quantity, because sure we can do it all in place but we want to keep the temp data
			double preX = (vector.X) * Math.Cos(angle) - (vector.Y) * Math.Sin(angle);
			// A positive angle turns +X toward +Y, so (1,0) rotated by π/2 gives about (0,1).
			double preY = (vector.X) * Math.Sin(angle) + (vector.Y) * Math.Cos(angle);

			vector.X = (float)preX;
			vector.Y = (float)preY;
		}

		//Rotate a vector
		public static Vector2 RotateVector(Vector2 vector, float angle) //this one is a quantity returner, like dot product
		{
			//essentially we have four coordinate to adjust, vector.x * sin(a), vector.x * cos(a), vector.y * sin(a), vector.y * cos(a), where a is a specified angle in radians
			//we will make a new x and y quantity, because sure we can do it all in place but we want to keep the temp data
			double preX = (vector.X) * Math.Cos(angle) - (vector.Y) * Math.Sin(angle);
			double preY = (vector.X) * Math.Sin(angle) + (vector.Y) * Math.Cos(angle);

			return new Vector2((float)preX, (float)preY);
		}

		/// <summary>
		/// Determines if a line segment intersects another line segment and gives information about the intersection.
		/// If there is an intersection, then hitPt will give you the x and y coordinate and Ua is the percent distance according to ptA
		/// If Ua = .5 then the intersection is at the midpoint, if Ua = 1 then the intersection is at ptB, if Ua = 0 then the intersection is ptA
		/// </summary>
		public static bool LineToLine(Vector2 ptA, Vector2 ptB, Vector2 ptC, Vector2 ptD, out Vector2 hitPt, out float Ua, out float Ub)
		{
			// Every out value is zeroed first so each return path has them set. On the parallel
			// exit they stay zero.
			hitPt = Vector2.Zero;
			Ua = 0;
			Ub = 0;

			// Despite its name this is the shared denominator, the cross product of the two
			// directions. Zero means parallel or collinear, and collinear overlaps also return
			// false.
			float numerator = (ptD.Y - ptC.Y) * (ptB.X - ptA.X) - (ptD.X - ptC.X) * (ptB.Y - ptA.Y);

			//if numerator is zero, then the lines are parallel
			if (numerator == 0) return false;

			//set up preliminary answers
			float p_Ua = (ptD.X - ptC.X) * (ptA.Y - ptC.Y) - (ptD.Y - ptC.Y) * (ptA.X - ptC.X);
			float p_Ub = (ptB.X - ptA.X) * (ptA.Y - ptC.Y) - (ptB.Y - ptA.Y) * (ptA.X - ptC.X);

			//we need only one. But I want to calculate both at the same time. These quantities show the distances from the point, as a percent of the line
			Ua = p_Ua / numerator;
			// Ua is the fraction along AB and Ub the fraction along CD. The inclusive checks below
			// count touching endpoints as hits. On a miss the ratios still describe the infinite
			// lines.
			Ub = p_Ub / numerator;

			//if these conditions all pass then the lines intersect, otherwise they do not
			if (Ua >= 0 && Ua <= 1 && Ub >= 0 && Ub <= 1)
			{
				//this is the information on where they intersect
				hitPt = ptA + (ptB - ptA) * Ua;
				return true;
			}
			//thus the lines do not intersect
			else return false;
		}


		//Allows you to do a circle collision, or handle Point and Cicle collisions
		//Source: https://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
		public static float LineToPoint(Vector2 ptA, Vector2 ptB, Vector2 checkPt, out Vector2 closestOnLine)
		{
			// The squared length avoids a square root. A zero length takes the point branch below.
			float lengthOfLineSquared = Vector2.DistanceSquared(ptA, ptB);

			//if the line is just a point, then skip some math
			if (lengthOfLineSquared == 0.0)
			{
				closestOnLine = ptA;
				return Vector2.Distance(ptA, checkPt);
			}

			//Essentially, if the numerator and denominator ratio is between one and zero then you take that position
			//where the thing lines up, otherwise you bound it and find the nearest line to it
			float ratioOfFurthestProjectionOfTheLineForClosestPoint = Dot(checkPt - ptA, ptB - ptA) / lengthOfLineSquared;
			// closestOnLine is set before clamping, so when the ratio is outside 0..1 it lies on
			// the extended line. The returned distance still uses the endpoint: A(0,0), B(10,0),
			// check (-5,3) gives ratio -0.5, closestOnLine (-5,0) and distance sqrt(34), about
			// 5.83.
			Vector2 position = ptA + ratioOfFurthestProjectionOfTheLineForClosestPoint * (ptB - ptA);
			closestOnLine = position;

			//if the intersection is at A
			if (ratioOfFurthestProjectionOfTheLineForClosestPoint < 0.0)
				return Vector2.Distance(checkPt, ptA);
			//if the interestion is at B
			else if (ratioOfFurthestProjectionOfTheLineForClosestPoint > 1.0)
				return Vector2.Distance(checkPt, ptB);
			//if the interestion is in between
			else
				return Vector2.Distance(checkPt, position);
		}

		//Fills a circle with points with a certain spacing
		public static void FillCircleWithPoints(ref List<Vector2> points, float radius, float spacing)
		{
			// Rings are placed around (0,0) from radius inward, each ring spacing closer to the
			// centre. The centre point itself is never added. spacing must be positive or the loop
			// never ends.
			float magnitude = radius;
			while (magnitude > 0)
			{
				float circumference = 2 * magnitude * (float)Math.PI;
				// A ring of radius r gets floor(2πr/spacing) points. With radius 10 and spacing 5
				// that is 12 points plus 6 on the inner ring, 18 in all.
				int floorCircumferenceOverSpacing = (int)Math.Floor(circumference / spacing);

				for (int i = 0; i < floorCircumferenceOverSpacing; i++)
				{
					points.Add(Polar((2 * (float)Math.PI) * i / ((float)floorCircumferenceOverSpacing), magnitude));
				}

				magnitude -= spacing;
			}
		}

		//A collision test for two moving circles
		public static float CollisionTime(Vector2 pos1, Vector2 pos2, Vector2 vel1, Vector2 vel2, float r1, float r2)
		{
			//if the velocities are the same then they will never hit each other...
			double velSquared = Math.Pow(vel2.X - vel1.X, 2) + Math.Pow(vel2.Y - vel1.Y, 2);
			// Zero relative velocity would divide by zero below, so -1 serves as the no-hit
			// result.
			if (velSquared == 0) return -1;

			//the quadratics established...
			double b = 2 * ((pos2.X - pos1.X) * (vel2.X - vel1.X) + (pos2.Y - pos1.Y) * (vel2.Y - vel1.Y));
			// c is the squared gap between centres minus the squared sum of the radii.
			double c = Math.Pow(pos2.X - pos1.X, 2) + Math.Pow(pos2.Y - pos1.Y, 2) - Math.Pow(r1 + r2, 2);

			//the value in the square root
			double determinant = Math.Pow(b, 2) - 4 * velSquared * c;

			//the smaller root
			double returnTime = (-b - Math.Sqrt(determinant)) / (2 * velSquared);

			//only hit the object if it is on the way down bro
			if (returnTime >= 0)
			{
				// A negative discriminant makes Sqrt return NaN, and NaN >= 0 is false, so a miss
				// also returns -1. Circles that already overlap have c < 0, so the smaller root is
				// negative and the result is -1 as well.
				return (float)returnTime;
			}
			//else don't wait the object will never hit bro
			else return -1;
		}

		//Easing functions
		public static void FIMultiplier(ref Vector2 vector, float frictionFactor, float elapsedTime)
		{
			// exp(-dt/f) does not depend on frame rate: two steps of dt/2 scale the same as one
			// step of dt. With dt equal to frictionFactor the multiplier is about 0.368.
			float myResult = (float)Math.Exp(-(elapsedTime / frictionFactor));

			vector.X *= myResult;
			vector.Y *= myResult;
		}
		public static void FIMultiplier(ref float value, float frictionFactor, float elapsedTime)
		{
			value = value * (float)Math.Exp(-(elapsedTime / frictionFactor));
		}
		public static float FIMultiplier(float frictionFactor, float elapsedTime) //for easing two quantities something -= vector.X * value
		{
			return (float)Math.Exp(-(elapsedTime / frictionFactor));
		}

		public static float FIMultiplierFactorFromPerFrame(float frameRate, float frictionFactor)
		{
			// Turns a per-frame multiplier m at frameRate into the frictionFactor that gives the
			// same decay. At 60 fps, m = 0.9 gives -1/60/ln(0.9), about 0.158. m must be between 0
			// and 1.
			return -1 / frameRate / (float)Math.Log(frictionFactor);
		}

		public static float FIDividor(float easeFactor, float elapsedTime, float frameRateEaseFactorWouldBeAppliedAt = 60f)
		{
			// Gives elapsed frames divided by easeFactor. With easeFactor 4 at 60 fps and dt =
			// 1/30, the result is 0.5.
			return (elapsedTime * frameRateEaseFactorWouldBeAppliedAt) / (easeFactor);
		}

		//Returns a random float between 0 and 1
		public static float RandFloat() //random float between 0 and 1
		{
			return (float)GetR.NextDouble();
		}

		//Returns a random float between min and max
		public static float RandFloat(float min, float max) //random float between min and max
		{
			// Uniform over [min, max). Swapping the arguments still works.
			return (float)GetR.NextDouble() * (max - min) + min;
		}

		//Returns a random float between min and max, using a specificed random
		public static float RandFloat(Random r, float min, float max)
		{
			return (float)r.NextDouble() * (max - min) + min;
		}

		//Returns a random float between min and max, negating half of the time
		public static float RandRotationSpeed(float min, float max)
		{
			// The sign is picked on its own, so the magnitude stays in [min, max).
			return ((float)GetR.NextDouble() * (max - min) + min) * (Coin() ? -1 : 1);
		}

		//Returns a random int between a minimum and a maximum
		public static int RandInt(int min, int max)
		{
			// max is exclusive, and min > max throws.
			return GetR.Next(min, max);
		}

		//Retunrns a random int, using a specified random
		public static int RandInt(Random r, int min, int max)
		{
			return r.Next(min, max);
		}

		//Returns a random int between 0 and some maximum
		public static int RandInt(int max) // random int between 0 and some number (exclusive)
		{
			return GetR.Next(max);
		}

		//Gets a random int from any point
		public static int RandInt()
		{
			return GetR.Next();
		}

		//Returns a random angle between 0 to 2PI
		public static float RandAngle()
		{
			return (float)GetR.NextDouble() * 2 * (float)Math.PI;
		}

		//Returns a random angle between two angles
		public static float RandAngle(float min, float max)
		{
			// min > max is taken as a range that wraps past 2π. The result is not wrapped back:
			// min 5.5 and max 0.5 give values in [5.5, about 6.78).
			if (min > max)
				return RandFloat(min, max + 2 * (float)Math.PI);
			else return RandFloat(min, max);
		}

		//Wrap angle
		public static void WrapAngle(ref float angle)
		{
			// In C#, % keeps the sign of the dividend, so negative results need 2π added. For
			// example, -1 becomes about 5.283, and the result stays in [0, 2π).
			angle = angle % (float)(2 * Math.PI);
			if (angle < 0) //When angle is negative, make it positive!
			{
				angle += (float)(2 * Math.PI);
			}
		}

		//Determine the difference between two angles
		public static float AngleDiff(float ang1, float ang2)
		{
			WrapAngle(ref ang1); //Always work with a wrapped angle
			WrapAngle(ref ang2);

			// The loops bring the result into [-π, π]. With ang1 0.1 and ang2 6.2, the raw 6.1
			// becomes about -0.183.
			float diff = (ang2 - ang1); //Difference between second and first angle
			while (diff > (float)Math.PI)
				diff -= (float)(2 * Math.PI);
			while (diff < -(float)Math.PI)
				diff += (float)(2 * Math.PI);
			return diff;
		}

		/// <summary>
		/// With 8 states and adjust 0, direction (-1,0) gives state 0, (1,0) gives state 4 and
		/// (0,1) gives state 6. totalStates must be positive, or stateChunk divides by zero.
		/// </summary>
		public static int GetDirState(Vector2 dir, int totalStates, int adjust)
		{
			//make two states per octant, six octants between three qudrants, so make it defined by number of states

			//Example six states: pi - 1/12pi is state zero, 1/12pi - 3/12pi exactly is state 1, 3/12pi - 5/12pi is state 2
			//5/12pi - 7/12pi is state 3 and 7/12pi - 9/12pi for state 4, and then 9/12pi - 11/12pi in state 5
			//so the cutoff for state 0 really comes at pi - 1/12pi then well at rads = -1/12pi all the way to 1/12pi
			float stateChunk = (2 * (float)Math.PI) / totalStates; //each state is a certain amount of angle of the total movement range, so adjust by that amount

			//shift by half a state so each state is centered on its direction
			float rads = (float)Math.Atan2(dir.Y, dir.X) + stateChunk * 0.5f;
			WrapAngle(ref rads);

			//Cast to integer
			int state = (int)Math.Floor(rads / stateChunk) + totalStates / 2 - adjust;

			//Wrap within states in case it's out of bounds
			while (state < 0) state += totalStates;
			while (!(state < totalStates)) state -= totalStates;

			// The adding and subtracting above always leaves the state in 0..totalStates-1.
			return state;
		}

		/// <summary>
		/// The angle is (dirState + adjust) / totalStates of a full turn. Here adjust is added and
		/// there is no half-turn offset, unlike in GetDirState. With 8 states, state 2 and adjust 1
		/// give 3π/4.
		/// </summary>
		public static float GetAngleFromDirState(int dirState, int totalStates, int adjust)
		{
			float adjustAngle = (float)(dirState) / totalStates * 2 * (float)Math.PI;
			adjustAngle += (float)(adjust) / totalStates * 2 * (float)Math.PI;
			WrapAngle(ref adjustAngle);

			return adjustAngle;
		}

		//Determine the difference between two angles, positive always
		public static float AbsAngleDiff(float ang1, float ang2)
		{
			float angleDiff = AngleDiff(ang1, ang2);
			if (angleDiff < 0) return -angleDiff;
			return angleDiff;
		}

		//Smooth method for changing an angle to another angle
		public static void EasedAngle(ref float currentAngle, float targetAngle, float easeFactor)
		{
			// MathHelper.WrapAngle makes the angle turn the short way round. currentAngle itself
			// is never wrapped. The step is per call, so easeFactor 2 halves the gap each call.
			currentAngle = currentAngle + MathHelper.WrapAngle(targetAngle - currentAngle) / easeFactor;
		}

		//Smooth method for changing one float value to another
		public static void EasedFloat(ref float currentValue, float targetValue, float easeFactor)
		{
			// easeFactor 4 moving from 0 toward 100 gives 25, then 43.75.
			currentValue = currentValue + (targetValue - currentValue) / easeFactor;
		}

		//Gets a unit vector out of an angle
		public static Vector2 AngleToVector(float angle)
		{
			return Polar(angle, 1);
		}

		//Gets the angle of a vector
		public static float VectorToAngle(this Vector2 vector)
		{
			return (float)Math.Atan2(vector.Y, vector.X);
		}

		//Gets the angle of a vector
		public static float VectorToAngle(IntVector2 vector)
		{
			return (float)Math.Atan2(vector.Y, vector.X);
		}

		//Determines if one position can be seen from another, assuming they just a look angle
		public static Boolean CanSee(Vector2 lookerPosition, Vector2 targetPosition, float lookDirection, float lookAngleRange)
		{
			float dx = targetPosition.X - lookerPosition.X;
			float dy = targetPosition.Y - lookerPosition.Y;
			float angle = (float)Math.Atan2(dy, dx);
			// The comparison is strict, so a target exactly on the edge of the cone is not seen.
			return AbsAngleDiff(angle, lookDirection) < lookAngleRange * .5f;
		}

		//Determines if value is between or equal to the absolute values of the bounds
		public static bool InAbsRange(float value, float min, float max)
		{
			// Only value is made positive, so InAbsRange(-3, 1, 5) is true.
			if (value < 0) value = -value;
			return InRange(value, min, max);
		}

		//Determines if value is between or equal to the bounds
		public static bool InRange(float value, float min, float max)
		{
			return value >= min && value <= max;
		}

		//Creates a value between 0.0 to 1.0 based on the distance between a min and max value
		public static float Ratio(float value, float min, float max)
		{
			// When min equals max and value equals min, 0/0 gives NaN.
			if (value < min) return 0;
			if (value > max) return 1;
			return ((float)(value - min)) / (float)(max - min);
		}

		//Gets the logarithmic function for a particular x, with the equation y = log(xA + 1), this includes 9 visually pleasing sections
		public static float FactorLog(float amount, float equationFactor)
		{
			return (float)Math.Log10(amount * equationFactor + 1);
		}

		//Gets the inverse function for a particular x, with the equation y = -1 / (xA + 1) + 1
		public static float FactorInverse(float amount, float equationFactor)
		{
			return -1 / (amount * equationFactor + 1) + 1;
		}

		//tag these two so it becomes obvious when using
		public static float FactorLogFunction(float currentAmount, float startValue, float deltaValue, float totalAmount)
		{
			// Factor 9/total makes log10(currentAmount*9/total + 1) reach 1 at currentAmount =
			// total, so the curve ends at startValue + deltaValue.
			return startValue + (FactorLog(currentAmount, 9f / (totalAmount)) * deltaValue);
		}

		//tag these two so it becomes obvious when using
		public static float FactorInverseFunction(float currentAmount, float startValue, float deltaValue, float totalAmount)
		{
			// At currentAmount = total this gives -1/10 + 1 = 0.9, so the curve ends at startValue
			// + 0.9 * deltaValue.
			return startValue + (FactorInverse(currentAmount, 9f / (totalAmount)) * deltaValue);
		}

		//Generates a randon XNA color
		public static Color RandColor()
		{
			return new Color(GetR.Next(256), GetR.Next(256), GetR.Next(256), 255);
		}

		//Generates a randon XNA color
		public static Color RandColor(int minColor)
		{
			// The 256 upper bound is exclusive, so 255 can be drawn. In the next overload maxColor
			// itself is never drawn.
			return new Color(GetR.Next(minColor, 256), GetR.Next(minColor, 256), GetR.Next(minColor, 256), 255);
		}

		//Generates a randon XNA color
		public static Color RandColor(int minColor, int maxColor)
		{
			return new Color(GetR.Next(minColor, maxColor), GetR.Next(minColor, maxColor), GetR.Next(minColor, maxColor), 255);
		}

		//much simpler to call
		public static Color UnpackColor(uint packedColor)
		{
			// R is the lowest byte and A the highest, so 0xFF0000FF is opaque red.
			return new Color
			{
				R = (byte)packedColor,
				G = (byte)((packedColor >> 8)),
				B = (byte)((packedColor >> 16)),
				A = (byte)((packedColor >> 24))
			};
		}

		public static Color HSVtoRGB(float hue, float saturation, float value)
		{
			float r, g, b;

			// hue runs over [0,1). A hue of exactly 1 or below 0 falls to the default branch and
			// returns white. f is the position inside the sixth of the wheel.
			int i = (int)(hue * 6.0f);
			float f = hue * 6.0f - i;
			float p = value * (1 - saturation);
			float q = value * (1 - f * saturation);
			float t = value * (1 - (1 - f) * saturation);

			switch (i)
			{
				case 0: r = value; g = t; b = p; break;
				case 1: r = q; g = value; b = p; break;
				case 2: r = p; g = value; b = t; break;
				case 3: r = p; g = q; b = value; break;
				case 4: r = t; g = p; b = value; break;
				case 5: r = value; g = p; b = q; break;
				default: r = 1; g = 1; b = 1; break;
			}

			return new Color(r, g, b);
		}

		public static SpriteEffects RandMirror()
		{
			// RandInt(3) only yields 0 to 2, so the both-axes flip is never returned.
			int randNum = Funk.RandInt(3);

			switch (randNum)
			{
				case 0: return SpriteEffects.None;
				case 1: return SpriteEffects.FlipHorizontally;
				case 2: return SpriteEffects.FlipVertically;
				default: throw new Exception("asdefs");
			}
		}

		//Chance of success
		public static bool Coin()
		{
			return GetR.NextDouble() < 0.5f;
		}

		//Percent chance of success
		public static bool Chance(float percentChanceOfSuccess)
		{
			// The value is a percentage: 100 always succeeds and 0 never does.
			return GetR.NextDouble() * 100 < percentChanceOfSuccess;
		}

		//Chance of success given a ratio
		public static bool RandChance(float successRatio)
		{
			return GetR.NextDouble() < successRatio;
		}

		public static SpriteEffects RandFlip()
		{
			if (GetR.NextDouble() < 0.5f) return SpriteEffects.None;
			else return SpriteEffects.FlipHorizontally;
		}

		//Random choice
		public static int RandChoice(int choice1, int choice2)
		{
			switch (GetR.Next(2))
			{
				case 0: return choice1;
				case 1: return choice2;
				default: throw new Exception("not choice thing derp");
			}
		}

		public static int RandChoice(int choice1, int choice2, int choice3)
		{
			switch (GetR.Next(3))
			{
				case 0: return choice1;
				case 1: return choice2;
				case 2: return choice3;
				default: throw new Exception("not choice thing derp");
			}
		}

		public static int RandChoice(int choice1, int choice2, int choice3, int choice4)
		{
			switch (GetR.Next(4))
			{
				case 0: return choice1;
				case 1: return choice2;
				case 2: return choice3;
				case 3: return choice4;
				default: throw new Exception("not choice thing derp");
			}
		}

		public static int RandChoice(int choice1, int choice2, int choice3, int choice4, int choice5)
		{
			switch (GetR.Next(5))
			{
				case 0: return choice1;
				case 1: return choice2;
				case 2: return choice3;
				case 3: return choice4;
				case 4: return choice5;
				default: throw new Exception("not choice thing derp");
			}
		}

		//Random choice given a randchancelist
		public static T RandChance<T>(List<RandChanceItem<T>> list)
		{
			float totalChanceAmount = 0;
			for (int i = 0; i < list.Count; i++) totalChanceAmount += list[i].chance;

			float sum = 0;
			float randChoice = (float)GetR.NextDouble() * totalChanceAmount;

			for (int i = 0; i < list.Count; i++)
			{
				sum += list[i].chance;
				// A zero chance gives an empty interval, so that item is never picked. If no item
				// matches, the first is returned. An empty list throws on list[0]. With chances 1
				// and 3, the first item is picked 25% of the time.
				if (randChoice < sum && randChoice >= (sum - list[i].chance)) return list[i].value;
			}
			return list[0].value;
		}

		//Shuffles a list
		public static void RandShuffle<T>(IList<T> list)
		{
			RandShuffle<T>(list, GetR);
		}

		//Shuffles a list using a specified random class
		public static void RandShuffle<T>(IList<T> list, Random r)
		{
			// Each slot from the end swaps with a random slot at or below it, so every order is
			// equally likely for a uniform r.
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = r.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		//Extentions
		public static Boolean MinMaxContainsPoint(Vector2 min, Vector2 max, Vector2 point)
		{
			return min.X <= point.X && max.X >= point.X && min.Y <= point.Y && max.Y >= point.Y;
		}

		//Extentions
		public static Boolean MinMaxContainsPoint(IntVector2 min, IntVector2 max, IntVector2 point)
		{
			return min.X <= point.X && max.X >= point.X && min.Y <= point.Y && max.Y >= point.Y;
		}

		//convert two vec2s to a rectangle
		public static Rectangle ToRectangle(Vector2 vec1, Vector2 vec2)
		{
			// Min and max are picked on the floats, then truncated toward zero, so x values -1.5
			// and 2.7 give -1 and 2, and width 4.
			int xMin = vec1.X < vec2.X ? (int)vec1.X : (int)vec2.X;
			int yMin = vec1.Y < vec2.Y ? (int)vec1.Y : (int)vec2.Y;
			int xMax = vec1.X > vec2.X ? (int)vec1.X : (int)vec2.X;
			int yMax = vec1.Y > vec2.Y ? (int)vec1.Y : (int)vec2.Y;
			//here's a little compensation
			//so when using an int area, a specific 1x1 area containing the point is represented by a rectangle that begins at the point
			//so we need to return (2, 3), (2, 3) = rectangle(2, 3, 1, 1)
			//and then a (-1, 0), (0, 1) is equal to a rectangle (-1, 0, 2, 2)
			//so to make it generic I say the width is (x2 - x1 + 1) make sense, as for the "plus one," you need it to be inclusive, and the rectangle contains minimum +- 1
			//for example rectangle (4, 4, 1, 1) also does not cover the points left of X 4 and below Y 4
			//(0, 0), (0, 1) -> rectangle (0, 0, 1, 2), that works
			return new Rectangle(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1);
		}

		public static Rectangle ToRectangle(IntVector2 vec1, IntVector2 vec2)
		{
			int xMin = vec1.X < vec2.X ? vec1.X : vec2.X;
			int yMin = vec1.Y < vec2.Y ? vec1.Y : vec2.Y;
			int xMax = vec1.X > vec2.X ? vec1.X : vec2.X;
			int yMax = vec1.Y > vec2.Y ? vec1.Y : vec2.Y;
			//here's a little compensation
			//so when using an int area, a specific 1x1 area containing the point is represented by a rectangle that begins at the point
			//so we need to return (2, 3), (2, 3) = rectangle(2, 3, 1, 1)
			//and then a (-1, 0), (0, 1) is equal to a rectangle (-1, 0, 2, 2)
			//so to make it generic I say the width is (x2 - x1 + 1) make sense, as for the "plus one," you need it to be inclusive, and the rectangle contains minimum +- 1
			//for example rectangle (4, 4, 1, 1) also does not cover the points left of X 4 and below Y 4
			//(0, 0), (0, 1) -> rectangle (0, 0, 1, 2), that works
			return new Rectangle(xMin, yMin, xMax - xMin + 1, yMax - yMin + 1);
		}

		//convert two vec2s to a min and a max
		public static void ToMinMax(Vector2 vec1, Vector2 vec2, out Vector2 min, out Vector2 max)
		{
			float xMin = vec1.X < vec2.X ? vec1.X : vec2.X;
			float yMin = vec1.Y < vec2.Y ? vec1.Y : vec2.Y;
			float xMax = vec1.X > vec2.X ? vec1.X : vec2.X;
			float yMax = vec1.Y > vec2.Y ? vec1.Y : vec2.Y;

			min = new Vector2(xMin, yMin);
			max = new Vector2(xMax, yMax);
		}

		public static void ToMinMax(IntVector2 vec1, IntVector2 vec2, out IntVector2 min, out IntVector2 max)
		{
			int xMin = vec1.X < vec2.X ? vec1.X : vec2.X;
			int yMin = vec1.Y < vec2.Y ? vec1.Y : vec2.Y;
			int xMax = vec1.X > vec2.X ? vec1.X : vec2.X;
			int yMax = vec1.Y > vec2.Y ? vec1.Y : vec2.Y;

			min = new IntVector2(xMin, yMin);
			max = new IntVector2(xMax, yMax);
		}

		//convert rectangle to two vec2s, seems pointless and will probably never be used
		public static void ToMinMax(Rectangle rect, out IntVector2 min, out IntVector2 max)
		{
			min = new IntVector2(rect.X, rect.Y);
			// The 1 is subtracted to turn ToRectangle's exclusive edge back into an inclusive max:
			// (2,3,1,1) gives min = max = (2,3).
			max = new IntVector2(rect.X + rect.Width - 1, rect.Y + rect.Height - 1);
		}

		//extentsion that determines if an IntPoint exists inside any one of the given rectangles (all the rectangles are inclusive)
		public static Boolean PointInRectangles(IntVector2 point, List<Rectangle> rects)
		{
			Point p = new Point(point.X, point.Y);
			for (int i = 0; i < rects.Count; i++)
			{
				// Rectangle.Contains excludes the right and bottom edges. ToRectangle's +1 keeps
				// the inclusive max inside.
				if (rects[i].Contains(p)) return true;
			}
			return false;
		}

		//my own method for adding values to one list from another
		public static void AddRange<T>(List<T> toThisList, List<T> fromThisList)
		{
			for (int i = 0; i < fromThisList.Count; i++)
			{
				toThisList.Add(fromThisList[i]);
			}
		}

		//Sorting

		//A generic insertion sort function for many sorts were you can pass in your own comparer and stuff
		public static void InsertionSort<T>(List<T> list, Comparison<T> comparer)
		{
			for (int i = 1; i < list.Count; i++)
			{
				T key = list[i];
				int j = i - 1;

				// Only a strictly greater item is moved, so equal items keep their order.
				while (j >= 0 && comparer(list[j], key) > 0)
				{
					list[j + 1] = list[j];
					j = j - 1;
				}
				list[j + 1] = key;
			}
		}

		//Returns a dictionary with flipped key/values, but make sure your key is the string and value is the object
		public static Dictionary<T, G> FlipDictionary<T, G>(Dictionary<G, T> toFlip)
		{
			Dictionary<T, G> flipped = new Dictionary<T, G>();
			foreach (KeyValuePair<G, T> item in toFlip)
			{
				// Values become keys, so a duplicate or null value throws.
				flipped.Add(item.Value, item.Key);
			}
			return flipped;
		}

		//Given a base value, what exponent is >= our compared number
		public static int NearestGreaterOrEqualPower(float baseVal, float num)
		{
			// Tries exponents 0 to 999. A num of 1 or less gives 0, base 2 with num 5 gives 3, and
			// a base at or below 1 with num > 1 gives int.MaxValue.
			for (int i = 0; i < 1000; i++)
			{
				float power = (float)Math.Pow(baseVal, i);
				if (power >= num) return i;
			}
			return int.MaxValue;
		}
	}
}
