// Stand-in for the Android host (not the real platform): the base the Android build's resource designer derives Resource from.
namespace _Microsoft.Android.Resource.Designer
{
    /// <summary>
    /// Holds the app's resource ids on Android; Activity1 names its resources by string
    /// ("@mipmap/ic_launcher"), so no ids are needed here.
    /// </summary>
    public class ResourceConstant
    {
    }
}
