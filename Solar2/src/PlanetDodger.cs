/*
 * Runs a timed light-show mission in which planets, asteroids and stars are launched at the player
 * while eight coloured lights swing around the player's body. Begin queues an intro message, and
 * answering it starts a prebuilt script of twenty stages, each an event followed by a wait. Each
 * stage retunes the lights and switches which of the three spawners are active. Update advances
 * that script, every light and the enabled spawn timers, and latches whether the player, as a
 * planet, has had evolved life. The script's last event ends the mission as a success, and Reset
 * returns every flag, timer and light ease to idle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2 {
    /// <summary>
    /// The stage events only change fields of this mission and its lights, so Update and Draw see
    /// each change on the frame the script fires it.
    /// </summary>
    public class PlanetDodger : Mission, IDrawableObject {
        public PlanetDodger(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_planetDodger", requiredPlayerBodyType, missionIndicator, requiredMissions) {
            // Pairs of lights share a mount angle: j = floor(i / 2) gives 0,0,1,1,2,2,3,3, so the
            // angles are π/4, 3π/4, 5π/4 and 7π/4. For example, i = 5 gives j = 2 and an angle of
            // 2/4·2π + π/4 = 5π/4. Even and odd indices at the same angle are driven separately by
            // the stages below.
            for (int i = 0; i < 8; i++) {
                int j = (int)Math.Floor((float)i / 2f);
                float rotationRelativeToPlayer = (float)j / 4f * MathHelper.TwoPi + MathHelper.Pi / 4f;
                concertLights.Add(new ConcertLight(rotationRelativeToPlayer));
            }

            // Events and waits are appended in the order they must play. EndBuild seals the
            // sequence, and only StartTheShow starts it.
            showScript = new Script(true);

            // 0
            showScript.Event(delegate() {
                // In the opening stage, every light swings over the narrow 0.3 to 0.7 range with a
                // 4.5 s period. Even lights start on the upper bound, so each pair swings in
                // opposite phase. SetScale() eases all lights to a fixed 0.7 and stops random
                // scaling.
                for (int i = 0; i < concertLights.Count; i++) {                    
                    concertLights[i].SetRotation(4.5f, 0.3f, 0.7f, i % 2 == 0);
                    concertLights[i].SetColor(Color.White);
                    concertLights[i].SetScale();
                }

                // Draw checks this flag as well as IsRunning, so no light appears until this first
                // event has set the lights up.
                showLights = true;
            });

            // The first four waits are 12 s and the last sixteen are 6 s, so the whole show lasts
            // 4·12 + 16·6 = 144 s before EndTheShow runs.
            showScript.Wait(12f); // 0

            // 1
            showScript.Event(delegate() {
                for (int i = 0; i < concertLights.Count; i++) {
                    // beatTimer has been parked at float.MaxValue by Reset, so the 0.75 s
                    // brightness pulse starts only here. SetColor(1.5f) picks a new random colour
                    // every 1.5 s.
                    concertLights[i].SetRotation(2.25f, 0f, 1f, false);
                    concertLights[i].SetColor(1.5f);
                    concertLights[i].beatTimer.Reset(0.75f);
                }

                // The spawn flags are set as a full triple in each stage that changes them, so no
                // stage depends on an earlier stage's mix. Here only asteroids are launched.
                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = false;

            }); 

            showScript.Wait(12f); // 1

            // 2
            showScript.Event(delegate() {
                // Even lights turn orange and swing every 1.5 s starting low, while odd lights
                // turn aquamarine and swing every 2.25 s starting high. SetScale(1.5f) starts a
                // random scale change every 1.5 s.
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(1.5f, 0f, 1f, false);
                    concertLights[i].SetColor(Color.Orange);
                    concertLights[i].SetScale(1.5f);
                }

                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(2.25f, 0f, 1f, true);
                    concertLights[i].SetColor(Color.Aquamarine);
                    concertLights[i].SetScale(1.5f);
                }

            });

            showScript.Wait(12f); // 2

            // 3
            showScript.Event(delegate() {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    // This uses the two-argument overload, so each even light picks a new random
                    // relative target every beat (2.25 / 6 = 0.375 s) instead of swinging between
                    // bounds.
                    concertLights[i].SetRotation(beat, false);

                }

                spawnAsteroids = false;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(12f); // 3

            // 4
            showScript.Event(delegate () {                               
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(1.125f, 0f, 1f, false);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(1.125f);
                }

                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(1.125f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150, 255, 150));
                    concertLights[i].SetScale(1.125f);
                }
            });

            showScript.Wait(6f); // 4

            // 5
            showScript.Event(delegate () {
                // Absolute mode jumps straight to a random value at each tick. The periods are 4.5
                // / 30 = 0.15 s for even lights and 4.5 / 48 = 0.09375 s for odd lights, which
                // gives a flicker.
                for (int i = 0; i < concertLights.Count; i += 2) concertLights[i].SetRotation(4.5f / 30f, true);
                for (int i = 1; i < concertLights.Count; i += 2) concertLights[i].SetRotation(4.5f / 48f, true);
            });

            showScript.Wait(6f); // 5

            // 6
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetColor(new Color(150, 255, 150));
                }

                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(1.125f);
                }
            });

            showScript.Wait(6f); // 6

            // 7
            showScript.Event(delegate () {
                // Periods of 0.15 / 1.6 = 0.09375 s and 0.15 / 0.8 = 0.1875 s.
                for (int i = 0; i < concertLights.Count; i += 2) concertLights[i].SetRotation(0.15f / 1.6f, true);
                for (int i = 1; i < concertLights.Count; i += 2) concertLights[i].SetRotation(0.15f / 0.8f, true);
            });

            showScript.Wait(6f); // 7

            // 8
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(0.5625f, 0f, 1f, false);
                    concertLights[i].SetColor(new Color(150, 150, 255));
                    concertLights[i].SetScale(0.75f);
                }

                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[i].SetColor(new Color(255, 150, 150));
                    concertLights[i].SetScale(0.75f);
                }

                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f); // 8

            // 9
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) concertLights[i].SetRotation(0.15f / 1.6f, true);
                for (int i = 1; i < concertLights.Count; i += 2) concertLights[i].SetRotation(beat, true);
            });

            showScript.Wait(6f); // 9

            // 10
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i++) {
                    concertLights[i].SetRotation(1.5f, 0f, 1f, true);
                    // With a 0.075 s period, every light gets a new random colour target about
                    // thirteen times a second.
                    concertLights[i].SetColor(0.075f);
                }
            });

            showScript.Wait(6f); // 10

            // 11
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(beat, false);
                    concertLights[i].SetColor(Color.YellowGreen);
                }
            });

            showScript.Wait(6f); // 11

            // 12
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i++) {
                    concertLights[i].SetRotation(beat, true);
                    concertLights[i].SetColor(Color.OrangeRed);
                }

                // Stars only; stars spawn the least often, every 2.2 s.
                spawnAsteroids = false;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f); // 12

            // 13
            showScript.Event(delegate () {
                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(4.5f / 24f, true);
                    concertLights[i].SetColor(Color.White);
                }
            });

            showScript.Wait(6f); // 13

            // 14
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i++) {
                    concertLights[i].SetRotation(4.5f / 24f, true);
                    // Both rotation (0.1875 s) and colour (0.09375 s) now change on short random
                    // periods.
                    concertLights[i].SetColor(4.5f / 48f);
                }
            });

            showScript.Wait(6f); // 14

            // 15
            showScript.Event(delegate () {
                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(beat, 0f, 1f, false);
                    concertLights[i].SetColor(MenuScreen.SolarYellow);
                }

                spawnAsteroids = true;
                spawnPlanets = false;
                spawnStars = true;
            });

            showScript.Wait(6f); // 15

            // 16
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(4.5f / 24f, false);
                    concertLights[i].SetColor(4.5f / 48f);
                }
            });

            showScript.Wait(6f); // 16

            // 17
            showScript.Event(delegate () {
                for (int i = 1; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(4.5f / 60f, true);
                    concertLights[i].SetColor(4.5f / 24f);
                }

                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = false;
            });

            showScript.Wait(6f); // 17

            // 18
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i += 2) {
                    concertLights[i].SetRotation(0.75f, 0f, 1f, true);
                    concertLights[i].SetColor(Color.Purple);
                }

                for (int i = 1; i < concertLights.Count; i += 2)
                    concertLights[i].SetRotation(4.5f / 24f, false);

                // The only stage in which all three spawners run at once; they stay on until the
                // script ends.
                spawnAsteroids = true;
                spawnPlanets = true;
                spawnStars = true;
            });

            showScript.Wait(6f); // 18

            // 19
            showScript.Event(delegate () {
                for (int i = 0; i < concertLights.Count; i++) {
                    concertLights[i].SetRotation(4.5f / 48f, true);
                    concertLights[i].SetColor(0.0375f);
                }
            });

            showScript.Wait(6f); // 19

            // Runs after the final 6 s wait and finishes the mission.
            showScript.Event(new ScriptEvent(EndTheShow));

            showScript.EndBuild();

            // Puts the lights and flags into their idle state before Begin is ever called.
            Reset();
        }

        public override void Update(float elapsed) {
            // The script advances first, so a stage that toggles a spawn flag affects spawning on
            // the same frame.
            showScript.Update(elapsed);
            for (int i = 0; i < concertLights.Count; i++)
                concertLights[i].Update(elapsed);

            if (spawnPlanets)
                SpawnPlanets(elapsed);

            if (spawnAsteroids)
                SpawnAsteroids(elapsed);

            if (spawnStars)
                SpawnStars(elapsed);

            // This is a one-way latch that only Reset clears. The Planet cast is reached only
            // after isType confirms the player is a planet.
            if (!hadLife && world.Player.isType(BodyType.Planet) && (world.Player.Control as Planet).life.HasEvolvedLife) {
                hadLife = true;
            }
        }

        private void SpawnPlanets(float elapsed) {
            // Runs only on frames where the timer reports a tick, once per 1 s period.
            if (planetSpawnTimer.Update(elapsed)) {
                float angle = 0f;
                // If the player moves faster than 100 units, the planet spawns ahead of it within
                // ±π/8 (22.5°) of its heading so it cannot be outrun. Otherwise it spawns in a
                // random direction. The Control null check guards the velocity read.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f) angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.Pi / 8f, MathHelper.Pi / 8f);
                else angle = Funk.RandAngle();

                // The spawn point lies 100 units beyond the visible screen, so new bodies do not
                // pop into view.
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100f);
                Planet p = Planet.NewPlanet(world.planets, position, (float)Create.RandPlanetMass());

                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toPlayer);

                // The direction is a unit vector toward the player. RandSpread applies a speed of
                // 300 to 500 with a spread of 300.
                p.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(300f, 500f), 300f);
            }
        }

        private void SpawnAsteroids(float elapsed) {
            if (asteroidSpawnTimer.Update(elapsed)) {
                float angle = 0f;
                // Asteroids use a lower speed threshold of 50 than planets and stars, so they aim
                // ahead of slower movement too.
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 50f) angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.Pi / 8f, MathHelper.Pi / 8f);
                else angle = Funk.RandAngle();

                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100f);
                Asteroid a = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);

                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toPlayer);

                // Asteroids are the fastest hazard, at 400 to 600 units.
                a.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(400f, 600f), 300f);
            }
        }

        private void SpawnStars(float elapsed) {
            if (starSpawnTimer.Update(elapsed)) {
                float angle = 0f;
                if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100f) angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-MathHelper.Pi / 8f, MathHelper.Pi / 8f);
                else angle = Funk.RandAngle();

                // Stars use a wider off-screen margin of 200.
                Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 200f);              
                Star s = Star.NewStar(world.stars, position, Create.RandSmallStarMass());
                Vector2 toPlayer = Vector2.Subtract(api.SafePlayerPosition(), position);
                Funk.SafeNormalize(ref toPlayer);
                // Stars travel at 300 to 400 with a tighter spread of 200 than planets or
                // asteroids.
                s.velocity = Funk.RandSpread(toPlayer, Funk.RandFloat(300f, 400f), 200f);
            }
        }

        public override void Begin() {
            api.ClearAllMessages();
            // The show does not begin until the player answers this message; StartTheShow is its
            // callback.
            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_planetdodger_message1"), true, new MissionAPI.MessageEvent(StartTheShow));
        }

        /// <summary>
        /// The event id from the message callback is not used.
        /// </summary>
        private void StartTheShow(int eventID) {
            showScript.Start();
            world.Music.PlayTrack("music_mom", false);
        }

        private void EndTheShow() {
            // The objective trips only if the player never had evolved life as a planet during the
            // run and WasDefaultGodMode holds at the end.
            if (!hadLife && api.WasDefaultGodMode()) {
                world.WorldObjectives.TryTripObjective("o_phantom");
            }

            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_planetdodger_success"), 8f, (MissionAPI.MessageEvent)null);
        }

        /// <summary>
        /// Abort and ManualRespawn always end the mission. A control change ends it only when the
        /// player now controls a body of the wrong type; losing control entirely does not.
        /// </summary>
        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    world.Music.PlayAmbient();
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                        world.Music.PlayAmbient();
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Only the PlayerDestroyed path passes the extra true to EndMission and shows
                    // the failure message.
                    api.EndMission(false, true);                                     
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_planetdodger_fail"), 8f, (MissionAPI.MessageEvent)null);
                    world.Music.PlayAmbient();
                    break;
            }
        }

        public override void Reset() {
            // Abort is called only while the script is running.
            if (showScript.IsRunning) showScript.Abort();

            planetSpawnTimer.Reset();
            starSpawnTimer.Reset();
            asteroidSpawnTimer.Reset();

            showLights = false;
            spawnAsteroids = false;
            spawnPlanets = false;
            spawnStars = false;
            hadLife = false;

            for (int i = 0; i < concertLights.Count; i++) {
                // A range of 0.5 centres the swing: in ConcertLight.Draw, 0.5·0.6π − 0.3π = 0, so
                // each light points straight outward.
                concertLights[i].rotationRange.AbsoluteValue = 0.5f;
                concertLights[i].scale.AbsoluteValue = 0f;
                concertLights[i].beat.AbsoluteValue = 0f;

                // float.MaxValue periods stop all four light timers until a stage gives them a
                // real period.
                concertLights[i].beatTimer.Reset(float.MaxValue);
                concertLights[i].colorTimer.Reset(float.MaxValue);
                concertLights[i].rotationTimer.Reset(float.MaxValue);
                concertLights[i].scaleTimer.Reset(float.MaxValue);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) {
            // Lights need a live player body to anchor to, and they vanish as soon as the script
            // stops.
            if (!showScript.IsRunning || world.Player.Control == null) return;
            if (showLights) {
                for (int i = 0; i < concertLights.Count; i++)
                    concertLights[i].Draw(spriteBatch, spriteSheet, world.Player.Control);
            }
        }

        private Script showScript;
        /// <summary>
        /// 0.375 s. It serves as a rotation period in several stages and as the ease time of each
        /// light's brightness pulse.
        /// </summary>
        public const float beat = 2.25f / 6f;

        /// <summary>
        /// The spawn periods are 1 s for planets, 0.5 s for asteroids and 2.2 s for stars; each
        /// applies only while its flag is set.
        /// </summary>
        private Timer planetSpawnTimer = new Timer(1f);
        private Timer asteroidSpawnTimer = new Timer(0.5f);
        private Timer starSpawnTimer = new Timer(2.2f);

        private List<ConcertLight> concertLights = new List<ConcertLight>(8);

        private bool showLights = false;
        private bool spawnPlanets = false;
        private bool spawnAsteroids = false;
        private bool spawnStars = false;
        private bool hadLife = false;
    }

    /// <summary>
    /// A light anchored to the edge of the player's body at a fixed angle. Four eased values
    /// (colour, rotation range, scale and beat) are each retargeted by their own timer's callback.
    /// Update advances the eases before the timers, so a target chosen by a tick starts easing on
    /// the next frame.
    /// </summary>
    internal class ConcertLight {
        public ConcertLight(float rotationRelativeToPlayer) {
            this.rotationRelativeToPlayer = rotationRelativeToPlayer;
            // The initial colour is random; beatTimer stays parked at float.MaxValue until a stage
            // restarts it.
            this.color.AbsoluteValue = Funk.RandColor(100);

            this.rotationRange.AbsoluteValue = 0.5f;

            colorTimer = new Timer(new TimerTick(ColorTimerTick), 10f);
            rotationTimer = new Timer(new TimerTick(RotationTimerTick), 10f);
            scaleTimer = new Timer(new TimerTick(ScaleTimerTick), 10f);
            beatTimer = new Timer(new TimerTick(BeatTimerTick), float.MaxValue);
        }

        /// <summary>
        /// The period is also used as the ease time, so each swing finishes just as the next tick
        /// reverses it. startOnUpper jumps to the upper bound, eases toward the lower one and sets
        /// rotationHelper to 1, so the next tick targets the upper bound again.
        /// </summary>
        public void SetRotation(float rotationSpeed, float lowerValue, float upperValue, bool startOnUpper) {
            this.rotationSpeed = rotationSpeed;
            this.rotationRange.TransitionTime = rotationSpeed;
            this.rotationTimer.Reset(rotationSpeed);

            this.rotationLower = lowerValue;
            this.rotationUpper = upperValue;

            if (startOnUpper) {
                this.rotationHelper = 1;
                this.rotationRange.AbsoluteValue = rotationUpper;
                this.rotationRange.Value = rotationLower;
            } else {
                this.rotationHelper = 0;
                this.rotationRange.AbsoluteValue = rotationLower;
                this.rotationRange.Value = rotationUpper;
            }
        }

        /// <summary>
        /// rotationHelper 2 eases toward a new random target each tick, while 3 jumps to one. This
        /// overload leaves rotationLower and rotationUpper untouched.
        /// </summary>
        public void SetRotation(float rotationSpeed, bool absolute) {
            this.rotationSpeed = rotationSpeed;
            this.rotationRange.TransitionTime = rotationSpeed;
            this.rotationTimer.Reset(rotationSpeed);

            if (absolute) {
                this.rotationHelper = 3;
                this.rotationRange.AbsoluteValue = Funk.RandFloat();
            } else {
                this.rotationHelper = 2;
                this.rotationRange.Value = Funk.RandFloat();
            }
        }

        /// <summary>
        /// A period of float.MaxValue stops random colour changes, so the given colour holds.
        /// </summary>
        public void SetColor(Color absoluteColor) {
            this.colorSpeed = float.MaxValue;
            this.color.TransitionTime = colorSpeed;
            this.colorTimer.Reset(colorSpeed);

            this.color.AbsoluteValue = absoluteColor;
        }

        /// <summary>
        /// A random target is chosen at once, and ColorTimerTick picks another every colorSpeed
        /// seconds.
        /// </summary>
        public void SetColor(float colorSpeed) {
            this.colorSpeed = colorSpeed;
            this.color.TransitionTime = colorSpeed;
            this.colorTimer.Reset(colorSpeed);

            this.color.Value = Funk.RandColor(100);
        }

        /// <summary>
        /// Eases toward 0.7 with whatever TransitionTime was set last, and stops random rescaling.
        /// </summary>
        public void SetScale() {
            this.scale.Value = 0.7f;
            this.scaleTimer.Reset(float.MaxValue);
        }

        /// <summary>
        /// No target is set here, so the first random scale arrives at the first tick.
        /// </summary>
        public void SetScale(float scaleSpeed) {
            this.scaleSpeed = scaleSpeed;
            this.scale.TransitionTime = scaleSpeed;
            this.scaleTimer.Reset(scaleSpeed);
        }

        private float ColorTimerTick(float totalTime) {
            this.color.Value = Funk.RandColor(100);
            return totalTime;
        }

        /// <summary>
        /// Cases 0 and 1 ping-pong between the bounds, flipping rotationHelper each time. Case 2
        /// sets a random eased target, and case 3 sets a random value directly.
        /// </summary>
        private float RotationTimerTick(float totalTime) {
            switch (rotationHelper) {
                case 0:
                    rotationRange.Value = rotationLower;
                    this.rotationHelper = 1;
                    break;
                case 1:
                    rotationRange.Value = rotationUpper;
                    this.rotationHelper = 0;
                    break;
                case 2:
                    rotationRange.Value = Funk.RandFloat();
                    break;
                case 3:
                    rotationRange.AbsoluteValue = Funk.RandFloat();
                    break;
            }

            return totalTime;
        }

        private float ScaleTimerTick(float totalTime) {
            this.scale.Value = Funk.RandFloat();           
            return totalTime;
        }

        /// <summary>
        /// Each tick drops beat to 0 and eases it back to 1 over 0.375 s. Draw maps this to a
        /// brightness of 0.5 to 0.7, so every tick makes a brightening pulse.
        /// </summary>
        private float BeatTimerTick(float totalTime) {
            this.beat.AbsoluteValue = 0f;
            this.beat.Value = 1f;
            return totalTime;
        }

        public void Update(float elapsed) {
            color.Update(elapsed);
            rotationRange.Update(elapsed);
            scale.Update(elapsed);
            beat.Update(elapsed);

            colorTimer.Update(elapsed);
            rotationTimer.Update(elapsed);
            scaleTimer.Update(elapsed);
            beatTimer.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Body player) {
            float playerRadius = player.radius;
            // Planets take their radius from GetRadius at the current scale; other bodies use
            // their radius field.
            if (player.bodyType == BodyType.Planet) playerRadius = (player as Planet).GetRadius(player.scale);

            Vector2 position = player.position + Funk.Polar(rotationRelativeToPlayer, playerRadius);
            // The rotation is the outward mount angle minus π/2, plus (v·0.6 − 0.3)·π, so v from 0
            // to 1 sweeps ±0.3π (±54°). For example, v = 1 adds 0.3π.
            float rotation = rotationRelativeToPlayer - MathHelper.PiOver2 + rotationRange.Value * MathHelper.Pi * (0.6f) - 0.3f * MathHelper.Pi;

            // The eased 0 to 1 values map to a scale of 1 to 1.2 and a brightness multiplier of
            // 0.5 to 0.7.
            float scale = MathHelper.Lerp(1f, 1.2f, this.scale.Value);
            float beat = MathHelper.Lerp(0.5f, 0.7f, this.beat.Value);

            Anim anim = spriteSheet.GetAnim((int)AnimNum.solid2);
            spriteBatch.Draw(spriteSheet.Texture, position, anim.GetRectangle(), color.Value * beat, rotation, anim.GetOrigin(), scale, SpriteEffects.None, 1f);
        }

        private EasedColor color = new EasedColor(2f, new EaseFunction(Ease.quadEaseInOut));
        public EasedFloat rotationRange = new EasedFloat(2f, new EaseFunction(Ease.quadEaseOut));
        public EasedFloat scale = new EasedFloat(2f, new EaseFunction(Ease.quadEaseInOut));
        /// <summary>
        /// The beat ease lasts PlanetDodger.beat, so a pulse completes in 0.375 s.
        /// </summary>
        public EasedFloat beat = new EasedFloat(PlanetDodger.beat, new EaseFunction(Ease.quadEaseIn));

        public Timer colorTimer;
        public Timer rotationTimer;
        public Timer scaleTimer;
        public Timer beatTimer;

        private float rotationRelativeToPlayer = 0f;

        private float colorSpeed = 0f;
        private float rotationSpeed = 0f;
        private float scaleSpeed = 0f;

        /// <summary>
        /// The mode RotationTimerTick switches on: 0 or 1 ping-pong between rotationLower and
        /// rotationUpper, 2 is a relative random target, and 3 is an absolute random value.
        /// </summary>
        private int rotationHelper = 0;
        private float rotationLower = 0f;
        private float rotationUpper = 1f;
    }
}
