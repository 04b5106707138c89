/*
 * Runs a survival challenge inside a circle of radius 800 centred on the player's starting
 * position. Once the scheduled StartChallenge sets begun, Update spawns dark matter asteroids at
 * intervals derived from the elapsed time, aims them toward the player, and turns back any that
 * drift out of the circle. Leaving the circle with the whole body fails the run. Being destroyed
 * ends it, with the survival time in milliseconds as the result.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class DarkDodgerChallenge : ChallengeMission
    {
        const int aroundCircle = 21;
        const float areaRadius = 800;
        bool begun = false;
        Timer spawnTimer = new Timer(0);
        float currentAngle = 0F;
        Vector2 startPosition = Vector2.Zero;
        BoundingArea area = null;
        float time = 0F;
        RightPopup popup = null;

        /// <summary>
        /// Every asteroid spawned this run, checked each frame by the boundary loop. Inactive
        /// entries are skipped, not removed.
        /// </summary>
        List<Body> activeAsteroids = new List<Body>(aroundCircle - 1);

        public DarkDodgerChallenge(World world)
            : base(world, "c_darkDodger", "s_darkDodger", 15, 25, 35, false, true)
        {
        }

        public override void Update(float elapsed)
        {
            if (challengeFinished) return;
            if (begun && spawnTimer.Update(elapsed))
            {
                // Nothing spawns while the asteroid pool is empty.
                if (!world.asteroids.objects.IsPoolEmpty())
                {
                    // pos points from the player to the centre. If the player is more than 400 out
                    // (half of areaRadius), the asteroid appears on the rim, 798 from the centre,
                    // on the far side from the player. For example, a player 500 east of centre
                    // gets an asteroid 798 west of centre. Otherwise the asteroid spawns at a
                    // random offset from the centre.
                    Vector2 pos = Vector2.Subtract(startPosition, world.Player.Control.position);
                    float mag = pos.Length();
                    Funk.SafeNormalizeNeverZero(ref pos);
                    Vector2 pos2 = startPosition + (mag > areaRadius * 0.5F ? pos * (areaRadius - 2) : Funk.RandVector(areaRadius - 2));
                    Asteroid b = Asteroid.NewAsteroid(world.asteroids, pos2, AsteroidType.DarkMatter);
                    activeAsteroids.Add(b);
                    api.AddMissionObject(b);
                    // Rotating by π makes pos point from the centre toward the player. That is the
                    // base direction for a velocity of 120 with a spread of 100.
                    Funk.RotateVector(ref pos, MathHelper.Pi);
                    b.velocity = Funk.RandSpread(pos, 120, 100);
                    // The next interval is recomputed from the survival time after every spawn.
                    spawnTimer.Reset(Funk.FactorInverseFunction(time, 1, 3, 60));
                    currentAngle += MathHelper.TwoPi / aroundCircle;
                }
            }
            if (begun)
            {
                time += elapsed;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);

                //safety for out of area asteroids
                for (int a = 0; a < activeAsteroids.Count; a++)
                {
                    if (!activeAsteroids[a].isActive) continue;
                    Vector2 awayVec = Vector2.Subtract(activeAsteroids[a].position, startPosition);
                    Funk.SafeNormalizeNeverZero(ref awayVec);
                    float awayAngle = Funk.VectorToAngle(awayVec);
                    if (Vector2.Distance(activeAsteroids[a].position, startPosition) > areaRadius &&
                        Funk.AbsAngleDiff(awayAngle, Funk.VectorToAngle(activeAsteroids[a].velocity)) < MathHelper.PiOver2)
                    {
                        activeAsteroids[a].velocity = Vector2.Reflect(activeAsteroids[a].velocity, awayVec);
                    }
                }

                float dist = Vector2.Distance(startPosition, world.Player.Control.position);
                // Fails only once the whole body is outside. With radius 30, that means more than
                // 830 from the centre.
                if(dist - world.Player.Control.radius > areaRadius)
                {
                    MissionFailCircleLeft();
                }
            }
        }

        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(5000);
            Star p = Star.NewStar(world.stars, pos, 3500);
            return p;
        }

        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 4);
            GameStats.Adjust_Grav_Factor.SetOverride(true, 2);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
            world.DespawnAllOffscreen(400);
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
            api.AddTimedEvent(new MissionAPI.TimedEvent(StartChallenge), 0, 1);
            startPosition = world.Player.Control.position;
            area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);

            world.Music.PlayAmbient();
            world.Music.PlayTrack("music_suspense", true);
        }

        protected void StartChallenge(int msgID)
        {
            begun = true;
            popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0);
            popup.UnderBox.ClearText();
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailControlChanged(reason);

            // Destruction before the challenge finishes completes it, reporting survival time in
            // milliseconds.
            if(reason == MissionFailReason.PlayerDestroyed && !challengeFinished)
            {
                MissionDone(2, (int)(time * 1000));
            }
        }

        protected override void ResetChallenge()
        {
            spawnTimer.Reset();
            if(popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            if(area != null)
            {
                area.Remove();
                area = null;
            }
            // Only the list is cleared; the asteroids themselves are not despawned here.
            activeAsteroids.Clear();
            begun = false;
            time = 0;
        }
    }
}
