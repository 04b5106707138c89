// Writes the game's placeholder content: blank stand-ins for the real art, fonts and sound, which
// the repository does not hold. Usage: ContentBuilder <output folder> (the game's Content root).
// Files whose bytes are unchanged are left alone, so a second run rewrites nothing.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ContentBuilder;

static class Program
{
    static readonly string Source = Path.Combine(AppContext.BaseDirectory, "ContentSource");
    static string output;

    static int Main(string[] args)
    {
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: ContentBuilder <output folder>");
            return 2;
        }
        output = Path.GetFullPath(args[0]);

        // Fonts: DejaVu (Debian fonts-dejavu-core) stands in for the game's fonts, built by dotnet-mgcb.
        int fonts = BuildFonts();
        if (fonts != 0)
            return fonts;

        // Sprite sheets: one solid-colour frame per anim key, the keys being the sheet enums' members.
        WriteSheet("Gameplay/gameplay", "gameplay", Enum.GetNames<Solar2.GameplaySheet>(), 64, Disk(64, 255, 255, 255));
        WriteSheet("Menus/menus", "menus", Enum.GetNames<Solar2.MenuSheet>(), 64, Square(64, 200, 220, 255, 255));
        WriteSheet("Backgrounds/backgrounds", "backgrounds", Enum.GetNames<Solar2.BackgroundsSheet>(), 128, Square(128, 30, 30, 70, 255));

        // Cutscene sheets: every graphic the cutscene animation names, as a white square frame.
        foreach (var sheet in CutsceneGraphics())
            WriteSheet("Cutscenes/" + sheet.Key, sheet.Key, sheet.Value.ToArray(), 64, Square(64, 255, 255, 255, 255));
        Copy("Cutscenes/cutscene_animation.xml");

        // Textures: a dim nebula tint, a dark splash background, and soft white dots for particles.
        WriteTexture("nebula_full", 64, 64, Square(64, 16, 8, 24, 40));
        WriteTexture("splash_screen", 128, 72, Rect(128, 72, 20, 24, 60, 255));
        foreach (string name in new[] { "body_dust", "explosion_particle", "ship_spark", "fragment", "ship_electrics", "ai_bullet", "ship_smoke" })
            WriteTexture("Particles/" + name, 32, 32, SoftDisk(32));

        // Effects: plain pass-through shaders (GLSL in MonoGame's MGFX container for DesktopGL).
        WriteXnb("NebulaShader", new[] { "Microsoft.Xna.Framework.Content.EffectReader" }, w =>
        {
            byte[] mgfx = Mgfx.NebulaShader();
            w.Write7BitEncodedInt(1);
            w.Write(mgfx.Length);
            w.Write(mgfx);
        });
        WriteFile("PowerAssets/ParticleEffect.mgfxo", Mgfx.ParticleEffect());

        // Sounds: every link in the audio sheets is a fifth of a second of silence.
        foreach (string sheet in new[] { "Audio/audio_monoaudio.xml", "Audio/noxact.xml" })
        {
            Copy(sheet);
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Source, sheet));
            foreach (XmlNode item in doc.DocumentElement.FirstChild.ChildNodes.Item(1).ChildNodes)
                WriteSilence(item.ChildNodes.Item(1).InnerText);
        }
        return 0;
    }

    static int BuildFonts()
    {
        var start = new ProcessStartInfo("dotnet") { WorkingDirectory = Source };
        foreach (string arg in new[] { "tool", "run", "mgcb", "--", "/@:Content.mgcb", "/outputDir:" + output,
            "/intermediateDir:" + Path.Combine(AppContext.BaseDirectory, "mgcb-obj"), "/quiet" })
            start.ArgumentList.Add(arg);
        using var process = Process.Start(start);
        process.WaitForExit();
        return process.ExitCode;
    }

    static SortedDictionary<string, SortedSet<string>> CutsceneGraphics()
    {
        var sheets = new SortedDictionary<string, SortedSet<string>>(StringComparer.Ordinal);
        var doc = new XmlDocument();
        doc.Load(Path.Combine(Source, "Cutscenes/cutscene_animation.xml"));
        foreach (XmlElement obj in doc.GetElementsByTagName("Object"))
        {
            if (obj.GetAttribute("Type") != "PowerRuntime.FlashGraphicContent")
                continue;
            string sheet = obj.ChildNodes.Item(6).InnerText;
            if (!sheets.ContainsKey(sheet))
                sheets[sheet] = new SortedSet<string>(StringComparer.Ordinal);
            sheets[sheet].Add(obj.ChildNodes.Item(0).InnerText);
        }
        return sheets;
    }

    /// <summary>A SpriteSheetRuntime.SpriteSheet whose frames all show the one size x size picture, centred.</summary>
    static void WriteSheet(string asset, string name, string[] keys, int size, byte[] rgba)
    {
        WriteXnb(asset, new[]
        {
            "SpriteSheetRuntime.SpriteSheetReader, SpriteSheetRuntime",
            "Microsoft.Xna.Framework.Content.StringReader",
            "Microsoft.Xna.Framework.Content.Texture2DReader",
            "Microsoft.Xna.Framework.Content.ArrayReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]",
            "Microsoft.Xna.Framework.Content.RectangleReader",
            "Microsoft.Xna.Framework.Content.ArrayReader`1[[Microsoft.Xna.Framework.Vector2, MonoGame.Framework]]",
            "Microsoft.Xna.Framework.Content.Vector2Reader",
            "Microsoft.Xna.Framework.Content.ArrayReader`1[[System.String, System.Private.CoreLib]]",
        }, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write7BitEncodedInt(2); w.Write(name);
            w.Write7BitEncodedInt(3); TextureBody(w, size, size, rgba);
            w.Write7BitEncodedInt(4); w.Write(keys.Length);
            foreach (string _ in keys) { w.Write(0); w.Write(0); w.Write(size); w.Write(size); }
            // Origins at the centre, no trim, untrimmed size equal to the frame.
            foreach (float value in new[] { size / 2f, 0f, size })
            {
                w.Write7BitEncodedInt(6); w.Write(keys.Length);
                foreach (string _ in keys) { w.Write(value); w.Write(value); }
            }
            w.Write7BitEncodedInt(8); w.Write(keys.Length);
            foreach (string key in keys) { w.Write7BitEncodedInt(2); w.Write(key); }
        });
    }

    static void WriteTexture(string asset, int width, int height, byte[] rgba)
    {
        WriteXnb(asset, new[] { "Microsoft.Xna.Framework.Content.Texture2DReader" }, w =>
        {
            w.Write7BitEncodedInt(1);
            TextureBody(w, width, height, rgba);
        });
    }

    static void TextureBody(BinaryWriter w, int width, int height, byte[] rgba)
    {
        w.Write(0); // SurfaceFormat.Color
        w.Write(width);
        w.Write(height);
        w.Write(1); // one mip level
        w.Write(rgba.Length);
        w.Write(rgba);
    }

    /// <summary>A SoundEffect of 16-bit mono PCM silence, 22050 Hz, 0.2 s.</summary>
    static void WriteSilence(string asset)
    {
        const int rate = 22050, samples = rate / 5;
        WriteXnb(asset, new[] { "Microsoft.Xna.Framework.Content.SoundEffectReader" }, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write(18); // WAVEFORMATEX
            w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16); w.Write((short)0);
            w.Write(samples * 2);
            w.Write(new byte[samples * 2]);
            w.Write(0); // loop start
            w.Write(samples); // loop length
            w.Write(samples * 1000 / rate); // duration in ms
        });
    }

    // Pictures, as premultiplied RGBA bytes.
    static byte[] Rect(int width, int height, byte r, byte g, byte b, byte a) =>
        Enumerable.Range(0, width * height).SelectMany(_ => new[] { r, g, b, a }).ToArray();

    static byte[] Square(int size, byte r, byte g, byte b, byte a) => Rect(size, size, r, g, b, a);

    /// <summary>A disk filling the square, its edge smoothed over one pixel.</summary>
    static byte[] Disk(int size, byte r, byte g, byte b) =>
        Picture(size, d => Math.Clamp(size / 2f - d, 0f, 1f), r, g, b);

    /// <summary>A white dot fading from the centre to transparent at the edge.</summary>
    static byte[] SoftDisk(int size) =>
        Picture(size, d => MathF.Pow(Math.Clamp(1 - d / (size / 2f), 0f, 1f), 2), 255, 255, 255);

    static byte[] Picture(int size, Func<float, float> alphaAtDistance, byte r, byte g, byte b)
    {
        var rgba = new byte[size * size * 4];
        for (int y = 0; y < size; y++)
            for (int x = 0; x < size; x++)
            {
                float dx = x + 0.5f - size / 2f, dy = y + 0.5f - size / 2f;
                float a = alphaAtDistance(MathF.Sqrt(dx * dx + dy * dy));
                int i = (y * size + x) * 4;
                rgba[i] = (byte)(r * a); rgba[i + 1] = (byte)(g * a); rgba[i + 2] = (byte)(b * a); rgba[i + 3] = (byte)(255 * a);
            }
        return rgba;
    }

    /// <summary>An uncompressed DesktopGL .xnb: header, type readers (version 0), no shared resources, then the body.</summary>
    static void WriteXnb(string asset, string[] readers, Action<BinaryWriter> body)
    {
        var data = new MemoryStream();
        var w = new BinaryWriter(data, Encoding.UTF8);
        w.Write7BitEncodedInt(readers.Length);
        foreach (string reader in readers) { w.Write(reader); w.Write(0); }
        w.Write7BitEncodedInt(0);
        body(w);
        w.Flush();
        var file = new MemoryStream();
        var f = new BinaryWriter(file);
        f.Write(Encoding.ASCII.GetBytes("XNBd"));
        f.Write((byte)5);
        f.Write((byte)0);
        f.Write((int)data.Length + 10);
        f.Write(data.ToArray());
        f.Flush();
        WriteFile(asset + ".xnb", file.ToArray());
    }

    static void Copy(string file) => WriteFile(file, File.ReadAllBytes(Path.Combine(Source, file)));

    static void WriteFile(string file, byte[] bytes)
    {
        string path = Path.Combine(output, file);
        if (File.Exists(path) && File.ReadAllBytes(path).AsSpan().SequenceEqual(bytes))
            return;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }
}
