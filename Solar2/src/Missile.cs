/*
 * A homing projectile built on Ship and recycled through a PooledDepthContainer. NewMissile takes
 * an instance from the pool and Activate resets its launch state: position, heading, damage,
 * creator, target, easing and fuel. Each Update follows the target while it is active, eases
 * thrust and heading toward it, and lets Ship.Update move it. On reaching the target it damages it
 * and reports planet hits and kills to the creator's Life, then destroys itself. Touching a body
 * or running out of fuel also destroys it, and Remove returns it to the pool.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class Missile : Ship
    {
        PooledDepthContainer<Missile> container;
        /// <summary>
        /// Launcher credited with damage and kills; it may be null, in which case no Life events
        /// are sent.
        /// </summary>
        GameObject creator;

        /// <summary>
        /// Seconds of flight that Activate grants; SetFuelTime and SetInfiniteFuel can override it
        /// after launch.
        /// </summary>
        const float totalFuelTime = 6;
        EasedFloat rotationEasing = new EasedFloat(1.1f, Ease.linear);
        EasedFloat thrustEasing = new EasedFloat(3, Ease.linear);
        float fuelTime = 0;
        bool supressExplosion = false;

        public Missile(World world, PooledDepthContainer<Missile> container)
            : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Missile;
            maxRange = 1800f;
            moveProxRange = 100f;
            avoidBodyRange = 20f;
            sightRange = 300f;
            rotationEase = 40.0f;
            avoidEase = 40.0f;
            maxThrust = 600f;
            scale = 0.75f;
            radius = 6 * scale;
        }

        public void Activate(Vector2 position, float rotation, float attackDamage, GameObject creator, GameObject target)
        {
            base.Activate();
            this.position = position;
            this.rotation = rotation;
            damage = attackDamage;
            this.creator = creator;
            this.target = target;
            // Update advances both easings every frame and passes their Value as the ease amount
            // to Funk.EasedFloat and Funk.EasedAngle, so these starting numbers set how thrust and
            // turning develop after launch.
            rotationEasing.AbsoluteValue = 70f;
            rotationEasing.Value = 2.0f;
            thrustEasing.AbsoluteValue = 90f;
            thrustEasing.Value = 2.0f;
            thrust = 0;

            thrust = 0;
            // Ship.Activate has already zeroed velocity, so a missile without a creator starts at
            // rest, while one with a creator inherits its momentum.
            if (creator != null)
                velocity = creator.velocity;
            if (target != null && target.isActive)
                targetPosition = target.position;

            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 5);
            controller.NewSimpleAnimation(anim.TotalFrames, true);

            // Marking it nomad stops Ship.Update from calling SetNomad when life is null and
            // routes the colour and home-distance logic through the nomad branch. It also enables
            // Ship.Update's off-screen removal, because missionObject was cleared by
            // Ship.Activate.
            isNomad = true;
            fuelTime = totalFuelTime;
            supressExplosion = false;
        }

        public override void Remove()
        {
            base.Remove();
            container.ReturnObject(this);
        }

        public override void Update(float elapsed)
        {
            if (target != null && target.isActive)
                targetPosition = target.position;

            // D points from the target to the missile; Ship.Update moves along the negated
            // Funk.Polar of rotation, so the heading is eased toward the angle of D.
            Vector2 D = position - targetPosition;

            if (world.frameRate60Trigger)
            {
                Funk.EasedFloat(ref thrust, maxThrust, thrustEasing.Value);
                Funk.EasedAngle(ref rotation, Funk.VectorToAngle(D), rotationEasing.Value);


                Funk.SafeNormalize(ref D);
                // Exhaust is thrown back along D. At full thrust 600 its speed relative to the
                // missile is 15 to 30.
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + D * Funk.RandFloat(thrust * 0.025f, thrust * 0.05f), Color.White * 0.7f, 1f);
            }

            rotationEasing.Update(elapsed);
            thrustEasing.Update(elapsed);

            base.Update(elapsed);


            float x = target != null ? target.radius : 0;
            // distToTarget is squared, so the hit radius is the target radius plus one frame of
            // travel. With radius 30, thrust 600 and elapsed 1/60, the missile hits when the
            // squared distance is under 40 × 40 = 1600. With no target, x is 0 and it bursts at
            // the last known target position.
            if (isActive && distToTarget < (x + thrust * elapsed) * (x + thrust * elapsed))
            {
                // hit
                if (target != null && target.isActive)
                {
                    if (creator != null && IsAliveLifePlanet(target))
                    {
                        // if active
                        if (IsAliveLifeShip(creator))
                            (creator as Ship).life.EnemyPlanetHitEvent(target, damage);
                        else if (creator.objectType == ObjectType.Turret)
                            (creator as Turret).life.EnemyPlanetHitEvent(target, damage);
                    }

                    // Liveness is sampled before Damage and checked again after it, so a kill is
                    // credited only when this hit changed the ship from alive to dead.
                    var life = IsAliveShip(target);
                    D = target.position - position;
                    target.Damage(creator, damage, (float)Math.Atan2(D.Y, D.X));
                    if (creator != null && life && IsDeadShip(target))
                    {
                        if (IsAliveLifeShip(creator))
                            (creator as Ship).life.EnemyShipDestroyedEvent(target);
                        else if (creator.objectType == ObjectType.Turret)
                            (creator as Turret).life.EnemyShipDestroyedEvent(target);
                    }
                }
                Destroy(true);
                return;
            }
            else
            {
                fuelTime -= elapsed;
                if (fuelTime <= 0)
                    Destroy(true);
            }
        }

        public override void UpdateNearbyBodies()
        {
            // check to see if nearby bodies I am about to collide with
            nearbyBodies.Clear();
            // Any touched star, planet or asteroid takes the missile's damage, and the explosion
            // is forced back on even if it was suppressed.
            Body other = FindNearbyBodies(sightRange, ref nearbyBodies);
            if (other != null)
            {
                Vector2 D = other.position - position;
                other.Damage(creator, damage, Funk.VectorToAngle(D));
                supressExplosion = false;

                Destroy(true);
            }
        }

        public void SetInfiniteFuel() // azimuth mission
        {
            // Subtracting a frame time from float.MaxValue leaves it unchanged at float precision,
            // so fuel never runs out.
            fuelTime = float.MaxValue;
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

        public override void SetNomad(Vector2 nomadPosition)
        {

        }

        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);

            if (gameplayActive && !supressExplosion)
            {
                // graphics
                var direction = -Funk.Polar(rotation, thrust);
                // All effects drift with 40% of the missile's own movement vector from
                // Ship.Update.
                world.Particles.CreateCircularSparks(position, direction * 0.4f, 80, 0, 150, 0.8f);
                world.Particles.CreateCircularShipPlume(position, direction * 0.4f, new Color(180, 100, 20), 40, 0, 200, 3f);
                world.Particles.CreateCircularShipPlume(position, direction * 0.4f, new Color(255, 20, 20), 50, 0, 150, 1.0f);
                world.Particles.CreateCircularShipPlume(position, direction * 0.4f, new Color(255, 200, 200), 10, 0, 20, 1.5f);
                world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67), null, position, Vector2.Zero, 0, 0.1f, Color.White, 0.9f, 0, 0, 1.1f, SpriteEffects.None);

                world.Explosion(world.combatShips, creator, position, 100, 200, damage);
                world.Explosion(world.allAsteroids, creator, position, 100, 200, 0);
                world.Explosion(world.allPlanets, creator, position, 100, 40, damage);

                world.Audio.PlayBasicCue("explode_missile", emitter, world.Camera);
            }
        }

        #region PoolContainer
        public static Missile NewMissile(PooledDepthContainer<Missile> container, Vector2 position, float rotation, float attackDamage, GameObject creator, GameObject target)
        {
            // Refilling needs a World, which is taken from the first stored missile, so the
            // container must already hold at least one Missile.
            if (container.IsPoolEmpty())
            {
                var world = container.objects[0].world;

                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Missile(world, container));
            }

            var obj = container.GetNewObject();
            obj.Activate(position, rotation, attackDamage, creator, target);
            return obj;
        }
        #endregion
    }
}
