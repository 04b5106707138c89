// Stand-in for the Android host (not the real platform): MonoGame-Android's activity base, which DesktopGL lacks.
using Android.App;

namespace Microsoft.Xna.Framework
{
    /// <summary>The activity a MonoGame game runs in on Android.</summary>
    public class AndroidGameActivity : Activity
    {
    }
}
