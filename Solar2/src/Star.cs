/*
 * A pooled star body whose mass drives everything about it. Mass picks the color type, the eased
 * scale and the radius, and crossing mass thresholds in UpdateComposition explodes the star, turns
 * it into a neutron star or replaces it with a black hole. NewStar takes an object from a
 * PooledDepthContainer and activates it, and Remove hands it back. Each frame Update manages a
 * looping sound by camera distance and culls far-off free stars, then delegates to the particle
 * overload, which spins twelve layered graphics, runs the shield and sets colors by the global
 * StarColorMode. Damage, Collision and Absorb change mass and call UpdateComposition to apply the
 * result.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using Solar2;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Audio;

namespace Solar2 {
    public class Star:Body {

        /// <summary>
        /// Twelve rotating layers built in the constructor; SetColors tints them from white toward
        /// the star color by index.
        /// </summary>
        public DynamicGraphic[] starGraphics;
        /// <summary>
        /// Drives random recoloring only in the RandomSlow and RandomFast color modes.
        /// </summary>
        private Timer colorTimer;

        public StarColorType starType = StarColorType.None;
        public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();

        /// <summary>
        /// The pool this star came from; Remove returns the star to it.
        /// </summary>
        public PooledDepthContainer<Star> container;
        public EasedColor starColor = new EasedColor(1.0f, Ease.quadEaseInOut);
        public EasedColor glowColor = new EasedColor(1.0f, Ease.quadEaseInOut);
        public DynamicEasedFloat easedScale = new DynamicEasedFloat(30.0f);

        /// <summary>
        /// Current star sound instance, or null when none is playing; Update starts it near the
        /// camera and Deactivate stops it.
        /// </summary>
        SoundEffectInstance loopedEffect = null;

        /// <summary>
        /// Set once the star has reached 3000 mass; it lowers incoming damage, changes the
        /// explosion and makes dropping back below 3000 fatal.
        /// </summary>
        public bool wasNeutron = false;

        public Star(World world, GraphicsDepthManager graphics, PooledDepthContainer<Star> container)
            : base(world, graphics) {

            this.container = container;

            bodyType = BodyType.Star;

            starGraphics = new DynamicGraphic[12];
            bool dir = false;
            // Directions alternate: dir starts false, so even indices spin backward at 0.5 to 1
            // and odd indices forward, and neighbouring layers counter-rotate.
            for (int i = 0; i < starGraphics.Length; i++) {
                starGraphics[i] = new DynamicGraphic(GetRandStarTexture(), Funk.RandAngle(), Color.Yellow);
                starGraphics[i].SetAlpha(1.0f);
                starGraphics[i].rotationSpeed = dir ? Funk.RandFloat(0.5f, 1.0f) : Funk.RandFloat(-1.0f, -0.5f);
                dir = !dir;

            }

            colorTimer = new Timer(ColorChangeTimerFunction, 0);

            // Stars start with no active shield; Update turns it on only for free stars with
            // enough total phase.
            shield = new Shield();
            shield.ShieldActive = false;
        }

        private int GetRandStarTexture() {
            switch (Funk.RandInt(6)) {
                case 0: return (int)TextureType.Star1;
                case 1: return (int)TextureType.Star1;
                case 2: return (int)TextureType.Star1;
                case 3: return (int)TextureType.Star1;
                case 4: return (int)TextureType.Star1;
                case 5: return (int)TextureType.Star1;
                    
            }

            throw new Exception("DSfasdfsafda");
        }

        void Activate(Vector2 position, float mass)
        {
            base.Activate();

            this.position = position;
            this.mass = mass;

            // A star activated at 3000 mass or more counts as neutron from the start, so
            // UpdateComposition skips the neutron collapse for it.
            wasNeutron = mass >= 3000;
            specials.Clear();

            // UpdateComposition runs before the color type and scale are taken, so they use
            // whatever mass it may have adjusted.
            UpdateComposition();
            shield.SetShield(0);

            // AbsoluteValue is used here, whereas later changes set a TransitionTime and then
            // assign Value.
            starType = StarTypeOnMass(mass);
            starColor.AbsoluteValue = StarColorOnType(starType);
            glowColor.AbsoluteValue = GlowColorOnType(starType);
            scale = GetScale(mass);

            radius = GetRadius(scale);
            easedScale.AbsoluteValue = scale;

            SetColors(starColor.Value);
			// Being in allStars is what lets world explosions reach this star; Remove undoes it.
			if (world != null) world.allStars.Add (this);
        }

        public override void Deactivate()
        {

            // The orbit parent is read before base.Deactivate runs and is then told of a null,
            // zero-force collision.
            Body starOrbit = ownOrbit != null ? ownOrbit.parent : null;
            base.Deactivate();
            if (starOrbit != null && world != null) starOrbit.Collision(null, 0);

            // Stopping only a non-stopped instance and then clearing the reference in every case
            // lets a reactivated pooled star start a fresh sound.
            if (loopedEffect != null && loopedEffect.State != SoundState.Stopped)
            {
                world.Audio.StopInstance(loopedEffect);
            }
            loopedEffect = null;

        }

        public override void Remove()
        {
            base.Remove();

			if (world != null) world.allStars.Remove (this);
            // Returning to the pool comes last, after the star has left allStars.
            container.ReturnObject(this);
        }


        public void AddSpecials(int darkMatterCount, int alienArtifactCount)
        {
            // Each count adds that many single specials, then UpdateComposition recomputes
            // collisionMassFactor and scale.
            for (int i = 0; i < darkMatterCount; i++) specials.Add(AsteroidType.DarkMatter);
            for (int i = 0; i < alienArtifactCount; i++) specials.Add(AsteroidType.AlienArtifact);
            UpdateComposition();
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            // The sound starts when the star is within a 500 margin of the screen and stops beyond
            // 700, so a star near the edge does not toggle every frame.
            if (loopedEffect == null && world.Camera.OnScreen(position, 500))
            {
                CueWrapper cw = world.Audio.GetCueWrapper("loop_star");

                loopedEffect = cw.SoundPool.GetInstance(false);
                if (loopedEffect != null)
                {
                    // The instance starts silent and non-looping; looping is switched on only
                    // after PlayInstance succeeds, and a failed play leaves the reference null so
                    // a later frame tries again.
                    loopedEffect.IsLooped = false;
                    loopedEffect.Volume = 0;
                    if (!world.Audio.PlayInstance(loopedEffect, 0, false))
                    {
                        loopedEffect = null;
                    }
                    else
                    {
                        loopedEffect.IsLooped = true;
                    }
                }
            }

            if (loopedEffect != null)
            {
                if (loopedEffect.State == SoundState.Stopped)
                {
                    loopedEffect = null;
                }
                else
                {
                    CueWrapper cw = world.Audio.GetCueWrapper("loop_star");

                    // Speed sent to the sound is scaled by the parent MultiStar's soundMultiplier
                    // when this star orbits one, otherwise by 1.
                    float soundMult = ownOrbit != null && ownOrbit.parent.bodyType == BodyType.MultiStar ? (ownOrbit.parent as MultiStar).soundMultiplier : 1;

                    cw.SetLocalVariableRPC("BodySpeed", velocity.Length() * soundMult);
                    cw.UpdateInstance3D(loopedEffect, world.Audio.Listener, emitter, world.Camera.CameraHalfWidth(), 0f);
                    if (!world.Camera.OnScreen(position, 700))
                    {
                        world.Audio.StopInstance(loopedEffect);
                        loopedEffect = null;
                    }
                }
            }

            // Free, non-mission stars more than 3500 outside the screen are removed unless the
            // player controls them.
            if (ownOrbit == null && !missionObject && !world.Camera.OnScreen(position, 3500))
            {
                if (!world.Player.isControl(this)) world.RemoveObject(this);
            }

        }

        public override void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
        {
            
            base.Update(elapsed);

            for (int i = 0; i < starGraphics.Length; i++)
            {
                starGraphics[i].rotation += starGraphics[i].rotationSpeed * elapsed;
            }

            if (ownOrbit == null)
            {
                // Only free stars manage their own shield: total phase 6 or more gives a max
                // shield of phase times 20, e.g. 7 gives 140; below 6 the shield is switched off
                // and emptied.
                int totalPhase = TotalPhase();
                if (totalPhase >= 6)
                {
                    if (!shield.ShieldActive) shield.ShieldActive = true;
                    shield.SetMaxShield(totalPhase * 20);
                }
                else
                {
                    if (shield.ShieldActive) shield.ShieldActive = false;
                    shield.SetShield(0);
                }
            }
            shield.Update(elapsed, this, world);

            // Radius is rebuilt from the eased scale every frame, so the 1.5 shield enlargement
            // below is applied once and never compounds.
            scale = easedScale.Value;
            radius = GetRadius(scale);


            specials.UpdateSpecialOnBody(elapsed, particleSystem, this);

            if (shield.HasShield) radius *= 1.5f;

            switch (World.StarColorMode)
            {
                case StarColorMode.Normal:
                    StarColorType newColorType = StarTypeOnMass(mass);    
                    // More than 20 dark matter specials override the mass-based color with Dark.
                    if (specials.TypeCount(AsteroidType.DarkMatter) > 20)
                    {
                        newColorType = StarColorType.Dark;
                    }
                    // Only a change of type starts a 3-second transition; otherwise the colors
                    // keep easing toward their current targets.
                    if (newColorType != starType)
                    {
                        starColor.TransitionTime = 3.0f;
                        glowColor.TransitionTime = 3.0f;
                        starType = newColorType;
                        starColor.Value = StarColorOnType(starType);
                        glowColor.Value = GlowColorOnType(starType);
                    }
                    break;
                case StarColorMode.RandomSlow:
                case StarColorMode.RandomFast:
                    colorTimer.Update(elapsed);
                    // Random modes leave color to the timer callback and mark the type None, so
                    // returning to Normal always counts as a type change.
                    starType = StarColorType.None;
                    break;
                case StarColorMode.Speed:
                    float ownSpeed;
                    if (ownOrbit == null)
                    {
                        ownSpeed = velocity.Length();
                    }
                    else
                    {
                        ownSpeed = (ownOrbit.parent).velocity.Length();
                    }

                    // Speed maps to color in 200-wide bands: 0 to 200 black to blue, 200 to 400
                    // blue to green, 400 to 600 green to red, 600 to 800 red to white, above 800
                    // white. For example speed 300 gives t = 0.5 and Color(0, 0.5, 0.5).
                    Color newSpeedColor;
                    if (ownSpeed <= 200)
                    {
                        ownSpeed = MathHelper.Clamp(ownSpeed / 200 * 1.0f, 0, 1);
                        newSpeedColor = new Color(0, 0, ownSpeed);
                    }else if (ownSpeed > 200 && ownSpeed <= 400)
                    {
                        ownSpeed = MathHelper.Clamp((ownSpeed - 200) / 200 * 1.0f, 0, 1);
                        newSpeedColor = new Color(0, ownSpeed, 1.0f - ownSpeed);
                    }else if (ownSpeed > 400 && ownSpeed <= 600)
                    {
                        ownSpeed = MathHelper.Clamp((ownSpeed - 400) / 200 * 1.0f, 0, 1);
                        newSpeedColor = new Color(ownSpeed, 1.0f - ownSpeed, 0);
                    }else if (ownSpeed > 600 && ownSpeed <= 800)
                    {
                        ownSpeed = MathHelper.Clamp((ownSpeed - 600) / 200 * 1.0f, 0, 1);
                        newSpeedColor = new Color(1.0f, ownSpeed, ownSpeed);
                    }else{
                        newSpeedColor = Color.White;
                    }
                    // Speed colors are set absolutely, so they follow the speed with no easing.
                    starColor.AbsoluteValue = newSpeedColor;
                    glowColor.AbsoluteValue = newSpeedColor;
                    starType = StarColorType.None;
                    break;
                default:
                    break;

            }

            // The eased values advance after any new targets are set; the glow becomes the base
            // color and the star color tints the layers.
            starColor.Update(elapsed);
            glowColor.Update(elapsed);
            easedScale.Update(elapsed);
            color = glowColor.Value;

            

            

            SetColors(starColor.Value);
        }

        /// <summary>
        /// Sets a random color as the new target for both colors; RandomFast uses 0.5 transitions
        /// and returns 0.5, RandomSlow uses 3 and returns 6.
        /// </summary>
        float ColorChangeTimerFunction(float tickTime)
        {
            Color newColor = Funk.RandColor(0, 150);

            starColor.Value = newColor;
            glowColor.Value = newColor;

            if (World.StarColorMode == StarColorMode.RandomFast)
            {
                starColor.TransitionTime = 0.5f;
                glowColor.TransitionTime = 0.5f;
                return 0.5f;
            }
            else
            {
                starColor.TransitionTime = 3;
                glowColor.TransitionTime = 3;
                return 6;
            }


        }

        public override void Collision(Body other, float force)
        {
            // Inactive stars ignore collisions entirely.
            if (!isActive) return;

            // The orbit parent is captured before base.Collision and then notified with a null,
            // zero-force collision; this star then takes the force as damage.
            Body starOrbit = ownOrbit != null ? ownOrbit.parent : null;
            base.Collision(other, force);
            if (starOrbit != null) starOrbit.Collision(null, 0);

            Vector2 collisionAngleVector = Vector2.Zero;
            // Angle points from this star toward the other body, so the shield and dust respond on
            // the struck side; with no other body the angle vector stays zero.
            if (other != null) Vector2.Subtract(ref other.position, ref position, out collisionAngleVector);

            Damage(other, force, Funk.VectorToAngle(collisionAngleVector));
        }

        public override void Damage(GameObject obj, float damage, float rotation)
        {
            if (!isActive) return;

            // Neutron stars take 60 percent of incoming damage, e.g. 100 becomes 60, before
            // base.Damage and ScaleDamage see it.
            if (wasNeutron) damage *= 0.6f;
            
            base.Damage(obj, damage, rotation);

            // Taken before the mass loss below, so the ship branch can detect the hit that
            // deactivated the star.
            bool wasActive = isActive;

            float damageAmount = ScaleDamage(obj, damage);
            bool blockDamage = false;

			// An active shield may block the hit; only unblocked damage reduces mass and reruns
			// UpdateComposition, which may explode or transform the star.
			if (shield.ShieldActive) blockDamage = shield.Damage(damageAmount, rotation, this, world);
            if (!blockDamage)
            {
                mass -= damageAmount;
                UpdateComposition();
            }

            // With no source object there are no particle effects or objective checks.
            if (obj == null) return;

            if (obj.objectType == ObjectType.Ship)
            {
                Vector2 pvec = Funk.Polar(rotation, radius);
                if (!blockDamage) world.Particles.CreateDustPlume(position + pvec, pvec, Color.Lerp(glowColor.Value, Color.White, 0.5f), 20, 0.6f);

                Ship hitByShip = obj as Ship;

                // The kill counts for the player only when a live, non-nomad ship whose life body
                // the player controls delivered the hit that deactivated the star.
                if (wasActive && !isActive)
                {
                    if (hitByShip.isActive && !hitByShip.isNomad && hitByShip.life != null && world.Player.isControl(hitByShip.life.body))
                        world.WorldObjectives.BodyDestroyedByPlayerLife(this);
                }
            }
            else if (obj.objectType == ObjectType.Body)
            {

                if (!blockDamage)
                {
                    Vector2 direction = Funk.AngleToVector(rotation);
                    Vector2 dustVector = Funk.Polar(rotation, radius);
                    // Dust scales with damage capped at 60: damage 30 gives count 30, multiplier
                    // 0.5, spread 90, 65 particles and size 0.95.
                    int dustCount = (int)damageAmount;
                    if (dustCount > 60) dustCount = 60;
                    float dustMultiplier = ((float)dustCount / 60);
                    world.Particles.CreateBodyHitDust(position + dustVector, velocity * 0.8f, direction, 180 * dustMultiplier, Color.Lerp(glowColor.Value, Color.White, 0.5f), dustCount*2+5, 0.6f * dustMultiplier + 0.7f);
                }
            }
        }


        public override void Absorb(Body body)
        {
            base.Absorb(body);



            if (body.bodyType == BodyType.Planet)
            {
                // Only planets add their mass and specials; other absorbed bodies still trigger
                // UpdateComposition.
                mass += body.mass;
                specials.Add((body as Planet).specials);
            }

            UpdateComposition();


        }

        public void UpdateComposition()
        {
            // Checked in order: below 1000 the star explodes; a neutron star below 3000 explodes
            // as neutron; a non-neutron star from 3000 up to 4000 collapses into a neutron star;
            // 4000 or more becomes a black hole. Only the first and last cases return early.
            if (mass < 1000)
            {
                mass = 1000;
                world.RemoveObject(this);
                Explode();
                if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
                return;
            }
            else if (mass < 3000 && wasNeutron)
            {
                // Mass is set to 3010 and the method continues, so the trial cap, collision factor
                // and scale below still run.
                mass = 3010;
                world.RemoveObject(this);
                Explode();
                if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
            }
            else if (mass >= 3000 && mass < 4000 && !wasNeutron)
            {
                // Collapse keeps at least 3020 mass, sets off a blast with damage factor 1 and
                // double-size graphics, and snaps the eased scale to 0.001 so it grows back toward
                // the GetScale target set at the end of this method.
                if (mass < 3020) mass = 3020;
                wasNeutron = true;
                StarExplosion(1, 2);
                easedScale.AbsoluteValue = 0.001f;
                starType = StarTypeOnMass(mass);
                starColor.AbsoluteValue = StarColorOnType(starType);
                glowColor.AbsoluteValue = GlowColorOnType(starType);

                // Playing as neutron is recorded in the save when the player controls this star or
                // its orbit parent.
                if (world.Player.isControl(this) || (ownOrbit != null && world.Player.isControl(ownOrbit.parent)))
                    Main.CurrentSaveGame.playedAsNeutron = true;
            }
            else if (mass >= 4000)
            {
                Body starOrbit = (ownOrbit != null ? ownOrbit.parent : null);
                // Black hole mass is 100000 plus 1000 per dark matter special, e.g. 5 gives
                // 105000; it inherits this star's velocity and absorbs it, and control passes to
                // it if the player held the star or its parent.
                BlackHole blackHole = BlackHole.NewBlackHole(world.blackHoles, position, 100000 + specials.TypeCount(AsteroidType.DarkMatter) * 1000);

                if (world.Player.isControl(this))
                {
                    world.Player.SetControl(blackHole);
                    world.WorldObjectives.FlyingBlindBegin();
                }

                if (starOrbit != null && world.Player.isControl(starOrbit))
                {
                    world.Player.SetControl(blackHole);
                    world.WorldObjectives.TryTripObjective("o_betrayal");
                }

                blackHole.velocity = velocity;


                world.Audio.PlayBasicCue("transform_star_to_blackhole", emitter, world.Camera);
                blackHole.Absorb(this);

                return;
            }
            // Outside the full version a player-controlled star is capped at 1499, just under the
            // 1500 Yellow threshold, and the trial mission is notified.
            if (world != null && world.Player.isControl(this) && !Main.IsFullVersion)
            {
                if (mass > 1499)
                {
                    mass = 1499;
                    (world.God.Missions.GetMission("m_trialMission") as TrialMission).TriedToLevelUpStar();
                }
            }

            collisionMassFactor = ((specials.FactorLog(AsteroidType.DarkMatter, 0.02f) * 6) + 1);

            easedScale.Value = GetScale(mass);
            radius = GetRadius(easedScale.Value);
        }

        public void Explode()
        {
            // A neutron star's blast doubles the damage values but halves the graphics and the 400
            // damage radius, giving 200.
            float damageFactor = wasNeutron ? 2 : 1;
            float graphicFactor = wasNeutron ? 0.5f : 1;
            StarExplosion(damageFactor, graphicFactor);

            world.RemoveObject(this);

            // Dark matter leaves a black hole of 30000 plus 300 per special, e.g. 10 gives 33000.
            if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
            {
                float blackHoleMass = 30000 + ((float)specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 0.01f);
                BlackHole.NewBlackHole(world.blackHoles, position, blackHoleMass);
            }

        }

        private void StarExplosion(float damageFactor, float graphicFactor)
        {
            // The base color is pushed halfway to white for the smoke.
            color = Color.Lerp(color, Color.White, 0.5f);
            // Math.Max keeps the last plume argument at no less than its unscaled value when
            // graphicFactor is 0.5.
            world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(10 * graphicFactor), 0, 0, 4*Math.Max(1,graphicFactor));
            world.Particles.CreateCircularSmokePlume(position, velocity, color, (int)Math.Floor(40 * graphicFactor), 0, 1400*graphicFactor, 3 * Math.Max(1, graphicFactor));

            StatsData.IncrementInteger("s_starsDestroyed", 1);
            Absorb(this, 0, 16 * graphicFactor);


            float damageRad = 400 * graphicFactor;


            // Each object list gets its own damage and final parameter, both scaled by
            // damageFactor; asteroids get 0 for the last.
            world.Explosion<Ship>(world.allShips, this, position, damageRad, 500*damageFactor, 30*damageFactor);
            world.Explosion<Asteroid>(world.allAsteroids, this, position, damageRad, 300 * damageFactor, 0 * damageFactor);
            world.Explosion<Planet>(world.allPlanets, this, position, damageRad, 200 * damageFactor, 40 * damageFactor);
            world.Explosion<Star>(world.allStars, this, position, damageRad, 100 * damageFactor, 100 * damageFactor);

            world.Audio.PlayBasicCue("explode_star", emitter, world.Camera);
            if (world.Player.isControl(this)) Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(0.3f, 1.0f, 1.0f);
        }

        /// <summary>
        /// a static color for each star color type
        /// </summary>
        public static Color StarColorOnType(StarColorType type)
        {
            switch (type)
            {
                case StarColorType.Yellow:
                    return new Color(130, 130, 0);
                case StarColorType.Blue:
                    return new Color(255, 255, 255);
                case StarColorType.Red:
                    return new Color(220, 180, 40);
                case StarColorType.Neutron:
                    return new Color(255, 50, 255);
                case StarColorType.Dark:
                    return new Color(0, 0, 0);
                default:
                    throw new Exception("wat");
            }
        }

        public static Color GlowColorOnType(StarColorType type)
        {
            switch (type)
            {
                case StarColorType.Yellow:
                    return new Color(200, 200, 000);
                case StarColorType.Blue:
                    return new Color(000, 000, 255);
                case StarColorType.Red:
                    return new Color(255, 000, 000);
                case StarColorType.Neutron:
                    return new Color(255, 000, 255);
                case StarColorType.Dark:
                    return new Color(60, 60, 60);
                default:
                    throw new Exception("wat");
            }
        }

        /// <summary>
        /// Thresholds: below 1500 Blue, 1500 to 2000 Yellow, 2000 to 3000 Red, 3000 and above
        /// Neutron.
        /// </summary>
        public StarColorType StarTypeOnMass(float mass)
        {
            if (mass < 1500) return StarColorType.Blue;
            else if (mass >= 1500 && mass < 2000) return StarColorType.Yellow;
            else if (mass >= 2000 && mass < 3000) return StarColorType.Red;
            else return StarColorType.Neutron;
        }

        /// <summary>
        /// Scale grows with the log of mass on a flatter curve from 3000 up: 1000 gives about 0.26
        /// and 1500 about 0.35, but 3000 gives about 0.25 instead of 0.49 on the lower curve, so
        /// collapse shrinks the star.
        /// </summary>
        public float GetScale(float mass)
        {
            if (mass < 3000)
            {
                return (float)(-2.38 + ((0.42)*Math.Log(mass)))*100.0f/200.0f; 
            }
            else
            {
                return (float)(-0.7 + ((0.15) * Math.Log(mass)))*100.0f/200.0f;
            }
        }

        /// <summary>
        /// Radius is half of 200 times scale, e.g. scale 0.26 gives 26.
        /// </summary>
        public float GetRadius(float scale)
        {
            return scale * 200.0f / 2;
        }

        /// <summary>
        /// Layer i is tinted i/12 of the way from white to the color, so layer 0 stays white and
        /// layer 11 is 11/12 tinted.
        /// </summary>
        public void SetColors(Color newColor)
        {
            for (int i = 0; i < starGraphics.Length; i++)
            {
                float progress = (float)i / (float)starGraphics.Length;
                starGraphics[i].SetColor(Color.Lerp(Color.White, newColor, progress));
            }
        }

        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale) 
        {
            // The halo is the glow color moved 30 percent toward white at 85 percent opacity,
            // drawn first at twice the local scale, before the layers and shield.
            Color halo = Color.Lerp(glowColor.Value, Color.White, 0.3f) * 0.85f;

            Anim starHaloAnim = spritesheet.GetAnim((int)TextureType.StarHalo);
            spriteBatch.Draw(spritesheet.Texture, localPosition, starHaloAnim.GetRectangle(),  halo, 0, starHaloAnim.GetOrigin() , localScale*2, SpriteEffects.None, 1);

            for (int i = 0; i < starGraphics.Length; i++)
            {
                starGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
            }

            shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
        }

        /// <summary>
        /// An empty pool requires at least one star in container.objects, since the ten new stars
        /// are built with its world.
        /// </summary>
        public static Star NewStar(PooledDepthContainer<Star> container, Vector2 position, float mass)
        {
            if (container.IsPoolEmpty())
            {
                World w = container.objects[0].world;
                for (int i = 0; i < 10; i++) container.AddToPool(new Star(w, w.Graphics, container));
            }

            Star obj = container.GetNewObject();

            // Activate sets position and mass, derives color and scale, and registers the star in
            // allStars.
            obj.Activate(position, mass);
            return obj;
        }

        
    }
}
