using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Power;
using Xunit;

namespace Solar2.Tests;

/// <summary>
/// One real Main for the tests that need the game (a window under Xvfb, the placeholder content),
/// with the player's files in a fresh home folder.
/// </summary>
public sealed class GameFixture : IDisposable
{
    public readonly string SaveData;
    public readonly Main Game;

    public GameFixture()
    {
        string home = Path.Combine(Path.GetTempPath(), "solar2-home-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", home);
        SaveData = Path.Combine(home, "Documents", "SaveData");
        Main.DefaultConfigString = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "config.txt"));
        Main.DefaultControlsString = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "controls.txt"));
        Game = new Main();
        Game.RunOneFrame();
    }

    // MonoGame's own loop also runs the GL work that loading threads queue for the main thread.
    static readonly System.Reflection.MethodInfo RunQueuedGraphicsWork = typeof(Game).Assembly
        .GetType("Microsoft.Xna.Framework.Threading").GetMethod("Run", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

    /// <summary> Runs frames as the game loop does until the condition holds, for at most the given seconds. </summary>
    public bool RunUntil(Func<bool> done, double seconds)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!done() && DateTime.UtcNow < end)
        {
            Game.RunOneFrame();
            RunQueuedGraphicsWork.Invoke(null, null);
            Thread.Sleep(5);
        }
        return done();
    }

    public void Dispose() => Game.Dispose();
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }

[Collection("Game")]
public class GameStartTests(GameFixture fixture)
{
    [Fact]
    public void StartLoadsContentThenTheWorldAndItsMenu()
    {
        var game = fixture.Game;
        Assert.Contains("venus_30", game.FontsContent.Keys);
        Assert.IsType<SplashScreen>(game.GetScreens().Last());

        LoadingScreen.Load(game, true, PlayerIndex.One, new Epsilon());
        Assert.True(fixture.RunUntil(() => game.GetScreens().Any(s => s is Epsilon && s.ScreenState == ScreenState.Active), 60), string.Join(",", game.GetScreens().Select(s => s.GetType().Name + ":" + s.ScreenState)));
        Assert.DoesNotContain(game.GetScreens(), s => s is MessageErrorScreen);
        Assert.True(game.GlobalAudio.ContainsCue("menu_select"));

        var epsilon = game.GetScreens().OfType<Epsilon>().Single();
        Assert.Equal(GameStage.BigBang, epsilon.world.God.GameStage);
        Assert.True(fixture.RunUntil(() => epsilon.world.Player.Control is Asteroid, 60), "Big Bang still at " + epsilon.world.God.GameStage);
        Assert.DoesNotContain(game.GetScreens(), s => s is MessageErrorScreen);
        Assert.NotNull(epsilon.BeginPause());
        Assert.True(fixture.RunUntil(() => game.GetScreens().Last() is PauseMenuScreen p && p.ScreenState == ScreenState.Active, 10));
        Assert.DoesNotContain(game.GetScreens(), s => s is MessageErrorScreen);
    }

    /// <summary> The world that the start test loaded; xunit orders this class's tests by their ids, and runs that one first. </summary>
    World LoadedWorld()
    {
        var game = fixture.Game;
        if (!game.GetScreens().OfType<Epsilon>().Any())
            LoadingScreen.Load(game, true, PlayerIndex.One, new Epsilon());
        Assert.True(fixture.RunUntil(() => game.GetScreens().OfType<Epsilon>().Any(e => e.world?.Player.Control != null), 60));
        return game.GetScreens().OfType<Epsilon>().Single().world;
    }

    [Fact]
    public void WorldBodiesEndWithoutATargetOrAnOtherBody()
    {
        var world = LoadedWorld();
        var at = world.Player.Control.position + new Vector2(20000, 0);

        // A star that orbits a star tells its parent of its end with no other body.
        Star parent = Star.NewStar(world.stars, at, 2000f);
        Star child = Star.NewStar(world.stars, at + new Vector2(900, 0), 1500f);
        Assert.NotNull(world.Orbits.InitiateOrbit(parent, child, 50f, 0f));
        world.RemoveObject(child);
        Assert.True(parent.isActive);

        // A missile launched with no target flies on toward its last aim point.
        Missile missile = Missile.NewMissile(world.missiles, at - new Vector2(900, 0), 0f, 5f, null, null);
        missile.Update(1 / 60f);
    }

    [Fact]
    public void FirstRunSavesTheShippedDefaultsAndSettingsAreReadBack()
    {
        Assert.Equal(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "controls.txt")), File.ReadAllText(Path.Combine(fixture.SaveData, "controls.txt")));
        Assert.Equal(0.6f, Main.Config.GetFloat("MusicVolume="));

        Main.Config.SetFloat("MusicVolume=", 0.25f);
        fixture.Game.SaveConfig();
        var reread = new ConfigFile();
        reread.InitAddFloat("MusicVolume=", 0f, 1f);
        Assert.True(reread.TryLoadFromPath(fixture.SaveData, "config.txt"));
        Assert.Equal(0.25f, reread.GetFloat("MusicVolume="));

        Main.Config.SetFloat("SoundVolume=", 0.3f);
        fixture.Game.SaveConfig();
        Assert.True(Main.Config.TryLoadFromPath(fixture.SaveData, "config.txt"));
        fixture.Game.AfterLoadConfig();
        Assert.Equal(0.3f, SolarAudio.GlobalSoundVolume);
    }

    [Fact]
    public void SaveGameRoundTripsThroughMainsSerializer()
    {
        StatsData.SetInteger("s_asteroidsDestroyed", 42);
        Main.CurrentSaveGame.player.relativePosition = new Vector2(12, 34);
        fixture.Game.SaveTheGame();
        Assert.True(File.Exists(Path.Combine(fixture.SaveData, "solar_save_game")));

        Main.CurrentSaveGame = SaveGame.CreateDefault();
        StatsData.SetInteger("s_asteroidsDestroyed", 0);
        fixture.Game.LoadTheGame();
        Assert.Equal(42, StatsData.GetInteger("s_asteroidsDestroyed"));
        Assert.Equal(new Vector2(12, 34), Main.CurrentSaveGame.player.relativePosition);
    }
}
