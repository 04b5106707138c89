/*
 * Runs a pooled planet body that grows by absorbing asteroids, loses mass to hits, and explodes
 * below 20 mass or turns into a star at 180 or more. NewPlanet takes an instance from its
 * PooledDepthContainer and calls an Activate overload, which sets mass, colours and three layered
 * graphics, derives scale and radius, and registers the planet in world.allPlanets. Remove undoes
 * that registration and hands the object back to the pool. Every mass change passes through
 * UpdateComposition, which sets the eased target scale, radius, collision factor and life state.
 * The orbit callbacks and Update share previousParent and stolenTime to decide whether a planet
 * was stolen from one parent by another.
 */
using System;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace Solar2
{
	public class Planet : Body
	{
		/// <summary>
		/// Pool this planet came from; Remove returns the object here, so it may be reissued
		/// afterwards.
		/// </summary>
		public Power.PooledDepthContainer<Planet> container;
		/// <summary>
		/// Holds the non-normal asteroid types the planet has gained; the dark matter count raises
		/// collisionMassFactor and decides whether an explosion leaves a black hole.
		/// </summary>
		public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();
		public Life life;
		/// <summary>
		/// Target scale set by UpdateComposition; Update copies its Value into scale each frame, so
		/// size changes ease in instead of jumping.
		/// </summary>
		public Power.DynamicEasedFloat easedScale = new Power.DynamicEasedFloat(30f);
		/// <summary>
		/// Three layers drawn in index order: base, overlay and texture. Update recolours them from
		/// baseColor0..2 on every frame.
		/// </summary>
		public DynamicGraphic[] dynamicGraphics;
		public Microsoft.Xna.Framework.Color primaryColor = Color.White;
		public Microsoft.Xna.Framework.Color secondaryColor = Color.White;
		/// <summary>
		/// Stay -1 until SetPlanetGraphics runs; GetPlanetGraphics hands these back so the same
		/// look can be rebuilt with the full NewPlanet overload.
		/// </summary>
		public int overlayIdentifier = -1;
		public int textureIdentifier = -1;
		public float textureRotation = 0;
		/// <summary>
		/// Set by OrbitInitiated and cleared by Deactivate when the planet goes back to the pool.
		/// </summary>
		public bool HasBeenStolen
		{
			get
			{
				return hasBeenStolen;
			}
		}

		private bool hasBeenStolen = false;
		private Body previousParent = null;
		/// <summary>
		/// Advances in Update only while previousParent is non-null, and is reset whenever an orbit
		/// ends.
		/// </summary>
		private float stolenTime = 0;
		public Color baseColor0 = Color.White;
		public Color baseColor1 = Color.White;
		public Color baseColor2 = Color.White;

		/// <summary>
		/// Layer 0 gets fixed anim 22. Layers 1 and 2 start at anim -1, which CreateAbsorbParticle
		/// treats as having no sprite. Layer 2 is drawn at 60% alpha.
		/// </summary>
		public Planet(World world, GraphicsDepthManager graphics, PooledDepthContainer<Planet> container) : base(world, graphics)
		{
			this.container = container;
			this.bodyType = BodyType.Planet;
			life = new Life(world, this);
			this.scale = 0.25f;
			this.radius = 25f;
			this.mass = 10f;
			this.dynamicGraphics = new DynamicGraphic[3];
			this.dynamicGraphics[0] = new DynamicGraphic(22, 0, Color.Black);
			this.dynamicGraphics[1] = new DynamicGraphic(-1, Power.Funk.pi * 1f / 8f, Color.White);
			this.dynamicGraphics[2] = new DynamicGraphic(-1, 0, Color.Pink);
			this.dynamicGraphics[2].SetAlpha(0.6f);
			this.shield = new Shield();
		}

		/// <summary>
		/// Maps overlay ids 0..5 onto anims 24..29; any other id throws.
		/// </summary>
		int GetOverlayAnim(int overlayIdentifier)
		{
			switch (overlayIdentifier)
			{
				case 0: return 24;
				case 1: return 25;
				case 2: return 26;
				case 3: return 27;
				case 4: return 28;
				case 5: return 29;
				default: throw new Exception("overlayIdentifier out of range: " + overlayIdentifier.ToString());
			}
		}

		/// <summary>
		/// Id 0 gives -1, meaning no texture sprite. Ids 1..9 give 30 and then 35..42, and ids
		/// 10..13 give 31..34. Anything else throws.
		/// </summary>
		int GetTextureAnim(int textureIdentifier)
		{
			switch (textureIdentifier)
			{
				case 0: return -1;
				case 1: return 30;
				case 2: return 35;
				case 3: return 36;
				case 4: return 37;
				case 5: return 38;
				case 6: return 39;
				case 7: return 40;
				case 8: return 41;
				case 9: return 42;
				case 10: return 31;
				case 11: return 32;
				case 12: return 33;
				case 13: return 34;
				default: throw new Exception("textureIdentifier out of range: " + textureIdentifier.ToString());
			}
		}

		/// <summary>
		/// The fields are stored before the lookups run, so an out-of-range id throws after the
		/// fields already hold it.
		/// </summary>
		void SetPlanetGraphics(int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			this.overlayIdentifier = overlayIdentifier;
			this.textureIdentifier = textureIdentifier;
			this.textureRotation = textureRotation;
			this.dynamicGraphics[1].SetAnim(GetOverlayAnim(overlayIdentifier));
			this.dynamicGraphics[2].SetAnim(GetTextureAnim(textureIdentifier));
			this.dynamicGraphics[2].SetRotation(textureRotation);
		}

		public void GetPlanetGraphics(out int overlayIdentifier, out int textureIdentifier, out float textureRotation)
		{
			overlayIdentifier = this.overlayIdentifier;
			textureIdentifier = this.textureIdentifier;
			textureRotation = this.textureRotation;
		}


		/// <summary>
		/// Activation with a given look, used by the NewPlanet overload that restores stored
		/// colours and graphics ids.
		/// </summary>
		void Activate(Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			this.mass = mass;
			SetBaseColors(color1, color2);
			SetPlanetGraphics(overlayIdentifier, textureIdentifier, textureRotation);
			Activate(position);
		}

		/// <summary>
		/// Random look. The loop rerolls while the texture is 0 and the overlay is 0 or 5. The
		/// check works because SetPlanetGraphics has already written the new ids to the fields it
		/// reads.
		/// </summary>
		void Activate(Vector2 position, float mass)
		{
			this.mass = mass;
			SetBaseColors(Power.Funk.RandColor(50), Power.Funk.RandColor(50));
			bool nextAttempt;
			do
			{
				SetPlanetGraphics(Power.Funk.RandInt(0, 6), Power.Funk.RandInt(0, 14), Power.Funk.RandAngle());
				nextAttempt = textureIdentifier == 0 && (overlayIdentifier == 0 || overlayIdentifier == 5);
			} while (nextAttempt);
			Activate(position);
		}

		/// <summary>
		/// Mass must be set before this runs. UpdateComposition may explode the planet (mass under
		/// 20) or replace it with a star (180 or more). Otherwise scale is set directly afterwards,
		/// and easedScale.AbsoluteValue is set with it, so a reused planet starts at full size
		/// instead of easing from its last size. Example: mass 100 gives scale 0.2228 and radius
		/// 22.28.
		/// </summary>
		void Activate(Vector2 position)
		{
			base.Activate();
			this.position = position;
			UpdateComposition();
			this.shield.SetShield(0);
			this.specials.Clear();
			this.scale = GetScale(mass);
			this.radius = GetRadius(scale);
			this.easedScale.AbsoluteValue = this.scale;
			if (world != null) world.allPlanets.Add(this);
		}

		/// <summary>
		/// baseColor0 is the midpoint of both colours, then darkened halfway to black. For primary
		/// (200,0,0) and secondary (0,0,200) the midpoint is (100,0,100) and the result is
		/// (50,0,50). baseColor2 is the primary moved 60% toward black, giving (80,0,0).
		/// </summary>
		void SetBaseColors(Color primaryColor, Color secondaryColor)
		{
			this.primaryColor = primaryColor;
			this.secondaryColor = secondaryColor;
			this.baseColor0 = Color.Lerp(primaryColor, secondaryColor, 0.5f);
			this.baseColor0 = Color.Lerp(this.baseColor0, Color.Black, 0.5f);
			this.baseColor1 = primaryColor;
			this.baseColor2 = Color.Lerp(primaryColor, Color.Black, 0.6f);
			this.color = this.baseColor1;
		}

		/// <summary>
		/// Recomputes the composition so collisionMassFactor and life reflect the new specials.
		/// </summary>
		public void AddSpecials(int darkMatterCount, int alienArtifactCount)
		{
			for (int n = 0; n < darkMatterCount; n++) specials.Add(AsteroidType.DarkMatter);
			for (int n = 0; n < alienArtifactCount; n++) specials.Add(AsteroidType.AlienArtifact);
			UpdateComposition();
		}

		/// <summary>
		/// Clears life and the stolen-tracking state so a pooled planet starts fresh on its next
		/// activation.
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();
			if (life.isLife) life.LifeEnd();
			previousParent = null;
			hasBeenStolen = false;
			stolenTime = 0;
		}

		public override void Remove()
		{
			base.Remove();
			if (world != null) world.allPlanets.Remove(this);
			container.ReturnObject(this);
		}

		/// <summary>
		/// Starts the steal window: stolenTime counts from zero while previousParent stays set.
		/// </summary>
		public void OrbitTerminated(Body oldParent)
		{
			previousParent = oldParent;
			stolenTime = 0;
		}

		/// <summary>
		/// Counts as stolen only when the new parent differs from the last one and the orbit begins
		/// within 30 units of elapsed time. Rejoining the same parent, or a first orbit, clears the
		/// flag. previousParent is not cleared here.
		/// </summary>
		public void OrbitInitiated(Body newParent)
		{
			if (previousParent != null && previousParent != newParent && stolenTime < 30)
			{
				hasBeenStolen = true;
			}
			else
			{
				hasBeenStolen = false;
			}
		}

		/// <summary>
		/// A free planet is removed once it has no orbit, is not a mission object, is outside the
		/// camera view plus a 2000 margin, and is not player-controlled.
		/// </summary>
		public override void Update(float elapsed)
		{
			Update(elapsed, world.Particles.BodyExtraParticles);
			if (previousParent != null) stolenTime += elapsed;
			if (ownOrbit == null && missionObject == false && world.Camera.OnScreen(position, 2000) == false)
			{
				if (!world.Player.isControl(this))
				{
					world.RemoveObject(this);
				}
			}
		}

		/// <summary>
		/// Scale and radius come from the eased value before easedScale advances, so the newest
		/// step shows on the next frame. An active shield widens the radius by 1.5 for this frame
		/// only. Life gets true when mass is at least 80.
		/// </summary>
		public override void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
		{
			base.Update(elapsed);
			life.Update(elapsed, mass >= 80);
			life.UpdateTurrets(elapsed);
			shield.Update(elapsed, this, world);
			this.scale = easedScale.Value;
			this.radius = GetRadius(scale);
			// ===
			specials.UpdateSpecialOnBody(elapsed, particleSystem, this);
			// ===
			if (shield.HasShield) radius *= 1.5f;
			easedScale.Update(elapsed);
			// ===
			dynamicGraphics[0].SetColor(baseColor0);
			dynamicGraphics[1].SetColor(baseColor1);
			dynamicGraphics[2].SetColor(baseColor2);
			this.color = primaryColor;
		}

		/// <summary>
		/// Only asteroids add mass. A non-normal asteroid type is also added to specials. Every
		/// absorb re-runs UpdateComposition.
		/// </summary>
		public override void Absorb(Body body)
		{
			base.Absorb(body);
			if (body.bodyType == BodyType.Asteroid)
			{
				mass += body.mass;
				Asteroid ast = body as Asteroid;
				if (ast.asteroidType != AsteroidType.Normal) specials.Add(ast.asteroidType);
			}
			UpdateComposition();
		}

		/// <summary>
		/// The damage angle points from this planet toward the other body.
		/// </summary>
		public override void Collision(Body other, float force)
		{
			if (isActive == false) return;
			if (world.Player.Control == this) world.WorldObjectives.PlayerPlanetCollision(other);
			base.Collision(other, force);
			Vector2 posToOther;
			Vector2.Subtract(ref other.position, ref this.position, out posToOther);
			Damage(other, force, Power.Funk.VectorToAngle(posToOther));
		}

		/// <summary>
		/// The shield takes the hit first; mass falls only when shield.Damage returns false.
		/// wasActive is captured before the hit, so a kill is credited to the player's life only
		/// when this hit turned isActive from true to false.
		/// </summary>
		public override void Damage(GameObject obj, float damage, float rotation)
		{
			if (isActive == false) return;
			base.Damage(obj, damage, rotation);
			float scaledDamage = ScaleDamage(obj, damage);
			bool hasLife = life.isLife;
			bool wasActive = isActive;
			bool noShield = shield.Damage(scaledDamage, rotation, this, world) == false;
			if (noShield)
			{
				if (life.isLife) life.MinorDamage(scaledDamage, rotation);
				mass -= scaledDamage;
				UpdateComposition();
			}

			if (life.isLife) life.OwnPlanetHitEvent(obj, scaledDamage);
			if (obj == null) return;
			if (obj.objectType == ObjectType.Ship)
			{
				Vector2 relativeHitPos = Power.Funk.Polar(rotation, radius);
				if (noShield)
				{
					world.Particles.CreateDustPlume(position + relativeHitPos, relativeHitPos, color, 20, 0.6f);
				}
				Ship ship = obj as Ship;
				if (wasActive && isActive == false)
				{
					if (ship.isActive && !ship.isNomad && ship.life != null && world.Player.isControl(ship.life.body)) world.WorldObjectives.BodyDestroyedByPlayerLife(this);
				}
			}
			else if (obj.objectType == ObjectType.Body)
			{
				if (noShield)
				{
					// ===
					Vector2 collisionDirection = Power.Funk.AngleToVector(rotation);
					// Damage is clamped to 30 for effects, so the particle count stays at or below
					// 160. Example: damage 12.7 gives 12, so 124 particles of size 12.
					int iScaledDamage = (int)scaledDamage;
					if (iScaledDamage > 30) iScaledDamage = 30;
					world.Particles.CreateBodyHitSmoke(position + collisionDirection * radius, velocity, collisionDirection, iScaledDamage * 2 + 100, this.color, iScaledDamage, 0.4f);
					world.Particles.CreateBodyHitFragments(position + collisionDirection * radius, velocity, collisionDirection, iScaledDamage * 2 + 100, this.color, iScaledDamage, 0.5f);
				}
			}
		}

		/// <summary>
		/// Below 20 mass, mass is pinned at 20 and the planet is removed and exploded. At 180 or
		/// more it becomes a star that keeps its position, velocity and specials, and the planet's
		/// moons are released. Otherwise it refreshes the collision factor, life, target scale and
		/// radius.
		/// </summary>
		public void UpdateComposition()
		{
			if (mass < 20)
			{
				mass = 20;
				world.RemoveObject(this);
				Explode();
				if (world.Player.isControl(this)) world.Player.PlayerDestroyed();
			}
			else if (mass >= 180)
			{
				for (int n = moonOrbits.Count - 1; n >= 0; n--) moonOrbits[n].Terminate();
				world.Particles.CreateCircularSmokePlume(position, velocity * 2.0f, Color.Blue, 80, 0, 100, 2f);

				world.Audio.PlayBasicCue("transform_planet_to_star", emitter, world.Camera);
				Star star = Star.NewStar(world.stars, position, 1201);
				star.velocity = velocity;
				star.AddSpecials(specials.TypeCount(AsteroidType.DarkMatter), specials.TypeCount(AsteroidType.AlienArtifact));

				bool success = true;
				// In the trial version, a planet orbiting a player-controlled parent still becomes
				// a star, but no multistar forms and the trial mission is notified.
				if (ownOrbit != null && world.Player.isControl(ownOrbit.parent) && !Main.IsFullVersion)
				{
					success = false;
					(world.God.Missions.GetMission("m_trialMission") as TrialMission).TriedToLevelUpStar();
				}
				if (ownOrbit != null)
				{
					// A star orbiting a multistar joins that multistar. Otherwise a new multistar
					// at the midpoint takes both the star and the old parent, and takes over the
					// parent's moons at their current angle and speed.
					if (ownOrbit.parent.bodyType == BodyType.MultiStar)
					{
						Body multi = ownOrbit.parent;
						Vector2 direction = Vector2.Subtract(star.position, multi.position);
						world.Orbits.InitiateOrbit(multi, star, -40f, Power.Funk.VectorToAngle(direction));
					}
					else if (success)
					{
						Body parent = ownOrbit.parent;
						Vector2 center = Vector2.Lerp(parent.position, star.position, 0.5f);
						MultiStar ms = MultiStar.NewMultiStar(world.multiStars, center);
						Vector2 direction = Vector2.Subtract(star.position, center);
						Vector2 direction2 = Vector2.Subtract(parent.position, center);
						world.Orbits.InitiateOrbit(ms, star, -40f, Power.Funk.VectorToAngle(direction));
						world.Orbits.InitiateOrbit(ms, parent, -40f, Power.Funk.VectorToAngle(direction2));

						// This loop ends only once Terminate has taken each orbit out of
						// parent.moonOrbits.
						while (parent.moonOrbits.Count > 0)
						{
							var orbit = parent.moonOrbits[0];
							var currentAngle = orbit.CurrentAngle;
							var perpSpeed = orbit.PerpSpeed;
							var body = orbit.moon;
							orbit.Terminate();
							world.Orbits.InitiateOrbit(ms, body, perpSpeed, currentAngle);
						}
						if (world.Player.isControl(parent))
							world.Player.SetControl(ms);
						ms.velocity = parent.velocity;
					}
				}
				else
				{
					if (world.Player.isControl(this)) world.Player.SetControl(star);
				}

				world.RemoveObject(this);
			}
			else
			{
				// Example: a FactorLog result of 0.5 gives a factor of 2.5; with no dark matter
				// the factor is presumably 1.
				this.collisionMassFactor = specials.FactorLog(AsteroidType.DarkMatter, 0.2f) * 3f + 1;
				life.UpdateSpecial(specials);
				this.easedScale.Value = GetScale(mass);
				this.radius = GetRadius(easedScale.Value);
				if (world != null && world.Player.isControl(this)) world.WorldObjectives.PlayerPlanetCompositionChanged();
			}
		}

		public void Explode()
		{
			world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 40, 0, 0, 0.7f);
			world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 20, 0, 250, 0.7f);
			world.Particles.CreateCircularFragments(position, velocity * 0.4f, color, radius, 0.7f);
			world.Particles.CreateCircularDust(position, velocity * 0.1f, color, 90, 0, 50f, 0.7f);
			StatsData.IncrementInteger("s_planetsDestroyed", 1);
			CreateAbsorbParticle(position, velocity, 0.2f, 2f);
			for (int n = 0, nn = Power.Funk.RandInt(3, 6); n < nn; n++)
			{
				Vector2 randVel = velocity + Power.Funk.RandVector(600f);
				world.Particles.CreateCircularFragments(position, randVel * 0.3f, color, 10f, 0.6f);
			}
			world.Audio.PlayBasicCue("explode_planet", emitter, world.Camera);
			if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
			{
				// Black hole scale is 30000 plus 300 per dark matter. Example: 5 dark matter gives
				// 31500.
				float scale = 30000f + (int)specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 0.01f;
				BlackHole.NewBlackHole(world.blackHoles, position, scale);
			}
			if (world.Player.isControl(this)) Power.Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(0.2f, 1f, 1f);
		}

		/// <summary>
		/// Emits one particle per layer that has a sprite, growing from scale to scale times
		/// scaleFactor over the given time.
		/// </summary>
		public void CreateAbsorbParticle(Vector2 pos, Vector2 vel, float time, float scaleFactor)
		{
			SpriteSheet ss = world.Graphics.GetSheetOnName("gameplay");
			for (int i = 0; i < this.dynamicGraphics.Length; i++)
			{
				DynamicGraphic dg = this.dynamicGraphics[i];
				if (dg.GetAnimIndex() == -1) continue;
				world.Particles.AbsorbParticles.NewSimpleParticle(ss.GetAnim(dg.GetAnimIndex()), null, pos, vel, dg.rotation, time, dg.color, 1f, 0f, this.scale, this.scale * scaleFactor, SpriteEffects.None);
			}
		}

		/// <summary>
		/// Logarithmic growth: mass 20 gives 0.1705 and mass 180 gives 0.2419, so a planet's scale
		/// stays within roughly that range.
		/// </summary>
		public float GetScale(float mass)
		{
			return (float)(0.07308 + 0.0325 * Math.Log(mass));
		}

		public float GetRadius(float scale)
		{
			// Equals scale times 100. Example: scale 0.1705 gives radius 17.05.
			return scale * 200f / 2f;
		}

		/// <summary>
		/// Skipped when more than 100 outside the camera view. Draw order is the aqua glow at 1.6
		/// times, turrets, the three layers, life at 1.1 times, then the shield on top.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			if (world != null && world.Camera.OnScreen(position, 100) == false) return;
			Anim anim = spritesheet.GetAnim(44);
			spriteBatch.Draw(spritesheet.Texture, localPosition, anim.GetRectangle(), Color.Aqua * 0.4f, 0, anim.GetOrigin(), localScale * 1.6f, SpriteEffects.None, 1f);
			life.DrawTurrets(spriteBatch, spritesheet, localPosition, localScale);
			for (int n = 0; n < dynamicGraphics.Length; n++)
				dynamicGraphics[n].Draw(spriteBatch, spritesheet, localPosition, localScale);
			life.Draw(spriteBatch, spritesheet, localPosition, localScale * 1.1f);
			shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
		}

		/// <summary>
		/// When the pool is empty it adds ten new planets, taking the world from
		/// container.objects[0], so the container must already hold at least one object.
		/// </summary>
		public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass)
		{
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int n = 0; n < 10; n++)
					container.AddToPool(new Planet(world, world.Graphics, container));
			}
			Planet planet = container.GetNewObject();
			planet.Activate(position, mass);
			return planet;
		}

		/// <summary>
		/// Same pooling as above, but activates with the stored colours and graphics ids instead of
		/// random ones.
		/// </summary>
		public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int n = 0; n < 10; n++)
					container.AddToPool(new Planet(world, world.Graphics, container));
			}
			Planet planet = container.GetNewObject();
			planet.Activate(position, mass, color1, color2, overlayIdentifier, textureIdentifier, textureRotation);
			return planet;
		}
	}
}
