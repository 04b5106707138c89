/*
 * Runs a scripted light-show challenge. The constructor builds one Script of timed events. These
 * events retune eight spinning ConcertLights and switch planet, asteroid and star spawning on and
 * off. StartTheShow starts the script together with the music track. Each Update advances the
 * script, the lights and whichever spawners the flags enable, while BodyCollisionEvent counts
 * collisions that involve the player's body and the hits popup mirrors that count. The last script
 * event calls EndTheShow, which reports the collision count as the result, and ResetChallenge
 * returns flags, timers, lights and the counter to their idle values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class ConcertChallenge : ChallengeMission, IDrawableObject
    {
        Script showScript;
        /// <summary>
        /// One beat in seconds. Every script wait is a multiple of it: beat * 4 * 8 is 32 beats, or
        /// 12 seconds, and beat * 4 * 4 is 16 beats, or 6 seconds. Four 12-second waits and sixteen
        /// 6-second waits place EndTheShow 144 seconds after the script starts.
        /// </summary>
        public const float beat = 0.375f;

        /// <summary>
        /// Spawn periods in seconds. Each timer is only advanced while its spawn flag is on,
        /// because Update calls the matching Spawn method only then.
        /// </summary>
        Timer planetSpawnTimer = new Timer(1F);
        Timer asteroidSpawnTimer = new Timer(0.5F);
        Timer starSpawnTimer = new Timer(2.2F);

        List<ConcertLight> concertLights = new List<ConcertLight>(8);

        /// <summary>
        /// These flags are written only by script events and ResetChallenge. Update reads the spawn
        /// flags each frame, and Draw reads showLights.
        /// </summary>
        bool showLights = false;
        bool spawnPlanets = false;
        bool spawnAsteroids = false;
        bool spawnStars = false;
        /// <summary>
        /// Collisions involving the player's body since the last reset. This is the value
        /// EndTheShow passes to MissionDone.
        /// </summary>
        int collisions = 0;

        /// <summary>
        /// Null until StartTheShow creates it, and null again after ResetChallenge fades it out, so
        /// Update checks it before writing.
        /// </summary>
        RightPopup hitsPopup = null;

        public ConcertChallenge(World world)
            : base(world, "c_concertEncore", "s_concertEncore", 100, 50, 20, true, false)
        {
            // Lights come in pairs that share a base angle. halfIndex runs 0,0,1,1,2,2,3,3, giving
            // π/4, 3π/4, 5π/4 and 7π/4. For example, a = 5 gives halfIndex 2 and angle 2/4 · 2π +
            // π/4 = 5π/4. Later events tell the two lights of a pair apart by even or odd index.
            for (int a = 0; a < 8; a++)
            {
                int halfIndex = (int)Math.Floor(a / 2F);
                float angle = ((halfIndex) / (8F / 2F)) * MathHelper.TwoPi + MathHelper.PiOver4;
                concertLights.Add(new ConcertLight(angle));
            }

            // Events and waits are appended in order and form one fixed timeline. Nothing plays
            // until StartTheShow calls Start.
            showScript = new Script(true);

            //lights spin around, gradual buildup
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    // The last argument is true for even indices and false for odd ones, so the
                    // two lights sharing each base angle get opposite settings from the start.
                    concertLights[a].SetRotation(4.5F, 0.3F, 0.7F, a % 2 == 0);
                    concertLights[a].SetColor(Color.White);
                    concertLights[a].SetScale();
                }
                showLights = true;
            });
            // 32 beats, 12 seconds, until the next change.
            showScript.Wait(beat * 4 * 8);
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    concertLights[a].SetRotation(2.25F, 0, 1F, false);
                    concertLights[a].SetColor(1.5F);
                    concertLights[a].beatTimer.Reset(0.75F);
                }
                // Each phase sets all three spawn flags explicitly, so the spawn mix never depends
                // on what an earlier phase left behind.
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;
            });
            showScript.Wait(beat * 4 * 8);
            showScript.Event(() =>
            {
                // From here on, even and odd lights are configured in separate loops, so the two
                // lights of each pair differ in colour and in the last SetRotation argument.
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(1.5F, 0, 1, false);
                    concertLights[a].SetColor(Color.Orange);
                    concertLights[a].SetScale(1.5F);
                }
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(2.25F, 0, 1, true);
                    concertLights[a].SetColor(Color.Aquamarine);
                    concertLights[a].SetScale(1.5F);
                }
            });
            showScript.Wait(beat * 4 * 8);
            //planets in
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    // Only even lights change here, through the two-argument SetRotation overload;
                    // odd lights keep the previous event's settings.
                    concertLights[a].SetRotation(beat, false);
                }
                spawnAsteroids = false;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(beat * 4 * 8);
            //extravagant sync scale
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(1.125F, 0, 1, false);
                    concertLights[a].SetColor(new Color(255, 150, 150));
                    concertLights[a].SetScale(1.125F);
                }
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(1.125F, 0, 1, true);
                    concertLights[a].SetColor(new Color(150, 255, 150));
                    concertLights[a].SetScale(1.125F);
                }
            });
            // From this point every step lasts 16 beats, 6 seconds.
            showScript.Wait(beat * 4 * 4);
            //slow things down
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.15F, true);
                for (int a = 1; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.09375F, true);
            });
            showScript.Wait(beat * 4 * 4);
            //unsync
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetColor(new Color(150, 255, 150));
                }
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.75F, 0, 1, true);
                    concertLights[a].SetColor(new Color(150, 150, 255));
                    concertLights[a].SetScale(1.125F);
                }
            });
            showScript.Wait(beat * 4 * 4);
            //slow things down
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.09375F, true);
                for (int a = 1; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.1875F, true);
            });
            showScript.Wait(beat * 4 * 4);
            //lights change direction again, planets and aster's in
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.5625F, 0, 1, false);
                    concertLights[a].SetColor(new Color(150, 150, 255));
                    concertLights[a].SetScale(0.75F);
                }
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.75F, 0, 1, true);
                    concertLights[a].SetColor(new Color(255, 150, 150));
                    concertLights[a].SetScale(0.75F);
                }
                // Planets and asteroids now spawn together, each on its own timer.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(beat * 4 * 4);
            //alternate lights
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.09375F, true);
                for (int a = 1; a < concertLights.Count; a += 2) concertLights[a].SetRotation(beat, true);
            });
            showScript.Wait(beat * 4 * 4);
            //lights up in 1 
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    concertLights[a].SetRotation(1.5F, 0, 1, true);
                    concertLights[a].SetColor(0.075F);
                }
            });
            showScript.Wait(beat * 4 * 4);
            //lights up in 2
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(beat, false);
                    concertLights[a].SetColor(Color.YellowGreen);
                }
            });
            showScript.Wait(beat * 4 * 4);
            //lights up in 3
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    concertLights[a].SetRotation(beat, true);
                    concertLights[a].SetColor(Color.OrangeRed);
                }
                spawnAsteroids = false;
                spawnPlanets = false;
                // Stars replace both other kinds for this phase.
                spawnStars = true;
            });
            showScript.Wait(beat * 4 * 4);
            showScript.Event(() =>
            {
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.1875F, true);
                    concertLights[a].SetColor(Color.White);
                }
            });
            showScript.Wait(beat * 4 * 4);
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    concertLights[a].SetRotation(0.1875F, true);
                    concertLights[a].SetColor(0.09375F);
                }
            });
            showScript.Wait(beat * 4 * 4);
            //aster's and stars in
            showScript.Event(() =>
            {
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(beat, 0, 1F, false);
                    concertLights[a].SetColor(MenuScreen.SolarYellow);
                }
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });
            showScript.Wait(beat * 4 * 4);
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.1875F, false);
                    concertLights[a].SetColor(0.09375F);
                }
            });
            showScript.Wait(beat * 4 * 4);
            showScript.Event(() =>
            {
                for (int a = 1; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.075F, true);
                    concertLights[a].SetColor(0.1875F);
                }
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });
            showScript.Wait(beat * 4 * 4);
            //rainbowfade
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a += 2)
                {
                    concertLights[a].SetRotation(0.75F, 0, 1, true);
                    concertLights[a].SetColor(Color.Purple);
                }
                for (int a = 1; a < concertLights.Count; a += 2) concertLights[a].SetRotation(0.1875F, false);

                // All three spawners run at once through the last two phases, until EndTheShow.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });
            showScript.Wait(beat * 4 * 4);
            showScript.Event(() =>
            {
                for (int a = 0; a < concertLights.Count; a++)
                {
                    concertLights[a].SetRotation(0.09375F, true);
                    concertLights[a].SetColor(0.0375F);
                }
            });
            showScript.Wait(beat * 4 * 4);
            // The final event ends the mission, so the script's total length sets the length of
            // the challenge.
            showScript.Event(EndTheShow);


            // EndBuild closes the event list that Start plays back later.
            showScript.EndBuild();

            Reset();
        }

        /// <summary>
        /// The script runs first within the frame, so an event that changes spawn flags or light
        /// settings takes effect in that same frame's light updates and spawning.
        /// </summary>
        public override void Update(float elapsed)
        {
            showScript.Update(elapsed);
            for (int a = 0; a < concertLights.Count; a++) concertLights[a].Update(elapsed);
            if (spawnPlanets) SpawnPlanets(elapsed);
            if (spawnAsteroids) SpawnAsteroids(elapsed);
            if (spawnStars) SpawnStars(elapsed);

            if(hitsPopup != null)
            {
                // The StringBuilder is emptied before appending, so the count replaces the old
                // text instead of extending it every frame.
                hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
                hitsPopup.UnderBox.TextBuilder.Append(collisions);
            }
        }

        /// <summary>
        /// A hit counts only when one of the two bodies is the player's controlled body, so
        /// collisions between spawned objects leave the score unchanged. Each qualifying call adds
        /// exactly one.
        /// </summary>
        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            if (world.Player.isControl(body1) || world.Player.isControl(body2))
            {
                collisions++;
            }
        }

        /// <summary>
        /// Each time the planet timer fires, this places a planet just beyond the screen edge and
        /// sends it at the player. If the player moves faster than 100, the direction is their
        /// velocity heading plus a random offset within ±π/8 (PiOver4 * 0.5), so planets come from
        /// ahead. Otherwise the direction is random. Speed is 300 to 500 toward the player, with a
        /// spread of 300.
        /// </summary>
        private void SpawnPlanets(float elapsed)
        {
            if (planetSpawnTimer.Update(elapsed))
            {
                float angle = 0;
                // Control can be null, in which case a random direction is used instead of reading
                // its velocity.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * 0.5F, MathHelper.PiOver4 * 0.5F);
                else
                    angle = Funk.RandAngle();
                Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100);
                Planet b = Planet.NewPlanet(world.planets, pos, (float)Create.RandPlanetMass());
                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), pos);
                Funk.SafeNormalize(ref toPlayer);
                b.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(300, 500), 300);
            }
        }

        /// <summary>
        /// Same pattern as SpawnPlanets, every 0.5 seconds. The speed threshold is 50, so asteroids
        /// come from ahead of slower players too, and they travel at 400 to 600.
        /// </summary>
        private void SpawnAsteroids(float elapsed)
        {
            if (asteroidSpawnTimer.Update(elapsed))
            {
                float angle = 0;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50)
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * 0.5F, MathHelper.PiOver4 * 0.5F);
                else
                    angle = Funk.RandAngle();
                Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100);
                Asteroid b = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), pos);
                Funk.SafeNormalize(ref toPlayer);
                b.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(400, 600), 300);
            }
        }

        /// <summary>
        /// Stars use a 200 margin beyond the screen, speeds of 300 to 400 with a spread of 200, and
        /// fire every 2.2 seconds.
        /// </summary>
        private void SpawnStars(float elapsed)
        {
            if (starSpawnTimer.Update(elapsed))
            {
                float angle = 0;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100)
                    angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.PiOver4 * 0.5F, MathHelper.PiOver4 * 0.5F);
                else
                    angle = Funk.RandAngle();
                Vector2 pos = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 200);
                Star b = Star.NewStar(world.stars, pos, Create.RandSmallStarMass());
                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), pos);
                Funk.SafeNormalize(ref toPlayer);
                b.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(300, 400), 200);
            }
        }

        /// <summary>
        /// The player starts as a planet of mass 120 at a random spawn point. MediumLife fills the
        /// static Create.TempLifeValues buffer, which SetLife then reads, so the two calls must
        /// stay in this order.
        /// </summary>
        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(5000);
            Planet p = Planet.NewPlanet(world.planets, pos, 120);
            Create.MediumLife(ref Create.TempLifeValues);
            p.life.SetLife(ref Create.TempLifeValues);
            return p;
        }

        /// <summary>
        /// The show does not start here. StartTheShow is scheduled as a timed event, so the script,
        /// music and hits popup all begin only when that event fires.
        /// </summary>
        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
            world.DespawnAllOffscreen(400);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
            api.AddTimedEvent(new MissionAPI.TimedEvent(StartTheShow), 0, 1);
        }

        /// <summary>
        /// The script and the music track start in the same call, so script time counts from the
        /// start of the track. The popup is filled at once rather than waiting for the next Update.
        /// </summary>
        void StartTheShow(int eventID)
        {
            showScript.Start();
            world.Music.PlayTrack("music_mom", false);
            hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_hits") + ":", null, 0);
            hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
            hitsPopup.UnderBox.TextBuilder.Append(collisions);

        }

        /// <summary>
        /// Reached by the last script event 144 seconds in; the collision count becomes the
        /// reported result.
        /// </summary>
        void EndTheShow()
        {
            MissionDone(0F, collisions);
        }

        /// <summary>
        /// The base handling runs first, then the shared handlers for the player being destroyed
        /// and for control changing.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailPlayerDestroyed(reason);
            MissionFailControlChanged(reason);
        }

        protected override void ResetChallenge()
        {
            // Abort is called only while the script runs, so a reset before the show or after it
            // ends skips it.
            if (showScript.IsRunning) showScript.Abort();
            planetSpawnTimer.Reset();
            starSpawnTimer.Reset();
            asteroidSpawnTimer.Reset();
            showLights = false;
            spawnAsteroids = false;
            spawnPlanets = false;
            spawnStars = false;
            for (int a = 0; a < concertLights.Count; a++)
            {
                // Timers set to float.MaxValue do not expire again until a script event resets
                // them with a real period.
                concertLights[a].rotationRange.AbsoluteValue = 0.5F;
                concertLights[a].scale.AbsoluteValue = 0F;
                concertLights[a].beat.AbsoluteValue = 0F;
                concertLights[a].beatTimer.Reset(float.MaxValue);
                concertLights[a].colorTimer.Reset(float.MaxValue);
                concertLights[a].rotationTimer.Reset(float.MaxValue);
                concertLights[a].scaleTimer.Reset(float.MaxValue);
            }
            collisions = 0;
            world.Music.PlayAmbient();

            if (hitsPopup != null)
            {
                hitsPopup.BeginFadeOut();
                hitsPopup = null;
            }
        }

        /// <summary>
        /// Nothing is drawn unless the script is running and a controlled body exists, because each
        /// light is drawn relative to world.Player.Control. showLights stays false until the
        /// script's first event has run.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (!showScript.IsRunning || world.Player.Control == null) return;
            if (showLights)
            {
                for (int a = 0; a < concertLights.Count; a++)
                    concertLights[a].Draw(spriteBatch, spriteSheet, world.Player.Control);
            }
        }
    }
}
