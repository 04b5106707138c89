// Stand-in for the Android host (not the real Android platform): Android.App types Activity1 uses.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// The manifest entry of an activity; the host reads these values to register and launch it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public bool MainLauncher { get; set; }
        public string Icon { get; set; }
        public string RoundIcon { get; set; }
        public string Theme { get; set; }
        public bool AlwaysRetainTaskState { get; set; }
        public LaunchMode LaunchMode { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public bool ResizeableActivity { get; set; }
    }

    /// <summary>
    /// A screen of the app: owns its window and shows one content view in it.
    /// </summary>
    public class Activity : Context
    {
        /// <summary>The window the activity draws into.</summary>
        public Window Window { get; } = new Window();

        /// <summary>The view last given to SetContentView.</summary>
        public View ContentView { get; private set; }

        /// <summary>
        /// Called by the host when the activity starts. Internal as well as protected so the
        /// host (Instrumentation) can call it, as the platform does.
        /// </summary>
        protected internal virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        /// <summary>Called by the host when the activity ends.</summary>
        protected internal virtual void OnDestroy()
        {
        }

        /// <summary>Makes the view the content of the activity's window.</summary>
        public void SetContentView(View view)
        {
            ContentView = view;
        }
    }

    /// <summary>
    /// The host's side of an activity's life: it calls the activity's lifecycle methods.
    /// </summary>
    public class Instrumentation
    {
        /// <summary>Starts the activity, as the platform does when the app is launched.</summary>
        public virtual void CallActivityOnCreate(Activity activity, Bundle icicle)
        {
            activity.OnCreate(icicle);
        }
    }
}
