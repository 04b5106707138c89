/*
 * Base class for ships and missiles: a GameObject that moves by thrust along its rotation plus
 * decaying velocity, keeps a home and a target position, and runs a StateManager with Idle and
 * Attacking states. Each Update refreshes team colour from its owning Life, integrates motion,
 * updates the audio emitter, stores squared distances to target and home, steps the states and
 * drops off-screen nomads. UpdateNearbyBodies gathers stars, planets and asteroids within sight
 * and destroys the ship on contact. CheckNearbyBodies then steers away from close bodies and, when
 * idle near home, picks a hostile body as target. Friendliness compares the tops of orbit trees,
 * and a ship whose Life is gone or inactive becomes a nomad.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class Ship : GameObject
    {
        /// <summary>
        /// The range fields are squared before comparison with squared distances; for example,
        /// maxRange 500 becomes 250000.
        /// </summary>
        public float avoidBodyRange = 100;
        public float sightRange = 300;
        public float maxRange = 500;
        // max range from player
        public float moveProxRange = 200; // radius around home to move around (can be up to 2x at edges of circle)
        public float attackRange = 200;
        public float rotationEase = 30;
        public float avoidEase = 14;
        public float thrust = 0;
        public float maxThrust = 0;
        /// <summary>
        /// Applied once per Update call rather than per second: after 60 calls velocity is 0.98^60
        /// ≈ 0.30 of its start.
        /// </summary>
        public float velocityFactor = 0.98f;
        public float attackTime = 0; // time till next attack
        public float attackReadyTime = 0.5f; // time to attack repetitively
        public Color teamColor = Color.White;

        public float damage = 0; // for missiles it's how much damage they will do, for ships it's how much they've done in attacks already

        protected enum State
        {
            Idle,
            Attacking
        }

        public float totalHealth = 0; // base health from planet of origin if possessed

        public AnimationController controller = new AnimationController();
        public ShipType shipType = ShipType.None;
        public Life life = null;
        public Vector2 homePosition = Vector2.Zero;
        public bool isNomad = false;
        public GameObject target = null;
        public Vector2 targetPosition = Vector2.Zero;
        /// <summary>
        /// Both distances hold squared values written in Update.
        /// </summary>
        public float distToTarget = float.MaxValue;
        public float distToHome = float.MaxValue;

        public StateManager states = new StateManager();

        /// <summary>
        /// Reused each frame: cleared and refilled by UpdateNearbyBodies, then read by
        /// CheckNearbyBodies.
        /// </summary>
        public List<Body> nearbyBodies = new List<Body>(50);

        public Ship(World world)
            : base(world)
        {
            objectType = ObjectType.Ship;
        }

        public override void Activate()
        {
            isActive = true;

            world.allShips.Add(this);

            missionObject = false;
            velocity = Vector2.Zero;
            // Every activation resets maxRange to 1800, replacing any value a subclass constructor
            // set.
            maxRange = 1800;
        }

        public override void Deactivate()
        {
            if (!isActive)
                return;

            isActive = false;
        }

        public override void Remove()
        {
            if (isActive)
                Deactivate();

            world.allShips.Remove(this);

            // Missiles are kept in neither Life.ships nor nomadShips, so only other ships are
            // unlinked from those lists.
            if (shipType != ShipType.Missile)
            {
                if (!isNomad)
                    life.ships.Remove(this);
                else
                    world.nomadShips.Remove(this);

                states.ChangeToState((int)State.Idle);
            }

            // Clearing these references leaves a pooled instance with no link to its last target
            // or owner.
            target = null;
            life = null;
            isNomad = false;
        }

        public override void Update(float elapsed)
        {
            controller.Update(elapsed);

            // Conversion must come before the colour block, whose non-nomad branch dereferences
            // life.body. A ship counts as friendly when its Life's body is the player's controlled
            // body or sits under it in the orbit tree.
            if (!isNomad && (life == null || !life.IsActive))
            {
                // turn to nomad
                SetNomad(position);
            }

            // update color
            if (isNomad)
                teamColor = GameStats.Ship_NomadColor;
            else if (life.body == world.Player.Control || 
                (life.body.ownOrbit != null && world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control))
                teamColor = GameStats.Ship_FriendlyColor;
            else
                teamColor = GameStats.Ship_EnemyColor;
            


            // do movement
            var Direction = -Funk.Polar(rotation, thrust * GameStats.Adjust_ShipSpeed_Factor.Value);
            // Thrust is scaled by the global ship-speed factor, and carried velocity is added on
            // top before it decays.
            position += Direction * elapsed;
            position.X += velocity.X * elapsed;
            position.Y += velocity.Y * elapsed;
            velocity *= velocityFactor;

            // audio
            emitter.Position = new Vector3(position, 0);
            // Emitter velocity combines thrust and carried velocity for positional audio.
            emitter.Velocity = new Vector3(Direction + velocity, 0);

            // A non-nomad's home follows its Life's body every frame, while a nomad keeps its
            // stored homePosition.
            Vector2.DistanceSquared(ref position, ref targetPosition, out distToTarget);
            if (isNomad)
                Vector2.DistanceSquared(ref position, ref homePosition, out distToHome);
            else
            {
                var orbit = life.body;
                homePosition = orbit.position;
                distToHome = Vector2.DistanceSquared(position, homePosition);
            }

            // States are stepped after the distances are refreshed.
            states.Update(elapsed);

            // debug
            if (World.ShowMotionPaths)
            {
                if (shipType == ShipType.Missile)
                {
                    DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.4f);
                }
                else
                {
                    DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.6f);
                    DebugShapeRenderer.AddLine(homePosition, position, teamColor * 0.3f);
                }
            }

            // Nomads that are not mission objects are removed once Camera.OnScreen with a 2000
            // margin reports false.
            if (isNomad)
            {
                // check if nomad, delete nomad off screen
                if (!missionObject && !world.Camera.OnScreen(position, 2000f))
                {
                    world.RemoveObject(this);
                }
            }
        }

        public virtual void UpdateNearbyBodies()
        {
            // check to see if nearby bodies I am about to collide with
            nearbyBodies.Clear();
            Body other = FindNearbyBodies(sightRange, ref nearbyBodies);
            if (other != null)
            {
                // crash 
                ShipKilledByBodyEvent(other);
                // The crash event runs first because it reads life.body to decide player credit.
                Destroy(true);
                if (!isNomad)
                    life.OwnShipDestroyedEvent(other);
                return;
            }
        }

        public virtual void CheckNearbyBodies()
        {
            Vector2 D;

            // Computed once per call, so attacking needs an idle state and a home within maxRange.
            bool canAttack = states.ActiveState == (int)State.Idle &&
                distToHome < maxRange * maxRange;

            // search for nearby bodies and attack them
            for (int i = 0; i < nearbyBodies.Count; i++)
            {
                var body = nearbyBodies[i];
                Vector2.Subtract(ref position, ref body.position, out D);
                var fast = D.X * D.X + D.Y * D.Y;
                // Inside the swerve ring the heading eases toward the body-to-ship angle turned by
                // π; Update moves along the negated Funk.Polar of rotation.
                if (fast < (body.radius + avoidBodyRange) * (body.radius + avoidBodyRange))
                {
                    // asteroid within swerve range
                    Funk.EasedAngle(ref rotation, Funk.VectorToAngle(D) + MathHelper.Pi, avoidEase);
                }

                // Missiles and Aura ships only swerve and never choose body targets here.
                if (shipType == ShipType.Missile || shipType == ShipType.Aura)
                {
                    continue; // ignore body testing
                }

                if (!isNomad && body.bodyType == BodyType.Asteroid && !life.AttackingAsteroids)
                    continue;


                // Free-floating planets without evolved life are skipped unless the ship is a
                // nomad; the cast assumes such a Planet carries a Life.
                if (!isNomad && body.ownOrbit == null && body.bodyType == BodyType.Planet &&
                    !(body as Planet).life.HasEvolvedLife)
                    continue;

                if (canAttack && fast < sightRange * sightRange)
                {
                    // Each qualifying body overwrites target, so the last match in the stars,
                    // planets, asteroids order wins.
                    if (isNomad || (!FriendlyBody(body) && !life.IsIgnoringBody(body)))
                    {
                        this.target = body;
                        states.ChangeToState((int)State.Attacking);
                    }
                }
            }
        }

        public virtual void CreateExhaustParticles(Vector2 D)
        {
            if (D != Vector2.Zero)
            {
                // Zero vectors are skipped before normalizing. Particle speed relative to the ship
                // is thrust/10 to thrust/5.
                D.Normalize();
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + D * Funk.RandFloat(thrust / 10, thrust / 5), Color.White * 0.7f, 1f);
            }
        }

        protected bool CheckTarget()
        {
            // The asteroid test runs only when the target exists and is active, because the ||
            // stops evaluation on the first true clause. A true result means the target was
            // dropped and the state is back to Idle.
            if (!(target != null && target.isActive) ||
                (target.objectType == ObjectType.Body && (target as Body).bodyType == BodyType.Asteroid && FriendlyBody(target as Body)))
            {
                target = null;
                // A nomad adopts its last target point as home and keeps wandering from there.
                if (isNomad)
                    homePosition = targetPosition;
                targetPosition = homePosition;
                states.ChangeToState((int)State.Idle);
                return true;
            }

            return false;
        }

        protected bool CheckDistance()
        {
            // On straying beyond maxRange the ship stops chasing and parks its target at its
            // current position.
            if ((distToHome > maxRange * maxRange &&
                    !isNomad) ||
                    distToTarget > maxRange * maxRange)
            {
                target = null;
                targetPosition = position;
                if (isNomad)
                    homePosition = position;
                states.ChangeToState((int)State.Idle);
                return true;
            }

            return false;
        }

        protected void StandardIdleUpdate(float elapsed)
        {
            if (distToTarget < moveProxRange * moveProxRange)
            {
                // Near home a new wander point is chosen; otherwise the ship heads home. For
                // maxRange 500, an owned ship picks a point 100 to 250 from home, starting in its
                // current direction from home and spread randomly by π.
                if (distToHome < (moveProxRange + 10) * (moveProxRange + 10)) // 10 for threshhold, to keep it from being too jittery
                {
                    // A nomad moves its whole home by a random offset of 0.5 to 1 times maxRange.
                    if (isNomad)
                    {
                        // move home location somewhere else along region that's far away
                        homePosition += Funk.RandVector(maxRange * 0.5f, maxRange);
                        targetPosition = homePosition;
                    }
                    else
                    {
                        // move to inner perimeter of maxrange
                        var pos = Vector2.Subtract(position, homePosition);
                        Funk.SafeNormalize(ref pos);
                        targetPosition = homePosition + Funk.RandAngleSpread(pos
                            * Funk.RandFloat(maxRange * 0.2f, maxRange * 0.5f), MathHelper.Pi);
                    }
                }
                else
                {
                    targetPosition = homePosition;
                }
            }

            if ((distToHome > maxRange * maxRange &&
                    !isNomad) ||
                    distToTarget > maxRange * maxRange)
            {
                targetPosition = homePosition; // return home
            }

        }

        public virtual void UpdateComposition(SpecialAsteroidContainer special) { } // do nothing

        /// <summary>
        /// Scans stars, then planets, then asteroids. The first body overlapping this ship's radius
        /// is returned at once, leaving the list partly filled and that body out of it; otherwise
        /// bodies inside range are appended and null is returned. The local maxRange is the squared
        /// range, not the field.
        /// </summary>
        public Body FindNearbyBodies(float range, ref List<Body> foundBodies)
        {
            Body obj;
            Vector2 D;
            float dist;
            var maxRange = range * range;
            for (int i = 0; i < world.stars.objects.Count; i++)
            {
                obj = world.stars.objects[i];
                Vector2.Subtract(ref position, ref obj.position, out D);
                dist = D.X * D.X + D.Y * D.Y;
                if (dist < (radius + obj.radius) * (radius + obj.radius)) // collision courtesy
                {
                    return obj;
                }
                else if (dist < maxRange)
                {
                    foundBodies.Add(obj);
                }
            }
            for (int i = 0; i < world.planets.objects.Count; i++)
            {
                obj = world.planets.objects[i];
                Vector2.Subtract(ref position, ref obj.position, out D);
                dist = D.X * D.X + D.Y * D.Y;
                if (dist < (radius + obj.radius) * (radius + obj.radius)) // collision courtesy
                {
                    return obj;
                }
                else if (dist < maxRange)
                {
                    foundBodies.Add(obj);
                }
            }
            for (int i = 0; i < world.asteroids.objects.Count; i++)
            {
                obj = world.asteroids.objects[i];
                Vector2.Subtract(ref position, ref obj.position, out D);
                dist = D.X * D.X + D.Y * D.Y;
                if (dist < (radius + obj.radius) * (radius + obj.radius)) // collision courtesy
                {
                    return obj;
                }
                else if (dist < maxRange)
                {
                    foundBodies.Add(obj);
                }
            }

            return null;
        }

        /// <summary>
        /// Ownerless ships, including nomads, treat nothing as friendly. Otherwise bodies match on
        /// the top of their orbit trees: a planet owned by a Life that orbits star S is friendly to
        /// S, and two free bodies match only if they are the same body.
        /// </summary>
        public bool FriendlyBody(Body other)
        {
            if (life == null)
                return false;

            if (life.body == other) // itself or a sibling
                return true;

            if (life.body.ownOrbit == null && other.ownOrbit != null)
            {
                return life.body == world.Orbits.TopOfOrbitTree(other.ownOrbit);
            }

            if (life.body.ownOrbit != null && other.ownOrbit == null)
            {
                return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == other;
            }

            if (life.body.ownOrbit != null && other.ownOrbit != null)
            {
                return (world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Orbits.TopOfOrbitTree(other.ownOrbit));
            }

            return false;
        }

        public bool FriendlyShip(Ship ship)
        {
            if (ship == this)
                return true;

            // Two nomads are allies, and a nomad and an owned ship are enemies. Two owned ships
            // compare the other ship's Life body through FriendlyBody.
            if (ship.isNomad == isNomad && ship.isNomad)
            {
                return true; // ally (though they shouldn't be spawned)
            }
            else if (ship.isNomad != isNomad)
            {
                return false; // enemy
            }
            else
            {
                if (ship.life != null &&
                    FriendlyBody(ship.life.body))
                    return true;

                return false;
            }
        }

        public override void Damage(GameObject obj, float force, float rotation)
        {
            // The base ship only reports the force to Chaos and does not change health here.
            world.Chaos.ReportChaos(force);
        }

        public virtual void CheckAttack(Ship other, float distSquared) { } // default call

        public virtual void SetNomad(Vector2 nomadPosition)
        {
            // Repeat calls are ignored. The composition update runs before the flag flips, then
            // the ship joins nomadShips and drops to Idle.
            if (isNomad) // already a nomad
                return;

            UpdateComposition(GameStats.Ship_NomadComposition);
            isNomad = true;
            life = null; // reference no longer needed
            homePosition = nomadPosition;
            world.nomadShips.Add(this);
            states.ChangeToState((int)State.Idle);
        }

        // events
        public void ShipKilledByBodyEvent(Body nearestBody)
        {
            // Player credit is given for crashing into the player's body, or into a star whose
            // orbit parent is the player's controlled body.
            if (world.Player.isControl(nearestBody) ||
                 (nearestBody.bodyType == BodyType.Star && nearestBody.ownOrbit != null && world.Player.isControl(nearestBody.ownOrbit.parent)))
            {
                world.WorldObjectives.ShipDestroyedByPlayerCollision(this);
            }

            // A separate event fires when the ship crashes into its own home body while that
            // body's orbit tree is topped by the player.
            if (!isNomad && nearestBody == life.body &&
                life.body.ownOrbit != null && world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control)
            {
                world.WorldObjectives.ShipDestroyedByPlayerWithOwnPlanet(this);
            }

            world.God.Missions.ShipDestroyedByBodyEvent(nearestBody, this);
        }

        public void ShipKilledByThingEvent(GameObject obj)
        {
            // The player is credited when the killer is a non-nomad ship or a turret friendly to
            // the player's body; missions are told in every case, including a null killer.
            if (obj != null)
            {
                if (obj.objectType == ObjectType.Ship)
                {
                    var ship = obj as Ship;
                    if (!ship.isNomad && world.Player.Control != null && ship.FriendlyBody(world.Player.Control))
                        world.WorldObjectives.ShipDestroyedByPlayerLife(this);
                }
                else if (obj.objectType == ObjectType.Turret)
                {
                    var turret = obj as Turret;
                    if (world.Player.Control != null && turret.FriendlyBody(world.Player.Control))
                        world.WorldObjectives.ShipDestroyedByPlayerLife(this);
                }
            }

            world.God.Missions.ShipDestroyedByObjectEvent(obj, this);
        }

        public virtual void Destroy(bool gameplayActive)
        {
            // The base version only removes the object, ignoring gameplayActive; Missile uses the
            // flag to decide on effects.
            world.RemoveObject(this);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            int frame = controller.currentFrame;
            // The sprite is drawn tinted by teamColor and rotated a quarter turn back from the
            // movement heading.
            spriteBatch.Draw(spritesheet.Texture, position, anim.GetRectangle(frame),
                teamColor, rotation - MathHelper.PiOver2, anim.GetOrigin(frame), scale, SpriteEffects.None, 1);
        }

    }
}
