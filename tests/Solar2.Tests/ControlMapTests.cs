/*
 * Tests ControlMap's parsing, formatting and file handling. Each test gets its own map from Map():
 * four known control names plus a default text. The tests then check three things: that loaded
 * lines replace those defaults, that bound names fill format placeholders, and that a saved file
 * is read back.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Solar2.Tests;

public class ControlMapTests
{
    static ControlMap Map()
    {
        var map = new ControlMap();
        // The array lists the names the map knows, each ending in "="; the text gives their
        // default bindings one per line, with several values joined by commas, as in "Up,W".
        map.Init(new[] { Controls.Up, Controls.SmallestAbsorb, "GamePad_Up=", "Joystick_Joystick=" },
            "Keys_Up=Up,W\nKeys_SmallestAbsorb=Space\nGamePad_Up=DPadUp\nJoystick_Joystick=LeftJoystick");
        return map;
    }

    [Fact]
    public void OwnLinesOverrideDefaultsAndUnparsableLinesChangeNothing()
    {
        var map = Map();
        // Three edge cases at once: "keys_up" still matches Keys_Up despite its case, the unknown
        // key name leaves Space in place, and the "//" line is skipped, so Up ends as PageUp, not
        // Down.
        map.LoadFromString("keys_up=PageUp\nKeys_SmallestAbsorb=NoSuchKey\n// Keys_Up=Down");
        Assert.Equal(new[] { Keys.PageUp }, map.GetKeys(Controls.Up));
        Assert.Equal(new[] { Keys.Space }, map.GetKeys(Controls.SmallestAbsorb));
        Assert.Equal(new[] { Buttons.DPadUp }, map.GetButtons("GamePad_Up="));
        Assert.True(map.IsKeyUsed(Keys.PageUp));
        // W is no longer used because a loaded line replaces the whole list of keys, not just the
        // first.
        Assert.False(map.IsKeyUsed(Keys.W));
        // Both a name the map never got and a keys name read as buttons throw a plain Exception.
        Assert.Throws<Exception>(() => map.GetKeys("Keys_Unknown="));
        Assert.Throws<Exception>(() => map.GetButtons(Controls.Up));
    }

    [Fact]
    public void FormatsTheBoundNamesIntoPlaceholders()
    {
        var map = Map();
        // Several keys for one control are joined with " / ".
        Assert.Equal("Move: Up / W, absorb: Space", map.FormatKeyString("Move: {0}, absorb: {1}", 2, 1, Controls.Up, Controls.SmallestAbsorb));
        // With one name for two placeholders, the second is filled with nothing.
        Assert.Equal("[Up][]", map.FormatKeyString("[{0}][{1}]", 1, 2, Controls.Up));
        Assert.Equal("stick LeftJoystick", map.FormatJoystickString("stick {0}", 1, "Joystick_Joystick="));
    }

    [Fact]
    public void SavedFileIsReadBackAndMissingFileIsReported()
    {
        string dir = Path.Combine(Path.GetTempPath(), "solar2-controls-" + Guid.NewGuid().ToString("N"));
        var map = Map();
        // The folder does not exist yet, so loading reports false; saving then creates it.
        Assert.False(map.TryLoadFromPath(dir, "controls.txt"));
        Assert.True(map.TrySaveToPath(dir, "controls.txt", "Keys_Up=Home"));
        Assert.True(map.TryLoadFromPath(dir, "controls.txt"));
        Assert.Equal(new[] { Keys.Home }, map.GetKeys(Controls.Up));
        Directory.Delete(dir, true);
    }
}
