/*
 * Striker ships are pooled combat ships that either belong to a life's home planet or roam as
 * nomads, and each activation adds them to the world's combatShips list. A two-state machine
 * switches between the standard idle behaviour and AttackingUpdate. Update eases thrust and
 * heading toward targetPosition on frames where the 60 fps trigger is set, and it advances the
 * attack timer. Targets are acquired through CheckAttack and by retaliating in Damage, which adds
 * up hits until totalHealth is exceeded and the ship is destroyed. Life events are raised only for
 * non-nomad ships.
 */
using System;
using System.Collections.Generic;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Solar2
{
    public class Striker : Ship
    {
        /// <summary>
        /// Damage per shot, set by UpdateComposition after scaling by attackReadyTime.
        /// </summary>
        public float attackDamage;

        /// <summary>
        /// Pool this ship returns to in Remove.
        /// </summary>
        PooledDepthContainer<Striker> container = null;
        public Striker(World world, PooledDepthContainer<Striker> container)
            : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Striker;

            states.AddState((int)State.Idle, null, StandardIdleUpdate, null);
            states.AddState((int)State.Attacking, null, AttackingUpdate, null);

            // Range checks elsewhere compare squared distances against these values squared, for
            // example attackRange 200 against 40000; the radius becomes 6.
            sightRange = 600f;
            attackRange = 200f;
            avoidBodyRange = 60f;
            maxRange = 1800f;
            moveProxRange = 100f;
            rotationEase = 16f;
            avoidEase = 6f;
            scale = 0.6f;
            radius = 10 * scale;
        }
        /// <summary>
        /// Home activation: the life's body is cast to Planet to read its specials, so it must be a
        /// Planet, and the ship starts idle, heading for the life's position.
        /// </summary>
        public void Activate(Vector2 position, Life life)
        {
            base.Activate();
            this.position = position;
            this.life = life;
            targetPosition = life.Position;
            damage = 0;
            UpdateComposition((life.body as Planet).specials);
            isNomad = false;
            if (anim == null) anim = world.Graphics.GetAnim("gameplay", 8);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);

            (world as World).combatShips.Add(this);
            states.ChangeToState((int)State.Idle);
        }

        /// <summary>
        /// Nomad activation: the ship is given no life and SetNomad is applied at the spawn point.
        /// </summary>
        public void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            targetPosition = position;
            damage = 0;
            if (anim == null) anim = world.Graphics.GetAnim("gameplay", 8);
            controller.NewSimpleAnimation(anim.TotalFrames, true);

            (world as World).combatShips.Add(this);
            SetNomad(position);
        }
        public override void Remove()
        {
            base.Remove();
            (world as World).combatShips.Remove(this);
            container.ReturnObject(this);
        }
        /// <summary>
        /// thrust eases toward six times maxThrust when the squared distance to the target exceeds
        /// maxRange squared (1800 squared), and toward maxThrust otherwise.
        /// </summary>
        public override void Update(float elapsed)
        {
            attackTime += elapsed;

            if (world.frameRate60Trigger)
            {
                // orientRotation points from targetPosition to the ship; the heading and the
                // exhaust both use this vector.
                Vector2 orientRotation = Vector2.Subtract(position, targetPosition);
                if (distToTarget > maxRange * maxRange)
                    Funk.EasedFloat(ref this.thrust, maxThrust * 6, 100);
                else
                    Funk.EasedFloat(ref this.thrust, maxThrust, 10);
                float rotationTarget = (float)Math.Atan2(orientRotation.Y, orientRotation.X);
                Funk.EasedAngle(ref this.rotation, rotationTarget, rotationEase);

                CreateExhaustParticles(orientRotation);
            }
            // The base update runs after the easing, so the new thrust and rotation take effect on
            // the same frame.
            base.Update(elapsed);
        }
        /// <summary>
        /// The special asteroid container is not read; with spawnPower 0, damage is 1.7, the
        /// cooldown is 1 second, health is 8 and maxThrust is 260, and multiplying by the cooldown
        /// leaves damage at 1.7.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float spawnPower = 0;
            float spawnPowerPercent = 0;

            attackDamage = spawnPower * 1 + 1.7f;
            attackReadyTime = spawnPower * -0.4f + 1f;
            totalHealth = spawnPower * 6 + 8;
            maxThrust = spawnPowerPercent * 80 + 260;
            attackDamage *= attackReadyTime;
        }
        public void AttackingUpdate(float elapsed)
        {
            // Nothing else happens on a frame where either check returns true.
            if (CheckTarget() || CheckDistance()) return;

            // When the cooldown has elapsed, the ship chases the target and fires once it is
            // within attackRange.
            if (attackTime > attackReadyTime)
            {
                targetPosition = target.position;

                Vector2 positionDiff;
                Vector2.Subtract(ref position, ref target.position, out positionDiff);
                if (positionDiff.X * positionDiff.X + positionDiff.Y * positionDiff.Y < attackRange * attackRange)
                {
                    attackTime = 0;

                    // A planet hit is reported before damage is applied, and a ship's alive state
                    // is captured first, so a kill can be reported only if this very shot
                    // destroyed it.
                    if (IsAliveLifePlanet(target) && !isNomad)
                        life.EnemyPlanetHitEvent(target, attackDamage);
                    bool shipBeforeAttack = IsAliveShip(target);

                    target.Damage(this, attackDamage, (float)Math.Atan2(positionDiff.Y, positionDiff.X));

                    if (shipBeforeAttack && IsDeadShip(target) && !isNomad)
                        life.EnemyShipDestroyedEvent(target);


                    world.Particles.CreateZap(this, Vector2.Zero, target, Funk.RandVector(0, target.radius), new Color(255, 70, 70));
                    world.Audio.PlayBasicCue("shoot_striker", this.emitter, world.Camera);
                }
            }
            else
            {
                // While cooling down and within 100 of the target, the ship moves to a point 1800
                // past the target on its own side; for a ship at (50, 0) and a target at the
                // origin, that point is (1800, 0).
                if (distToTarget < moveProxRange * moveProxRange)
                {
                    Vector2 targetPositionQuery;
                    Vector2.Subtract(ref position, ref target.position, out targetPositionQuery);
                    Funk.SafeNormalize(ref targetPositionQuery);
                    targetPosition = target.position + targetPositionQuery * maxRange;
                }
            }
        }
        public override void Damage(GameObject obj, float attackDamage, float rotation)
        {
            // The incoming amount is passed to the base call.
            base.Damage(obj, attackDamage, rotation);
            // Hits accumulate and must strictly exceed totalHealth: with health 8, four hits of
            // 1.7 (6.8) survive and the fifth (8.5) kills.
            damage += attackDamage;
            if (damage > totalHealth)
            {
                // The kill is reported before Destroy, and the owning life is told only for
                // non-nomad ships.
                ShipKilledByThingEvent(obj);

                Destroy(true);

                if (!isNomad)
                    life.OwnShipDestroyedEvent(obj);
            }
            else
            {
                if (obj != null)
                {
                    if (obj.objectType == ObjectType.Ship)
                    {
                        // A surviving ship retaliates only against a non-friendly ship, and only
                        // if it is not already attacking.
                        if (states.ActiveState != (int)State.Attacking)
                        {
                            if (!FriendlyShip(obj as Ship))
                            {
                                target = obj;
                                states.ChangeToState((int)State.Attacking);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Offers a ship at the given squared distance as a target; ships beyond sight range are
        /// ignored.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if (distSquared > sightRange * sightRange) return;

            // While attacking a ship, the ship switches only to one closer than 70% of the current
            // squared distance (for example 6000 versus 7000 when the current target is at 10000);
            // a planet target always yields to a ship in sight.
            if (states.ActiveState == (int)State.Attacking)
                if (target.objectType == ObjectType.Ship)
                    if (distSquared > distToTarget * 0.7f)
                        return;

            target = other;
            states.ChangeToState((int)State.Attacking);
        }
        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);
            if (gameplayActive)
            {
                // The plume points opposite the ship's rotation, and its length equals the current
                // thrust.
                Vector2 plumeVector = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, plumeVector, 40, 0, 150, 1f);
                world.Particles.CreateCircularShipPlume(position, plumeVector, this.teamColor, 30, 0, 50, 1.6f);
                world.Audio.PlayBasicCue("explode_striker", this.emitter, world.Camera);
            }
        }
        /// <summary>
        /// An empty pool is refilled with ten ships using the world of container.objects[0], so the
        /// container must already hold a striker.
        /// </summary>
        public static Striker NewStriker(PooledDepthContainer<Striker> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = (container.objects[0] as Striker).world as World;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Striker(world, container));
                }
            }
            Striker returned = container.GetNewObject();
            returned.Activate(position, homeLife);
            return returned;
        }
        /// <summary>
        /// Same pooling as the home factory, but it activates a nomad ship.
        /// </summary>
        public static Striker NewStriker(PooledDepthContainer<Striker> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = (container.objects[0] as Striker).world as World;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Striker(world, container));
                }
            }
            Striker returned = container.GetNewObject();
            returned.Activate(position);
            return returned;
        }
    }
}
