/*
 * Defines an integer two-component vector with arithmetic operators, component-wise equality and
 * conversions to XNA's Vector2. Multiplying by an int keeps an IntVector2, while multiplying by a
 * float, the implicit conversion, ToVector2 and Center all give a Vector2. ==, Equals and
 * GetHashCode agree on equal X and Y, so equal vectors hash alike.
 */
using Microsoft.Xna.Framework;

namespace Power
{
    public struct IntVector2
    {
        public int X;
        public int Y;


        public IntVector2(int X, int Y)
        {
            this.X = X;
            this.Y = Y;
        }

        /// <summary>
        /// Exposed through properties, and since this is a struct each read hands the caller a
        /// copy, so the shared static value cannot be changed through Zero.
        /// </summary>
        private static IntVector2 zero = new IntVector2(0, 0);
        public static IntVector2 Zero { get { return zero; } }

        private static IntVector2 one = new IntVector2(1, 1);
        public static IntVector2 One { get { return one; } }

        private static IntVector2 negativeOne = new IntVector2(-1, -1);
        public static IntVector2 NegativeOne { get { return negativeOne; } }


        public static IntVector2 operator +(IntVector2 vec1, IntVector2 vec2)
        {
            return new IntVector2(vec1.X + vec2.X, vec1.Y + vec2.Y);
        }
        public static IntVector2 operator -(IntVector2 vec1, IntVector2 vec2)
        {
            return new IntVector2(vec1.X - vec2.X, vec1.Y - vec2.Y);
        }
        public static IntVector2 operator -(IntVector2 vec1)
        {
            return new IntVector2(-vec1.X, -vec1.Y);
        }
        public static IntVector2 operator *(IntVector2 vec1, int multiplier)
        {
            return new IntVector2(vec1.X * multiplier, vec1.Y * multiplier);
        }
        /// <summary>
        /// A float multiplier gives a Vector2, so (3,4) times 0.5f gives (1.5, 2).
        /// </summary>
        public static Vector2 operator *(IntVector2 vec1, float multiplier)
        {
            return new Vector2(vec1.X * multiplier, vec1.Y * multiplier);
        }
        public static bool operator !=(IntVector2 vec1, IntVector2 vec2)
        {
            return (vec1.X != vec2.X) || (vec1.Y != vec2.Y);
        }
        public static bool operator ==(IntVector2 vec1, IntVector2 vec2)
        {
            return (vec1.X == vec2.X) && (vec1.Y == vec2.Y);
        }
        public static implicit operator Vector2(IntVector2 vec1)
        {
            return new Vector2(vec1.X, vec1.Y);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            // Requires the exact IntVector2 type, so a boxed Vector2 holding the same numbers is
            // not equal.
            if (obj.GetType() != this.GetType()) return false;

            IntVector2 vec = (IntVector2)obj;
            return X == vec.X && Y == vec.Y;
        }

        public bool Equals(IntVector2 intObj)
        {
            return X == intObj.X && Y == intObj.Y;
        }

        public override int GetHashCode()
        {
            // Mixes X and then Y with the multiplier 13. For (1,2): 13*27+1 = 352, then 13*352+2 =
            // 4578.
            int hash = 27;
            hash = (13 * hash) + X.GetHashCode();
            hash = (13 * hash) + Y.GetHashCode();

            return hash;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(X, Y);
        }

        public static Vector2 Center(IntVector2 vec1, IntVector2 vec2)
        {
            Vector2 ret = Vector2.Zero;

            // Both branches add half the gap to the smaller coordinate, so the order of the
            // arguments does not matter. X values 4 and 1 give (4-1)*0.5+1 = 2.5.
            if (vec2.X > vec1.X)
            {
                ret.X = ((vec2.X - vec1.X) * 0.5f) + vec1.X;
            }
            else
            {
                ret.X = ((vec1.X - vec2.X) * 0.5f) + vec2.X;
            }

            if (vec2.Y > vec1.Y)
            {
                ret.Y = ((vec2.Y - vec1.Y) * 0.5f) + vec1.Y;
            }
            else
            {
                ret.Y = ((vec1.Y - vec2.Y) * 0.5f) + vec2.Y;
            }
            return ret;
        }

        public override string ToString()
        {
            return string.Format("IntVector2: [{0},{1}]", X, Y);
        }
    }
}
