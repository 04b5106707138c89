// Stand-in for the Android host (not the real Android platform): the Android.Content.PM enums Activity1's manifest entry uses.
using System;

namespace Android.Content.PM
{
    /// <summary>How a launch of the activity joins a task (values as on Android).</summary>
    public enum LaunchMode
    {
        SingleInstance = 3,
    }

    /// <summary>The orientation the activity is shown in (values as on Android).</summary>
    public enum ScreenOrientation
    {
        UserLandscape = 11,
    }

    /// <summary>Configuration changes the activity handles itself (values as on Android).</summary>
    [Flags]
    public enum ConfigChanges
    {
        Locale = 0x4,
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }
}
