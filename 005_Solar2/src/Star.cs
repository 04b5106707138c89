/*
 * A pooled star body. NewStar takes an instance from its container, and Activate resets its mass,
 * color type, scale and looping sound and registers it in world.allStars. Each frame Update spins
 * layered graphics, toggles the shield for stars without an orbit, and picks colors according to
 * World.StarColorMode. Damage, absorption and added specials all change mass and then call
 * UpdateComposition, which destroys the star below 1000, turns it neutron at 3000 and replaces it
 * with a black hole at 4000. Remove unregisters the star and hands it back to the container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    public class Star : Body
    {
        /// <summary>
        /// Pool this instance belongs to. Remove returns the star here, and NewStar reads the world
        /// from its first object when the pool is empty.
        /// </summary>
        public PooledDepthContainer<Star> container = null;
        /// <summary>
        /// Set to None in the Random and Speed color modes. StarTypeOnMass never returns None, so
        /// switching back to Normal mode always sees a change and starts a transition.
        /// </summary>
        public StarColorType starType = StarColorType.None;
        /// <summary>
        /// The dark matter count held here drives the Dark color, collisionMassFactor and the
        /// masses of black holes this star spawns.
        /// </summary>
        public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();
        public DynamicGraphic[] starGraphics = null;
        public EasedColor starColor = new EasedColor(Color.White, Ease.quadEaseInOut);
        public EasedColor glowColor = new EasedColor(Color.White, Ease.quadEaseInOut);
        /// <summary>
        /// Target scale. Update copies the eased value into scale every frame, so mass changes
        /// animate instead of jumping.
        /// </summary>
        public DynamicEasedFloat easedScale = new DynamicEasedFloat(30f);
        Timer colorTimer = null;
        SoundEffectInstance loopedEffect;
        /// <summary>
        /// Set once mass reaches 3000. It cuts incoming damage to 60%, doubles explosion damage,
        /// halves explosion graphics and makes any later drop below 3000 fatal.
        /// </summary>
        public bool wasNeutron = false;

        /// <summary>
        /// Builds twelve graphic layers that alternate spin direction. firstOne flips after each
        /// layer, so even indices spin at 0.5 to 1 and odd indices spin at -1 to -0.5.
        /// </summary>
        public Star(World world, GraphicsManager graphics, PooledDepthContainer<Star> container)
            : base(world, graphics)
        {
            this.container = container;
            bodyType = BodyType.Star;

            starGraphics = new DynamicGraphic[12];
            bool firstOne = false;
            for (int i = 0; i < starGraphics.Length; i++ )
            {
                starGraphics[i] = new DynamicGraphic(GetRandStarTexture(), Funk.RandAngle(), Color.Yellow);
                starGraphics[i].SetAlpha(1f);
                starGraphics[i].rotationSpeed = (firstOne) ? Funk.RandFloat(-1f, -0.5f) : Funk.RandFloat(0.5f, 1f);
                firstOne = !firstOne;
            }

            colorTimer = new Timer(ColorChangeTimerFunction, 0f);

            shield = new Shield();
            shield.ShieldActive = false;
        }

        /// <summary>
        /// Every one of the six cases returns the same sprite index, so the default branch cannot
        /// be reached.
        /// </summary>
        private int GetRandStarTexture()
        {
            switch (Funk.R.Next(6))
            {
                case 0: return 69;
                case 1: return 69;
                case 2: return 69;
                case 3: return 69;
                case 4: return 69;
                case 5: return 69;
                default: throw new Exception("DSfasdfsafda");
            }
        }

        /// <summary>
        /// Resets a pooled instance. Mass and wasNeutron are set before UpdateComposition because
        /// that call may already remove or transform the star. Type, colors and scale are then
        /// assigned absolutely, so a reused star does not ease in from its previous look.
        /// </summary>
        private void Activate(Vector2 position, float mass)
        {
            base.Activate();
            this.position = position;
            this.mass = mass;
            // A star activated at 3000 or more counts as neutron immediately. For example, mass
            // 3500 skips the normal-to-neutron explosion branch in UpdateComposition.
            this.wasNeutron = mass >= 3000f;
            specials.Clear();
            UpdateComposition();

            // The loop sound starts only when none is held. Deactivate clears loopedEffect, which
            // lets the next activation start a new one.
            if (loopedEffect == null && world != null && world.AudioXACT.SoundEffectEnabled)
            {
                CueWrapper cw = world.AudioXACT.GetCueWrapper("loop_star");
                cw.SetLocalVariableRPC("BodySpeed", 1f);
                loopedEffect = cw.Play(true, false, world.AudioXACT.Listener, emitter);
            }

            shield.SetShield(0f);
            specials.Clear();

            starType = StarTypeOnMass(mass);
            starColor.AbsoluteValue = StarColorOnType(starType);
            glowColor.AbsoluteValue = GlowColorOnType(starType);
            scale = GetScale(mass);
            radius = GetRadius(scale);
            easedScale.AbsoluteValue = scale;

            SetColors(starColor.Value);
            if (world != null) world.allStars.Add(this);
        }

        /// <summary>
        /// The orbit parent is read before base.Deactivate runs, and afterwards the parent is
        /// notified with a null, zero-force Collision.
        /// </summary>
        public override void Deactivate()
        {
            Body parent = (ownOrbit == null) ? null : ownOrbit.parent;
            
            base.Deactivate();

            if (parent != null && world != null) parent.Collision(null, 0f);
            if (loopedEffect != null && loopedEffect.State != SoundState.Stopped)
                loopedEffect.Stop();

            loopedEffect = null;
        }

        /// <summary>
        /// Returning the star to the container comes last, because the container may hand the
        /// instance out again.
        /// </summary>
        public override void Remove()
        {
            base.Remove();
            if (world != null) world.allStars.Remove(this);
            container.ReturnObject(this);
        }

        /// <summary>
        /// Adds the dark matter entries first and then the alien artifacts, and re-evaluates
        /// composition so collisionMassFactor and scale reflect the new counts.
        /// </summary>
        public void AddSpecials(int darkMatterCount, int alienArtifactCount)
        {
            for (int i = 0; i < darkMatterCount; i++) specials.Add(AsteroidType.DarkMatter);
            for (int i = 0; i < alienArtifactCount; i++) specials.Add(AsteroidType.AlienArtifact);
            UpdateComposition();
        }

        /// <summary>
        /// Runs the shared update with the body extra particle system, steers the loop sound by
        /// speed and removes stray stars.
        /// </summary>
        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            if (loopedEffect != null)
            {
                CueWrapper cw = world.AudioXACT.GetCueWrapper("loop_star");
                // Stars orbiting a MultiStar scale the sound by the parent's soundMultiplier. Free
                // stars, and stars orbiting any other body type, use 1.
                float soundMultiplier = (ownOrbit == null || ownOrbit.parent.bodyType != BodyType.MultiStar) ?
                    1f : (ownOrbit.parent as MultiStar).soundMultiplier;
                cw.SetLocalVariableRPC("BodySpeed", this.velocity.Length() * soundMultiplier);
                cw.UpdateInstance3D(loopedEffect, world.AudioXACT.Listener, emitter);
            }

            // Removal needs all four conditions: no orbit, not a mission object,
            // OnScreen(position, 3500) false, and not controlled by the player.
            if (ownOrbit == null &&
                !missionObject && 
                !world.Camera.OnScreen(position, 3500f) &&
                !world.Player.isControl(this))
            {
                world.RemoveObject(this);
            }
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            base.Update(elapsed);

            for (int i = 0; i < starGraphics.Length; i++)
                starGraphics[i].rotation += starGraphics[i].rotationSpeed * elapsed;

            if (ownOrbit == null)
            {
                // A total phase of 6 or more enables the shield with a max of 20 per phase, so
                // phase 8 gives 160. A lower phase disables and empties the shield.
                int totalPhase = TotalPhase();
                if (totalPhase >= 6f)
                {
                    if (!shield.ShieldActive)
                    {
                        shield.ShieldActive = true;
                    }
                    shield.SetMaxShield(totalPhase * 20f);
                }
                else
                {
                    if (shield.ShieldActive) shield.ShieldActive = false;
                    shield.SetShield(0f);
                }
            }

            shield.Update(elapsed, this, world);

            // Radius is recomputed from the eased scale before specials update. The 1.5× shield
            // bonus is applied afterwards, so specials see the unshielded radius and the rest of
            // the frame sees the enlarged one.
            scale = easedScale.Value;
            radius = GetRadius(scale);

            specials.UpdateSpecialOnBody(elapsed, particleSystem, this);

            if (shield.HasShield) radius *= 1.5f;

            switch (World.StarColorMode)
            {
                case StarColorMode.Normal:
                    StarColorType newType = StarTypeOnMass(mass);
                    // More than 20 dark matter overrides the mass-based type with Dark.
                    if (specials.TypeCount(AsteroidType.DarkMatter) > 20) newType = StarColorType.Dark;
                    // Only a change of type starts a 3-second eased color transition. An unchanged
                    // type leaves any running transition alone.
                    if (newType != starType)
                    {
                        starColor.TransitionTime = 3f;
                        glowColor.TransitionTime = 3f;
                        starType = newType;
                        starColor.Value = StarColorOnType(starType);
                        glowColor.Value = GlowColorOnType(starType);
                    }
                    break;
                case StarColorMode.RandomSlow:
                case StarColorMode.RandomFast:
                    colorTimer.Update(elapsed);
                    starType = StarColorType.None;
                    break;
                // Orbiting stars use their parent's speed. Speed maps onto a color ramp in bands
                // of 200: black to blue, blue to green, green to red, red to white, then plain
                // white above 800. For example, speed 300 gives t = 0.5 and Color(0, 0.5, 0.5).
                case StarColorMode.Speed:
                    float speed;
                    if (ownOrbit == null) speed = velocity.Length();
                    else speed = ownOrbit.parent.velocity.Length();
                    
                    Color newColor;
                    if (speed <= 200f)
                    {
                        speed = MathHelper.Clamp(speed / 200f * 1f, 0f, 1f);
                        newColor = new Color(0f, 0f, speed);
                    }
                    else if (speed > 200f && speed <= 400f)
                    {
                        speed = MathHelper.Clamp((speed - 200f) / 200f * 1f, 0f, 1f);
                        newColor = new Color(0f, speed, 1f - speed);
                    }
                    else if (speed > 400f && speed <= 600f)
                    {
                        speed = MathHelper.Clamp((speed - 400f) / 200f * 1f, 0f, 1f);
                        newColor = new Color(speed, 1f - speed, 0f);
                    }
                    else if (speed > 600f && speed <= 800f)
                    {
                        speed = MathHelper.Clamp((speed - 600f) / 200f * 1f, 0f, 1f);
                        newColor = new Color(1f, speed, speed);
                    }
                    else
                    {
                        newColor = Color.White;
                    }
                    // Colors are assigned absolutely, so Speed mode follows velocity without
                    // easing lag.
                    starColor.AbsoluteValue = newColor;
                    glowColor.AbsoluteValue = newColor;
                    starType = StarColorType.None;
                    break;
            }

            // The eased values advance only after any new targets are set. The glow then drives
            // the body's color and the star color tints the layers.
            starColor.Update(elapsed);
            glowColor.Update(elapsed);
            easedScale.Update(elapsed);
            color = glowColor.Value;
            SetColors(starColor.Value);
        }

        /// <summary>
        /// Gives both star and glow the same random color. In RandomFast mode it uses 0.5-second
        /// transitions and returns 0.5 to the Timer; otherwise it uses 3-second transitions and
        /// returns 6.
        /// </summary>
        private float ColorChangeTimerFunction(float tickTime)
        {
            Color glowColorTemp = Funk.RandColor(0, 150);
            starColor.Value = glowColorTemp;
            glowColor.Value = glowColorTemp;

            if (World.StarColorMode == StarColorMode.RandomFast)
            {
                starColor.TransitionTime = 0.5f;
                glowColor.TransitionTime = 0.5f;
                return 0.5f;
            }
            else 
            { 
                starColor.TransitionTime = 3f;
                glowColor.TransitionTime = 3f;
                return 6f; 
            }
        }

        /// <summary>
        /// The parent is captured before base.Collision and then notified with a null collision.
        /// For a real contact, the damage angle points from this star toward the other body.
        /// </summary>
        public override void Collision(Body other, float force)
        {
            if (!isActive) return;

            Body parentOrbit = (ownOrbit == null) ? null : ownOrbit.parent;

            base.Collision(other, force);

            if (parentOrbit != null) parentOrbit.Collision(null, 0f);

            if (other == null) return;

            Vector2 relative;
            Vector2.Subtract(ref other.position, ref position, out relative);
            Damage(other, force, Funk.VectorToAngle(relative));
        }

        /// <summary>
        /// Neutron stars scale damage by 0.6 before base.Damage and ScaleDamage see it. When
        /// shield.Damage returns true, mass is left unchanged and no dust is emitted.
        /// </summary>
        public override void Damage(GameObject obj, float damage, float rotation)
        {
            if (!isActive) return;

            if (wasNeutron) damage *= 0.6f;

            base.Damage(obj, damage, rotation);

            // Compared with isActive after the mass change, so a star deactivated by this very hit
            // can be credited to the player.
            bool wasAlive = isActive;
            float realDamage = ScaleDamage(obj, damage);

            bool destroyedSheild = false;
            if (shield.ShieldActive) destroyedSheild = shield.Damage(realDamage, rotation, this, world);

            if (!destroyedSheild)
            {
                mass -= realDamage;
                UpdateComposition();
            }

            if (obj == null) return;

            if (obj.objectType == ObjectType.Ship)
            {
                Vector2 normal = Funk.Polar(rotation, radius);
                if (!destroyedSheild) 
                    world.Particles.CreateDustPlume(position + normal, normal, Color.Lerp(glowColor.Value, starColor.Value, 0.5f), 20, 0.6f);
                
                Ship s = obj as Ship;
                // The objective fires only when the ship is active, not a nomad, has a life, and
                // that life's body is player-controlled.
                if (wasAlive && !isActive && s.isActive && !s.isNomad && s.life != null && world.Player.isControl(s.life.body))
                {
                    world.WorldObjectives.BodyDestroyedByPlayerLife(this);
                }
            }
            else if (obj.objectType == ObjectType.Asteroid)
            {
                if (destroyedSheild) return;

                Vector2 dir = Funk.AngleToVector(rotation);
                Vector2 normal = Funk.Polar(rotation, radius);
                // The particle count is the damage capped at 60. For example, 30 damage gives p =
                // 0.5, so the call receives 25, 125 and 0.3.
                int count = (int)realDamage;
                if (count > 60) count = 60;
                float p = count / 60f;

                world.Particles.CreateBodyHitDust(position + normal, velocity * 0.3f, dir, 50f * p, 
                    Color.Lerp(starColor.Value, glowColor.Value, 0.5f), 
                    count * 4 + 5, p * 0.4f + 0.1f);
            }
        }

        /// <summary>
        /// Only planets add their mass and specials here. Other bodies pass through base.Absorb
        /// alone before composition is rechecked.
        /// </summary>
        public override void Absorb(Body body)
        {
            base.Absorb(body);

            if (body.bodyType == BodyType.Planet)
            {
                mass += body.mass;
                specials.Add((body as Planet).specials);
            }

            UpdateComposition();
        }

        //yes, this is confusing as all shit but I'm trying to boil a bunch of transition 
        //cases into one function
        public void UpdateComposition()
        {
            // Mass is set to the threshold before removal and Explode, so any later call here
            // while the explosion runs does not take this branch again.
            if (mass < 1000f) //too small. die
            {
                mass = 1000f;
                world.RemoveObject(this);
                Explode();
                if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
                return;
            } 


            // Mass is set to 3010 so the star leaves both fatal branches. There is no return, so
            // the trial cap and factor updates below still run.
            if (mass < 3000f && wasNeutron) //neutron falls below neutron threshold. explode
            {
                mass = 3010f;

                world.RemoveObject(this);

                Explode();
                if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
            }
            else if (mass >= 3000f && mass < 4000f && !wasNeutron) //normal star becomes a neutron star
            {
                if (mass < 3020f) mass = 3020f;

                wasNeutron = true;

                StarExplosion(1f, 2f);

                easedScale.AbsoluteValue = 0.001f;

                starType = StarTypeOnMass(mass);
                starColor.AbsoluteValue = StarColorOnType(starType);
                glowColor.AbsoluteValue = GlowColorOnType(starType);
                if (world.Player.isControl(this) || (ownOrbit != null && world.Player.isControl(ownOrbit.parent)))
                {
                    Main.CurrentSaveGame.playedAsNeutron = true;
                }
            }
            else if (mass >= 4000f) //star leaves stable phase. turns into a blackhole. 
            {
                Body parent = (ownOrbit == null) ? null : ownOrbit.parent;

                BlackHole bh = BlackHole.NewBlackHole(world.blackHoles, position, 100000 + specials.TypeCount(AsteroidType.DarkMatter) * 1000);
                if (world.Player.isControl(this)) world.Player.SetControl(bh);
                if (parent != null && world.Player.isControl(parent))
                {
                    world.Player.SetControl(bh);
                    world.WorldObjectives.TryTripObjective("o_betrayal");
                }
                bh.velocity = this.velocity;

                world.AudioXACT.PlayBasicCue("transform_star_to_blackhole", emitter, world.Camera);

                bh.Absorb(this);
                return;
            }

            // A player-controlled star outside the full version is capped at mass 1499, which
            // keeps StarTypeOnMass at Blue.
            if (world != null && world.Player.isControl(this) && !Main.IsFullVersion)
            {
                if (this.mass > 1499f)
                {
                    this.mass = 1499f;
                    (world.God.Missions.GetMission("m_trialMission") as TrialMission).TriedToLevelUpStar();
                }
            }

            // collisionMassFactor starts from 1 and grows with six times the dark matter log
            // factor.
            collisionMassFactor = specials.FactorLog(AsteroidType.DarkMatter, 0.02f)*6f + 1f;
            // Only the target is set here. The radius uses the target immediately, while Update
            // recomputes it from the eased value every frame.
            easedScale.Value = GetScale(mass);
            radius = GetRadius(easedScale.Value);
        }

        /// <summary>
        /// Neutron stars deal double damage with half the graphics. Any dark matter leaves a black
        /// hole of 30000 plus 300 per dark matter, so 5 dark matter gives 31500.
        /// </summary>
        public void Explode()
        {
            float damageFactor = (!wasNeutron) ? 1f : 2f;
            float graphicFactor = (!wasNeutron) ? 1f : 0.5f;

            StarExplosion(damageFactor,graphicFactor);

            world.RemoveObject(this);
            if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
            {
                float blackHoleMass = 30000 + specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 
                    0.01f;
                BlackHole.NewBlackHole(world.blackHoles, position, blackHoleMass);
            }
        }

        /// <summary>
        /// Pushes the color halfway to white for the effects. Plume counts are floor(10·g) and
        /// floor(40·g), so g = 0.5 gives 5 and 20, and Math.Max keeps the size multiplier at 1 or
        /// more. Every ship, asteroid, planet and star list is hit within 400·g.
        /// </summary>
        private void StarExplosion(float damageFactor, float graphicFactor)
        {
            color = Color.Lerp(color, Color.White, 0.5f);

            world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(10 * graphicFactor),
                0f, 0f, 4f * Math.Max(1, graphicFactor));

            world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(40 * graphicFactor),
                0f, 1400 * graphicFactor, 3f * Math.Max(1, graphicFactor));

            world.Particles.CreateCircularDust(position, velocity * 0.2f, color * 0.5f, 40, 0, 0, 3);
            world.Particles.CreateCircularDust(position, velocity * 0.2f, color * 1f, 20, 0, 0, 2);

            StatsData.IncrementInteger("s_starsDestroyed", 1);
            Absorb(this, 0f, 16 * graphicFactor);

            float dist = 400f * graphicFactor;
            world.Explosion<Ship>(world.allShips, this, position, dist, 500 * damageFactor, 30 * damageFactor);
            world.Explosion<Asteroid>(world.allAsteroids, this, position, dist, 300 * damageFactor, 0f);
            world.Explosion<Planet>(world.allPlanets, this, position, dist, 200 * damageFactor, 40 * damageFactor);
            world.Explosion<Star>(world.allStars, this, position, dist, 100 * damageFactor, 100 * damageFactor);
            world.AudioXACT.PlayBasicCue("explode_star", emitter, world.Camera);

            // Rumble is sent only when the player controls this star.
            if (world.Player.isControl(this))
                Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(1f,1f,1f);
        }

        /// <summary>
        /// Throws for None or any unlisted type. Callers pass either StarTypeOnMass results or
        /// Dark.
        /// </summary>
        public static Color StarColorOnType(StarColorType type)
        {
            switch (type)
            {
                case StarColorType.Yellow: return new Color(130, 130, 0);
                case StarColorType.Blue: return new Color(255, 255, 255);
                case StarColorType.Red: return new Color(220, 180, 40);
                case StarColorType.Neutron: return new Color(255, 50, 255);
                case StarColorType.Dark: return new Color(0, 0, 0);
            }

            throw new Exception("wat");
        }

        /// <summary>
        /// Uses the same type mapping as StarColorOnType and throws for the same unlisted types.
        /// </summary>
        public static Color GlowColorOnType(StarColorType type)
        {
            switch (type)
            {
                case StarColorType.Yellow: return new Color(200, 200, 0);
                case StarColorType.Blue: return new Color(0, 0, 255);
                case StarColorType.Red: return new Color(255, 0, 0);
                case StarColorType.Neutron: return new Color(255, 0, 255);
                case StarColorType.Dark: return new Color(60, 60, 60);
            }

            throw new Exception("wat");
        }

        /// <summary>
        /// Under 1500 gives Blue, 1500 to 2000 Yellow, 2000 to 3000 Red and 3000 or more Neutron.
        /// For example, mass 1800 is Yellow. It never returns Dark or None.
        /// </summary>
        public StarColorType StarTypeOnMass(float mass)
        {
            if (mass < 1500f) return StarColorType.Blue;
            else if (mass >= 1500f && mass < 2000f) return StarColorType.Yellow;
            else if (mass >= 2000f && mass < 3000f) return StarColorType.Red;
            else return StarColorType.Neutron;
        }

        /// <summary>
        /// Two logarithmic curves that meet the neutron threshold at 3000. Mass 1200 gives (-2.38 +
        /// 0.42·ln1200)·0.5 ≈ 0.299, mass 2999 gives ≈ 0.491 and mass 3020 gives ≈ 0.251, so
        /// becoming a neutron star about halves the size.
        /// </summary>
        public float GetScale(float mass)
        {
            if (mass < 3000f)
                return (float)(-2.38 + 0.42 * Math.Log(mass)) * 100f / 200f;
            else
                return (float)(-0.7 + 0.15 * Math.Log(mass)) * 100f / 200f;
        }

        /// <summary>
        /// Radius is scale × 100, so scale 0.299 gives radius ≈ 29.9.
        /// </summary>
        public float GetRadius(float scale)
        {
            return scale * 200f / 2f;
        }

        /// <summary>
        /// Layer i gets a blend weight of i/12. Layer 0 stays white and layer 11 is 11/12 of the
        /// way to newColor.
        /// </summary>
        public void SetColors(Color newColor)
        {
            for (int i = 0; i < starGraphics.Length; i++)
            {
                float weight = (float)i / (float)starGraphics.Length;
                starGraphics[i].SetColor(Color.Lerp(Color.White, newColor, weight));
            }
        }

        /// <summary>
        /// The glow sprite is drawn first at twice the local scale, blended 30% toward white at 85%
        /// intensity. The layers and then the shield follow.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            Color glowAlphaColor = Color.Lerp(glowColor.Value, Color.White, 0.3f)*0.85f;
            spriteBatch.Draw(spritesheet.Texture, localPosition,
                spritesheet.GetAnimRect(70), 
                glowAlphaColor, 0f, 
                spritesheet.GetAnimOrigin(70), 
                localScale * 2, SpriteEffects.None, 1f);
            
            for (int i = 0; i < starGraphics.Length; i++)
                starGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);

            shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
        }

        /// <summary>
        /// When the pool is empty, ten new stars are built using the world of container.objects[0],
        /// so the container must already hold at least one star.
        /// </summary>
        public static Star NewStar(PooledDepthContainer<Star> container, Vector2 position, float mass)
        {
            if (container.IsPoolEmpty())
            {
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                {
                    container.AddToPool(new Star(world, world.Graphics, container));
                }
            }

            Star s = container.GetNewObject();
            s.Activate(position, mass);
            return s;
        }
    }
}
