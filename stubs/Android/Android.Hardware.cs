// Stand-in for the Android host (not the real Android platform): Android.Hardware, which Activity1 names in a using line.
namespace Android.Hardware
{
    /// <summary>
    /// Activity1 uses nothing from Android.Hardware; this smallest declaration only lets its
    /// "using Android.Hardware;" line name a namespace that exists.
    /// </summary>
    public interface ISensorEventListener
    {
    }
}
