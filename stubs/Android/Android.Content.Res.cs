// Stand-in for the Android host (not the real Android platform): Android.Content.Res types Activity1 uses.
using Android.Util;

namespace Android.Content.Res
{
    /// <summary>The app's resources; Activity1 reads the display's metrics from them.</summary>
    public class Resources
    {
        /// <summary>The metrics of the display the app is shown on.</summary>
        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }
}
