/*
 * Android launcher activity that registers itself as the game's activity, builds the Main game,
 * makes the window fullscreen, shows the game's window as its content and starts the game running.
 */
using Microsoft.Xna.Framework;

using Android.App;
using Android.OS;
using Android.Views;
using Android.Content.PM;

namespace Solar2 {
    /// <summary>
    /// The listed configuration changes are handled by the activity itself, so rotating the device
    /// or changing the keyboard does not recreate it.
    /// </summary>
    [Activity(Label = "Solar 2", MainLauncher = true, Theme="@android:style/Theme.NoTitleBar.Fullscreen",
        AlwaysRetainTaskState=true, ClearTaskOnLaunch=true, LaunchMode=LaunchMode.SingleInstance,
        ConfigurationChanges=(ConfigChanges.Orientation|ConfigChanges.ScreenSize|ConfigChanges.Keyboard|ConfigChanges.KeyboardHidden))]
    public class Activity1 : AndroidGameActivity
    {
        public Activity1()
        {
        }

        
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            Game.Activity = this;

            var g = new Main();
            Window.SetFlags(WindowManagerFlags.Fullscreen, 
                WindowManagerFlags.Fullscreen);
            SetContentView(g.Window);
            g.Run();
        }
    }
}
