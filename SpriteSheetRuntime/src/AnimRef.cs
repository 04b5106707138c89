using System.Diagnostics.CodeAnalysis;

namespace SpriteSheetRuntime
{
    /// <summary>
    /// A lightweight reference to a particular animation clip stored within a <see cref="SpriteSheet"/>.
    /// </summary>
    /// <remarks>
    /// This struct holds the *indices* needed to look up an Anim in a SpriteSheetCollection:
    /// - SpriteSheetIndex: the sheet’s index inside SpriteSheetCollection
    /// - AnimIndex: the animation’s index inside that sheet’s AnimList
    ///
    /// AnimRef itself does NOT load content, allocate resources, or interact with MonoGame directly.
    /// It is safe to store in ECS components, serialize, or pass between systems.
    /// </remarks>
    public struct AnimRef
    {
        /// <summary>Index of the sheet within SpriteSheetCollection.</summary>
        public int SpriteSheetIndex;

        /// <summary>Index of the animation within the sheet’s AnimList.</summary>
        public int AnimIndex;

        public AnimRef(int spriteSheetIndex, int animIndex)
        {
            SpriteSheetIndex = spriteSheetIndex;
            AnimIndex = animIndex;
        }

        // Sentinel value representing "No anim".
        public static readonly AnimRef None = new(-1, -1);

        // Constructor overload. I know it's dumb and redundant, shut up :)
        public AnimRef()
        {
            // The default is slot 0, which Add(sheet) never fills, so a default AnimRef only
            // resolves if a sheet was placed at 0 by index.
            SpriteSheetIndex = 0;
            AnimIndex = 0;
        }

        // ------------------------------------------------------------
        // Equality is implemented manually for readability and safety.
        //
        // Structs implement equality by comparing all fields, but explicit
        // implementation makes intent clear to the reader:
        // "AnimRef equality depends only on both indices."
        // ------------------------------------------------------------
        public static bool operator ==(AnimRef lhs, AnimRef rhs)
        {
            return lhs.Equals(rhs);
        }

        public static bool operator !=(AnimRef lhs, AnimRef rhs)
        {
            return !lhs.Equals(rhs);
        }

        /// <summary>
        /// Any object that is not an AnimRef, null included, is unequal, so None equals only
        /// another (-1, -1).
        /// </summary>
        public override readonly bool Equals([NotNullWhen(true)] object? obj)
        {
            return obj is AnimRef other &&
                   other.SpriteSheetIndex == SpriteSheetIndex &&
                   other.AnimIndex == AnimIndex;
        }

        // Hash must be consistent with Equals (same-value objects -> same hash).
        public override readonly int GetHashCode()
        {
            // Mixing both fields keeps equal refs on equal hashes, which Dictionary and HashSet
            // keys rely on.
            return System.HashCode.Combine(SpriteSheetIndex, AnimIndex);
        }
    }
}
