// Stand-in for the Android host (not the real Android platform): Android.Content types Activity1 uses.
using Android.Content.Res;

namespace Android.Content
{
    /// <summary>
    /// What an activity has from the app's environment; Activity1 uses its Resources.
    /// </summary>
    public abstract class Context
    {
        /// <summary>The app's resources for the current display.</summary>
        public Resources Resources { get; } = new Resources();
    }
}
