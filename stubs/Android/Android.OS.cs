// Stand-in for the Android host (not the real Android platform): Android.OS types Activity1 uses.
namespace Android.OS
{
    /// <summary>The state an activity saved before it was last stopped; Activity1 only passes it on.</summary>
    public sealed class Bundle
    {
    }
}
