/*
 * Capital ship: a pooled combat ship that fires a pair of missiles on a four-second charge, and
 * between volleys backs off and then closes in again. NewCapital takes an instance from the pool.
 * An Activate overload adds it to world.combatShips, either tied to a home life or as a nomad, and
 * Remove undoes that and returns it to the pool. Update steers toward targetPosition, and
 * AttackingUpdate moves that point to make the fire, retreat and approach cycle. Damage and
 * CheckAttack send it after hostile ships.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Capital : Ship
    {
        /// <summary>
        /// Pool that Remove returns this instance to.
        /// </summary>
        private PooledDepthContainer<Capital> container;
        /// <summary>
        /// Damage each missile carries; UpdateComposition stores it already multiplied by
        /// attackReadyTime.
        /// </summary>
        public float attackDamage;
        /// <summary>
        /// Launcher offsets in the local frame. When firing, they are scaled and rotated by
        /// rotation minus a quarter turn, then added to position.
        /// </summary>
        private Vector2 leftAttackPos = new Vector2(-7, -5.5f);
        private Vector2 rightAttackPos = new Vector2(7, -5.5f);
        /// <summary>
        /// Missiles launch 35 degrees to either side of the heading.
        /// </summary>
        private float leftAttackAngle = MathHelper.ToRadians(-35);
        private float rightAttackAngle = MathHelper.ToRadians(35);
        
        /// <summary>
        /// Sets fixed ranges, which other code compares in squared form. The radius is 12 * 0.6 =
        /// 7.2.
        /// </summary>
        public Capital(World world, PooledDepthContainer<Capital> container) : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Capital;
            states.AddState((int)State.Idle, null, StandardIdleUpdate, null);
            states.AddState((int)State.Attacking, null, AttackingUpdate, null);
            sightRange = 600;
            attackRange = 350;
            avoidBodyRange = 80;
            rotationEase = 18f;
            avoidEase = 8;
            maxRange = 1800;
            moveProxRange = 120;
            scale = 0.6f;
            radius = 12 * scale;
        }

        /// <summary>
        /// Ties the ship to a home life, whose body must be a Planet for the stats cast.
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

            // The animation is loaded once per pooled instance and kept when the ship is reused.
            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 2);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
            
            world.combatShips.Add(this);

            states.ChangeToState((int)State.Idle);
        }
        
        /// <summary>
        /// Nomad activation: the ship holds its spawn position, and no life is assigned.
        /// </summary>
        public void Activate(Vector2 position)
        {
            base.Activate();
            this.position = position;
            targetPosition = position;
            damage = 0;

            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 2);
            controller.NewSimpleAnimation(anim.TotalFrames, true);
            
            world.combatShips.Add(this);

            SetNomad(position);
        }

        /// <summary>
        /// Undoes Activate's registration in combatShips before handing the ship back to the pool.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }
        
        /// <summary>
        /// attackTime grows on every call; steering and exhaust run only on frames where
        /// frameRate60Trigger is set.
        /// </summary>
        public override void Update(float elapsed)
        {
            attackTime += elapsed;

            if (world.frameRate60Trigger)
            {
                Vector2 direction;
                Vector2.Subtract(ref position, ref targetPosition, out direction);

                // distToTarget is squared here. Beyond 1800 units thrust eases toward 6 * 220 =
                // 1320; otherwise toward 220.
                if (distToTarget > maxRange * maxRange)
                    Funk.EasedFloat(ref thrust, maxThrust * 6, 100);
                else
                    Funk.EasedFloat(ref thrust, maxThrust, 10);

                float desiredRotation = Funk.VectorToAngle(direction);
                Funk.EasedAngle(ref rotation, desiredRotation, rotationEase);
                
                // Exhaust leaves along the target-to-ship direction, added to the ship's velocity.
                Funk.SafeNormalize(ref direction);
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + direction * Funk.RandFloat(thrust / 10, thrust / 5), Color.White * 0.7f, 1);
            }

            base.Update(elapsed);
        }

        /// <summary>
        /// With both factors at zero the results are attackReadyTime 4, attackDamage 0.9 * 4 = 3.6
        /// per missile, totalHealth 12 and maxThrust 220.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float HasSpecial = 0;
            float HasClay = 0;
            
            attackDamage = HasSpecial * 0.7f + 0.9f;
            attackReadyTime = HasSpecial * 0 + 4f;
            totalHealth = HasSpecial * 8 + 12;
            maxThrust = HasClay * 80 + 220;
            sightRange = 600;

            attackDamage *= attackReadyTime;
        }

        /// <summary>
        /// If a base check returns true, the frame ends there. Otherwise the ship fires a volley
        /// when charged and within 350 units, and between volleys it moves toward or away from the
        /// target based on elapsed charge.
        /// </summary>
        public void AttackingUpdate(float elapsed)
        {
            if (CheckTarget())
                return;
            
            if (CheckDistance())
                return;

            if (attackTime > attackReadyTime)
            {
                // While charged, the ship flies straight at the target until it comes within
                // range.
                targetPosition = target.position;
                
                Vector2 direction = new Vector2();
                direction.X = position.X - target.position.X;
                direction.Y = position.Y - target.position.Y;

                if (direction.X * direction.X + direction.Y * direction.Y < attackRange * attackRange)
                {
                    // Resetting before launch starts the next four-second charge.
                    attackTime = 0;
                    
                    Vector2 attackPosLeft = Funk.RotateVector(leftAttackPos * scale, rotation - MathHelper.PiOver2);
                    Vector2 attackPosRight = Funk.RotateVector(rightAttackPos * scale, rotation - MathHelper.PiOver2);
                    
                    // Each missile gets the full attackDamage, this ship as its owner and the
                    // current target. Its launch angle is the heading plus the launcher angle.
                    Missile.NewMissile(world.missiles, position + attackPosLeft, rotation + leftAttackAngle, attackDamage,
                        this, target);
                    Missile.NewMissile(world.missiles, position + attackPosRight, rotation + rightAttackAngle, attackDamage,
                        this, target);
                    
                    world.Audio.PlayBasicCue("shoot_capital", emitter, world.Camera);
                }
            }
            else
            {
                // Maintain distance too close or too far.
                if ((distToTarget < moveProxRange * moveProxRange) ||
                    (attackTime > 0.3f && attackTime < attackReadyTime * 0.6f))
                {
                    Vector2 targetDirection;
                    Vector2.Subtract(ref position, ref target.position, out targetDirection);
                    Funk.SafeNormalize(ref targetDirection);
                    targetPosition = target.position + targetDirection * maxRange;
                }
                else if (attackTime > attackReadyTime * 0.6f)
                {
                    targetPosition = target.position;
                }
            }
        }

        /// <summary>
        /// Only accumulated damage above totalHealth (12) destroys the ship, and nomads skip the
        /// home-life notice.
        /// </summary>
        public override void Damage(GameObject obj, float attackDamage, float rotation)
        {
            base.Damage(obj, attackDamage, rotation);
            damage += attackDamage;

            if (damage > totalHealth)
            {
                ShipKilledByThingEvent(obj);
                Destroy(true);

                if (!isNomad)
                    life.OwnShipDestroyedEvent(obj);
            }
            else if (obj != null && obj.objectType == ObjectType.Ship) // Attack other ships when they damage me.
            {
                // Retaliation happens only when not already attacking and the attacker is not
                // friendly.
                if (states.ActiveState != (int)State.Attacking && !FriendlyShip(obj as Ship))
                {
                    target = obj;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        /// <summary>
        /// Switches to a ship in sight unless already attacking a ship. Unlike Aura, this leaves
        /// attackTime alone, so a charged Capital can fire at once.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if (states.ActiveState != (int)State.Attacking || target.objectType != ObjectType.Ship)
            {
                if (distSquared <= sightRange * sightRange)
                {
                    target = other;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        /// <summary>
        /// Effects and sound play only when gameplayActive.
        /// </summary>
        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);
            if (gameplayActive)
            {
                Vector2 inverseV = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, inverseV, 40, 0, 200, 1);
                world.Particles.CreateCircularShipPlume(position, inverseV, teamColor, 40, 0, 50, 1.6f);
                world.Audio.PlayBasicCue("explode_capital", emitter, world.Camera);
            }
        }

        /// <summary>
        /// Takes a ship from the pool for a home life. An empty pool gets ten new instances using
        /// the world of container.objects[0], which must exist.
        /// </summary>
        public static Capital NewCapital(PooledDepthContainer<Capital> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Capital(world, container));
            }
            Capital shard = container.GetNewObject();
            shard.Activate(position, homeLife);
            return shard;
        }

        /// <summary>
        /// Same pooling as the overload above, but the ship is activated as a nomad.
        /// </summary>
        public static Capital NewCapital(PooledDepthContainer<Capital> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Capital(world, container));
            }
            Capital shard = container.GetNewObject();
            shard.Activate(position);
            return shard;
        }
    }
}
