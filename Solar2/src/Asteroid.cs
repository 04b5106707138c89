/*
 * Asteroid bodies are pooled and handed out by the static NewAsteroid factories, which call one of
 * the Activate overloads to randomise or copy the asteroid's look and mass. Activate then
 * registers the asteroid with the world's asteroid collider and its allAsteroids list. Each frame,
 * Update regrows scale and radius from mass, widens the collider extent, and removes free
 * asteroids that drift far off screen. Collision covers three cases: exploding on stars and
 * planets, merging asteroids of the same type under player and mission rules, and becoming a
 * planet once mass reaches 20. Damage and Explode handle destruction, and Remove unregisters the
 * asteroid and returns it to its pool.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Asteroid : Body
    {
        /// <summary>
        /// Pool this asteroid returns itself to in Remove, and whose first object the factories use
        /// to find the world.
        /// </summary>
        public PooledDepthContainer<Asteroid> container;


        /// <summary>
        /// Handle from the world's asteroid collider, created in Activate and released in Remove;
        /// Update calls it without a null check, so an asteroid must be activated with a world
        /// before it is updated.
        /// </summary>
        Extent extent = null;
        GraphicsDepthManager graphics = null;

        public AsteroidType asteroidType;
        public int textureIdentifier = 0;
        public SpriteEffects mirror;

        public Asteroid(World world, GraphicsDepthManager graphics, PooledDepthContainer<Asteroid> container)
            : base(world, graphics)
        {
            this.container = container;
            this.graphics = graphics;
            this.bodyType = BodyType.Asteroid;
        }
        /// <summary>
        /// Maps texture identifiers 0 to 6 onto "gameplay" animations 11 to 17 (for example, 3
        /// gives 14); any other value throws.
        /// </summary>
        int GetAsteroidAnim(int textureIdentifier)
        {
            switch (textureIdentifier)
            {
                case 0: return 11;
                case 1: return 12;
                case 2: return 13;
                case 3: return 14;
                case 4: return 15;
                case 5: return 16;
                case 6: return 17;
                default:
                    throw new Exception("Asteroid textureIdentifier out of range: " + textureIdentifier.ToString());
            }
        }
        /// <summary>
        /// Returns the appearance values in the same form the detailed NewAsteroid overload takes,
        /// with mirror as the integer value of the SpriteEffects flag.
        /// </summary>
        public void GetAsteroidGraphics(out int textureIdentifier, out float rotationSpeed, out int mirror)
        {
            textureIdentifier = this.textureIdentifier;
            rotationSpeed = this.rotationSpeed;
            mirror = (int)this.mirror;
        }
        /// <summary>
        /// Copies caller-supplied appearance and mass, then relies on Activate(position) for
        /// placement, sprite lookup and world registration.
        /// </summary>
        void Activate(AsteroidType asteroidType, Vector2 position, float mass, Color color, int textureIdentifier, float rotationSpeed, int mirror)
        {
            this.asteroidType = asteroidType;
            this.mass = mass;
            this.mirror = (SpriteEffects)mirror;
            this.rotationSpeed = rotationSpeed;
            this.textureIdentifier = textureIdentifier;
            this.color = color;
            Activate(position);
        }
        /// <summary>
        /// Randomises the asteroid: mass is 2 when Funk.Chance(35) succeeds and 1 otherwise, spin
        /// is 1 to 3 with a random sign, and the texture comes from RandInt(0, 7), which
        /// GetAsteroidAnim must accept.
        /// </summary>
        void Activate(AsteroidType asteroidType, Vector2 position)
        {
            this.asteroidType = asteroidType;
            mass = Funk.Chance(35) ? 2 : 1;
            mirror = Funk.RandMirror();
            rotationSpeed = Funk.RandFloat(1, 3);
            rotationSpeed = Funk.Coin() ? -rotationSpeed : rotationSpeed;
            textureIdentifier = Funk.RandInt(0, 7);
            color = AsteroidColorOnType(asteroidType);
            Activate(position);
        }
        void Activate(Vector2 position)
        {
            // The base activation runs first so the position and sprite set afterwards are not
            // overwritten by it.
            base.Activate();
            this.position = position;
            this.anim = graphics.GetAnim("gameplay", GetAsteroidAnim(textureIdentifier));
            // Without a world, collider and list registration are skipped and the asteroid is only
            // set up locally.
            if (world != null)
            {
                extent = (world as World).AsteroidCollider.Add(this);
                extent.Update(position.X - radius, position.X + radius, position.Y - radius, position.Y + radius);
            }
            // Size grows linearly with mass: mass 1 gives scale 0.313 and radius 9.39; mass 20
            // gives scale 0.56 and radius 16.8.
            scale = 0.013f * mass + 0.3f;
            radius = 30 * scale;
            if (world != null) (world as World).allAsteroids.Add(this);
        }
        public override void Deactivate()
        {
            base.Deactivate();
        }

        /// <summary>
        /// After the base removal, the asteroid leaves the collider and allAsteroids before going
        /// back to the pool, so a later NewAsteroid can reuse it.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (world != null)
            {
                (world as World).AsteroidCollider.Remove(extent);
                (world as World).allAsteroids.Remove(this);
            }
            container.ReturnObject(this);
        }

        /// <summary>
        /// Reacts to a contact with another body, where force is the impact strength compared
        /// against the fragmenting thresholds.
        /// </summary>
        public override void Collision(Body other, float force)
        {
            base.Collision(other, force);
            if (other.bodyType == BodyType.Star || other.bodyType == BodyType.Planet)
            {
                // Star and planet impacts destroy the asteroid only while the collision damage
                // factor is above 0.01; otherwise nothing beyond the base handling happens.
                if (GameStats.Adjust_CollisionDamage_Factor.Value > 0.01f)
                {
                    // Moves the asteroid onto the other body's surface along the line from that
                    // body's centre, so the explosion appears at the impact point rather than
                    // inside the body.
                    Vector2 orientRotation = Vector2.Subtract(position, other.position);
                    position = other.position + Funk.Polar((float)Math.Atan2(orientRotation.Y, orientRotation.X), other.radius);

                    // Removal is requested before Explode, which still reads position, velocity
                    // and colour for its effects.
                    world.RemoveObject(this);
                    Explode();
                    if ((world as World).Player.isControl(this))
                        (world as World).Player.PlayerDestroyed();
                }
            }
            else if (other.bodyType == BodyType.Asteroid)
            {
                // Debris spawns halfway between the two asteroids with half their summed velocity,
                // which is the average of the two velocities.
                Vector2 fragmentPosition;
                fragmentPosition = Vector2.Lerp(position, other.position, 0.5f);
                Vector2 fragmentVelocity = Vector2.Add(velocity, other.velocity);

                world.Particles.CreateCircularFragments(fragmentPosition, fragmentVelocity * 0.5f, color, 4, 0.3f);


                // The player's asteroid needs a harder hit (350 instead of 200) before a merge is
                // considered; softer hits only make debris.
                float fragmentForce = ((world as World).Player.isControl(this) || (world as World).Player.isControl(other)) ? 350 : 200;
                bool isAbsorb = false;
                if (force > fragmentForce)
                {
                    // Only asteroids of the same type can merge or grow into a planet.
                    if (((other as Asteroid).asteroidType == asteroidType))
                    {
                        // The protected mission body is the friend asteroid in "m_bestFriend" or
                        // the dark matter asteroid in "m_kamikaze2", and null otherwise.
                        Body BestFriendBody = null;

                        if ((world as World).God.Missions.HasActiveMission && (world as World).God.Missions.CurrentMission.Identifier == "m_bestFriend")
                            BestFriendBody = ((world as World).God.Missions.CurrentMission as BestFriend).body;
                        else if ((world as World).God.Missions.HasActiveMission && (world as World).God.Missions.CurrentMission.Identifier == "m_kamikaze2")
                            BestFriendBody = ((world as World).God.Missions.CurrentMission as Kamikaze2).darkMatterAsteroid;

                        // The player's asteroid absorbs any active partner; an uncontrolled
                        // asteroid never absorbs the player's. Between two uncontrolled asteroids,
                        // the mission body always wins; otherwise the heavier one, or either on a
                        // tie, absorbs an active partner.
                        if ((world as World).Player.isControl(this))
                        {
                            if (other.isActive)
                                isAbsorb = true;
                        }
                        else
                        {
                            if (!(world as World).Player.isControl(other))
                            {
                                if (this == BestFriendBody || other == BestFriendBody)
                                {
                                    if (this == BestFriendBody)
                                        isAbsorb = true;
                                }
                                else
                                {
                                    if (other.isActive && mass >= other.mass) isAbsorb = true;
                                }
                            }
                        }

                        // Absorption between the player's asteroid and the protected mission body
                        // is cancelled in either direction.
                        if ((world as World).Player.isControl(this) && other == BestFriendBody || (world as World).Player.isControl(other) && this == BestFriendBody)
                            isAbsorb = false;

                        if (isAbsorb)
                        {
                            // During "m_introduction", a merge involving the player's asteroid
                            // reports the absorb step as completed.
                            if ((world as World).God.Missions.HasActiveMission && (world as World).God.Missions.CurrentMission.Identifier == "m_introduction")
                            {
                                if ((world as World).Player.isControl(this) || (world as World).Player.isControl(other))
                                    ((world as World).God.Missions.CurrentMission as Introduction).AbsorbAsteroidCompleted(0);
                            }

                            // Colours blend by mass share: with this mass 3 and the other 1, the
                            // ratio is 0.75, so the result is three quarters this asteroid's
                            // colour, and the mass becomes 4.
                            float ratio = mass / (other.mass + mass);
                            color = Color.Lerp(other.color, color, ratio);

                            mass += other.mass;

                            Absorb(other);
                        }

                        // Checked on every hard same-type hit, even without an absorb, so an
                        // asteroid already at mass 20 or more converts here.
                        if (mass >= 20)
                        {
                            Planet newPlanet;
                            // Dark matter asteroids become grey planets seeded with specials;
                            // other types use the default planet.
                            if (asteroidType == AsteroidType.DarkMatter)
                            {
                                newPlanet = Planet.NewPlanet((world as World).planets, position, 30, new Color(80, 80, 80),
                                    new Color(40, 40, 40), Funk.RandInt(0, 6), Funk.RandInt(1, 14), Funk.RandAngle());
                                newPlanet.AddSpecials(20, 0);
                            }
                            else
                                newPlanet = Planet.NewPlanet((world as World).planets, position, 30);

                            // The new planet keeps the asteroid's velocity so its motion continues
                            // without a jump.
                            newPlanet.velocity = velocity;

                            world.Particles.CreateCircularSmokePlume(newPlanet.position, newPlanet.velocity * 2, newPlanet.color, 60, 5f, 100, 1);
                            world.Audio.PlayBasicCue("transform_asteroid_to_planet", emitter, world.Camera);

                            // Control passes to the new planet, or the best-friend mission is told
                            // its friend levelled up, before the asteroid is removed.
                            if ((world as World).Player.isControl(this))
                            {
                                (world as World).Player.SetControl(newPlanet);
                            }
                            else
                            {
                                if (this == BestFriendBody)
                                {
                                    var missionPointer = ((world as World).God.Missions.CurrentMission as BestFriend);
                                    if (missionPointer != null)
                                        missionPointer.FriendLeveledUp(this);
                                }
                            }

                            (world as World).RemoveObject(this);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Any positive damage destroys the asteroid regardless of amount; zero or negative damage
        /// only reaches the base handling.
        /// </summary>
        public override void Damage(GameObject obj, float damage, float rotation)
        {
            base.Damage(obj, damage, rotation);
            if (damage <= 0) return;

            if ((world as World).Player.isControl(this))
                (world as World).Player.PlayerDestroyed();
            
            Explode();

            world.RemoveObject(this);

            // Only a destroyer that is an active, non-nomad ship belonging to the player's life
            // counts toward world objectives.
            if (obj == null) return;

            if (obj.objectType == ObjectType.Ship)
            {
                var s = obj as Ship;
                if(s.isActive && !s.isNomad && s.life != null &&
                    (world as World).Player.isControl(s.life.body))
                    (world as World).WorldObjectives.BodyDestroyedByPlayerLife(this);
            }
        }
        /// <summary>
        /// Plays the destruction effects and sound, counts the kill in stats, and spawns a black
        /// hole for dark matter.
        /// </summary>
        public void Explode()
        {
            world.Particles.CreateCircularSmokePlume(position, velocity, color, 30, 0, 30, 0.6f);
            world.Particles.CreateFragments(position, velocity*0.5f, color, 10, 0.5f);
            world.Particles.CreateCircularDust(position, velocity * 0.3f, color, 30, 0, 40, 0.7f);
            world.Audio.PlayBasicCue("explode_asteroid", emitter, world.Camera);

            StatsData.IncrementInteger("s_asteroidsDestroyed", 1);
            if (asteroidType == AsteroidType.DarkMatter)
            {
                BlackHole.NewBlackHole((world as World).blackHoles, position, 30000);
            }

            // Rumbles the controller of the player who controls this asteroid.
            if ((world as World).Player.isControl(this))
                Rumbler.Player[(int)(world as World).epsilon.ControllingPlayer.Value].StartTimedRumble(0.2f, 1.0f, 1.0f);
                
        }

        /// <summary>
        /// Per-frame update using the world's body particle system, then collider and range upkeep.
        /// </summary>
        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            // The collider extent is padded by 400 beyond the radius on every side; at radius 9.39
            // that is a square with a half-width of 409.39 around the centre.
            float extentBuffer = radius + 400;
            extent.Update(position.X - extentBuffer, position.X + extentBuffer,
                position.Y - extentBuffer, position.Y + extentBuffer);

            // Only free asteroids (no orbit, not a mission object) are culled once they are more
            // than 1500 off screen, and never the player's.
            if (ownOrbit == null && missionObject == false)
            {
                if (!(world as World).Camera.OnScreen(position, 1500))
                {
                    if (!(world as World).Player.isControl(this))
                        (world as World).RemoveObject(this);
                }
            }
        }


        /// <summary>
        /// Dark matter and alien artifact asteroids emit their own particles; normal and plasma
        /// asteroids emit none.
        /// </summary>
        public override void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
        {
            base.Update(elapsed);

            switch (asteroidType)
            {
                case AsteroidType.DarkMatter:       UpdateDarkMatterParticles(elapsed, particleSystem, 1); break;
                case AsteroidType.AlienArtifact:    UpdateAlienArtifactParticles(elapsed, particleSystem, 1); break;
            }
            
            // Recomputed every frame so mass gained by absorbing is reflected in size and
            // collisions.
            scale = 0.013f * mass + 0.3f;
            radius = 30 * scale;
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            Rectangle rect = anim.GetRectangle();
            // FlippedOrigin adjusts the pivot for the mirror flag, so a flipped sprite rotates
            // around the same point as an unflipped one.
            spriteBatch.Draw(spritesheet.Texture, localPosition, rect, color, rotation,   Funk.FlippedOrigin(mirror, anim.GetOrigin(), rect),   localScale, mirror, 1f);
        }

        /// <summary>
        /// When the pool is empty, ten new asteroids are created using the world of
        /// container.objects[0], so the container must already hold at least one asteroid.
        /// </summary>
        public static Asteroid NewAsteroid(PooledDepthContainer<Asteroid> container, Vector2 position, AsteroidType type)
        {
            if (container.IsPoolEmpty())
            {
                World world = (container.objects[0] as Asteroid).world as World;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Asteroid(world, world.Graphics, container));
                }
            }
            Asteroid returned = container.GetNewObject();
            returned.Activate(type, position);
            return returned;
        }
        /// <summary>
        /// Same pooling as the randomised factory, but it returns null if the first pooled asteroid
        /// has no world.
        /// </summary>
        public static Asteroid NewAsteroid(PooledDepthContainer<Asteroid> container, Vector2 position,
            AsteroidType type, float mass, Color color, int textureIdentifier, float rotationSpeed, int mirror)
        {
            if (container.IsPoolEmpty())
            {
                World world = (container.objects[0] as Asteroid).world as World;
                if (world == null) return null;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Asteroid(world, world.Graphics, container));
                }
            }
            Asteroid returned = container.GetNewObject();
            returned.Activate(type, position, mass, color, textureIdentifier, rotationSpeed, mirror);
            return returned;
        }

        /// <summary>
        /// Normal asteroids get a random reddish-brown tint within fixed channel ranges, the other
        /// known types get fixed colours, and any other type throws.
        /// </summary>
        public static Color AsteroidColorOnType(AsteroidType type)
        {
            switch (type)
            {
                case AsteroidType.Normal: return new Color(Funk.RandInt(180, 250), Funk.RandInt(110, 150), Funk.RandInt(100, 140));
                case AsteroidType.Plasma: return new Color(255, 255, 120);
                case AsteroidType.DarkMatter: return new Color(100, 100, 100);
                case AsteroidType.AlienArtifact: return new Color(100, 255, 255);
                default:
                    throw new System.Exception("watadfag34ggg: " + type.ToString());
            }
        }
    }
}
