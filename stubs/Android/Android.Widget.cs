// Stand-in for the Android host (not the real Android platform): Android.Widget, which Activity1 names in a using line.
namespace Android.Widget
{
    /// <summary>
    /// Activity1 uses nothing from Android.Widget; this smallest declaration only lets its
    /// "using Android.Widget;" line name a namespace that exists.
    /// </summary>
    public interface ICheckable
    {
    }
}
