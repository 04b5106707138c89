/*
 * Tests how a SpriteSheet is built from a hand-written xnb stream. Runs of equal consecutive keys
 * become one animation each, found by name or by its index in order of appearance. A key that
 * comes back after a different key makes the load throw.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Xunit;

namespace Solar2.Tests;

public class SpriteSheetTests
{
    /// <summary>
    /// The body refers to these readers by their 1-based place in this list, with 0 meaning null,
    /// so the order must match the numbers written below.
    /// </summary>
    static readonly string[] Readers =
    {
        "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime",
        "Microsoft.Xna.Framework.Content.StringReader",
        "Microsoft.Xna.Framework.Content.ArrayReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]",
        "Microsoft.Xna.Framework.Content.RectangleReader",
        "Microsoft.Xna.Framework.Content.ArrayReader`1[[Microsoft.Xna.Framework.Vector2, MonoGame.Framework]]",
        "Microsoft.Xna.Framework.Content.Vector2Reader",
        "Microsoft.Xna.Framework.Content.ArrayReader`1[[System.String, System.Private.CoreLib]]",
    };

    static SpriteSheet Sheet(params string[] keys) => Xnb.Load<SpriteSheet>(Xnb.Write(Readers, w =>
    {
        w.Write7BitEncodedInt(1);                       // SpriteSheetReader
        w.Write7BitEncodedInt(2); w.Write("sheet");     // name
        w.Write7BitEncodedInt(0);                       // no texture
        w.Write7BitEncodedInt(3); w.Write(keys.Length);
        // Each key gets a 4 by 4 rectangle, placed side by side at x = 0, 4, 8 and so on.
        for (int i = 0; i < keys.Length; i++) { w.Write(i * 4); w.Write(0); w.Write(4); w.Write(4); }
        // Three Vector2 arrays follow, each holding (2, 2) for every key.
        for (int v = 0; v < 3; v++)
        {
            w.Write7BitEncodedInt(5); w.Write(keys.Length);
            for (int i = 0; i < keys.Length; i++) { w.Write(2f); w.Write(2f); }
        }
        w.Write7BitEncodedInt(7); w.Write(keys.Length);
        foreach (var k in keys) { w.Write7BitEncodedInt(2); w.Write(k); }
    }));

    [Fact]
    public void RunsOfEqualKeysBecomeAnimsByNameAndIndex()
    {
        // Six keys give three animations: ship at index 0 with 2 frames, star at 1, and planet at
        // 2 with 3 frames. TotalTextures still counts all six.
        var sheet = Sheet("ship", "ship", "star", "planet", "planet", "planet");
        Assert.Equal("sheet", sheet.Name);
        Assert.Equal(6, sheet.TotalTextures);
        Assert.Same(sheet.GetAnim("star"), sheet.GetAnim(1));
        Assert.Same(sheet.GetAnim("planet"), sheet.GetAnim(2));
        Assert.Null(sheet.GetAnim(-1));
        Assert.Equal(3, sheet.GetAnim("planet").TotalFrames);
        Assert.Equal(2, sheet.GetAnim("ship").TotalFrames);
    }

    [Fact]
    public void KeyInTwoSeparateRunsThrows()
    {
        var e = Assert.ThrowsAny<Exception>(() => Sheet("a", "b", "a"));
        // The ArgumentException may come wrapped by the loader, so either the inner exception or
        // the exception itself is checked.
        Assert.IsType<ArgumentException>(e.InnerException ?? e);
    }
}
