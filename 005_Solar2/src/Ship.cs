/*
 * Base class for ships, missiles included: movement along the facing with decaying drift, team
 * colouring, target and home bookkeeping, collision with stars, planets and asteroids, friend
 * tests and kill reporting. A ship either belongs to a life, whose body is its home, or is a nomad
 * wandering around a home point of its own that is removed once far off screen; Update turns a
 * ship nomad when its life is gone. Update moves the ship and refreshes the squared distances
 * distToTarget and distToHome before running the state machine, so state code and subclasses read
 * this frame's values and compare them with squared ranges.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Ship : GameObject
    {
        /// <summary>
        /// Idle wanders near home; Attacking is entered when CheckNearbyBodies picks a target.
        /// </summary>
        protected enum State
        {
            Idle, Attacking
        }

        public float thrust = 0.0f;
        public float maxThrust = 0.0f;
        public float attackTime = 0.0f;
        public float damage = 0.0f;
        public float totalHealth = 0.0f;

        public ShipType shipType;
        public Life life = null;
        public bool isNomad = false;
        public GameObject target = null;
        public float avoidBodyRange = 100.0f;
        public float sightRange = 300.0f;
        public float maxRange = 500.0f;
        public float moveProxRange = 200.0f;
        public float attackRange = 200.0f;
        public float rotationEase = 30.0f;
        public float avoidEase = 14.0f;
        /// <summary>
        /// Fraction of drift kept per Update call, so the decay is per call rather than per second:
        /// 0.98 leaves about 30% after 60 calls.
        /// </summary>
        public float velocityFactor = 0.98f;
        public float attackReadyTime = 0.5f;
        public Color teamColor = Color.White;

        public AnimationController controller = new AnimationController();
        public Vector2 homePosition = Vector2.Zero;
        public Vector2 targetPosition = Vector2.Zero;
        /// <summary>
        /// Squared distances refreshed in Update; float.MaxValue until the first update.
        /// </summary>
        public float distToTarget = float.MaxValue;
        public float distToHome = float.MaxValue;
        public StateManager states = new StateManager();
        /// <summary>
        /// Reused on every scan; callers clear it before FindNearbyBodies fills it.
        /// </summary>
        public List<Body> nearbyBodies = new List<Body>(50);

        public Ship(World world)
            : base(world)
        {
            this.objectType = ObjectType.Ship;
        }
        /// <summary>
        /// Starts the ship from rest with maxRange 1800 and registers it in world.allShips, which
        /// Remove undoes.
        /// </summary>
        public override void Activate()
        {
            isActive = true;
            world.allShips.Add(this);
            missionObject = false;
            velocity = Vector2.Zero;
            maxRange = 1800;
        }
        public override void Deactivate()
        {
            if (!isActive)
                return;

            isActive = false;
        }
        /// <summary>
        /// Missiles skip the life and nomad lists since they join neither; other ships leave
        /// whichever list matches isNomad and go back to Idle. The final resets leave no stale
        /// target or owner behind.
        /// </summary>
        public override void Remove()
        {
            if (isActive)
                Deactivate();

            world.allShips.Remove(this);

            if (shipType != ShipType.Missile)
            {
                if (!isNomad)
                    life.ships.Remove(this);
                else
                    world.nomadShips.Remove(this);

                states.ChangeToState((int)State.Idle);
            }

            this.target = null;
            this.life = null;
            this.isNomad = false;
        }
        public override void Update(float elapsed)
        {
            controller.Update(elapsed);

            // A ship whose life is missing or inactive turns nomad at its current spot, before the
            // colouring and homing below read life.
            if (!isNomad)
            {
                if (life == null || !life.isActive)
                    SetNomad(position);
            }

            if (isNomad)
                teamColor = GameStats.Ship_NomadColor;
            else
            {
                // Friendly colour when the life's body is the player's controlled body, or the top
                // of that body's orbit tree is the controlled body.
                if (life.body == world.Player.Control ||
                    (life.body.ownOrbit != null &&
                        world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control))
                    teamColor = GameStats.Ship_FriendlyColor;
                else
                    teamColor = GameStats.Ship_EnemyColor;
            }

            // Thrust pushes opposite the polar direction of rotation, scaled by the global speed
            // factor; drift is added separately and then decays.
            Vector2 thrustVector = -Funk.Polar(rotation, thrust * GameStats.Adjust_ShipSpeed_Factor.Value);
            position += thrustVector * elapsed; position.X += velocity.X * elapsed; position.Y += velocity.Y * elapsed;
            velocity *= velocityFactor;

            emitter.Position = new Vector3(position, 0.0f);
            emitter.Velocity = new Vector3(thrustVector + velocity, 0.0f);

            // Squared distances avoid square roots; every range compared with them is squared as
            // well, e.g. maxRange 500 against 250000.
            Vector2.DistanceSquared(ref position, ref targetPosition, out distToTarget);
            if (isNomad)
                Vector2.DistanceSquared(ref position, ref homePosition, out distToHome);
            else
            {
                // A life ship's home follows its life body as it moves.
                Body lifeBody = life.body;
                homePosition = lifeBody.position;
                distToHome = Vector2.DistanceSquared(position, homePosition);
            }

            states.Update(elapsed);

            if (World.ShowMotionPaths)
            {
                if (shipType == ShipType.Missile)
                    DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.4f);
                else
                {
                    DebugShapeRenderer.AddLine(targetPosition, position, teamColor * 0.6f);
                    DebugShapeRenderer.AddLine(homePosition, position, teamColor * 0.3f);
                }
            }

            // lifetime
            if (isNomad && !missionObject && !world.Camera.OnScreen(position, 2000.0f))
                world.RemoveObject(this);
        }
        /// <summary>
        /// Rebuilds nearbyBodies; if the ship overlaps a body it is credited to that body and
        /// destroyed, and its life is told when it has one.
        /// </summary>
        public virtual void UpdateNearbyBodies()
        {
            nearbyBodies.Clear();
            Body nearestBody = FindNearbyBodies(sightRange, ref nearbyBodies);
            if (nearestBody != null)
            {
                ShipKilledByBodyEvent(nearestBody);
                Destroy(true);
                if (!isNomad)
                    life.OwnShipDestroyedEvent(nearestBody);
            }
        }
        /// <summary>
        /// Works on the list built by UpdateNearbyBodies: it steers away from close bodies and,
        /// while idle and within maxRange of home, may pick one as target.
        /// </summary>
        public virtual void CheckNearbyBodies()
        {
            bool checkAttack = states.ActiveState == (int)State.Idle &&
                distToHome < maxRange * maxRange;

            Vector2 V;
            for (int i=0; i<nearbyBodies.Count; i++)
            {
                Body body = nearbyBodies[i];

                V = position - body.position;
                float distBodySq = V.X * V.X + V.Y * V.Y;

                // Within avoidBodyRange of a body's surface, the facing eases toward the body;
                // since thrust pushes opposite the facing, this turns the ship away.
                if (distBodySq < (body.radius + avoidBodyRange) * (body.radius + avoidBodyRange))
                {
                    Funk.EasedAngle(ref rotation, Funk.VectorToAngle(V) + MathHelper.Pi, avoidEase);
                }

                // Missiles and Aura ships avoid bodies but never target them.
                if (shipType == ShipType.Missile || shipType == ShipType.Aura)
                    continue;        
                if (!isNomad && body.bodyType == BodyType.Asteroid && !life.AttackingAsteroids)
                    continue;
                // Life ships ignore planets that have no orbit and no evolved life.
                if (!isNomad && body.ownOrbit == null && body.bodyType == BodyType.Planet &&
                    !(body as Planet).life.HasEvolvedLife)
                    continue;
                // The loop does not stop on a match, so the last qualifying body in list order
                // becomes the target.
                if (checkAttack && distBodySq < sightRange * sightRange)
                {
                    if (isNomad || (!FriendlyBody(body) && !life.IsIgnoringBody(body)))
                    {
                        target = body;
                        states.ChangeToState((int)State.Attacking);
                    }
                }
            }
        }
        /// <summary>
        /// D is a copy, so normalising it leaves the caller's vector untouched; a zero vector emits
        /// nothing, and exhaust speed is a random thrust/10 to thrust/5.
        /// </summary>
        public virtual void CreateExhaustParticles(Vector2 D)
        {
            if (D != Vector2.Zero)
            {
                D.Normalize();
                world.Particles.ShipExhaustParticles.AddParticle(position,
                    velocity + D * Funk.RandFloat(thrust / 10.0f, thrust / 5.0f), Color.White * 0.7f, 1.0f);
            }
        }
        /// <summary>
        /// Returns true after dropping a target that is missing, inactive or an asteroid friendly
        /// to this ship, and going Idle; a nomad makes the last target point its new home so it
        /// wanders from there. The asteroid test is one clause because &amp;&amp; binds tighter
        /// than ||.
        /// </summary>
        protected bool CheckTarget()
        {
            if (target == null || !target.isActive ||
                    target.objectType == ObjectType.Asteroid &&
                    FriendlyBody(target as Body))
            {
                target = null;
                if (isNomad)
                    homePosition = targetPosition;
                targetPosition = homePosition;
                states.ChangeToState((int)State.Idle);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Gives up when a life ship strays beyond maxRange from home or any ship is beyond
        /// maxRange of its target; setting targetPosition to the current position makes
        /// distToTarget near zero, so the idle logic picks a fresh point next.
        /// </summary>
        protected bool CheckDistance()
        {
            if ((distToHome > maxRange * maxRange && !isNomad) || distToTarget > maxRange * maxRange)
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
        /// <summary>
        /// On reaching the target point, picks a new one near home, or heads home when home is far.
        /// </summary>
        protected void StandardIdleUpdate(float elapsed)
        {
            // idle state
            if (distToTarget < moveProxRange * moveProxRange)
            {
                // The extra 10 gives slack: with moveProxRange 200, arrival means within 200
                // (40000 squared) and near home means within 210 (44100).
                if (distToHome < (moveProxRange + 10.0f) * (moveProxRange + 10.0f))
                {
                    if (isNomad)
                    {
                        // A nomad moves its home by half to all of maxRange in a random direction
                        // and heads there.
                        homePosition += Funk.RandVector(maxRange * 0.5f, maxRange);
                        targetPosition = homePosition;
                    }
                    else
                    {
                        // A life ship picks a point 20–50% of maxRange from home, based on its own
                        // side of home and rotated by a random spread of Pi.
                        Vector2 V = Vector2.Subtract(position, homePosition);
                        Funk.SafeNormalize(ref V);
                        targetPosition = homePosition +
                            Funk.RandAngleSpread(
                                V * Funk.RandFloat(maxRange * 0.2f, maxRange * 0.5f),
                                MathHelper.Pi);
                    }
                }
                else
                    targetPosition = homePosition;
            }
            // check distance
            if ((distToHome > maxRange * maxRange && !isNomad) || distToTarget > maxRange * maxRange)
            {
                targetPosition = homePosition;
            }
        }
        /// <summary>
        /// Hook for subclasses; SetNomad calls it with the nomad composition.
        /// </summary>
        public virtual void UpdateComposition(SpecialAsteroidContainer special)
        {
        }
        /// <summary>
        /// Scans stars, then planets, then asteroids; the first body overlapping the ship is
        /// returned at once, leaving foundBodies only partly filled, otherwise bodies within range
        /// are appended and null is returned. It does not clear foundBodies.
        /// </summary>
        public Body FindNearbyBodies(float range, ref List<Body> foundBodies)
        {
            Body body;
            Vector2 V;
            float diffSq;

            float distRangeSq = range * range;

            for (int i = 0; i < world.stars.objects.Count; i++)
            {
                body = world.stars.objects[i];
                Vector2.Subtract(ref position, ref body.position, out V);

                diffSq = V.X * V.X + V.Y * V.Y;
                if (diffSq < (this.radius + body.radius) * (this.radius + body.radius))
                    return body;
                else if (diffSq < distRangeSq)
                {
                    foundBodies.Add(body);
                }
            }
            for (int i = 0; i < world.planets.objects.Count; i++)
            {
                body = world.planets.objects[i];
                Vector2.Subtract(ref position, ref body.position, out V);

                diffSq = V.X * V.X + V.Y * V.Y;
                if (diffSq < (this.radius + body.radius) * (this.radius + body.radius))
                    return body;
                else if (diffSq < distRangeSq)
                {
                    foundBodies.Add(body);
                }
            }
            for (int i = 0; i < world.asteroids.objects.Count; i++)
            {
                body = world.asteroids.objects[i];
                Vector2.Subtract(ref position, ref body.position, out V);

                diffSq = V.X * V.X + V.Y * V.Y;
                if (diffSq < (this.radius + body.radius) * (this.radius + body.radius))
                    return body;
                else if (diffSq < distRangeSq)
                {
                    foundBodies.Add(body);
                }
            }

            return null;
        }
        /// <summary>
        /// Two bodies are friendly when they are the same or the tops of their orbit trees match,
        /// an orbit-free body counting as its own top; two different orbit-free bodies give false,
        /// and a ship with no life has no friendly bodies.
        /// </summary>
        public bool FriendlyBody(Body other)
        {
            if (life == null) return false;

            if (life.body == other)
                return true;

            else if (life.body.ownOrbit == null && other.ownOrbit != null)
                return life.body == world.Orbits.TopOfOrbitTree(other.ownOrbit);
            else if (life.body.ownOrbit != null && other.ownOrbit == null)
                return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == other;

            else if (life.body.ownOrbit != null && other.ownOrbit != null)
                return world.Orbits.TopOfOrbitTree(life.body.ownOrbit) ==
                        world.Orbits.TopOfOrbitTree(other.ownOrbit);

            return false;
        }
        /// <summary>
        /// Nomads are friendly to each other and never to life ships; two life ships are friendly
        /// when the other ship's life body is friendly to this ship.
        /// </summary>
        public bool FriendlyShip(Ship ship)
        {
            if (ship == this)
                return true;
            if (ship.isNomad == isNomad && ship.isNomad)
                return true;
            else if (ship.isNomad != isNomad)
                return false;
            else if (ship.life != null && FriendlyBody(ship.life.body))
                return true;
            return false;
        }
        public override void Damage(GameObject obj, float force, float rotation)
        {
            // The base ship only feeds the hit force into the world's chaos measure.
            world.Chaos.ReportChaos(force);
        }
        public virtual void CheckAttack(Ship other, float distSquared)
        {
        }
        /// <summary>
        /// Does nothing if already nomad; otherwise detaches from the life, takes nomadPosition as
        /// home, joins world.nomadShips and goes Idle.
        /// </summary>
        public virtual void SetNomad(Vector2 nomadPosition)
        {
            if (isNomad)
                return;

            UpdateComposition(GameStats.Ship_NomadComposition);

            isNomad = true;
            life = null;
            homePosition = nomadPosition;
            world.nomadShips.Add(this);
            states.ChangeToState((int)State.Idle);
        }
        /// <summary>
        /// Credits the player when the ship hit the player's body or a star whose orbit parent is
        /// that body, and separately when a life ship flew into its own life body while that body
        /// sits under the player; missions are told in every case.
        /// </summary>
        public void ShipKilledByBodyEvent(Body nearestBody)
        {
            if (world.Player.isControl(nearestBody) ||
                (nearestBody.bodyType == BodyType.Star && nearestBody.ownOrbit != null &&
                world.Player.isControl(nearestBody.ownOrbit.parent)))
            {
                world.WorldObjectives.ShipDestroyedByPlayerCollision(this);
            }
            if (!isNomad && (nearestBody == life.body &&
                life.body.ownOrbit != null &&
                world.Orbits.TopOfOrbitTree(life.body.ownOrbit) == world.Player.Control))
            {
                world.WorldObjectives.ShipDestroyedByPlayerWithOwnPlanet(this);
            }

            world.God.Missions.ShipDestroyedByBodyEvent(nearestBody, this);
        }
        /// <summary>
        /// A kill by another ship or a turret counts for the player when the killer is friendly to
        /// the player's controlled body; nomad killers never count, and missions hear of every
        /// kill, even with a null obj.
        /// </summary>
        public void ShipKilledByThingEvent(GameObject obj)
        {
            if (obj != null)
            {
                if (obj.objectType == ObjectType.Ship)
                {
                    Ship ship = obj as Ship;
                    if (!ship.isNomad && world.Player.Control != null &&
                        ship.FriendlyBody(world.Player.Control))
                        world.WorldObjectives.ShipDestroyedByPlayerLife(this);
                }
                else if (obj.objectType == ObjectType.Turret)
                {
                    Turret turret = obj as Turret;
                    if (world.Player.Control != null &&
                        turret.FriendlyBody(world.Player.Control))
                        world.WorldObjectives.ShipDestroyedByPlayerLife(this);
                }
            }
            world.God.Missions.ShipDestroyedByObjectEvent(obj, this);
        }
        public virtual void Destroy(bool gameplayActive)
        {
            // The base only asks the world to remove the ship; Missile adds its effects on top.
            world.RemoveObject(this);
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            // Drawn at rotation minus a quarter turn and tinted by teamColor; anim must be set
            // before drawing, as Missile does in Activate.
            int frameIndex = controller.currentFrame;
            spriteBatch.Draw(spritesheet.Texture, position, anim.GetRectangle(frameIndex),
                teamColor,
                rotation - MathHelper.PiOver2,
                anim.GetOrigin(frameIndex),
                scale,
                SpriteEffects.None,
                1.0f);
        }
    }
}
