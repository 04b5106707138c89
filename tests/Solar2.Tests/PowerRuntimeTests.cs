/*
 * Tests the PowerRuntime XML loaders: WaveSheetContent for lists of audio items, and
 * FlashAnimationContent for a timeline, a library of sub-timelines and named polygons. Each test
 * writes its XML into its own Guid-named folder under the program's folder and loads it by that
 * relative path. The folders are not deleted afterwards.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using PowerRuntime;
using Xunit;

namespace Solar2.Tests;

public class PowerRuntimeTests
{
    // TitleContainer reads paths relative to the program's folder, as the game's content does.
    static string Dir(string file, string xml)
    {
        // The Guid keeps each test's files apart.
        string dir = Path.Combine("testdata", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, dir));
        File.WriteAllText(Path.Combine(AppContext.BaseDirectory, dir, file), xml);
        return dir;
    }

    /// <summary>
    /// Builds one audio item; Instances and Priority are given as text so a test can pass a
    /// non-number.
    /// </summary>
    static string Item(string name, string instances, string priority) =>
        $"<Item><Name>{name}</Name><Link>Audio/{name}</Link><Instances>{instances}</Instances><Type>sfx</Type><Priority>{priority}</Priority></Item>";

    [Fact]
    public void WaveSheetReadsItemsByPositionInOrder()
    {
        var sheet = WaveSheetContent.LoadFromXML(Dir("a.xml",
            $"<XnaContent><Asset><Name>sfx</Name><Items>{Item("boom", "3", "2")}{Item("zap", "1", "7")}</Items></Asset></XnaContent>"), "a.xml");
        Assert.Equal("sfx", sheet.SheetName);
        // Items come back in the order the XML lists them.
        Assert.Equal(new[] { "boom", "zap" }, Array.ConvertAll(sheet.AudioItems, i => i.Name));
        Assert.Equal("Audio/zap", sheet.AudioItems[1].Link);
        Assert.Equal(3, sheet.AudioItems[0].NumInstances);
        Assert.Equal("sfx", sheet.AudioItems[0].Type);
        Assert.Equal(7, sheet.AudioItems[1].Priority);
    }

    [Fact]
    public void WaveSheetWithNonNumericCountFailsWholeSheet()
    {
        string dir = Dir("b.xml", $"<XnaContent><Asset><Name>s</Name><Items>{Item("ok", "1", "1")}{Item("bad", "many", "1")}</Items></Asset></XnaContent>");
        // One non-numeric Instances fails the whole sheet with FormatException; no partial sheet
        // is returned.
        Assert.Throws<FormatException>(() => WaveSheetContent.LoadFromXML(dir, "b.xml"));
    }

    /// <summary>
    /// One keyframe with two objects, whose Type attribute picks the class by full name. Colors are
    /// ARGB hex: "FF0000FF" reads as (255, 0, 0, 255) and "80FFFFFF" as (255, 255, 255, 128). V is
    /// a space-separated list of floats.
    /// </summary>
    const string Frame = "<F><N>intro</N><S>0</S><D>4</D><Snd>boom</Snd><M>meta</M><T>True</T><E>0.5</E><R>CW</R><RT>1.5</RT><Sc>False</Sc><Objects>"
        + "<O Type=\"PowerRuntime.FlashGraphicContent\"><N>star</N><MN>m</MN><C>2</C><A>glow</A><V>1 2.5 -3</V><Col>FF0000FF</Col><Sheet>gameplay</Sheet></O>"
        + "<O Type=\"PowerRuntime.FlashTimelineObjectContent\"><N>sub</N><MN></MN><C>0</C><A>inner</A><V>0</V><Col>80FFFFFF</Col></O>"
        + "</Objects></F>";

    /// <summary>
    /// Wraps a keyframe in one 10-frame layer of a 10-frame timeline.
    /// </summary>
    static string Timeline(string frame) => $"<TL><Total>10</Total><Layers><L><N>layer</N><T>10</T><K>{frame}</K></L></Layers></TL>";

    [Fact]
    public void FlashAnimationReadsTimelineLibraryAndPolygons()
    {
        // The library entry "inner" reuses the same timeline; the polygon's points are flat x y
        // pairs, so "0 0 10 0 10 5" gives (0,0), (10,0), (10,5).
        string xml = $"<XnaContent><Asset>{Timeline(Frame)}<Lib><Items><I><N>inner</N>{Timeline(Frame)}</I></Items></Lib>"
            + "<Poly><Items><P><N>hull</N><D>0 0 10 0 10 5</D></P></Items></Poly></Asset></XnaContent>";
        var anim = FlashAnimationContent.LoadFromXML(Dir("c.xml", xml), "c.xml");

        Assert.Equal(10, anim.Timeline.TotalFrames);
        var frame = anim.Timeline.Layers[0].KeyFrames[0];
        Assert.Equal(("intro", 4, "boom", true, 0.5f, 1.5f, false),
            (frame.Name, frame.Duration, frame.SoundName, frame.HasTween, frame.TweenEasing, frame.TweenRotateTimes, frame.TweenScale));
        var graphic = Assert.IsType<FlashGraphicContent>(frame.Objects[0]);
        Assert.Equal("gameplay", graphic.Sheet);
        Assert.Equal(new[] { 1f, 2.5f, -3f }, graphic.Values);
        Assert.Equal(new Color(255, 0, 0, 255), graphic.Color);
        Assert.Equal(new Color(255, 255, 255, 128), Assert.IsType<FlashTimelineObjectContent>(frame.Objects[1]).Color);

        // BuildDictionary runs before each lookup by name.
        anim.TimelineLibrary.BuildDictionary();
        Assert.Equal("layer", anim.TimelineLibrary.GetTimelineContent("inner").Layers[0].Name);
        anim.PolygonLibrary.BuildDictionary();
        Assert.Equal(new[] { Vector2.Zero, new Vector2(10, 0), new Vector2(10, 5) }, anim.PolygonLibrary.GetPoints("hull"));
    }

    [Fact]
    public void FlashAnimationRejectsUnknownObjectTypeAndBadNumbers()
    {
        // An unknown Type name fails the load, and the message names the type.
        string bad = Frame.Replace("PowerRuntime.FlashTimelineObjectContent", "PowerRuntime.Other");
        string xml = $"<XnaContent><Asset>{Timeline(bad)}<Lib><Items/></Lib><Poly><Items/></Poly></Asset></XnaContent>";
        var e = Assert.Throws<Exception>(() => FlashAnimationContent.LoadFromXML(Dir("d.xml", xml), "d.xml"));
        Assert.Contains("PowerRuntime.Other", e.Message);
        // The double space leaves an empty piece between the numbers, which fails to parse.
        Assert.Throws<FormatException>(() => FlashAnimationContent.UnpackFloatArray("1  2"));
    }
}
