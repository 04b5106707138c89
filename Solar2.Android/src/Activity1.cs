/*
 * Starts the Solar 2 game on Android from a single landscape, single-instance activity. On
 * creation it loads the embedded default config and controls text into static fields on Main,
 * builds the game and uses its View as the screen. It then hides the system bars and lets drawing
 * extend into display cutouts. It records the screen DPI and reports safe-area margins to Main
 * through a window-insets callback before running the game loop. Destroying the activity ends the
 * process.
 */
using System;
using System.IO;
using System.Reflection;

using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Hardware;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Solar2;

namespace Solar2.Android
{
    [Activity(Label = "Solar 2 Demo", MainLauncher = true, Icon = "@mipmap/ic_launcher", RoundIcon = "@mipmap/ic_launcher_round", Theme = "@style/Theme.Splash", AlwaysRetainTaskState = true, LaunchMode = global::Android.Content.PM.LaunchMode.SingleInstance, ScreenOrientation = global::Android.Content.PM.ScreenOrientation.UserLandscape, ConfigurationChanges = global::Android.Content.PM.ConfigChanges.Locale | global::Android.Content.PM.ConfigChanges.Keyboard | global::Android.Content.PM.ConfigChanges.KeyboardHidden | global::Android.Content.PM.ConfigChanges.Orientation | global::Android.Content.PM.ConfigChanges.ScreenSize, ResizeableActivity = false)]
    public class Activity1 : AndroidGameActivity, View.IOnApplyWindowInsetsListener
    {
        /// <summary>
        /// Taken from the game's services on API 23 and above, and used both as the content view
        /// and as the target of the insets listener.
        /// </summary>
        View _view;

        protected override void OnCreate(Bundle bundle)
        {
            // Below API 23 the base OnCreate is skipped, and so are the view setup and Run further
            // down.
            if (OperatingSystem.IsAndroidVersionAtLeast(23))
            {
                base.OnCreate(bundle);
            }

            Assembly assembly = Assembly.GetExecutingAssembly();

            // The name must match the embedded resource's manifest name; if no such resource
            // exists the stream is null and the StreamReader constructor throws.
            using (Stream stream = assembly.GetManifestResourceStream("Solar2.Android.config.txt"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    // Both default strings are assigned before the Main instance is created below.
                    Main.DefaultConfigString = reader.ReadToEnd();
                }
            }

            using (Stream stream = assembly.GetManifestResourceStream("Solar2.Android.controls.txt"))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    Main.DefaultControlsString = reader.ReadToEnd();
                }
            }

            Main g = new Main();

            if (OperatingSystem.IsAndroidVersionAtLeast(23))
            {
                _view = g.Services.GetService(typeof(View)) as View;
                SetContentView(_view);
            }

            if (OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                // Decor fitting is turned off only on APIs 30 through 34, so on 35 and above this
                // call is skipped.
                if (!OperatingSystem.IsAndroidVersionAtLeast(35))
                {
                    Window.SetDecorFitsSystemWindows(false);
                }

                Window.InsetsController.Hide(WindowInsets.Type.StatusBars() | WindowInsets.Type.NavigationBars());
            }
            else if (OperatingSystem.IsAndroidVersionAtLeast(21))
            {
#pragma warning disable CA1416, CA1422
                Window.DecorView.SystemUiVisibility = (SystemUiFlags)(5894);
#pragma warning restore CA1416, CA1422
            }

            if (OperatingSystem.IsAndroidVersionAtLeast(28))
            {
#pragma warning disable CA1416
                // ShortEdges lets the window draw into cutout areas on the short edges, so the
                // insets listener below reports how much of the screen is covered.
                Window.Attributes.LayoutInDisplayCutoutMode = LayoutInDisplayCutoutMode.ShortEdges;
#pragma warning restore CA1416

                // This relies on _view having been set in the API 23 branch above.
                _view.SetOnApplyWindowInsetsListener(this);
            }

            if (OperatingSystem.IsAndroidVersionAtLeast(21))
            {
#pragma warning disable CA1416, CA1422
                var metrics = Resources.DisplayMetrics;
#pragma warning restore CA1416, CA1422

                // Averages the horizontal and vertical densities; for example, 400 and 420 give
                // 410.
                Main.DPI = (metrics.Xdpi + metrics.Ydpi) * 0.5f;
            }

            if (OperatingSystem.IsAndroidVersionAtLeast(23))
            g.Run();
        }

        protected override void OnDestroy()
        {
            if (OperatingSystem.IsAndroidVersionAtLeast(23))
            {
                base.OnDestroy();
            }

            // Exits the whole process, so no game state survives into a later launch of the
            // activity.
            System.Environment.Exit(0);
        }

        /// <summary>
        /// Passes margins to Main.SetSafes in left, right, top, bottom order and returns the insets
        /// unchanged.
        /// </summary>
        public WindowInsets? OnApplyWindowInsets(View? v, WindowInsets? insets)
        {
#pragma warning disable CA1416, CA1422, CA2000
            if (OperatingSystem.IsAndroidVersionAtLeast(30))
            {
                // On API 30 and above, system bars and cutouts are merged into one set of margins;
                // older versions use system-window insets first, then stable insets, and if
                // neither is present SetSafes is not called.
                global::Android.Graphics.Insets newInsets = insets.GetInsets(WindowInsets.Type.SystemBars() | WindowInsets.Type.DisplayCutout());
                Main.SetSafes(newInsets.Left, newInsets.Right, newInsets.Top, newInsets.Bottom);
            }
            else if (insets.HasSystemWindowInsets)
            {
                Main.SetSafes(insets.SystemWindowInsetLeft, insets.SystemWindowInsetRight, insets.SystemWindowInsetTop, insets.SystemWindowInsetBottom);
            }
            else if (insets.HasStableInsets)
            {
                Main.SetSafes(insets.StableInsetLeft, insets.StableInsetRight, insets.StableInsetTop, insets.StableInsetBottom);
            }
#pragma warning restore

            return insets;
        }
    }
}
