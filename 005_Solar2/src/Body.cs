/*
 * Base class for the game's celestial bodies. It keeps an orbit tree: ownOrbit links a body to its
 * parent, and moonOrbits lists the orbits of bodies circling it. Each Update moves and rotates the
 * body and moves its 3D sound emitter with it. A root body with moons re-arranges its orbit tree
 * every frame and records the system's extent in systemRadius. The absorb methods pick moons or
 * submoons and, depending on World.FireOnAction, either fire them outward or absorb them with
 * particles and a sound cue before removing them. Deactivate tears down all orbits so a pooled
 * body can be reused.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	public class Body : GameObject
	{
		public static int HerpyDurrrrrrrrrr = 134902;

		private const float FireOutwardsForce = 800f;

		public float collisionMassFactor = 1;

		public float rotationSpeed;
		public Color color;

		public Shield shield;

		public BodyType bodyType;

		/// <summary>
		/// Orbits in which this body is the parent. AbsorbSmallest treats each moon's ownOrbit as
		/// that moon's entry here.
		/// </summary>
		public List<Orbit> moonOrbits = new List<Orbit>(20);
		public List<Body> cannotOrbit = new List<Body>(2);

		/// <summary>
		/// Extent of the whole system, set by ArrangeOrbitTree when this is a root with moons;
		/// otherwise it simply equals radius.
		/// </summary>
		public float systemRadius;

		public Orbit ownOrbit;

		/// <summary>
		/// Dark matter particles spawn at most once per 0.04 s; the alien artifact timer below
		/// allows one every 5 s.
		/// </summary>
		Timer darkMatterTimer = new Timer(0.04f);
		private Anim darkMatterAnim;

		Timer alienArtifactTimer = new Timer(5);
		private Anim alienArtifactAnim;

		public Body(World world, GraphicsManager graphics)
			: base(world)
		{
			objectType = ObjectType.Body;

			darkMatterAnim = graphics.GetAnim("gameplay", 68);
			alienArtifactAnim = graphics.GetAnim("gameplay", 67);
		}

		#region Event functions
		/// <summary>
		/// Resets the per-life state of a pooled body: it becomes stationary, is no longer a
		/// mission object, and gets its shield restored.
		/// </summary>
		public override void Activate()
		{
			isActive = true;
			velocity = Vector2.Zero;

			missionObject = false;

			if (shield != null)
				shield.ResetShield();
		}

		public override void Deactivate()
		{
			// The early return makes a second call harmless, which Remove relies on.
			if (!isActive)
				return;

			isActive = false;

			if (ownOrbit != null)
				ownOrbit.Terminate();

			// This loop ends only because Terminate takes the orbit out of moonOrbits; each pass
			// handles the new first entry.
			while (moonOrbits.Count > 0)
				moonOrbits[0].Terminate();
			cannotOrbit.Clear();
		}

		public override void Remove()
		{
			// Inactive bodies first go through deactivate before being recycled
			// That's why we have the if that checks if Remove was called while active
			if (isActive)
				Deactivate();
		}

		/// <summary>
		/// Feeds the impact force to the chaos tracker, then tells this body's orbit about the hit.
		/// asteroidHitPlanet is true only for a planet struck by an asteroid.
		/// </summary>
		public virtual void Collision(Body other, float force)
		{
			world.Chaos.ReportChaos(force);

			// If this is an orbiting body, then an asteroid must have hit its parent
			if (ownOrbit != null)
			{
				bool asteroidHitPlanet = bodyType == BodyType.Planet && other != null && other.bodyType == BodyType.Asteroid;
				ownOrbit.MoonCollided(asteroidHitPlanet);
			}
		}

		public override void Damage(GameObject obj, float damage, float rotation)
		{
			world.Chaos.ReportChaos(damage);
		}

		/// <summary>
		/// Searches moons and their moons, two levels deep, for the lightest body; the strict
		/// comparison keeps the first one found on a tie. The winner is fired outward, unless it is
		/// a star of a multi-star, or absorbed by its direct parent, which may be a moon rather
		/// than this body.
		/// </summary>
		public virtual void AbsorbSmallest()
		{
			Orbit smallestOrbit = null;
			for (int i = 0; i < moonOrbits.Count; i++)
			{
				Body moon = moonOrbits[i].moon;
				if (smallestOrbit == null || moon.mass < smallestOrbit.moon.mass)
					smallestOrbit = moon.ownOrbit;

				for (int j = 0; j < moon.moonOrbits.Count; j++)
				{
					Body submoon = moon.moonOrbits[j].moon;
					if (smallestOrbit == null || submoon.mass < smallestOrbit.moon.mass)
						smallestOrbit = submoon.ownOrbit;
				}
			}

			if (smallestOrbit != null)
			{
				if (World.FireOnAction)
				{
					if (smallestOrbit.parent.bodyType != BodyType.MultiStar || smallestOrbit.moon.bodyType != BodyType.Star)
						smallestOrbit.FireOutwards(800);
				}
				else
				{
					world.God.Missions.PlayerAbsorbedSomething(smallestOrbit.moon);
					smallestOrbit.parent.Absorb(smallestOrbit.moon);
				}
			}
		}

		public virtual void AbsorbAllAsteroids()
		{
			// Absorb every asteroid orbiting this body or one of its moons
			for (int i = moonOrbits.Count - 1; i >= 0; i--)
			{
				// The loop runs backwards because each Absorb removes an orbit. The isActive and
				// bounds checks cover an absorption that deactivates this body or drops several
				// entries at once.
				if (!isActive)
					return;

				if (i >= moonOrbits.Count)
					continue;

				Body moon = moonOrbits[i].moon;
				if (moon.bodyType == BodyType.Asteroid)
				{
					if (World.FireOnAction)
					{
						moonOrbits[i].FireOutwards(800);
					}
					else
					{
						world.God.Missions.PlayerAbsorbedSomething(moon);
						Absorb(moon);
					}
				}
				else
				{
					for (int j = moon.moonOrbits.Count - 1; j >= 0; j--)
					{
						if (!isActive)
							return;

						if (j >= moon.moonOrbits.Count)
							continue;

						Body submoon = moon.moonOrbits[j].moon;
						if (submoon.bodyType == BodyType.Asteroid)
						{
							if (World.FireOnAction)
							{
								moon.moonOrbits[j].FireOutwards(800);
							}
							else
							{
								world.God.Missions.PlayerAbsorbedSomething(submoon);
								moon.Absorb(submoon);
							}
						}
					}
				}
			}
		}

		public virtual void AbsorbSelected(Body body)
		{
			// Only this body's direct moons qualify; stars and the player's own body are refused
			// below.
			if (body == this || body.ownOrbit == null || body.ownOrbit.parent != this)
				return;

			if (body.bodyType == BodyType.Star || world.Player.isControl(body))
				return;

			if (World.FireOnAction)
			{
				if (bodyType != BodyType.MultiStar || bodyType != BodyType.Star)
					body.ownOrbit.FireOutwards(800);
			}
			else
			{
				world.God.Missions.PlayerAbsorbedSomething(body);
				Absorb(body);
			}
		}

		/// <summary>
		/// Plays the default effect, fading to alpha 0 at 20% scale, then removes the body. No mass
		/// is transferred here, so callers that want growth must add it themselves.
		/// </summary>
		public virtual void Absorb(Body body)
		{
			Absorb(body, 0, .2f);
			world.RemoveObject(body);
		}
		#endregion

		/// <summary>
		/// Spawns particles that carry the absorbed body's look from its position onto this body.
		/// Planets send each drawable layer, stars send a glow plus every second star graphic, and
		/// anything else sends its single sprite.
		/// </summary>
		public virtual void Absorb(Body body, float finalAlpha, float scaleFactor)
		{
			Vector2 relativePosition;
			Vector2.Subtract(ref body.position, ref position, out relativePosition);

			// -2.857143 is -1/.35, the .35 passed to each particle, so moving at this velocity for
			// that span brings the image onto this body's centre.
			Vector2 relativeVelocity = relativePosition * -2.857143f;

			if (body.bodyType == BodyType.Planet)
			{
				Planet planet = body as Planet;
				SpriteSheet spritesheet = world.Graphics.GetSheetOnName("gameplay");
				for (int i = 0; i < planet.dynamicGraphics.Length; i++)
				{
					DynamicGraphic graphic = planet.dynamicGraphics[i];
					// Layers with anim index -1 have nothing to draw and are skipped.
					if (graphic.GetAnimIndex() == -1)
						continue;

					world.Particles.AbsorbParticles.NewSimpleParticle(spritesheet.GetAnim(graphic.GetAnimIndex()), this,
						relativePosition, relativeVelocity, graphic.rotation,
						.35f, graphic.color, 1, finalAlpha, body.scale, body.scale * scaleFactor, SpriteEffects.None);
				}
				world.AudioXACT.PlayBasicCue("absorbed_planet", emitter, world.Camera);
			}
			else if (body.bodyType == BodyType.Star)
			{
				Star star = body as Star;
				SpriteSheet spritesheet = world.Graphics.GetSheetOnName("gameplay");

				Anim glow = spritesheet.GetAnim(70);
				// The glow is tinted 30% toward white.
				Color glowColor = Color.Lerp(star.glowColor.Value, Color.White, .3f);
				world.Particles.StarAbsorbParticles.NewSimpleParticle(glow, this,
					relativePosition, relativeVelocity, 0,
					.35f, glowColor, 1, finalAlpha, body.scale * 2, body.scale * scaleFactor, SpriteEffects.None);

				// Steps by two, so only graphics 0, 2, 4 and so on become particles.
				for (int i = 0; i < star.starGraphics.Length; i += 2)
				{
					DynamicGraphic graphic = star.starGraphics[i];
					world.Particles.StarAbsorbParticles.NewSimpleParticle(spritesheet.GetAnim(graphic.GetAnimIndex()), this,
						relativePosition, relativeVelocity, graphic.rotation,
						.35f, graphic.color, 1, finalAlpha, body.scale, body.scale * scaleFactor, SpriteEffects.None);
				}
				world.AudioXACT.PlayBasicCue("absorbed_star", emitter, world.Camera);
			}
			else
			{
				// Asteroids keep their mirror flip and play the asteroid cue; any other type
				// reaching this branch uses the black hole cue.
				SpriteEffects effects = SpriteEffects.None;
				if (body.bodyType == BodyType.Asteroid)
				{
					effects = (body as Asteroid).mirror;
					world.AudioXACT.PlayBasicCue("absorbed_asteroid", emitter, world.Camera);
				}
				else
				{
					world.AudioXACT.PlayBasicCue("absorbed_blackhole", emitter, world.Camera);
				}

				world.Particles.AbsorbParticles.NewSimpleParticle(body.anim, this,
					relativePosition, relativeVelocity, body.rotation,
					.35f, body.color, 1, finalAlpha, body.scale, body.scale * scaleFactor, effects);
			}
		}

		public void UpdateDarkMatterParticles(float elapsed, ParticleCPUSystem particleSystem, int darkMatterSpecialCount)
		{
			// Dark matter particles
			if (!darkMatterTimer.Update(elapsed))
				return;

			// Skipped entirely when the body is off-screen by more than three radii.
			if (world != null && !world.Camera.OnScreen(position, radius * 3))
				return;

			float angle = Funk.RandAngle();
			Vector2 particlePosition = Funk.Polar(angle, radius * 1.7f);
			// Particles start on a ring at 1.7 radii and, at -offset/.4, reach the centre in .4 s;
			// their size is 11% of the radius.
			Vector2 particleVelocity = -particlePosition / .4f;
			particleSystem.NewSimpleParticle(darkMatterAnim, this, particlePosition, particleVelocity,
				Funk.RandAngle(), 2, .4f, Color.White, 0, 1, radius * .11f, 0, Funk.RandMirror());
		}

		public void UpdateAlienArtifactParticles(float elapsed, ParticleCPUSystem particleSystem, int alienArtifactSpecialCount)
		{
			// Alien artifact particles
			if (!alienArtifactTimer.Update(elapsed))
				return;

			float angle = Funk.RandAngle();
			Vector2 position = Funk.RandVector(angle, radius * .5f);
			// The particle starts within half a radius and moves inward at a third of its offset
			// per second, covering it in 3 s.
			Vector2 velocity = -position / 3;
			particleSystem.NewSimpleParticle(alienArtifactAnim, this, position, velocity,
				0, 0, 3, Color.White, 1, 0, 0, radius * .045f, SpriteEffects.None);
		}

		public int PlanetsInOrbit()
		{
			int planetCount = 0;
			for (int i = 0; i < moonOrbits.Count; i++)
			{
				if (moonOrbits[i].moon.bodyType == BodyType.Planet)
					planetCount++;
			}
			return planetCount;
		}

		public bool HasMoon(Body moon)
		{
			for (int i = 0; i < moonOrbits.Count; i++)
			{
				if (moonOrbits[i].moon == moon)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Sums the life phase of planets in direct orbit that have life; moons of moons are not
		/// counted.
		/// </summary>
		public int TotalPhase()
		{
			int phase = 0;
			for (int i = 0; i < moonOrbits.Count; i++)
			{
				if (moonOrbits[i].moon.bodyType == BodyType.Planet)
				{
					Planet planet = moonOrbits[i].moon as Planet;
					if (planet.life.isLife)
						phase += planet.life.phase;
				}
			}
			return phase;
		}

		/// <summary>
		/// Body-on-body damage is scaled down heavily: 500 becomes 1, or .5 between two stars.
		/// Damage from other objects passes through unchanged.
		/// </summary>
		public float ScaleDamage(GameObject obj, float damage)
		{
			if (obj != null && obj.objectType == ObjectType.Body)
			{
				Body body = obj as Body;
				if (body.bodyType == BodyType.Star && bodyType == BodyType.Star)
					return .001f * damage;

				return .002f * damage;
			}
			return damage;
		}

		public override void Update(float elapsed)
		{
			// The orbit is updated first, then velocity and rotation speed are integrated with
			// simple Euler steps.
			if (ownOrbit != null)
				ownOrbit.UpdateOrbit(elapsed);

			position.X += velocity.X * elapsed;
			position.Y += velocity.Y * elapsed;
			rotation += rotationSpeed * elapsed;

			// The audio emitter follows the body so positional cues track it.
			emitter.Position = new Vector3(position, 0);
			emitter.Velocity = new Vector3(velocity, 0);

			if (ownOrbit == null && moonOrbits.Count > 0 && world != null)
			{
				// Every root body with moons is arranged here except a BossMultiStar.
				if (bodyType != BodyType.MultiStar || (bodyType == BodyType.MultiStar && !(this is BossMultiStar)))
					world.Orbits.ArrangeOrbitTree(this, out systemRadius);
			}
			else
				systemRadius = radius;

			if (World.ShowMotionPaths && world != null)
			{
				Color originColor = bodyType == BodyType.BlackHole || bodyType == BodyType.MultiStar ? Color.White : color;
				DebugShapeRenderer.AddLine(position, position + velocity, originColor * .8f);
			}
		}

		/// <summary>
		/// Empty hook for per-body particle effects; BlackHole, MultiStar and BossMultiStar
		/// override it.
		/// </summary>
		public virtual void Update(float elapsed, ParticleCPUSystem particleSystem) { }

		/// <summary>
		/// Draws at the body's own position and scale; the virtual overload below lets callers draw
		/// the body elsewhere or at another size.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
		{
			Draw(spriteBatch, spritesheet, position, scale);
		}

		public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			// Overridable Draw function
			spriteBatch.Draw(spritesheet.Texture, localPosition, anim.GetRectangle(), Color.White, rotation,
				anim.GetOrigin(), localScale, SpriteEffects.None, 1);
		}
	}
}
