/*
 * Aura ship: a pooled combat ship that either serves a home life or roams as a nomad, builds up a
 * charge timer, and zaps targets in range from two emitters. NewAura takes an instance from the
 * pool and refills the pool ten at a time. One of the Activate overloads resets the ship and adds
 * it to world.combatShips, and Remove takes it out again and returns it to the pool. Every frame
 * Update steers toward targetPosition, and the state machine runs either the shared idle update or
 * AttackingUpdate. AttackingUpdate moves targetPosition around the target and fires once
 * attackTime passes attackReadyTime, while Damage and CheckAttack switch the ship to attacking
 * hostile ships.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Aura : Ship
    {
        /// <summary>
        /// Pool this instance came from; Remove hands the ship back to it.
        /// </summary>
        private PooledDepthContainer<Aura> container;
        /// <summary>
        /// Damage per shot; UpdateComposition stores it already multiplied by attackReadyTime.
        /// </summary>
        public float attackDamage;
        /// <summary>
        /// Emitter offsets in the ship's local frame. AttackingUpdate scales them by scale and
        /// rotates them by rotation minus a quarter turn before it fires zaps.
        /// </summary>
        private Vector2 leftAttackPos = new Vector2(-7, -10);
        private Vector2 rightAttackPos = new Vector2(7, -10);
        /// <summary>
        /// Reference body for orbiting a ship target; while it is null, AttackingUpdate skips the
        /// orbit step and heads straight for the target.
        /// </summary>
        private Body nearestBody = null;

        /// <summary>
        /// Registers the idle and attacking state updates and sets fixed ranges, which other code
        /// compares in squared form. The radius follows the scale: 12 * 0.6 = 7.2.
        /// </summary>
        public Aura(World world, PooledDepthContainer<Aura> container) : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Aura;
            states.AddState((int)State.Idle, null, StandardIdleUpdate, null);
            states.AddState((int)State.Attacking, null, AttackingUpdate, null);
            sightRange = 600;
            attackRange = 250;
            rotationEase = 16f;
            avoidEase = 8;
            avoidBodyRange = 60;
            maxRange = 1800;
            moveProxRange = 100;
            scale = 0.6f;
            radius = 12 * scale;
        }

        /// <summary>
        /// Activates the ship for a home life. It heads for the life's position and takes its stats
        /// from that life's planet, so life.body must be a Planet or the cast throws.
        /// </summary>
        public void Activate(Vector2 position, Life life)
        {
            base.Activate();
            this.position = position;
            this.life = life;
            targetPosition = life.Position;
            damage = 0;
            UpdateComposition(((Planet)life.body).specials);
            isNomad = false;

            // The animation is fetched once per pooled instance and reused on later activations.
            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 0);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
            
            // Adding the ship to combatShips here is undone in Remove.
            world.combatShips.Add(this);

            states.ChangeToState((int)State.Idle);
        }
        
        /// <summary>
        /// Nomad activation: the ship holds its spawn point as its target, and no life is assigned.
        /// </summary>
        public void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            targetPosition = position;
            damage = 0;

            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 0);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
            
            world.combatShips.Add(this);

            SetNomad(position);
        }

        public override void Remove()
        {
            base.Remove();
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }
        
        /// <summary>
        /// attackTime grows on every call, but steering and exhaust run only on frames where
        /// frameRate60Trigger is set.
        /// </summary>
        public override void Update(float elapsed)
        {
            attackTime += elapsed;

            if (world.frameRate60Trigger)
            {
                Vector2 direction;
                // direction points from the target position to the ship.
                Vector2.Subtract(ref position, ref targetPosition, out direction);

                // distToTarget is compared with a squared range, so it holds a squared distance.
                // Beyond 1800 units thrust eases toward 6 * 200 = 1200 with a factor of 100;
                // otherwise it eases toward 200 with a factor of 10.
                if (distToTarget > maxRange * maxRange)
                    Funk.EasedFloat(ref thrust, maxThrust * 6, 100);
                else
                    Funk.EasedFloat(ref thrust, maxThrust, 10);

                float desiredRotation = Funk.VectorToAngle(direction);
                Funk.EasedAngle(ref rotation, desiredRotation, rotationEase);
                
                // Exhaust is thrown along the target-to-ship vector, on top of the ship's own
                // velocity.
                Funk.SafeNormalize(ref direction);
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + direction * Funk.RandFloat(thrust / 5, thrust / 10), Color.White * 0.7f, 1);
            }

            base.Update(elapsed);
        }

        /// <summary>
        /// Derives the combat stats. With both factors at zero the results are attackDamage 2,
        /// attackReadyTime 1, totalHealth 10 and maxThrust 200.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float HasSpecial = 0;
            float HasClay = 0;
            
            attackDamage = HasSpecial * 1 + 2;
            attackReadyTime = HasSpecial * 0.5f + 1f;
            totalHealth = HasSpecial * 6 + 10;
            maxThrust = HasClay * 80 + 200;
            sightRange = 600;

            // After this scaling, attackDamage is a per-second rate times the shot interval: 2 * 1
            // = 2 per shot, one shot each second.
            attackDamage *= attackReadyTime;
        }

        /// <summary>
        /// Runs each frame in the attacking state. If either base check returns true, the rest of
        /// this frame's logic is skipped; otherwise the ship repositions around the target and
        /// fires once charged and in range.
        /// </summary>
        public void AttackingUpdate(float elapsed)
        {
            if (CheckTarget())
                return;
            
            if (CheckDistance())
                return;

            if (nearestBody != null && target.objectType == ObjectType.Ship)
            {
                // Orbit target.
                Vector2 fromTarget;
                Vector2.Subtract(ref nearestBody.position, ref target.position, out fromTarget);

                float angle = (float) Math.Atan2(fromTarget.Y, fromTarget.X);
                // A charged ship closes to 150 units, and a charging ship holds at 300
                // (attackRange 250 minus 100, or plus 50).
                float range = attackTime > attackReadyTime ? attackRange - 100 : attackRange + 50;
                // Polar at angle minus Pi puts the point on the side of the target facing away
                // from nearestBody.
                targetPosition = target.position + Funk.Polar(angle - MathHelper.Pi, range);
            }
            
            // Attack target.
            if (attackTime > attackReadyTime)
            {
                if (nearestBody == null || target.objectType != ObjectType.Ship)
                    targetPosition = target.position;

                Vector2 direction;
                Vector2.Subtract(ref position, ref target.position, out direction);

                // Squared comparison: the ship fires only within 250 units.
                if (direction.X * direction.X + direction.Y * direction.Y < attackRange * attackRange)
                {
                    // Resetting the timer here starts the next charge right away.
                    attackTime = 0;
                    float angle = (float) Math.Atan2(direction.Y, direction.X);
                    // Home-life events are raised only for non-nomads, because the nomad overload
                    // of Activate assigns no life.
                    if (IsAliveLifePlanet(target) && !isNomad)
                        life.EnemyPlanetHitEvent(target, attackDamage);
                    
                    // Ship status is read before Damage, so the destroyed event fires only when
                    // this hit turns a living ship into a dead one.
                    bool targetIsShip = IsAliveShip(target);
                    target.Damage(this, attackDamage, angle);

                    if (targetIsShip)
                    {
                        Ship s = target as Ship;
                        if (s.shipType == ShipType.Heavy)
                            s.velocity += Funk.Polar(angle + MathHelper.Pi, 350);
                        else
                            s.velocity += Funk.Polar(angle + MathHelper.Pi, 500);
                    }

                    if (targetIsShip && IsDeadShip(target) && !isNomad)
                        life.EnemyShipDestroyedEvent(target);

                    Vector2 attackPosLeft = Funk.RotateVector(leftAttackPos * scale, rotation - MathHelper.PiOver2);
                    Vector2 attackPosRight = Funk.RotateVector(rightAttackPos * scale, rotation - MathHelper.PiOver2);
                    
                    // Each emitter zaps a random point within the target's radius.
                    world.Particles.CreateZap(this, attackPosLeft, target, Funk.RandVector(0, target.radius), Color.LightBlue);
                    world.Particles.CreateZap(this, attackPosRight, target, Funk.RandVector(0, target.radius), Color.LightBlue);
                    
                    world.Audio.PlayBasicCue("shoot_aura", emitter, world.Camera);
                }
            }
            else
            {
                // Move away from target if too close.
                if ((nearestBody == null || target.objectType != ObjectType.Ship) && distToTarget < moveProxRange * moveProxRange)
                {
                    Vector2 targetDirection;
                    Vector2.Subtract(ref position, ref target.position, out targetDirection);
                    Funk.SafeNormalize(ref targetDirection);
                    targetPosition = target.position + targetDirection * maxRange;
                }
            }
        }

        /// <summary>
        /// Adds up damage. Only a total strictly above totalHealth destroys the ship, so with 10
        /// health exactly 10 damage is survived.
        /// </summary>
        public override void Damage(GameObject obj, float attackDamage, float rotation)
        {
            base.Damage(obj, damage, rotation);
            damage += attackDamage;

            if (damage > totalHealth)
            {
                ShipKilledByThingEvent(obj);
                // Destroy runs before the home life is told, and nomads skip
                // OwnShipDestroyedEvent.
                Destroy(true);

                if (!isNomad)
                    life.OwnShipDestroyedEvent(obj);
            }
            else if (obj != null && obj.objectType == ObjectType.Ship) // Attack other ships when they damage me.
            {
                // Retaliates only when not already attacking and the attacker is not friendly, so
                // an attack already under way is never switched here.
                if (states.ActiveState != (int)State.Attacking && !FriendlyShip(obj as Ship))
                {
                    target = obj;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        /// <summary>
        /// Receives another ship and its squared distance. The ship switches to it within 600 units
        /// unless already attacking a ship, and restarts the charge so the first shot waits the
        /// full ready time.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if (states.ActiveState != (int)State.Attacking || target.objectType != ObjectType.Ship)
            {
                if (distSquared <= sightRange * sightRange)
                {
                    target = other;
                    states.ChangeToState((int)State.Attacking);
                    attackTime = 0;
                }
            }
        }

        /// <summary>
        /// Effects and sound play only when gameplayActive. inverseV is the reverse of the heading,
        /// scaled by thrust.
        /// </summary>
        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);
            if (gameplayActive)
            {
                Vector2 inverseV = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, inverseV, 40, 0, 200, 1);
                world.Particles.CreateCircularShipPlume(position, inverseV, teamColor, 40, 0, 50, 1.6f);
                world.Audio.PlayBasicCue("explode_aura", emitter, world.Camera);
            }
        }

        /// <summary>
        /// Takes a ship from the pool for a home life. An empty pool gets ten new instances built
        /// with the world of container.objects[0], so the container must already hold at least one
        /// object.
        /// </summary>
        public static Aura NewAura(PooledDepthContainer<Aura> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Aura(world, container));
            }
            Aura shard = container.GetNewObject();
            shard.Activate(position, homeLife);
            return shard;
        }

        /// <summary>
        /// Same pooling as the overload above, but the ship is activated as a nomad.
        /// </summary>
        public static Aura NewAura(PooledDepthContainer<Aura> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Aura(world, container));
            }
            Aura shard = container.GetNewObject();
            shard.Activate(position);
            return shard;
        }
    }
}
