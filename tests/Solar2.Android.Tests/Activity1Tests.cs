using System;
using System.IO;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Microsoft.Xna.Framework.Input.Touch;
using Power;
using Solar2;
using Solar2.Android;
using Xunit;

public class Activity1Tests
{
    /// <summary>
    /// Plays the Android host: starts Activity1, then gives it system-window insets
    /// (left 10, top 20, right 30, bottom 40).
    /// </summary>
    [Fact]
    public void OnCreateStartsTheGameAndInsetsReachIt()
    {
        Activity1 activity = new Activity1();
        new Instrumentation().CallActivityOnCreate(activity, new Bundle());

        // The defaults are the embedded copies of the two files.
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.txt")), Main.DefaultConfigString);
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "controls.txt")), Main.DefaultControlsString);
        // Only Main's constructor sets these gestures (the default is none).
        Assert.Equal(GestureType.Tap | GestureType.DoubleTap | GestureType.DragComplete | GestureType.HorizontalDrag, TouchPanel.EnabledGestures);

        WindowInsets insets = new WindowInsets();
        insets.SetInsets(WindowInsets.Type.SystemBars(), Insets.Of(10, 20, 30, 40));
        Assert.Same(insets, activity.OnApplyWindowInsets(new View(), insets));

        // SetSafes widens left and right to the larger of the two.
        Assert.Equal(new[] { 30, 30, 20, 40 }, new[] { PowerMain.SafeLeft, PowerMain.SafeRight, PowerMain.SafeTop, PowerMain.SafeBottom });
    }
}
