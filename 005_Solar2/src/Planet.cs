/*
 * Pooled planet bodies whose mass drives their size, damage response and life cycle. NewPlanet
 * takes a planet from its container and activates it with random or given colors and sprite
 * layers, and activation adds it to world.allPlanets; Remove reverses both steps. Absorbing
 * asteroids adds mass, and unshielded damage removes it; each change runs UpdateComposition. That
 * method explodes the planet below 20 mass, turns it into a star at 180 or more, and otherwise
 * retargets the eased scale. OrbitTerminated, Update and OrbitInitiated share previousParent and
 * stolenTime to flag a planet that changed parent within 30 time units.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;
using SpriteSheetRuntime;
#endregion

namespace Solar2
{
	
	public class Planet:Body
	{
		public SpecialAsteroidContainer specials = new SpecialAsteroidContainer();
		/// <summary>
		/// The pool Remove hands this planet back to; NewPlanet reads objects[0] of it when the
		/// pool is empty, so it must already hold a planet then.
		/// </summary>
		public PooledDepthContainer<Planet> container = null;
		/// <summary>
		/// UpdateComposition sets the target, Update copies Value into scale each frame, and
		/// Activate sets AbsoluteValue so a reused planet starts at its new size.
		/// </summary>
		public DynamicEasedFloat easedScale = new DynamicEasedFloat(30);
	
		public DynamicGraphic[] dynamicGraphics;
		public Life life;
		public bool HasBeenStolen
		{
			get { return hasBeenStolen; }
		}
		private bool hasBeenStolen = false;
		private Body previousParent = null;
		/// <summary>
		/// Grows in Update only while previousParent is set, and OrbitTerminated resets it to zero.
		/// </summary>
		private float stolenTime = 0f;
		
		public float textureRotation = 0f;
		public Color primaryColor = Color.White, secondaryColor = Color.White;
		/// <summary>
		/// Stay -1 until SetPlanetGraphics runs; GetPlanetGraphics returns them so a planet's look
		/// can be recreated through the explicit NewPlanet.
		/// </summary>
		public int overlayIdentifier = -1, textureIdentifier = -1;
		
		/// <summary>
		/// Derived in SetBaseColors and pushed into the three sprite layers on every Update.
		/// </summary>
		public Color baseColor0 = Color.White, baseColor1 = Color.White, baseColor2 = Color.White;
		
		public Planet(World world, Power.GraphicsManager graphics, Power.PooledDepthContainer<Planet> container)
			:base(world, graphics)
		{
			this.container = container;
			bodyType = BodyType.Planet;
			life = new Life(world, this);
			scale = 0.25f;
			radius = 25;
			this.mass = 10f;
			
			// Draw and CreateAbsorbParticle use the layers in index order: a fixed base sprite,
			// the overlay chosen by overlayIdentifier, and the rotated texture chosen by
			// textureIdentifier.
			dynamicGraphics = new DynamicGraphic[3];
			dynamicGraphics[0] = new DynamicGraphic(22, 0, Color.Black);
			dynamicGraphics[1] = new DynamicGraphic(-1, (float)(Math.PI/2/4), Color.White);
			dynamicGraphics[2] = new DynamicGraphic(-1, 0, Color.Pink);
			dynamicGraphics[2].SetAlpha(0.6f);
			
			shield = new Shield();
		}
		
		/// <summary>
		/// Accepts 0 to 5, the same range the random Activate draws with Next(0, 6), and throws for
		/// any other value.
		/// </summary>
		private int GetOverlayAnim(int overlayIdentifier)
		{
			switch (overlayIdentifier)
			{
				case 0: return 24;
				case 1: return 25;
				case 2: return 26;
				case 3: return 27;
				case 4: return 28;
				case 5: return 29;
				default: throw new Exception("overlayIdentifier out of range: " + overlayIdentifier);
			}
		}
		/// <summary>
		/// Identifier 0 gives anim -1, which CreateAbsorbParticle skips; the random range Next(0,
		/// 14) covers 0 to 13 exactly.
		/// </summary>
		private int GetTextureAnim(int textureIdentifier)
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
				default: throw new Exception("textureIdentifier out of range: " + textureIdentifier);
			}
		}
		
		private void SetPlanetGraphics(int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			this.overlayIdentifier = overlayIdentifier;
			this.textureIdentifier = textureIdentifier;
			this.textureRotation = textureRotation;
			dynamicGraphics[1].SetAnim(GetOverlayAnim(overlayIdentifier));
			dynamicGraphics[2].SetAnim(GetTextureAnim(textureIdentifier));
			dynamicGraphics[2].SetRotation(textureRotation);
		}
		
		public void GetPlanetGraphics(out int overlayIdentifier, out int textureIdentifier, out float textureRotation)
		{
			overlayIdentifier = this.overlayIdentifier;
			textureIdentifier = this.textureIdentifier;
			textureRotation = this.textureRotation;
		}
		
		private void Activate(Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			this.mass = mass;
			SetBaseColors(color1, color2);
			SetPlanetGraphics(overlayIdentifier, textureIdentifier, textureRotation);
			Activate(position);
		}
		
		private void Activate(Vector2 position, float mass)
		{
			this.mass = mass;
			SetBaseColors(Funk.RandColor(50), Funk.RandColor(50));
			// Rerolls all three values together, so texture 0 with overlay 5 is drawn again, while
			// texture 0 with overlay 2 is kept.
			do {
				SetPlanetGraphics(Funk.R.Next(0, 6), Funk.R.Next(0, 14), Funk.RandAngle());
			} while (textureIdentifier == 0 && (overlayIdentifier == 0 || overlayIdentifier == 5)); // Don't allow a blank texture if there is a dark planet overlay
			
			Activate(position);
		}
		
		private void Activate(Vector2 position)
		{
			// base.Activate runs first so the position and mass set next are not overwritten by
			// the base reset.
			base.Activate();
			
			this.position = position;
			// Runs with the new mass, so a mass below 20 or at 180 or more is handled here before
			// scale is set.
			UpdateComposition();
			
			shield.SetShield(0);
			
			specials.Clear();
			// Mass 100 gives 0.07308 + 0.0325 * ln 100 ≈ 0.223, and a radius of about 22.3.
			scale = GetScale(mass);
			radius = GetRadius(scale);
			easedScale.AbsoluteValue = scale;
			
			if (world != null)
				world.allPlanets.Add(this);
		}
		
		private void SetBaseColors(Color primaryColor, Color secondaryColor)
		{
			this.primaryColor = primaryColor;
			this.secondaryColor = secondaryColor;
			// With primary (200,100,0) and secondary (0,100,200), the midpoint is (100,100,100),
			// darkened to (50,50,50); baseColor2 becomes (80,40,0).
			baseColor0 = Color.Lerp(primaryColor, secondaryColor, 0.5f);
			baseColor0 = Color.Lerp(baseColor0, Color.Black, 0.5f);
			baseColor1 = primaryColor;
			baseColor2 = Color.Lerp(primaryColor, Color.Black, 0.6f);
			
			color = baseColor1;
		}
		
		public void AddSpecials(int darkMatterCount, int alienArtifactCount)
		{
			for (int i = 0; i < darkMatterCount; i++)
				specials.Add(AsteroidType.DarkMatter);
			for (int i = 0; i < alienArtifactCount; i++)
				specials.Add(AsteroidType.AlienArtifact);
			
			// Reruns the composition so the dark matter collision factor and life state reflect
			// the new specials at once.
			UpdateComposition();
		}
		
		/// <summary>
		/// Clears the steal state so a planet reused from the pool does not inherit it.
		/// </summary>
		public override void Deactivate()
		{
			base.Deactivate();
			if (life.isLife)
				life.LifeEnd();
			previousParent = null;
			hasBeenStolen = false;
			stolenTime = 0f;
		}
		
		/// <summary>
		/// After ReturnObject the instance can be handed out again by NewPlanet, so no reference to
		/// it should be kept.
		/// </summary>
		public override void Remove()
		{
			base.Remove();
			if (world != null)
				world.allPlanets.Remove(this);
			container.ReturnObject(this);
		}

		public void OrbitTerminated(Body oldParent)
		{			 
			previousParent = oldParent;
			stolenTime = 0f;
		}
		/// <summary>
		/// Stolen only when the old parent exists, differs from the new one, and was left less than
		/// 30 units ago: leaving A and joining B after 12 sets the flag, while rejoining A clears
		/// it.
		/// </summary>
		public void OrbitInitiated(Body newParent)
		{
			if (previousParent != null && previousParent != newParent && stolenTime < 30)
				hasBeenStolen = true;
			else
				hasBeenStolen = false;
		}
		
		public override void Update(float elapsed)
		{
			Update(elapsed, world.Particles.BodyExtraParticles);
			
			if (previousParent != null)
				stolenTime += elapsed;
			
			// despawn if far away from viewport
			if (ownOrbit == null && !missionObject && !world.Camera.OnScreen(position, 2000f) && !world.Player.isControl(this))
				world.RemoveObject(this);
		}
		
		public override void Update(float elapsed, ParticleCPUSystem particleSystem)
		{
			base.Update(elapsed);
			// The flag tells life whether mass has reached 80.
			life.Update(elapsed, mass >= 80);
			life.UpdateTurrets(elapsed);
			shield.Update(elapsed, this, world);
			// Scale is read before easedScale.Update, so it trails the eased value by one step;
			// the radius then gains 1.5 times while a shield is up.
			scale = easedScale.Value;
			radius = GetRadius(scale);
			
			specials.UpdateSpecialOnBody(elapsed, particleSystem, this);
			
			if (shield.HasShield)
				this.radius *= 1.5f;
			
			easedScale.Update(elapsed);
			
			dynamicGraphics[0].SetColor(baseColor0);
			dynamicGraphics[1].SetColor(baseColor1);
			dynamicGraphics[2].SetColor(baseColor2);
			color = primaryColor;
		}
		
		public override void Absorb(Body body)
		{
			base.Absorb(body);
			// Only asteroids add mass, and only non-Normal asteroid types are stored as specials;
			// the composition is rechecked for any absorbed body.
			if (body.bodyType == BodyType.Asteroid)
			{
				mass += body.mass;
				Asteroid a = body as Asteroid;
				if (a.asteroidType != AsteroidType.Normal)
					specials.Add(a.asteroidType);
			}
			UpdateComposition();
		}
		
		public override void Collision(Body other, float force)
		{
			if (!isActive)
				return;
			
			if (world.Player.Control == this)
				world.WorldObjectives.PlayerPlanetCollision(other);
			
			base.Collision(other, force);
			
			
			Vector2 dPos;
			// The hit angle points from this planet toward the other body, so damage effects
			// appear on the facing side.
			Vector2.Subtract(ref other.position, ref position, out dPos);
			Damage(other, force, Funk.VectorToAngle(dPos));
		}
		
		public override void Damage(GameObject obj, float damage, float rotation)
		{
			if (!isActive)
				return;
			
			base.Damage(obj, damage, rotation);
			float dmg = ScaleDamage(obj, damage);
			
			bool wasLife = life.isLife;
			// Compared with isActive after the damage to find whether this hit deactivated the
			// planet, for the player-life objective.
			bool wasActive = isActive;
			
			// When the shield reports a hit, mass is left unchanged and no dust or smoke is
			// spawned.
			bool hit = shield.Damage(dmg, rotation, this, world);
			
			if (!hit)
			{
				if (life.isLife)
					life.MinorDamage(dmg, rotation);
				
				mass -= dmg;
				UpdateComposition();
			}
			
			if (life.isLife)
				life.OwnPlanetHitEvent(obj, dmg);
			
			if (obj == null)
				return;
			
			if (obj.objectType == ObjectType.Ship)
			{
				Vector2 direction = Funk.Polar(rotation, radius);
				if (!hit)
					world.Particles.CreateDustPlume(position + direction, direction, color, 20, 0.6f);
				
				Ship s = obj as Ship;
				if (wasActive && !isActive && s.isActive && !s.isNomad && s.life != null && world.Player.isControl(s.life.body))
					world.WorldObjectives.BodyDestroyedByPlayerLife(this);
			}
			else if (obj.objectType == ObjectType.Planet && !hit)
			{
				Vector2 direction = Funk.AngleToVector(rotation);
				int particleCount = (int)dmg;
				// The count is capped at 30, so damage 45 gives 30 particles and 2 * 30 + 100 =
				// 160 for the other count argument.
				if (particleCount > 30)
					particleCount = 30;
				world.Particles.CreateBodyHitSmoke(position + direction * radius, velocity, direction, particleCount * 2 + 100, color, particleCount, 0.4f);
				world.Particles.CreateBodyHitFragments(position + direction * radius, velocity, direction, particleCount * 2 + 100, color, particleCount, 0.5f);
			}
		}
		
		public void UpdateComposition()
		{
			// Mass is raised to 20 before removal so the planet does not keep a smaller value
			// while it explodes.
			if (mass < 20)
			{
				mass = 20;
				world.RemoveObject(this);
				Explode();
				if (world.Player.isControl(this))
					world.Player.PlayerDestroyed();
				return;
			}
			else if (mass >= 180)
			{
				// Walks backwards so indices stay valid if Terminate shrinks moonOrbits.
				for (int i = moonOrbits.Count - 1; i >= 0; i--)
					moonOrbits[i].Terminate();
				world.Particles.CreateCircularSmokePlume(position, velocity * 2, Color.Blue, 80, 0f, 100, 2f);
				world.AudioXACT.PlayBasicCue("transform_planet_to_star", emitter, world.Camera);
				
				Star s = Star.NewStar(world.stars, position, 1201);
				s.velocity = velocity;
				s.AddSpecials(specials.TypeCount(AsteroidType.DarkMatter), specials.TypeCount(AsteroidType.AlienArtifact));
				
				
				bool makeMultiStar = true;
				// In the trial version, growing a star that orbits the player's body only notifies
				// the trial mission and skips building a multi star.
				if (ownOrbit != null && world.Player.isControl(ownOrbit.parent) && !Main.IsFullVersion)
				{
					makeMultiStar = false;
					(world.God.Missions.GetMission("m_trialMission") as TrialMission).TriedToLevelUpStar();
				}	
				
				if (ownOrbit != null)
				{	
					// If the parent is already a multi star, the new star joins it at its current
					// angle around that star.
					if (ownOrbit.parent.bodyType == BodyType.MultiStar)
					{
						Body mstar = ownOrbit.parent;
						Vector2 pos = Vector2.Subtract(s.position, mstar.position);
						world.Orbits.InitiateOrbit(mstar, s, -40, Funk.VectorToAngle(pos));
					}
					else if (makeMultiStar)
					{	
						
						Body planet = ownOrbit.parent;
						// Otherwise a multi star is placed halfway between the parent and the new
						// star, and both then orbit it at their current angles.
						Vector2 midPos = Vector2.Lerp(planet.position, s.position, 0.5f);
						MultiStar mstar = MultiStar.NewMultiStar(world.multiStars, midPos);
						Vector2 pos = Vector2.Subtract(s.position, midPos);
						Vector2 pos2 = Vector2.Subtract(planet.position, midPos);
						world.Orbits.InitiateOrbit(mstar, s, -40, Funk.VectorToAngle(pos));
						world.Orbits.InitiateOrbit(mstar, planet, -40, Funk.VectorToAngle(pos2));
						
						/* Move moons */
						while (planet.moonOrbits.Count > 0)
						{
							// Terminate must remove the orbit from planet.moonOrbits for this loop
							// to end; each moon keeps its angle and perpendicular speed on the
							// multi star.
							Orbit moonOrbit = planet.moonOrbits[0];
							float angle = moonOrbit.CurrentAngle;
							float pSpeed = moonOrbit.PerpSpeed;
							Body moon = moonOrbit.moon;
							moonOrbit.Terminate();
							
							world.Orbits.InitiateOrbit(mstar, moon, pSpeed, angle);
						}
						/* If real planet was controled, then multi star becomes controled instead */
						if (world.Player.isControl(planet))
							world.Player.SetControl(mstar);
						
						mstar.velocity = planet.velocity;
					}
				}
				else
				{
					// A free player-controlled planet passes control to the star that replaces it.
					if (world.Player.isControl(this))
						world.Player.SetControl(s);
				}
				
				
				world.RemoveObject(this);
				return;
			}
			// Dark matter raises the collision mass factor as 3 times the FactorLog result plus 1.
			collisionMassFactor = specials.FactorLog(AsteroidType.DarkMatter, 0.2f) * 3 + 1f;
			
			life.UpdateSpecial(specials);
			
			easedScale.Value = GetScale(mass);
			// The radius jumps to the target size at once, while the drawn scale eases toward it
			// in Update.
			radius = GetRadius(easedScale.Value);
			
			if (world != null && world.Player.isControl(this))
				world.WorldObjectives.PlayerPlanetCompositionChanged();
		}
		
		public void Explode()
		{
			world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 40, 0f, 0f, 0.7f);
			world.Particles.CreateCircularSmokePlume(position, velocity * 0.5f, color, 20, 0f, 250f, 0.7f);
			world.Particles.CreateCircularFragments(position, velocity * 0.4f, color, radius, 0.7f);
			world.Particles.CreateCircularDust(position, velocity * 0.1f, color, 90, 0f, 50f, 0.7f);
			StatsData.IncrementInteger("s_planetsDestroyed", 1);

			CreateAbsorbParticle(position, velocity, 0.2f, 2.0f);
			
			// Create smaller explosions as well:
			int numberOfSubExplosions = Funk.R.Next(3, 6);
			// Next(3, 6) gives 3 to 5 extra fragment bursts, each thrown in a random direction
			// from the planet's velocity.
			for (int i = 0; i < numberOfSubExplosions; i++)
			{
				Vector2 pos = velocity + Funk.RandVector(600);
				world.Particles.CreateCircularFragments(position, pos * 0.3f, color, 10, 0.6f);
			}
			
			world.AudioXACT.PlayBasicCue("explode_planet", emitter, world.Camera);
			
			if (specials.TypeCount(AsteroidType.DarkMatter) > 0)
			{
				// Five dark matter specials give 30000 + 5 * 300 = 31500 for the black hole size.
				float bsize = 30000f + specials.TypeCount(AsteroidType.DarkMatter) * 30000 * 0.01f;
				BlackHole.NewBlackHole(world.blackHoles, position, bsize);
			}
			
			if (world.Player.isControl(this))
				Rumbler.Player[(int)world.epsilon.ControllingPlayer.Value].StartTimedRumble(0.6f, 1f, 1f);
		}
		
		/// <summary>
		/// Spawns one absorb particle for each layer whose anim is not -1, using that layer's
		/// rotation and color and growing from scale to scale * scaleFactor over the given time.
		/// </summary>
		public void CreateAbsorbParticle(Vector2 pos, Vector2 vel, float time, float scaleFactor)
		{
			SpriteSheet ss = world.Graphics.GetSheetOnName("gameplay");
			for (int i = 0; i < dynamicGraphics.Length; i++)
			{
				DynamicGraphic dynGraphic = dynamicGraphics[i];
				if (dynGraphic.GetAnimIndex() == -1)
					continue;
				world.Particles.AbsorbParticles.NewSimpleParticle(ss.GetAnim(dynGraphic.GetAnimIndex()),
				                                       (IRelativePosition)null,
				                                       pos, vel,
				                                       dynGraphic.rotation, time,
				                                       dynGraphic.color, 1f, 0f,
				                                       scale, scale * scaleFactor,
				                                       SpriteEffects.None);
			}
		}
		
		public float GetScale(float mass)
		{
			// Over the living range of 20 to 180 mass this gives scales of about 0.171 to 0.242.
			return (float)(0.07308 + 0.0325 * Math.Log(mass));
		}
		
		public float GetRadius(float scale)
		{
			// Equal to scale * 100, so the constructor's scale 0.25 matches its radius 25.
			return scale * 200 / 2;
		}
		
		public override void Draw (SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			// Culling happens only when a world is set; the aqua mask is drawn first, then
			// turrets, the three layers, life and the shield on top.
			if ((world != null) && !world.Camera.OnScreen(position, 100))
				return; // Culling
			
			
			Anim mask = spritesheet.GetAnim(44);
			spriteBatch.Draw(spritesheet.Texture, localPosition, mask.GetRectangle(), Color.Aqua * 0.4f, 0f, mask.GetOrigin(), localScale * 1.6f, SpriteEffects.None, 1f);
			
			life.DrawTurrets(spriteBatch, spritesheet, localPosition, localScale);
			
			for (int i = 0; i < dynamicGraphics.Length; i++)
				dynamicGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
			
			life.Draw(spriteBatch, spritesheet, localPosition, localScale * 1.1f);
			
			shield.Draw(spriteBatch, spritesheet, localPosition, localScale);
		}
		
		public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass)
		{
			// An empty pool grows by ten planets that take their world from the first stored
			// planet.
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
					container.AddToPool(new Planet(world, world.Graphics, container));
			}
			
			Planet np = container.GetNewObject();
			np.Activate(position, mass);
			
			return np;
		}
		
		/// <summary>
		/// The identifiers must fall in the ranges the anim lookups accept, or activation throws.
		/// </summary>
		public static Planet NewPlanet(PooledDepthContainer<Planet> container, Vector2 position, float mass, Color color1, Color color2, int overlayIdentifier, int textureIdentifier, float textureRotation)
		{
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
					container.AddToPool(new Planet(world, world.Graphics, container));
			}
			
			Planet np = container.GetNewObject();
			np.Activate(position, mass, color1, color2, overlayIdentifier, textureIdentifier, textureRotation);
			
			return np;
		}
	}
}
