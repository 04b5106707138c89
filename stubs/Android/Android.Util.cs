// Stand-in for the Android host (not the real Android platform): Android.Util types Activity1 uses.
namespace Android.Util
{
    /// <summary>A display's metrics, set by the host for the display the app is shown on.</summary>
    public class DisplayMetrics
    {
        /// <summary>Physical pixels per inch along X.</summary>
        public float Xdpi { get; set; }
        /// <summary>Physical pixels per inch along Y.</summary>
        public float Ydpi { get; set; }
    }
}
