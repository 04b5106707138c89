/*
 * xUnit tests that pin down engine utilities by behaviour: a config store with typed, bounded
 * entries and text defaults, localized string lookup with fallbacks, tick timers, easing curves
 * and CPU particle pools. Each test builds its own objects, except Strung, which is used through
 * static calls. File tests write to uniquely named temp directories and delete them afterwards.
 */
using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using Xunit;

namespace Solar2.Tests;

public class ConfigFileTests
{
    /// <summary>
    /// Volume is bounded to 0..10 and Zoom to 0.5..2. InitDefault reads the same name-then-value
    /// line format that loading uses.
    /// </summary>
    static ConfigFile Config()
    {
        var c = new ConfigFile();
        c.InitAddString("Name=");
        c.InitAddInt("Volume=", 0, 10);
        c.InitAddFloat("Zoom=", 0.5f, 2f);
        c.InitAddBool("Music=");
        c.InitDefault("Name=Sol\nVolume=7\nZoom=1.5\nMusic=True");
        return c;
    }

    [Fact]
    public void DefaultsApplyUntilSetAndSettersClampToBounds()
    {
        var c = Config();
        Assert.Equal(("Sol", 7, 1.5f, true), (c.GetString("Name="), c.GetInt("Volume="), c.GetFloat("Zoom="), c.GetBool("Music=")));
        c.SetInt("Volume=", 50);
        c.SetFloat("Zoom=", 0.1f);
        Assert.Equal((10, 0.5f), (c.GetInt("Volume="), c.GetFloat("Zoom=")));
        // Zoom is 0.5 after the clamp above, yet NaN brings back the default 1.5 rather than
        // keeping the last value.
        c.SetFloat("Zoom=", float.NaN);
        Assert.Equal(1.5f, c.GetFloat("Zoom="));
    }

    [Fact]
    public void WrongTypeUnknownNameAndUnparsableLinesAreRefusedOrIgnored()
    {
        var c = Config();
        // A bool setter on an int entry throws, and so does reading a name that was never added.
        Assert.Throws<Exception>(() => c.SetBool("Volume=", true));
        Assert.Throws<Exception>(() => c.GetInt("Missing="));
        // "loud" and "maybe" do not parse and the "//" line is a comment, so the defaults 7 and
        // True remain.
        c.LoadFromString("Volume=loud\n//Volume=3\nMusic=maybe");
        Assert.Equal((7, true), (c.GetInt("Volume="), c.GetBool("Music=")));
    }

    [Fact]
    public void SaveAndLoadRoundTripThroughFiles()
    {
        // The directory is not created here, so the successful save must create it, or the Delete
        // at the end would throw.
        string dir = Path.Combine(Path.GetTempPath(), "solar2-config-" + Guid.NewGuid().ToString("N"));
        var c = Config();
        c.SetString("Name=", "Nova");
        c.SetFloat("Zoom=", 1.25f);
        Assert.True(c.TrySaveToPath(dir, "config.txt"));

        // This is a fresh store with the same defaults. Volume and Music come back from the file
        // as saved, still 7 and True.
        var back = Config();
        Assert.True(back.TryLoadFromPath(dir, "config.txt"));
        Assert.Equal(("Nova", 7, 1.25f, true), (back.GetString("Name="), back.GetInt("Volume="), back.GetFloat("Zoom="), back.GetBool("Music=")));
        // A missing file gives false instead of an exception.
        Assert.False(back.TryLoadFromPath(dir, "absent.txt"));
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ALineGoesOnlyToTheLongestNameThatStartsIt()
    {
        // Names need not end in "=". "MusicVolume0.5" starts with both names but goes only to the
        // longer one, while "MusicSpace" matches just "Music" and gives "Space".
        var c = new ConfigFile();
        c.InitAddString("Music");
        c.InitAddFloat("MusicVolume", 0f, 1f);
        c.InitDefault("MusicSpace\nMusicVolume0.5");
        Assert.Equal(("Space", 0.5f), (c.GetString("Music"), c.GetFloat("MusicVolume")));
    }
}

public class StrungTests
{
    [Fact]
    public void LooksUpCultureThenDefaultThenTheNameItself()
    {
        string dir = Path.Combine(Path.GetTempPath(), "solar2-strung-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Assert.Equal("menu_play", Strung.Get("menu_play"));
        // A value is taken after the first ": ", so "time: 10:30" keeps its inner colon.
        File.WriteAllText(Path.Combine(dir, "strung.en.txt"), "menu_play: Play\nmenu_quit: Quit\ntime: 10:30");
        File.WriteAllText(Path.Combine(dir, "strung.de.txt"), "menu_play: Spielen\n// menu_quit: Ende");
        Strung.AddLanguageFile(dir, "strung.en.txt");
        Strung.AddLanguageFile(dir, "strung.de.txt");
        // A missing file is skipped without throwing, and "fr" stays unregistered.
        Strung.AddLanguageFile(dir, "missing.fr.txt");

        var de = System.Globalization.CultureInfo.GetCultureInfo("de");
        Assert.Equal("Spielen", Strung.Get("menu_play", de));
        // The German line for menu_quit is commented out, so the English value is used.
        Assert.Equal("Quit", Strung.Get("menu_quit", de));
        Assert.Equal("10:30", Strung.Get("time", System.Globalization.CultureInfo.GetCultureInfo("fr")));
        Assert.Equal("unknown_key", Strung.Get("unknown_key", de));
        Assert.False(Strung.HasLanguageFile("fr"));
    }
}

public class TimerTests
{
    [Fact]
    public void TicksKeepTheRemainderAndStopAfterTheTickLimit()
    {
        // The tick is 1 second, limited to 2 ticks. 0.5 + 1 = 1.5 fires one tick and keeps 0.5,
        // and the next 1 reaches 1.5 again, firing the second and last tick.
        var t = new Power.Timer(1f, 2);
        Assert.False(t.Update(0.5f));
        Assert.True(t.Update(1f));
        Assert.Equal(0.5f, t.Time, 3);
        Assert.True(t.Update(1f));
        Assert.True(t.Completed);
        Assert.False(t.Update(5f));
        t.Reset();
        Assert.Equal(0f, t.Ratio);
    }

    [Fact]
    public void TickFunctionChoosesTheNextTickLength()
    {
        // After the first tick, the function makes the next tick 2 seconds long, so 1.5 more
        // seconds is not enough.
        var t = new Power.Timer(tick => tick * 2, 1f);
        Assert.True(t.Update(1f));
        Assert.Equal(2f, t.TotalTime);
        Assert.False(t.Update(1.5f));
    }
}

public class EaseTests
{
    [Fact]
    public void EasingRunsFromStartToStartPlusChange()
    {
        EaseFunction[] all = { Ease.quadEaseInOut, Ease.quintEaseIn };
        foreach (var f in all)
        {
            // The arguments are time, start, change and duration: t=0 gives 10 and t=2 gives 10+5.
            Assert.Equal(10f, f(0, 10, 5, 2), 3);
            Assert.Equal(15f, f(2, 10, 5, 2), 3);
        }
        Assert.Equal(12.5f, Ease.quadEaseInOut(1, 10, 5, 2), 3);
        // Quintic ease-in at half time adds only 5·0.5⁵ ≈ 0.16.
        Assert.True(Ease.quintEaseIn(1, 10, 5, 2) < 11f);
    }
}

public class ParticleCPUSystemTests
{
    static void Start(ParticleCPU p, float life) =>
        p.Init(null, 0, ParticleAnimationType.None, null, Vector2.Zero, new Vector2(10, 0), 0, 0, life, Color.White, Color.Transparent, Vector2.One, Vector2.One, SpriteEffects.None);

    [Fact]
    public void FixedPoolRunsOutAndFinishedParticlesReturnToIt()
    {
        // The pool holds two particles and cannot grow, so a third request returns null.
        var system = new ParticleCPUSystem<ParticleCPU>(2, false);
        var a = system.GetRawParticle();
        Start(a, 0.5f);
        Start(system.GetRawParticle(), 2f);
        Assert.Null(system.GetRawParticle());

        // The 0.5-second particle has expired and is recycled. The survivor moved by its (10,0)
        // velocity over one second.
        system.Update(1f);
        Assert.Single(system.particles);
        Assert.Equal(new Vector2(10, 0), system.particles[0].position);
        Assert.Same(a, system.GetRawParticle());
    }

    [Fact]
    public void GrowingPoolAddsParticlesOnDemand()
    {
        // Growing pools add a particle when the one prepared particle is taken.
        var system = new ParticleCPUSystem<ParticleCPU>(1, true);
        Assert.NotNull(system.GetRawParticle());
        Assert.NotNull(system.GetRawParticle());
        Assert.Equal(2, system.particles.Count);
        system.ClearAllParticles();
        Assert.Empty(system.particles);
    }

    /// <summary>
    /// The class adds nothing; it only gives the distributed system a type argument other than the
    /// base.
    /// </summary>
    class Spark : ParticleCPU { }

    [Fact]
    public void DistributedSystemWithoutFactoriesBuildsParticlesOfItsOwnType()
    {
        // The system is built without factory delegates but still hands out a container.
        var system = new DistributedParticleCPUSystem<DistributedParticleCPUContainer<Spark>, Spark>(2, 1, false);
        Assert.NotNull(system.GetContainer());
    }
}
