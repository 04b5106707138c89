// Stand-in for the Android host (not the real Android platform): Android.Runtime, which Activity1 names in a using line.
namespace Android.Runtime
{
    /// <summary>
    /// A Java-side object. Activity1 uses it only through View.IOnApplyWindowInsetsListener,
    /// which derives from it as on Android; no members are called.
    /// </summary>
    public interface IJavaObject
    {
    }
}
