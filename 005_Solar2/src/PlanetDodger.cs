/*
 * Stages a timed dodging show. After the player answers the opening message, the music starts and
 * a script steps through a fixed sequence of light and spawn phases, then ends the mission with
 * success. Each phase event sets how the eight concert lights rotate, color and scale, and which
 * of planets, asteroids and stars are launched at the player. Update drives the script, the lights
 * and the enabled spawners every frame. Draw shows the lights only while the script runs and the
 * player controls a body. Reset aborts the script and returns lights, timers and flags to their
 * starting state. The constructor also calls Reset, so the first run starts from that same state.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using SpriteSheetRuntime;

namespace Solar2
{
    public class PlanetDodger : Mission, IDrawableObject
    {
        /// <summary>
        /// Base value that many light settings are built from: 0.75f is two beats, 0.1875f is half
        /// a beat and 0.09375f is a quarter beat.
        /// </summary>
        public const float beat = 0.375f;
        /// <summary>
        /// Built once in the constructor and reused on every run, with Start and Abort acting on
        /// the same event sequence.
        /// </summary>
        Script showScript;
        List<ConcertLight> concertLights = new List<ConcertLight>(8);
        /// <summary>
        /// Set by the script's first event. Draw shows nothing until then.
        /// </summary>
        bool showLights;

        /// <summary>
        /// Timer periods of 1, 0.5 and 2.2 set how often planets, asteroids and stars spawn while
        /// their matching flag is on.
        /// </summary>
        Timer planetSpawnTimer = new Timer(1f);
        Timer asteroidSpawnTimer = new Timer(0.5f);
        Timer starSpawnTimer = new Timer(2.2f);
        bool spawnPlanets;
        bool spawnAsteroids;
        bool spawnStars;
        /// <summary>
        /// True once the player's planet has had evolved life during this run. It blocks the
        /// objective in EndTheShow.
        /// </summary>
        bool hadLife;

        public PlanetDodger(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions)
            : base(world, "m_planetDodger", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            // Lights come in pairs that share a base angle. level = floor(i / 2) gives
            // 0,0,1,1,2,2,3,3, so the rotations are π/4, 3π/4, 5π/4 and 7π/4, one pair per
            // diagonal.
            for (int i = 0; i < 8; i++)
            {
                int level = (int)Math.Floor((double)(i / 2f));
                float rotation = level / 4f * MathHelper.TwoPi + MathHelper.Pi / 4f;
                concertLights.Add(new ConcertLight(rotation));
            }

            // Events fire in order, separated by the waits after them. Four 12-second waits and
            // sixteen 6-second waits add up to 144 seconds before EndTheShow.
            showScript = new Script(true);
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    // i % 2 == 0 alternates the last argument, so the two lights of each pair get
                    // opposite settings.
                    concertLights[i].SetRotation(4.5f, 0.3f, 0.7f, i % 2 == 0);
                    concertLights[i].SetColor(Color.White);
                    concertLights[i].SetScale();
                }

                showLights = true;
            });
            showScript.Wait(12f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(2.25f, 0f, 1f, false);
                    concertLights[i].SetColor(1.5f);
                    concertLights[i].beatTimer.Reset(12f / 16f);
                }

                // First spawning phase, once the waits reach 12 seconds: asteroids only.
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;
            });
            showScript.Wait(12f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.5f, 0f, 1f, false);
                    concertLights[i].SetColor(Color.Orange);
                    concertLights[i].SetScale(1.5f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(2.25f, 0f, 1f, true);
                    concertLights[i].SetColor(Color.Aquamarine);
                    concertLights[i].SetScale(1.5f);
                }
            });
            showScript.Wait(12f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, false);
                }
                // From 36 seconds: planets only.
                spawnAsteroids = false;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(12f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.125f, 0f, 1f, false);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(1.125f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.125f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150, 255, 150));
                    concertLights[i].SetScale(1.125f);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.15f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.09375f, true);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetColor(new Color(150, 255, 150));
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(6f / 8f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(1.125f);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.09375f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.1875f, true);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(9f / 16f, 0f, 1f, false);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(0.75f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(6f / 8f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(0.75f);
                }

                // From 72 seconds: asteroids and planets together.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.09375f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, true);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(1.5f, 0f, 1f, true);
                    concertLights[i].SetColor(0.075f);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, false);
                    concertLights[i].SetColor(Color.YellowGreen);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(beat, true);
                    concertLights[i].SetColor(Color.OrangeRed);
                }

                // From 96 seconds: stars only.
                spawnAsteroids = false;
                spawnPlanets = false;
                spawnStars = true;
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.1875f, true);
                    concertLights[i].SetColor(Color.White);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(0.1875f, true);
                    concertLights[i].SetColor(0.09375f);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, 0f, 1f, false);
                    concertLights[i].SetColor(MenuScreen.SolarYellow);
                }

                // From 114 seconds: asteroids and stars.
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.1875f, false);
                    concertLights[i].SetColor(0.09375f);
                }
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.075f, true);
                    concertLights[i].SetColor(0.1875f);
                }

                // From 126 seconds: asteroids and planets again.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[i].SetColor(Color.Purple);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(0.1875f, false);
                }

                // From 132 seconds all three spawn until the show ends at 144.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });
            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(0.09375f, true);
                    concertLights[i].SetColor(0.0375f);
                }
            });
            showScript.Wait(6f);
            // The final event ends the mission with success, and EndBuild closes the sequence.
            showScript.Event(EndTheShow);

            showScript.EndBuild();
            // Puts the lights and flags into their start state before any run, so all spawning is
            // off and every light timer sits at float.MaxValue.
            Reset();
        }

        public override void Update(float elapsed)
        {
            // The script updates before the spawners, so a phase change made by an event applies
            // to the spawning in the same frame.
            showScript.Update(elapsed);
            for (int i = 0; i < concertLights.Count; i++)
            {
                concertLights[i].Update(elapsed);
            }

            if (spawnPlanets)
            {
                SpawnPlanets(elapsed);
            }
            if (spawnAsteroids)
            {
                SpawnAsteroids(elapsed);
            }
            if (spawnStars)
            {
                SpawnStars(elapsed);
            }

            // Samples the player's planet each frame. Once hadLife is set it stays true until
            // Reset.
            if (!hadLife && world.Player.isType(BodyType.Planet))
            {
                if ((world.Player.Control as Planet).life.HasEvolvedLife)
                {
                    hadLife = true;
                }
            }
        }

        private void SpawnPlanets(float elapsed)
        {
            if (planetSpawnTimer.Update(elapsed))
            {
                float rotation;
                // Above a speed of 100, planets appear ahead of the player's velocity, offset by
                // up to ±π/8 (PiOver4 / 2). Slower or absent players get a random angle.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    rotation = Funk.VectorToAngle(world.Player.Control.velocity)
                        + Funk.RandFloat((float)-MathHelper.PiOver4 / 2f, (float)MathHelper.PiOver4 / 2f);
                }
                else
                {
                    rotation = Funk.RandAngle();
                }
                Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), rotation, 100f);
                // The velocity points from the spawn point toward the player, with a speed from
                // 300 to 500 and a spread of 300 passed to RandSpread.
                Planet planet = Planet.NewPlanet(world.planets, spawnPos, (float)Create.RandPlanetMass());
                Vector2 dist = Vector2.Subtract(api.SafePlayerPosition(), spawnPos);
                Funk.SafeNormalize(ref dist);
                planet.velocity = Funk.RandSpread(dist, Funk.RandFloat(300f, 500f), 300f);
            }
        }

        private void SpawnAsteroids(float elapsed)
        {
            if (asteroidSpawnTimer.Update(elapsed))
            {
                float rotation;
                // Asteroids use a lower speed threshold of 50 and launch faster, at 400 to 600.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50f)
                {
                    rotation = Funk.VectorToAngle(world.Player.Control.velocity)
                        + Funk.RandFloat((float)-MathHelper.PiOver4 / 2f, (float)MathHelper.PiOver4 / 2f);
                }
                else
                {
                    rotation = Funk.RandAngle();
                }
                Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), rotation, 100f);
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, spawnPos, AsteroidType.Normal);
                Vector2 dist = Vector2.Subtract(api.SafePlayerPosition(), spawnPos);
                Funk.SafeNormalize(ref dist);
                asteroid.velocity = Funk.RandSpread(dist, Funk.RandFloat(400f, 600f), 300f);
            }
        }

        private void SpawnStars(float elapsed)
        {
            if (starSpawnTimer.Update(elapsed))
            {
                float rotation;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    rotation = Funk.VectorToAngle(world.Player.Control.velocity)
                        + Funk.RandFloat((float)-MathHelper.PiOver4 / 2f, (float)MathHelper.PiOver4 / 2f);
                }
                else
                {
                    rotation = Funk.RandAngle();
                }
                // Stars use 200f for BeyondScreen instead of 100f, and launch at 300 to 400 with a
                // narrower spread of 200.
                Vector2 spawnPos = world.Camera.BeyondScreen(api.SafePlayerPosition(), rotation, 200f);
                Star star = Star.NewStar(world.stars, spawnPos, Create.RandSmallStarMass());
                Vector2 dist = Vector2.Subtract(api.SafePlayerPosition(), spawnPos);
                Funk.SafeNormalize(ref dist);
                star.velocity = Funk.RandSpread(dist, Funk.RandFloat(300f, 400f), 200f);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            // Nothing starts until the player responds to this input message, whose callback is
            // StartTheShow.
            api.AddInputMessageToQueue(0, 1, "mission_planetdodger_message1".Get(), true, StartTheShow);
        }

        void StartTheShow(int eventID)
        {
            showScript.Start();
            // Every path in MissionFail that ends the mission switches back to ambient music after
            // this track.
            world.Music.PlayTrack("music_mom", false);
        }

        void EndTheShow()
        {
            // The objective needs both a run where the player's planet never had evolved life and
            // the default god mode.
            if (!hadLife && api.WasDefaultGodMode())
            {
                world.WorldObjectives.TryTripObjective("o_phantom");
            }
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 8, "mission_planetdodger_success".Get(), 8f);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    world.Music.PlayAmbient();
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                        world.Music.PlayAmbient();
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, "mission_planetdodger_fail".Get(), 8f);
                    world.Music.PlayAmbient();
                    break;
            }
        }

        public override void Reset()
        {
            // Only aborts a running script, since Reset also runs from the constructor before the
            // script has ever started.
            if (showScript.IsRunning)
            {
                showScript.Abort();
            }
            planetSpawnTimer.Reset();
            starSpawnTimer.Reset();
            asteroidSpawnTimer.Reset();
            showLights = false;
            spawnAsteroids = false;
            spawnPlanets = false;
            spawnStars = false;
            hadLife = false;
            for (int i = 0; i < concertLights.Count; i++)
            {
                // Each light goes back to a rotation range of 0.5f, zero scale and beat, and all
                // four of its timers are reset to float.MaxValue.
                concertLights[i].rotationRange.AbsoluteValue = 0.5f;
                concertLights[i].scale.AbsoluteValue = 0f;
                concertLights[i].beat.AbsoluteValue = 0f;
                concertLights[i].beatTimer.Reset(float.MaxValue);
                concertLights[i].colorTimer.Reset(float.MaxValue);
                concertLights[i].rotationTimer.Reset(float.MaxValue);
                concertLights[i].scaleTimer.Reset(float.MaxValue);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Lights are drawn relative to the player's controlled body, so both a running show
            // and a non-null Control are required.
            if (!showScript.IsRunning || world.Player.Control == null)
            {
                return;
            }

            if (showLights)
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].Draw(spriteBatch, spriteSheet, world.Player.Control);
                }
            }
        }
    }
}
