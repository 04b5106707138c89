/*
 * Runs two timed cutscene scripts built once by SetScripts. In the collapse (bigSuck), the
 * player's black hole swallows every body and then hands off to the BigBang stage. In the
 * expansion (bigBang), a burst of sparks and star particles plays, then the player respawns as an
 * asteroid. Update ticks both scripts every frame, so SetScripts must run before the first Update
 * or the script fields are null. The collapse ends by calling
 * world.God.BeginEndgame(GameStage.BigBang), which starts bigBang. The collapse aborts back to
 * normal play if the player's body stops being a black hole.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class EndGame
    {
        /// <summary>
        /// Shared world reference; every script step reads and drives camera, particles, music and
        /// player through it.
        /// </summary>
        World world;


        /// <summary>
        /// Expansion sequence; God.BeginEndgame starts it for GameStage.BigBang.
        /// </summary>
        public Power.Script bigBang;
        /// <summary>
        /// Collapse sequence; God.BeginEndgame starts it for GameStage.BigCrunch.
        /// </summary>
        public Power.Script bigSuck;

        public EndGame(World world)
        {
            this.world = world;
        }

        /// <summary>
        /// Only queues steps into each script (Event, Wait, UpdateEvent) and seals them with
        /// EndBuild; nothing visible happens until a script is started.
        /// </summary>
        public void SetScripts()
        {
            bigBang = new Power.Script(true);
            bigBang.Event(delegate { 
                
                // The camera is pinned 320 units right of the start position at zoom .6; later
                // steps repeat this call so the view stays fixed for the whole sequence.
                world.Player.SetCamera(World.Start_Position + new Vector2(320,0), .6f);
                world.SetBackgroundAbsoluteFade(0);
                world.Music.PlayTrack("music_bigbang", false);
            });

            bigBang.Wait(2);
            bigBang.Event(delegate
            {
                // A single large particle at the camera centre; the camera is pinned again in the
                // same step.
                world.Particles.CutsceneParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay",1), 0, ParticleAnimationType.None, null, world.Camera.CameraCenter(), Vector2.Zero, 0, 20, 3.2f, Color.White, Color.White, Vector2.Zero, new Vector2(7), SpriteEffects.None);
                world.Player.SetCamera(World.Start_Position + new Vector2(320, 0), .6f);
            });

            bigBang.Wait(3);

            bigBang.Event(delegate
            {
                // Each of the 3000 sparks gets an eased random dist in 0..1500, so the lower bound
                // passed to RandVector ranges from 3000 down to 1500. With a quadratic ease-in, a
                // random 0.5 gives dist 375 and a bound of 2625, so most sparks sit near the top
                // of the range.
                Vector2 start = world.Camera.CameraCenter();
                for (int i = 0; i < 3000; i++)
                {
                    float dist = 1500 * Ease.quadEaseIn(Funk.RandFloat(), 0, 1, 1);
                    Vector2 vel = Funk.RandVector(3000 - dist, 3000);

                    world.Particles.CutsceneSparkParticles.AddParticle(start, vel, Color.White, 4);
                }
                world.SetBackgroundFadeIn(6);
            });
            // Calls BigBangObjectParticles every frame for 4 seconds, passing the time within this
            // step; its fade-out between 3 and 4 seconds relies on this length.
            bigBang.UpdateEvent(4, BigBangObjectParticles);
            bigBang.Wait(0.5f);
            // After a short pause the player is respawned and normal play resumes.
            bigBang.Event(BigBangOver);
            bigBang.EndBuild();

            bigSuck = new Power.Script(true);
            bigSuck.Event(delegate { world.SetBackgroundFadeOut(4); world.Music.PlayTrack("music_bigcrunch", false); });
            bigSuck.UpdateEvent(3, delegate(float elapsed, float time)
            {
                // Work runs only on frames where frameRate60Trigger is set, which ties particle
                // and absorption rates to that trigger rather than to the draw rate.
                if (!world.frameRate60Trigger) return;

                // If the player no longer controls a black hole, the collapse is abandoned. The
                // background is restored, the script is aborted and the stage is reset to None, so
                // God.Update can choose a normal stage again.
                if (!world.Player.isType(BodyType.BlackHole))
                {
                    world.SetBackgroundFadeIn(1);
                    bigSuck.Abort();
                    world.God.GameStage = GameStage.None;
                    world.Music.PlayAmbient();
                }
                else
                {
                    Anim anim = world.Graphics.GetAnim("gameplay", 1);
                    for (int i = 0; i < 5; i++)
                    {
                        // The spawn point lies 100 units beyond the screen edge at a random angle,
                        // made relative to the player. The velocity is -pos*dist, so the particle
                        // reaches the player after 1/dist seconds; with dist 2 that is 0.5
                        // seconds, which is why 1/dist is passed alongside.
                        Vector2 pos = world.Camera.BeyondScreen(world.Player.Control.RelativePosition, Funk.RandAngle(), 100) - world.Player.Control.RelativePosition;
                        float dist = Funk.RandFloat(.8f, 2);
                        Vector2 vel = pos*-dist;
                        world.Particles.CutsceneParticles.NewSimpleParticle(anim, world.Player.Control, pos, vel, 4, 1/dist, Color.White, 1, 0, 6, 2, SpriteEffects.None);
                    }
                    // The isType check above ensures this cast yields a BlackHole.
                    BlackHole bh = world.Player.Control as BlackHole;
                    // At most one body of each kind is swallowed per triggered frame, always index
                    // 0; empty lists are skipped.
                    if(world.allPlanets.Count > 0)
                        bh.Absorb(world.allPlanets[0]);
                    if(world.allStars.Count > 0)
                        bh.Absorb(world.allStars[0]);
                    if(world.allAsteroids.Count > 0)
                        bh.Absorb(world.allAsteroids[0]);

                    if(world.allShips.Count > 0)
                        bh.AbsorbShip(world.allShips[0]);
                }
            });
            bigSuck.Wait(2);
            bigSuck.Event(delegate
            {
                if (!world.Player.isType(BodyType.BlackHole))
                {
                    world.SetBackgroundFadeIn(1);
                    bigSuck.Abort();
                    world.God.GameStage = GameStage.None;
                    world.Music.PlayAmbient();
                }
                else
                {
                    BlackHole bh = world.Player.Control as BlackHole;
                    // Iterating from the end keeps the remaining indices valid if an absorption
                    // removes a body from its list.
                    for (int i = world.allPlanets.Count - 1; i >= 0; i--)
                        bh.Absorb(world.allPlanets[i]);
                    for (int i = world.allStars.Count - 1; i >= 0; i--)
                        bh.Absorb(world.allStars[i]);
                    for (int i = world.allAsteroids.Count - 1; i >= 0; i--)
                        bh.Absorb(world.allAsteroids[i]);

                    for (int i = world.blackHoles.objects.Count - 1; i >= 0; i--)
                        bh.Absorb(world.blackHoles.objects[i]);

                    for (int i = world.allShips.Count - 1; i >= 0; i--)
                        bh.AbsorbShip(world.allShips[i]);

                    // The player is left without a body until BigBangOver respawns them as an
                    // asteroid.
                    world.Player.SetControl(null);
                }
            });
            bigSuck.Wait(2);

            // GameStage is BigCrunch here, so BeginEndgame's duplicate check passes for BigBang.
            bigSuck.Event(delegate
                {
                    //Final transformation
                    world.God.BeginEndgame(GameStage.BigBang);
                });

            bigSuck.EndBuild();
        }

        /// <summary>
        /// Both scripts are ticked on every call, whichever one is running; God.Update calls this
        /// each frame.
        /// </summary>
        public void Update(float elapsed)
        {
            bigBang.Update(elapsed);
            bigSuck.Update(elapsed);
        }


        /// <summary>
        /// scriptTime runs 0..4 within its step. Sparks stay at 80 per triggered frame until 3
        /// seconds, then fall linearly with the colour fading to match: at 3.5 seconds t is .5,
        /// giving 40 sparks at half brightness, and at 4 seconds neither remains.
        /// </summary>
        public void BigBangObjectParticles(float elapsed, float scriptTime)
        {
            if (!world.frameRate60Trigger) return;


            Vector2 start = world.Camera.CameraCenter();
            int sparkCount = 80;

            if (scriptTime > 3)
            {
                float t = (scriptTime - 3)/1;
                sparkCount = 80 - (int)(t * 80);
            }

            Color color = Color.White;
            if (scriptTime > 3)
            {
                float t = (scriptTime - 3) / 1;
                color = Color.White * (1 - t);
            }

            for (int i = 0; i < sparkCount; i++)
            {
                Vector2 vel = Funk.RandVector(0, 2600);
                world.Particles.CutsceneSparkParticles.AddParticle(start, vel, color, 4);
            }


            // Between 0.2 and 3.5 seconds, each triggered frame has a 40% chance to launch one
            // star particle.
            if (scriptTime > .2f && scriptTime < 3.5f)
            {
                if (Funk.RandFloat() < .4f)
                {
                    StarColorType type = StarColorType.None;
                    // Cases 0 and 1 both pick Blue, so when RandInt(3) yields 0, 1 or 2, Blue
                    // comes up twice as often as Yellow.
                    switch (Funk.RandInt(3))
                    {
                        case 0:
                            type = StarColorType.Blue;
                            break;
                        case 1:
                            type = StarColorType.Blue;
                            break;
                        case 2:
                            type = StarColorType.Yellow;
                            break;
                    }
                    

                    MakeStar(type, start, Funk.RandFloat(.3f, .9f));

                }

            }

            // The camera is re-pinned on every triggered frame of the burst.
            world.Player.SetCamera(World.Start_Position + new Vector2(320, 0), .6f);
        }


        /// <summary>
        /// Draws one coloured star flying out from startPosition with a trail of 12 particles. All
        /// of them share the same direction and time, so they move together.
        /// </summary>
        public void MakeStar(StarColorType starType, Vector2 startPosition, float time)
        {
            SpriteSheet sheet = world.Graphics.GetSheetOnName("gameplay");
            // Dividing by time means a star with time .5 gets twice the vector of one with time 1,
            // so short-lived stars move faster.
            Vector2 target = Funk.RandVector(1300) / time;
            float scale = .35f;

            scale = Funk.RandFloat(.2f, .5f);

            Anim bStarAnim = sheet.GetAnim(70);
            // Glow colour is the type's glow colour blended 30% toward white, then dimmed to 80%.
            Color bStarColor = Color.Lerp(Star.GlowColorOnType(starType), Color.White, .3f)*.8f;
            world.Particles.StarAbsorbParticles.NewSimpleParticle(bStarAnim, null, startPosition, target, 0, time, bStarColor, 1, 1, scale * .1f * 1.8f, scale * 1.8f, SpriteEffects.None);

            //trail
            for (int i = 0; i < 12; i++)
            {
                // t runs from 0 to 11/12, so the first trail piece is pure white and later ones
                // move toward the star's own colour.
                float t = (float)i / 12;
                Color color = Color.Lerp(Color.White, Star.StarColorOnType(starType), t);

                Anim trail = sheet.GetAnim(69);

                world.Particles.StarAbsorbParticles.NewSimpleParticle(trail, null, startPosition, target, Funk.RandAngle(), time, color, 1, 1, scale * .1f, scale, SpriteEffects.None);
            }
        }


        /// <summary>
        /// Records asteroid as a played body type and respawns the player as an asteroid. It resets
        /// the stage and surrounds the view with 30 drifting asteroids placed 200 to 1700 units
        /// beyond the screen.
        /// </summary>
        public void BigBangOver()
        {
            if (!Main.CurrentSaveGame.bodiesPlayedAs.Contains(BodyType.Asteroid))
                Main.CurrentSaveGame.bodiesPlayedAs.Add(BodyType.Asteroid);

            world.Player.ManualRespawnPlayer(BasicPlayerRespawn.Asteroid);

            world.God.GameStage = GameStage.None;

            world.WorldObjectives.BeginSpeedCycle();


            for (int i = 0; i < 30; i++)
            {
                var pos = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(), Funk.RandFloat(200, 1700));
                var rock = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);
                rock.velocity = Funk.RandVector(10, 30);

            }


            // Forces a full garbage collection at this scene boundary.
            GC.Collect();

            // The first completion only marks the intro mission done. Later completions queue the
            // big-crunch message, but only while god mode is unlocked neither normally nor with
            // cheats.
            if (!MissionData.IsCompleted("m_introCutscene"))
                MissionData.SetCompleted("m_introCutscene", true, false);

            else if (!Main.CurrentSaveGame.godModeUnlocked && !Main.CurrentSaveGame.godModeUnlockedWithCheats)
            {
                world.God.Missions.AddTimedMessageToQueue(0, 3, Strung.Get("missions_bigcrunch"), 16, null);
            }
        }
    }
}
