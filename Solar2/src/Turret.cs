/*
 * Turrets are pooled objects mounted on a planet at a fixed angle, handed out by NewTurret and
 * bound to the planet's life in Activate. Each Update places the turret on the planet's current
 * surface, drops targets that are inactive, outside the 180° firing arc or out of sight range, and
 * swings the barrel toward the target or back to the mount angle. It fires on a cooldown and
 * reports hits and kills to the life. Targets come only from CheckAttack, which fills an empty
 * slot. Turrets cannot be damaged or activated without a planet; both calls throw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    public class Turret : GameObject
    {
        PooledDepthContainer<Turret> container;

        /// <summary>
        /// Barrel aim, eased toward the target or back to the mount angle in rotation.
        /// </summary>
        public float barrelRotation = 0f;
        public Color color = Color.White;
        public TurretType turretType = TurretType.None;

        public float sightRange;
        public float attackDamage;
        public GameObject target = null;
        public Planet planet;
        public Life life;
        public float attackTime = 0;
        public float attackReadyTime = 0.6f;
        public AnimationController controller = new AnimationController();
        Rectangle barrelRect;
        Vector2 barrelOrigin;
        /// <summary>
        /// Offset from the planet centre at world scale, recomputed each Update and reused by Draw.
        /// </summary>
        public Vector2 localTurretPosition = Vector2.Zero;

        public Turret(World world, PooledDepthContainer<Turret> container)
            : base(world)
        {
            this.container = container;
            this.objectType = ObjectType.Turret;
            this.scale = 2;
        }
        /// <summary>
        /// The planet must not be null; the turret takes the planet's life and specials, and it
        /// caches the barrel sprite rectangle and origin for Draw.
        /// </summary>
        public virtual void Activate(Planet planet, float rotation, TurretType type)
        {
            this.isActive = true;
            this.planet = planet;
            this.life = planet.life;
            this.rotation = rotation;
            this.barrelRotation = rotation;
            this.turretType = TurretType.Basic;

            UpdateComposition(planet.specials);
            if (anim == null) anim = world.Graphics.GetAnim("gameplay", 10);
            Anim barrel = world.Graphics.GetAnim("gameplay", 9);
            barrelRect = barrel.GetRectangle();
            barrelOrigin = barrel.GetOrigin();

            controller.NewSimpleAnimation(anim.TotalFrames, true, 60);
        }

        /// <summary>
        /// Turrets need a planet and angle, so parameterless activation is rejected.
        /// </summary>
        public override void Activate()
        {
            throw new NotSupportedException();
        }

        public override void Deactivate()
        {
            // Returns early if the turret is already inactive, so repeat calls do nothing.
            if (isActive == false) return;
            isActive = false;

            Vector2 parentTurretPosition = RelativePosition;
            // Bursts 60 exhaust particles outward from the mount angle, carried along with the
            // planet's velocity.
            for (int i = 0; i < 60; i++)
            {
                Vector2 velocity = planet.velocity + Funk.RandSpread(Funk.Polar(rotation, 1), Funk.RandFloat(0, 200), 40f);
                world.Particles.ShipExhaustParticles.AddParticle(parentTurretPosition, velocity, color * 0.5f, 2f);
            }
        }
        public override void Remove()
        {
            // Planet and life references are cleared so a pooled turret holds no link to its old
            // planet.
            planet = null;
            life = null;
            container.ReturnObject(this);
        }
        public override void Update(float elapsed)
        {
            controller.Update(elapsed);
            attackTime += elapsed;

            if (target != null)
            {
                if (target.isActive == false) target = null;
            }

            // The radius follows the planet's current scale, so the turret stays on the surface as
            // the planet grows.
            float planetRadius = planet.GetRadius(planet.scale);
            localTurretPosition =  Funk.Polar(rotation, planetRadius);
            position = planet.position + localTurretPosition;
            emitter.Position = new Vector3(position, 0);
            emitter.Velocity = new Vector3(planet.velocity, 0);

            if (target != null)
            {
                Vector2 targetVector;
                Vector2.Subtract(ref target.position, ref position, out targetVector);
                float targetRotation = (float)Math.Atan2(targetVector.Y, targetVector.X);
                // A target outside the firing arc is dropped and the barrel relaxes back to the
                // mount angle.
                if (InRotationRange(targetRotation) == false)
                {
                    target = null;
                    Funk.EasedAngle(ref barrelRotation, this.rotation, 10.0f);
                    return;
                }

                Funk.EasedAngle(ref barrelRotation, targetRotation, 10.0f);

                // Fires only within sightRange, comparing squared lengths, and only once the
                // cooldown has elapsed.
                if (targetVector.X * targetVector.X + targetVector.Y * targetVector.Y < sightRange * sightRange)
                {
                    if (attackTime > attackReadyTime)
                    {
                        // Aims at a random point within the target's radius; the direction is
                        // scaled to length 5 for the zap.
                        Vector2 randTargetPosition = target.position + Funk.RandVector(target.radius);

                        Vector2 velocity;
                        Vector2.Subtract(ref randTargetPosition, ref position, out velocity);
                        velocity.Normalize();
                        velocity *= 5;
                        world.Particles.CreateZap(this, velocity, target, Funk.RandVector(0, target.radius), new Color(255, 180, 70));

                        // A planet hit is reported before damage, and a ship's alive state is
                        // captured before damage, so only a kill by this shot is reported.
                        if (IsAliveLifePlanet(target))
                            life.EnemyPlanetHitEvent(target, attackDamage);
                        bool shipBeforeAttack = IsAliveShip(target);

                        target.Damage(this, attackDamage, targetRotation);

                        if (shipBeforeAttack && IsDeadShip(target))
                            life.EnemyShipDestroyedEvent(target);

                        world.Audio.PlayBasicCue("shoot_turret", this.emitter, world.Camera);
                        attackTime = 0;
                    }
                }
                else
                {
                    target = null;
                    Funk.EasedAngle(ref barrelRotation, this.rotation, 10.0f);
                }
            }
            else
            {
                Funk.EasedAngle(ref barrelRotation, this.rotation, 10.0f);
            }
        }
        /// <summary>
        /// The special asteroid container is not read; with spawnPower 0, the cooldown is 0.3
        /// seconds, the sight range is 300, and the damage is 1.4 × 0.3 = 0.42.
        /// </summary>
        public void UpdateComposition(SpecialAsteroidContainer special)
        {
            float spawnPower = 0;

            attackDamage = spawnPower * 3 + 1.4f;
            attackReadyTime = spawnPower * -0.3f + 0.3f;
            sightRange = spawnPower * 100 + 300;
            attackDamage *= attackReadyTime;
        }
        /// <summary>
        /// A body is friendly if it is the life's own body, or if the root of its orbit tree is the
        /// same as the root of the life's body; for example, a moon of the home planet counts as
        /// friendly.
        /// </summary>
        public bool FriendlyBody(Body other)
        {
            if (life == null) return false;
            if (life.body == other) return true;
            if (life.body.ownOrbit == null && other.ownOrbit != null)
                return life.body == (world as World).Orbits.TopOfOrbitTree(other.ownOrbit);
            if (life.body.ownOrbit != null && other.ownOrbit == null)
                return (world as World).Orbits.TopOfOrbitTree(life.body.ownOrbit) == other;
            if (life.body.ownOrbit != null && other.ownOrbit != null)
                return (world as World).Orbits.TopOfOrbitTree(life.body.ownOrbit) == (world as World).Orbits.TopOfOrbitTree(other.ownOrbit);
            return false;
        }
        public void CheckAttack(Ship other, float distSquared, float angle)
        {
            // Only an empty target slot is filled, so the current target is kept until Update
            // drops it.
            if ((target == null) && (distSquared <= sightRange * sightRange) && (InRotationRange(angle)))
            {
                target = other;
            }
        }
        public bool InRotationRange(float angle)
        {
            // The firing arc is strictly less than 90° on either side of the mount angle, which is
            // a 180° half-plane facing outward.
            float angleDiff = Funk.AbsAngleDiff(angle, this.rotation);
            return angleDiff < MathHelper.PiOver2;
        }
        /// <summary>
        /// Do not call this method, turrets cannot be damaged.
        /// </summary>
        public override void Damage(GameObject obj, float damage, float rotation)
        {
            throw new NotSupportedException();
        }
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            // Draws in world space, using the planet's own position and scale as the frame.
            Draw(spriteBatch, spritesheet, planet.position, planet.scale);
        }
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            // The ratio rescales the world-scale offset to the drawing scale; drawn at the
            // planet's own scale, the ratio is 1.
            Vector2 local = localPosition + localTurretPosition * (localScale / planet.scale);       

            //Draw turret barrel
            spriteBatch.Draw(spritesheet.Texture, local, barrelRect, color, barrelRotation + MathHelper.PiOver2, barrelOrigin, scale * localScale, SpriteEffects.None, 1);

            //Draw turret base
            int currentFrame = controller.currentFrame;
            spriteBatch.Draw(spritesheet.Texture, local, anim.GetRectangle(currentFrame), color, rotation + MathHelper.PiOver2, anim.GetOrigin(currentFrame), scale * localScale, SpriteEffects.None, 1);
        }
        /// <summary>
        /// An empty pool is refilled with ten turrets using the world of container.objects[0], so
        /// the container must already hold a turret.
        /// </summary>
        public static Turret NewTurret(PooledDepthContainer<Turret> container, Planet planet, float rotation)
        {
            if (container.IsPoolEmpty())
            {
                World world = (container.objects[0] as Turret).world as World;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Turret(world, container));
                }
            }
            Turret returned = container.GetNewObject();
            returned.Activate(planet, rotation, TurretType.Basic);
            return returned;
        }
    }
}
