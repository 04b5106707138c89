/*
 * Heavy ship: a pooled close-range ship that fires rapid zaps, picks its own targets among nearby
 * bodies and turns away from bodies it gets too close to. NewHeavy and the Activate overloads
 * bring it out of the pool into world.combatShips, and Remove undoes both. Update steers and emits
 * exhaust from two rear nozzles, and CheckNearbyBodies chooses and swaps body targets.
 * AttackingUpdate fires every 0.3 seconds within 200 units and never backs off. Damage reacts to
 * ships and to turrets; a turret hit sends the ship after the turret's home body.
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
    public class Heavy : Ship
    {
        /// <summary>
        /// Pool that Remove returns this instance to.
        /// </summary>
        private PooledDepthContainer<Heavy> container;
        /// <summary>
        /// Damage per shot, stored already multiplied by attackReadyTime.
        /// </summary>
        public float attackDamage;
        /// <summary>
        /// Muzzle offset in the local frame, used for zaps and muzzle particles.
        /// </summary>
        private Vector2 attackPos = new Vector2(0, -18);
        /// <summary>
        /// Rear nozzle offsets that Update uses for the twin exhaust.
        /// </summary>
        private Vector2 leftExhaustPos = new Vector2(-5, 8);
        private Vector2 rightExhaustPos = new Vector2(5, 8);
        
        /// <summary>
        /// Sets fixed ranges, which other code compares in squared form. The radius is 12 * 0.75 =
        /// 9.
        /// </summary>
        public Heavy(World world, PooledDepthContainer<Heavy> container) : base(world)
        {
            this.world = world;
            this.container = container;
            shipType = ShipType.Heavy;
            states.AddState((int)State.Idle, null, StandardIdleUpdate, null);
            states.AddState((int)State.Attacking, null, AttackingUpdate, null);
            sightRange = 600;
            attackRange = 200;
            avoidBodyRange = 80;
            rotationEase = 20;
            avoidEase = 10;
            maxRange = 1800;
            moveProxRange = 120;
            scale = 0.75f;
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

            if (anim == null)
                anim = world.Graphics.GetAnim("gameplay", 3);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 30);
            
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
                anim = world.Graphics.GetAnim("gameplay", 3);
            controller.NewSimpleAnimation(anim.TotalFrames, true, 30);
            
            world.combatShips.Add(this);

            SetNomad(position);
        }

        public override void Remove()
        {
            base.Remove();
            world.combatShips.Remove(this);
            container.ReturnObject(this);
        }

        public override void Update(float elapsed)
        {
            // attackTime grows every call; steering runs only on frames where frameRate60Trigger
            // is set.
            attackTime += elapsed;

            if (world.frameRate60Trigger)
            {
                Vector2 direction;
                Vector2.Subtract(ref position, ref targetPosition, out direction);

                // distToTarget is squared. Beyond 1800 units thrust eases toward 6 * 180 = 1080;
                // otherwise toward 180.
                if (distToTarget > maxRange * maxRange)
                    Funk.EasedFloat(ref thrust, maxThrust * 6, 100);
                else
                    Funk.EasedFloat(ref thrust, maxThrust, 10);

                float desiredRotation = Funk.VectorToAngle(direction);
                Funk.EasedAngle(ref rotation, desiredRotation, rotationEase);
                
                Funk.SafeNormalize(ref direction);
                // Each nozzle offset is scaled, rotated by rotation minus a quarter turn and added
                // to position, giving one exhaust stream per nozzle.
                world.Particles.ShipExhaustParticles.AddParticle(position + Funk.RotateVector(leftExhaustPos * scale, rotation - MathHelper.PiOver2),
                    velocity + direction * Funk.RandFloat(thrust / 5, thrust / 10), Color.White * 0.7f, 1);
                world.Particles.ShipExhaustParticles.AddParticle(position + Funk.RotateVector(rightExhaustPos * scale, rotation - MathHelper.PiOver2),
                    velocity + direction * Funk.RandFloat(thrust / 5, thrust / 10), Color.White * 0.7f, 1);
            }

            base.Update(elapsed);
        }
        
        /// <summary>
        /// Walks every nearby body each call. Each body can push the heading away, become a new
        /// target, or replace a body target that is much farther away.
        /// </summary>
        public override void CheckNearbyBodies()
        {
            Vector2 toPlanet;
            // Computed once before the loop: the ship is idle, or attacking a ship, and within
            // 1800 units of home (squared). It is not recomputed after a switch, so the last
            // qualifying body in nearbyBodies wins.
            bool seekTarget = (states.ActiveState == (int)State.Idle ||
                   (states.ActiveState == (int)State.Attacking && target.objectType == ObjectType.Ship))
                  && distToHome < maxRange * maxRange;
            
            for (int i = 0; i < nearbyBodies.Count; i++)
            {
                Body body = nearbyBodies[i];
            
                Vector2.Subtract(ref position, ref body.position, out toPlanet);
                float distSquared = toPlanet.X * toPlanet.X + toPlanet.Y * toPlanet.Y;

                // Avoidance applies to every body, before any filtering. Update aims at a point
                // using the angle of ship minus point, so adding Pi to the ship-minus-body angle
                // turns the ship away once within the body radius + 80.
                if (distSquared < (body.radius + avoidBodyRange) * (body.radius + avoidBodyRange))
                {
                    Funk.EasedAngle(ref rotation, Funk.VectorToAngle(toPlanet) + MathHelper.Pi, avoidEase);
                }

                // Home-life ships skip asteroids unless their life is attacking asteroids, and
                // skip unorbited planets without evolved life. Nomads consider every body.
                if (!isNomad && body.bodyType == BodyType.Asteroid && !life.AttackingAsteroids)
                    continue;
                
                if (!isNomad && body.ownOrbit == null && body.bodyType == BodyType.Planet && !((Planet)body).life.HasEvolvedLife)
                    continue;
                
                if (seekTarget) // Seek new target.
                {
                    if (distSquared < sightRange * sightRange)
                    {
                        // Nomads accept any body; other ships need a body that is not friendly and
                        // not ignored by their life.
                        if (isNomad || (!FriendlyBody(body) && !life.IsIgnoringBody(body)))
                        {
                            target = body;
                            states.ChangeToState((int)State.Attacking);
                        }
                    }
                }
                
                // Closeby target change.
                if (states.ActiveState == (int)State.Attacking && target.objectType == ObjectType.Body &&
                    distSquared < distToTarget * 0.2f)
                {
                    target = body;
                }
            }
        }

        /// <summary>
        /// With both factors at zero the results are attackReadyTime 0.3, attackDamage 7 * 0.3 =
        /// 2.1 per shot (7 per second), totalHealth 20 and maxThrust 180.
        /// </summary>
        public override void UpdateComposition(SpecialAsteroidContainer special)
        {
            float HasSpecial = 0;
            float HasClay = 0;
            
            attackDamage = HasSpecial * 2 + 7;
            attackReadyTime = HasSpecial * -0.1f + 0.3f;
            totalHealth = HasSpecial * 10 + 20;
            maxThrust = HasClay * 80 + 180;
            sightRange = 600;

            attackDamage *= attackReadyTime;
        }

        /// <summary>
        /// If a base check returns true, the frame ends there. Otherwise a charged ship heads for
        /// the target and fires within 200 units; there is no retreat branch, so while charging it
        /// keeps its last targetPosition.
        /// </summary>
        public void AttackingUpdate(float elapsed)
        {
            if (CheckTarget())
                return;
            
            if (CheckDistance())
                return;

            if (attackTime > attackReadyTime)
            {
                targetPosition = target.position;

                Vector2 direction;
                Vector2.Subtract(ref position, ref target.position, out direction);

                if (direction.X * direction.X + direction.Y * direction.Y < attackRange * attackRange)
                {
                    attackTime = 0;
                    if (IsAliveLifePlanet(target) && !isNomad)
                        life.EnemyPlanetHitEvent(target, attackDamage);

                    // Read before Damage, so the destroyed event fires only for the hit that kills
                    // a living ship.
                    bool targetIsShip = IsAliveShip(target);
                    // The angle passed is from the target to this ship.
                    target.Damage(this, attackDamage, (float) Math.Atan2(direction.Y, direction.X));

                    if (targetIsShip && IsDeadShip(target) && !isNomad)
                        life.EnemyShipDestroyedEvent(target);

                    // inverseV is this ship's velocity minus the heading at thrust. It is the base
                    // velocity for the 30 green muzzle particles.
                    Vector2 inverseV = this.velocity - Funk.Polar(rotation, thrust);
                    Vector2 attackPosLocal = Funk.RotateVector(attackPos * scale, rotation - MathHelper.PiOver2);
                    // Four zaps leave the same muzzle, each aimed at a random point within the
                    // target's radius.
                    world.Particles.CreateZap(this, attackPosLocal, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackPosLocal, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackPosLocal, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    world.Particles.CreateZap(this, attackPosLocal, target, Funk.RandVector(0, target.radius), new Color(50, 50, 200));
                    for (int i = 0; i < 30; i++)
                    {
                        world.Particles.ShipExhaustParticles.AddParticle(attackPosLocal + position, inverseV + Funk.RandVector(10, 70), Color.LightGreen * 0.6f, 1);
                    }
                    
                    world.Audio.PlayBasicCue("shoot_heavy", emitter, world.Camera);
                }
            }
        }

        public override void Damage(GameObject obj, float attackDamage, float rotation)
        {
            // Adds up damage; only a total strictly above totalHealth (20) destroys the ship.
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
                // Retaliates against a ship only when not already attacking and the attacker is
                // not friendly.
                if (states.ActiveState != (int)State.Attacking && !FriendlyShip(obj as Ship))
                {
                    target = obj;
                    states.ChangeToState((int)State.Attacking);
                }
            }
            else if (obj != null && obj.objectType == ObjectType.Turret)
            {
                Turret turret = obj as Turret;
                bool targetIsPlanet = target != null && target.objectType == ObjectType.Body &&
                                      (target as Body).bodyType == BodyType.Planet &&
                                      (target as Planet).life.isLife;
                if (states.ActiveState == (int)State.Idle || (states.ActiveState == (int)State.Attacking && !targetIsPlanet))
                {
                    target = turret.life.body;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        /// <summary>
        /// Only an idle ship switches to a ship in sight; any current attack, even on a body, is
        /// kept.
        /// </summary>
        public override void CheckAttack(Ship other, float distSquared)
        {
            if (states.ActiveState != (int)State.Attacking)
            {
                if (distSquared <= sightRange * sightRange)
                {
                    target = other;
                    states.ChangeToState((int)State.Attacking);
                }
            }
        }

        public override void Destroy(bool gameplayActive)
        {
            base.Destroy(gameplayActive);
            // Bigger explosion than the other ship types: more and faster sparks and a larger
            // plume, played only when gameplayActive.
            if (gameplayActive)
            {
                Vector2 inverseV = -Funk.Polar(rotation, thrust);
                world.Particles.CreateCircularSparks(position, inverseV, 50, 0, 250, 1);
                world.Particles.CreateCircularShipPlume(position, inverseV, teamColor, 30, 0, 100, 2);
                world.Audio.PlayBasicCue("explode_heavy", emitter, world.Camera);
            }
        }

        /// <summary>
        /// Takes a ship from the pool for a home life. An empty pool gets ten new instances using
        /// the world of container.objects[0], which must exist.
        /// </summary>
        public static Heavy NewHeavy(PooledDepthContainer<Heavy> container, Vector2 position, Life homeLife)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Heavy(world, container));
            }
            Heavy shard = container.GetNewObject();
            shard.Activate(position, homeLife);
            return shard;
        }

        /// <summary>
        /// Same pooling as the overload above, but the ship is activated as a nomad.
        /// </summary>
        public static Heavy NewHeavy(PooledDepthContainer<Heavy> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new Heavy(world, container));
            }
            Heavy shard = container.GetNewObject();
            shard.Activate(position);
            return shard;
        }
    }
}
