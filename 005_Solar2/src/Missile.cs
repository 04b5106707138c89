/*
 * A homing missile that flies toward a target object or point and explodes on arrival, when
 * UpdateNearbyBodies finds it touching a star, planet or asteroid, or when its fuel time runs out.
 * Instances are pooled: NewMissile takes one from the container, growing the pool by ten when it
 * is empty, and calls Activate; Remove hands it back. Each Update steers and throttles toward
 * targetPosition, then lets Ship.Update move it and refresh distToTarget, and only then tests for
 * a hit. Destroy spawns the blast particles, area damage and sound unless the explosion has been
 * suppressed.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Missile : Ship
    {
        /// <summary>
        /// Pool the missile came from; Remove returns it there, so one instance is reused across
        /// many flights.
        /// </summary>
        PooledDepthContainer<Missile> container;
        /// <summary>
        /// Rates fed to the rotation and thrust easing calls; Activate sets each to a start value
        /// and a lower target, so they change over the opening moments of each flight.
        /// </summary>
        EasedFloat rotationEasing;
        EasedFloat thrustEasing;
        GameObject creator = null;

        /// <summary>
        /// Seconds of flight before self-destruct; fuelTime counts down only on frames without a
        /// hit, and SetInfiniteFuel or SetFuelTime override it per flight.
        /// </summary>
        const float totalFuelTime = 6.0f;
        float fuelTime;
        /// <summary>
        /// When set, Destroy still removes the missile but skips the particles, area damage and
        /// sound; Activate and a body collision both clear it.
        /// </summary>
        bool supressExplosion;

        public Missile(World world, PooledDepthContainer<Missile> container) : base(world)
        {
            rotationEasing = new EasedFloat(1.1f, Ease.linear);
            thrustEasing = new EasedFloat(3.0f, Ease.linear);

            this.world = world;
            this.container = container;

            this.shipType = ShipType.Missile;

            this.maxRange = 1800;
            this.moveProxRange = 100;
            this.avoidBodyRange = 20;
            this.sightRange = 300;
            this.rotationEase = 40;
            this.avoidEase = 40;
            this.maxThrust = 600.0f;
            this.scale = 0.75f;
            // Works out to 6 × 0.75 = 4.5, the size used in body overlap tests.
            this.radius = 6 * scale;
        }
        /// <summary>
        /// Resets every per-flight field, since pooled instances keep values from their last
        /// flight; base.Activate zeroes velocity first, so the creator's velocity set below
        /// survives.
        /// </summary>
        public void Activate(Vector2 position, float rotation, float attackDamage,
            GameObject creator, GameObject target)
        {
            base.Activate();

            this.position = position;
            this.rotation = rotation;
            this.damage = attackDamage;
            this.creator = creator;
            this.target = target;

            // The easing rates start at 70 and 90 and then ease toward 2.
            rotationEasing.AbsoluteValue = 70.0f;
            rotationEasing.Value = 2.0f;
            thrustEasing.AbsoluteValue = 90.0f;
            thrustEasing.Value = 2.0f;
            thrust = 0.0f;

            thrust = 0.0f;

            // Starting with the launcher's velocity makes the missile share its drift, which
            // Ship.Update then decays each call.
            if (creator != null)
                velocity = creator.velocity;

            if (target != null && target.isActive)
                targetPosition = target.position;

            // The animation is looked up once per pooled instance and kept.
            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 5);

            controller.NewSimpleAnimation(anim.TotalFrames, true);

            // Setting isNomad directly, without SetNomad, keeps the missile out of
            // world.nomadShips, which Ship.Remove skips for missiles; it also makes Ship.Update
            // tint it with the nomad colour and remove it once far off screen.
            isNomad = true;
            fuelTime = totalFuelTime;
            supressExplosion = false;
        }
        /// <summary>
        /// Ship.Remove drops it from world.allShips and clears target and life, then the instance
        /// goes back to the pool for NewMissile.
        /// </summary>
        public override void Remove()
        {
            base.Remove();

            container.ReturnObject(this);
        }
        /// <summary>
        /// Steering runs before base.Update moves the missile and recomputes distToTarget, so the
        /// hit test reads this frame's squared distance.
        /// </summary>
        public override void Update(float elapsed)
        {
            // Tracks a live target each frame; once the target goes inactive the missile keeps
            // flying at the last known point.
            if (target != null && target.isActive)
                targetPosition = target.position;

            // Thrust, heading and exhaust change only on frames where world.frameRate60Trigger is
            // set.
            if (world.frameRate60Trigger)
            {
                Funk.EasedFloat(ref thrust, maxThrust, thrustEasing.Value);

                // Pointing rotation along position − target makes Ship.Update's thrust vector,
                // −Polar(rotation, thrust), aim at the target; the same T, normalised, sends the
                // exhaust backward.
                Vector2 T = position - targetPosition;
                Funk.EasedAngle(ref rotation, Funk.VectorToAngle(T), rotationEasing.Value);

                Funk.SafeNormalize(ref T);
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + T * Funk.RandFloat(thrust * 0.025f, thrust * 0.05f), Color.White * 0.7f, 1.0f);
            }

            rotationEasing.Update(elapsed);
            thrustEasing.Update(elapsed);

            base.Update(elapsed);

            // distToTarget is squared, so the reach is squared too: a hit counts within the
            // target's radius plus one frame of travel, e.g. radius 20, thrust 600, elapsed 1/60
            // gives 30, compared against 900.
            if (isActive && target != null && distToTarget < (target.radius + thrust * elapsed) * (target.radius + thrust * elapsed))
            {
                if (target != null && target.isActive)
                {
                    // Planet hits are reported to the creator's life, whether a ship or a turret
                    // launched the missile.
                    if (creator != null && IsAliveLifePlanet(target))
                    {
                        if (IsAliveLifeShip(creator))
                            (creator as Ship).life.EnemyPlanetHitEvent(target, damage);
                        else if (creator.objectType == ObjectType.Turret)
                            (creator as Turret).life.EnemyPlanetHitEvent(target, damage);
                    }
                    // Aliveness is sampled before Damage so a kill by this very hit can be told
                    // apart from striking an already dead ship.
                    bool alive = IsAliveShip(target);
                    Vector2 V = target.position - position;
                    target.Damage(creator, damage, (float)Math.Atan2(V.Y, V.X));
                    if (creator != null)
                    {
                        if (alive && IsDeadShip(target))
                        {
                            if (IsAliveLifeShip(creator))
                                (creator as Ship).life.EnemyShipDestroyedEvent(target);
                            else if (creator.objectType == ObjectType.Turret)
                                (creator as Turret).life.EnemyShipDestroyedEvent(target);
                        }
                    }
                }

                // The missile is spent even when the target went inactive before impact.
                Destroy(true);
            }
            else
            {
                // ABSOLUTE FAILING, sometimes coast thru target
                fuelTime -= elapsed;
                if (fuelTime <= 0.0f)
                    Destroy(true);
            }
        }
        /// <summary>
        /// Overrides the ship version: touching any body damages that body and detonates the
        /// missile, and clearing the suppress flag makes the explosion show.
        /// </summary>
        public override void UpdateNearbyBodies()
        {
            nearbyBodies.Clear();
            Body nearestBody = FindNearbyBodies(sightRange, ref nearbyBodies);
            if (nearestBody != null)
            {
                Vector2 D = nearestBody.position - position;
                nearestBody.Damage(creator, damage, Funk.VectorToAngle(D));
                supressExplosion = false;
                Destroy(true);
            }
        }
        public void SetInfiniteFuel()
        {
            // float.MaxValue keeps the countdown from reaching zero in practice.
            this.fuelTime = float.MaxValue;
        }
        public void SetFuelTime(float fuelTime)
        {
            this.fuelTime = fuelTime;
        }
        public void SetSurpressExplosion()
        {
            supressExplosion = true;
        }

        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            teamColor = Color.White;
        }
        /// <summary>
        /// Left empty so a missile never joins world.nomadShips or changes composition through the
        /// ship path.
        /// </summary>
        public override void SetNomad(Vector2 nomadPosition)
        {
        }
        public override void Destroy(bool gameplayActive)
        {
            // Removal always happens; effects and area damage follow only when gameplay is active
            // and the explosion is not suppressed.
            base.Destroy(gameplayActive);

            if (gameplayActive && !supressExplosion)
            {
                // plumeDir equals the thrust vector Ship.Update moves along, so debris carries on
                // in the flight direction at 40% of it.
                Vector2 plumeDir = -Funk.Polar(rotation, thrust);

                world.Particles.CreateCircularSparks(position, plumeDir * 0.4f, 80, 0.0f, 150.0f, 0.8f);

                world.Particles.CreateCircularShipPlume(position, plumeDir * 0.4f,
                    new Color(180, 100, 20), 40, 0.0f, 200.0f, 3.0f);

                world.Particles.CreateCircularShipPlume(position, plumeDir * 0.4f,
                    new Color(255, 20, 20), 50, 0.0f, 150.0f, 1.0f);

                world.Particles.CreateCircularShipPlume(position, plumeDir * 0.4f,
                    new Color(255, 200, 200), 10, 0.0f, 20.0f, 1.5f);

                world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67),
                    null, position, Vector2.Zero, 0.0f, 0.1f, Color.White, 0.9f, 0.0f, 0.0f, 1.1f, SpriteEffects.None);

                // Area damage, credited to the creator, hits ships and planets with the missile's
                // damage and asteroids with none.
                world.Explosion<Ship>(world.combatShips, creator, position, 100.0f, 200.0f, damage);
                world.Explosion<Asteroid>(world.allAsteroids, creator, position, 100.0f, 200.0f, 0.0f);
                world.Explosion<Planet>(world.allPlanets, creator, position, 100.0f, 40.0f, damage);

                world.AudioXACT.PlayBasicCue("explode_missile", emitter, world.Camera);
            }
        }
        /// <summary>
        /// Growing the pool borrows the world from container.objects[0], so the container needs at
        /// least one missile made beforehand.
        /// </summary>
        public static Missile NewMissile(PooledDepthContainer<Missile> container,
            Vector2 position, float rotation, float attackDamage,
            GameObject creator, GameObject target)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Missile(world, container));
            }

            Missile missile = container.GetNewObject();
            missile.Activate(position, rotation, attackDamage, creator, target);
            return missile;
        }
    }
}
