/*
 * Runs a scripted light-show challenge in which planets, asteroids and stars are thrown at the
 * player, and the number of hits on the player's body becomes the result. The constructor builds
 * eight ConcertLight objects and a Script of events and waits; these events retune the lights and
 * switch the planet, asteroid and star spawners on and off, and the script ends with EndTheShow.
 * InitChallenge schedules StartTheShow, which starts the script, the music and the hits popup.
 * Each Update advances the script and lights, runs whichever spawners are enabled and refreshes
 * the popup, and Draw renders the lights while the script runs. ResetChallenge aborts the script
 * and returns lights, timers, flags and count to their idle values.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solar2
{
    public class ConcertChallenge : ChallengeMission, IDrawableObject
    {
        /// <summary>
        /// Ordered list of events and waits built once in the constructor. StartTheShow starts it
        /// and ResetChallenge aborts it if it is still running.
        /// </summary>
        private Script showScript;
        /// <summary>
        /// Set by the first script event; Draw renders no lights until it is true.
        /// </summary>
        private bool showLights = false;
        private bool spawnPlanets = false;
        private bool spawnAsteroids = false;
        private bool spawnStars = false;

        /// <summary>
        /// Spawn intervals: one planet per 1.0, one asteroid per 0.5 and one star per 2.2 of
        /// elapsed time while the matching flag is set.
        /// </summary>
        private Timer planetSpawnTimer = new Timer(1.0f);
        private Timer asteroidSpawnTimer = new Timer(.5f);
        private Timer starSpawnTimer = new Timer(2.2f);

        private List<ConcertLight> concertLights = new List<ConcertLight>(8);
        /// <summary>
        /// One beat is 0.375. The script's waits are multiples of it (12 is 32 beats and 6 is 16
        /// beats), and so are many light periods: 2.25 is 6 beats, 1.125 is 3, 0.75 is 2 and 0.5625
        /// is 1.5.
        /// </summary>
        public const float beat = 15f / 40;
        /// <summary>
        /// Count of collision events that involve the player's controlled body since the last
        /// reset; EndTheShow passes it to MissionDone.
        /// </summary>
        private int collisions = 0;
        private RightPopup hitsPopup = null;


        public ConcertChallenge(World world) :
            base(world, "c_concertEncore", "s_concertEncore", 100, 50, 20, true, false)
        {
            //create the lights
            for (int i = 0; i < 8; i++)
            {
                // Lights are built in pairs that share one direction. rot runs 0,0,1,1,2,2,3,3, so
                // the angles are π/4, 3π/4, 5π/4 and 7π/4. The loops below that step by 2 then
                // drive the even and the odd light of each pair separately.
                int rot = (int)Math.Floor(i / 2f);
                float angle = (rot / 4f) * MathHelper.TwoPi + MathHelper.PiOver4;
                concertLights.Add(new ConcertLight(angle));
            }

            // Events and waits are appended in order below and sealed by EndBuild. The waits add
            // up to 144 (four of 12 and sixteen of 6) between the first event and EndTheShow.
            showScript = new Script(true);

            // First event, at wait total 0: every light turns white with a default scale, even
            // lights get true and odd lights false for the direction flag, and showLights switches
            // drawing on.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(4.5f, .3f, .7f, i % 2 == 0);
                    concertLights[i].SetColor(Color.White);
                    concertLights[i].SetScale();
                }
                //begin to show the light
                showLights = true;
            });

            showScript.Wait(12f);

            // At wait total 12, asteroids start spawning on their own, and each light's beatTimer
            // is reset to 0.75, which is two beats.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(2.25f, 0f, 1f, false);
                    concertLights[i].SetColor(1.5f);
                    concertLights[i].beatTimer.Reset(.75f);
                }
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;
            });

            showScript.Wait(12f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    // 15 / 10f is float division and gives 1.5, four beats. The same form is used
                    // throughout: 15 / 160f is 0.09375, 15 / 80f is 0.1875 and 15 / 400f is
                    // 0.0375.
                    concertLights[i].SetRotation(15 / 10f, 0f, 1f, false);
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

            // At wait total 36, spawning switches from asteroids to planets, and only the even
            // lights change, to a one-beat period.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, false);
                }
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
                    concertLights[i].SetColor(new Color(255,150,150));
                    concertLights[i].SetScale(1.125f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(1.125f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150,255,150));
                    concertLights[i].SetScale(1.125f);
                }
            });

            showScript.Wait(6f);

            // From here on every wait is 6, so events land every 16 beats; this one, at 54, only
            // changes rotations.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 100f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 160f, true);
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
                    concertLights[i].SetRotation(15 / 20f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150,150,255));
                    concertLights[i].SetScale(1.125f);
                }
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 160f, true);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 80f, true);
                }
            });

            showScript.Wait(6f);

            // At wait total 72, asteroids and planets spawn together, and all lights shrink to
            // scale 0.75.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(.5625f, 0f, 1f, false);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(.75f);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 20f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(.75f);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 160f, true);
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
                    concertLights[i].SetRotation(15 / 10f, 0f, 1f, true);
                    concertLights[i].SetColor(15 / 200f);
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

            // At wait total 96, only stars spawn, and every light turns orange-red on a one-beat
            // rotation.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(beat, true);
                    concertLights[i].SetColor(Color.OrangeRed);
                }
                spawnAsteroids = false;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 80f, true);
                    concertLights[i].SetColor(Color.White);
                }
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(15 / 80f, true);
                    concertLights[i].SetColor(15 / 160f);
                }
            });

            showScript.Wait(6f);

            // At wait total 114, asteroids and stars spawn together.
            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(beat, 0f, 1f, false);
                    concertLights[i].SetColor(MenuScreen.SolarYellow);
                }
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 80f, false);
                    concertLights[i].SetColor(15 / 160f);
                }
            });

            showScript.Wait(6f);

            // At wait total 126, spawning changes to asteroids and planets.
            showScript.Event(delegate
            {
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 200f, true);
                    concertLights[i].SetColor(15 / 80f);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f);

            // At wait total 132, all three spawners run at once.
            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 20f, 0f, 1f, true);
                    concertLights[i].SetColor(Color.Purple);
                }
                for (int i = 1; i < concertLights.Count; i += 2)
                {
                    concertLights[i].SetRotation(15 / 80f, false);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });

            showScript.Wait(6f);

            showScript.Event(delegate
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].SetRotation(15 / 160f, true);
                    concertLights[i].SetColor(15 / 400f);
                }
            });

            showScript.Wait(6f);

            // At wait total 144, EndTheShow finishes the mission with the hit count.
            showScript.Event(EndTheShow);

            showScript.EndBuild();

            Reset();
        }

        #region Update
        /// <summary>
        /// showScript.Update and every light's Update are called each frame whatever the state;
        /// spawners run only while a script event has set their flag.
        /// </summary>
        public override void Update(float elapsed)
        {
            //advance the timer!!!
            showScript.Update(elapsed);

            //update lights
            for (int i = 0; i < concertLights.Count; i++)
                concertLights[i].Update(elapsed);

            if (spawnPlanets)
                SpawnPlanets(elapsed);
            if (spawnAsteroids)
                SpawnAsteroids(elapsed);
            if (spawnStars)
                SpawnStars(elapsed);

            // The popup exists only after StartTheShow has run, and ResetChallenge nulls it, so
            // the hit count is shown only during the show.
            if (hitsPopup != null)
            {
                hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
                hitsPopup.UnderBox.TextBuilder.Append(collisions);
            }
        }

        


        /// <summary>
        /// Counts every reported collision in which either body is the player's controlled body;
        /// two bodies hitting each other away from the player do not count.
        /// </summary>
        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            if (world.Player.isControl(body1) || world.Player.isControl(body2))
            {
                collisions++;
            }
        }


        /// <summary>
        /// Timer.Update acts as a trigger that is true when a spawn is due, so at most one planet
        /// is made per call.
        /// </summary>
        private void SpawnPlanets(float elapsed)
        {
            if (planetSpawnTimer.Update(elapsed))
            {
                float direction = 0f;
                //if the player has a good velocity, spawn something on that side
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    // When the player moves faster than 100, the planet comes from ahead of them:
                    // the velocity angle plus a random offset within ±π/8 (PiOver4 × 0.5, 22.5°).
                    // A slower player, or no controlled body, gets a random angle.
                    direction = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                //otherwise do a random angle
                else
                {
                    direction = Funk.RandAngle();
                }

                // The spawn point lies beyond the screen edge in that direction with a margin of
                // 100, so planets arrive from offscreen.
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), direction, 100f);
                Planet planet = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());

                //set its velocity towards the player
                Vector2 direct = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref direct);
                // The velocity aims at the player's position, with a speed of 300–500 and a spread
                // of 300 around that aim.
                planet.velocity = Funk.RandSpread(direct, Funk.RandFloat(300f, 500f), 300f);
            }
        }

        private void SpawnAsteroids(float elapsed)
        {
            if (asteroidSpawnTimer.Update(elapsed))
            {
                float direction = 0f;
                //if the player has a good velocity, spawn something on that side
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50f)
                {
                    // Asteroids use a lower speed threshold of 50 before they are aimed ahead of
                    // the player.
                    direction = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                //otherwise do a random angle
                else
                {
                    direction = Funk.RandAngle();
                }

                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), direction, 100f);
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);

                //set its velocity towards the player
                Vector2 direct = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref direct);
                // Asteroids move faster than planets, at 400–600, with the same spread of 300.
                asteroid.velocity = Funk.RandSpread(direct, Funk.RandFloat(400f, 600f), 300f);
            }
        }

        private void SpawnStars(float elapsed)
        {
            if (starSpawnTimer.Update(elapsed))
            {
                float direction = 0f;
                //if the player has a good velocity, spawn something on that side
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f)
                {
                    direction = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * .5f, MathHelper.PiOver4 * .5f);
                }
                //otherwise do a random angle
                else
                {
                    direction = Funk.RandAngle();
                }

                // Stars use a wider 200 margin beyond the screen, a speed of 300–400 and a spread
                // of 200.
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), direction, 200f);
                Star star = Star.NewStar(world.stars, position, Create.RandSmallStarMass());

                //set its velocity towards the player
                Vector2 direct = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref direct);
                star.velocity = Funk.RandSpread(direct, Funk.RandFloat(300f, 400f), 200f);
            }
        }


        #endregion

        #region Init


        /// <summary>
        /// The player starts as a planet of mass 120 at a random spawn point.
        /// </summary>
        protected override Body InitPlayerSystem()
        {
            //set spawn point
            Vector2 pos = RandomSpawnPoint(5000f);

            //create planets
            Planet body = Planet.NewPlanet(world.planets, pos, 120f);

            //set life options
            Create.MediumLife.Invoke(ref Create.TempLifeValues);
            // TempLifeValues is a shared scratch value: MediumLife fills it on the previous line
            // and SetLife reads it here, so the fill must come directly before this call.
            body.life.SetLife(ref Create.TempLifeValues);


            return body;
        }


        protected override void InitChallenge()
        {
            //set text
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f, null);

            // Offscreen bodies are despawned and a quarantine is placed at the player's position
            // before the show begins.
            world.DespawnAllOffscreen(400f);
            //set quarantine in place
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            //start DA SHOW
            api.AddTimedEvent(StartTheShow, 0, 1f);
        }


        /// <summary>
        /// Fired by the timed event scheduled in InitChallenge (1f). Starting the script here means
        /// every wait counts from this moment.
        /// </summary>
        private void StartTheShow(int eventID)
        {
            showScript.Start();
            world.Music.PlayTrack("music_mom", false);

            hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_hits") + ":", null, 0f);
            hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
            // The popup is seeded with the current count, 0 after a reset, before Update takes
            // over refreshing it.
            hitsPopup.UnderBox.TextBuilder.Append(collisions);
        }

        private void EndTheShow()
        {
            // The last script event: the number of hits since the reset becomes the mission
            // result.
            MissionDone(0f, collisions);
        }
        #endregion

        #region Mission States
        /// <summary>
        /// The player has failed. If it was because they destroyed it, just end the mission, since (technically) turning into a black hole it not your punishment
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            // Runs the base handling first, then the shared helpers for a destroyed player and for
            // a change of controlled body.
            base.MissionFail(reason);
            MissionFailPlayerDestroyed(reason);
            MissionFailControlChanged(reason);
        }
        #endregion

        #region Reset
        protected override void ResetChallenge()
        {
            // Abort is called only while the script runs, so a reset before the show started or
            // after it ended skips it.
            if (showScript.IsRunning)
                showScript.Abort();

            //turn off timers
            planetSpawnTimer.Reset();
            // Timers and flags are reset together. With every flag false, no spawner runs until a
            // script event sets one again.
            starSpawnTimer.Reset();
            asteroidSpawnTimer.Reset();

            showLights = false;
            spawnAsteroids = false;
            spawnPlanets = false;
            spawnStars = false;

            for (int i = 0; i < concertLights.Count; i++)
            {
                // Each light goes back to a rotation range of 0.5 with zero scale and beat, and
                // its four timers are reset to float.MaxValue until a script event sets real
                // periods.
                concertLights[i].rotationRange.AbsoluteValue = 0.5f;
                concertLights[i].scale.AbsoluteValue = 0f;
                concertLights[i].beat.AbsoluteValue = 0f;
                concertLights[i].beatTimer.Reset(float.MaxValue);
                concertLights[i].colorTimer.Reset(float.MaxValue);
                concertLights[i].rotationTimer.Reset(float.MaxValue);
                concertLights[i].scaleTimer.Reset(float.MaxValue);
            }

            collisions = 0;

            //stop song
            world.Music.PlayAmbient();

            // The popup fades out and is nulled so that Update stops writing to it.
            if (hitsPopup != null)
            {
                hitsPopup.BeginFadeOut();
                hitsPopup = null;
            }

        }


        #endregion

        #region IDrawableObject Members

        /// <summary>
        /// Lights are drawn only while the script runs, the player controls a body and the first
        /// event has set showLights; each light is drawn relative to the player's body.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            //draw lights as part of the IDrawableObject interface...
            if (!showScript.IsRunning || world.Player.Control == null)
                return;

            if (showLights)
            {
                for (int i = 0; i < concertLights.Count; i++)
                {
                    concertLights[i].Draw(spriteBatch, spriteSheet, world.Player.Control);
                }
            }

        }

        #endregion




    }
}
