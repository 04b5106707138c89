/*
 * Models bodies that sit in orbit trees: a drawable sprite layer, a base body that moves and links
 * to its parent orbit and its moons' orbits, and pooled black hole and multi-star subclasses. Each
 * frame Update advances the body's own orbit and moves it by its velocity. A root body with moons
 * then asks the world's orbit manager to lay out its tree, which yields systemRadius. Absorbing a
 * moon spawns particles that fly into the absorber, plays a cue and passes the moon to
 * world.RemoveObject. BlackHole and MultiStar instances come from a PooledDepthContainer through
 * their static New methods and go back to it in Remove.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using System.Collections.Generic;

namespace Solar2
{
	/// <summary>
	/// A sprite layer chosen by animation index. The Anim, its source rectangle and its origin are
	/// looked up on the first Draw and cached until SetAnim changes the index. As a struct, copies
	/// taken elsewhere, such as in Absorb's loops, carry their own cache.
	/// </summary>
	public struct DynamicGraphic
	{
		/// <summary>
		/// An index of -1 means the layer draws nothing.
		/// </summary>
		private int animIndex;
		public Color color;
		public float alpha;
		public SpriteEffects flip;
		public float rotation;
		public float rotationSpeed;
		/// <summary>
		/// A null anim marks the cached rectangle and origin as stale.
		/// </summary>
		private Anim anim;
		private Rectangle rect;
		private Vector2 origin;

		/// <summary>
		/// The cache starts empty, so the first Draw fetches it from the sheet.
		/// </summary>
		public DynamicGraphic( int animIndex, float rotation, Color color )
		{
			this.animIndex = animIndex;
			this.rotation = rotation;
			this.color = color;
			this.rotationSpeed = 0;
			this.alpha = 1;
			flip = SpriteEffects.None;
			this.anim = null;
			this.rect = Rectangle.Empty;
			this.origin = Vector2.Zero;
		}

		public void SetColor( Color color )
		{
			this.color = color;
		}

		public void SetAlpha( float alpha  )
		{
			this.alpha = alpha;
		}

		public void SetFlip( SpriteEffects newFlip )
		{
			this.flip = newFlip;
		}

		/// <summary>
		/// The cache is cleared only on a real change, so setting the same index every frame
		/// doesn't force a new lookup.
		/// </summary>
		public void SetAnim( int newAnimIndex )
		{
			if ( this.animIndex != newAnimIndex )
			{
				this.animIndex = newAnimIndex;
				this.anim = null;
			}
		}

		public void SetRotation( float rotation )
		{
			this.rotation = rotation;
		}

		public int GetAnimIndex()
		{
			return animIndex;
		}

		public void Draw( SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 position, float scale )
		{
			// Returning before the cache lookup means an empty layer never asks the sheet for
			// index -1.
			if ( animIndex == -1 )
				return;

			if (anim == null)
			{
				anim = spritesheet.GetAnim(animIndex);
				rect = anim.GetRectangle();
				origin = anim.GetOrigin();
			}

			// Multiplying color by alpha fades the tint and the transparency together.
			// rotationSpeed is not applied here.
			spriteBatch.Draw(spritesheet.Texture, position, rect, color * alpha, rotation, origin, scale, flip, 1);
		}
	}

	public class Body : GameObject
	{
		/// <summary>
		/// Impulse passed to Orbit.FireOutwards when World.FireOnAction makes the absorb actions
		/// fling moons away instead of absorbing them.
		/// </summary>
		private const float FireOutwardsForce = 800;

		public Color color;
		public float rotationSpeed = 0;

		private Anim darkMatterAnim;
		private Anim alienArtifactAnim;

		public float collisionMassFactor = 1;
		public Shield shield = null;
		public BodyType bodyType = BodyType.None;

		/// <summary>
		/// Set in Update: the laid-out tree radius for a root with moons, otherwise the body's own
		/// radius.
		/// </summary>
		public float systemRadius = 0;

		/// <summary>
		/// The orbit in which this body is the moon, or null for a root. moonOrbits holds the
		/// orbits in which this body is the parent.
		/// </summary>
		public Orbit ownOrbit = null;
		public List<Orbit> moonOrbits = new List<Orbit>(20);
		public List<Body> cannotOrbit = new List<Body>(2);

		/// <summary>
		/// Particle spawn gates with periods of 0.04 and 5 for the dark matter and alien artifact
		/// effects.
		/// </summary>
		readonly Timer darkMatterTimer = new Timer(0.04f);
		readonly Timer alienArtifactTimer = new Timer(5);

		public Body( World world, GraphicsDepthManager graphics ) : base(world)
		{
			this.objectType = ObjectType.Body;
			this.darkMatterAnim = graphics.GetAnim("gameplay",68);
			this.alienArtifactAnim = graphics.GetAnim("gameplay",67);
		}

		/// <summary>
		/// Clears velocity and the mission flag so a reused pooled body starts fresh, and refills
		/// any shield.
		/// </summary>
		public override void Activate()
		{
			isActive = true;
			this.velocity = Vector2.Zero;
			this.missionObject = false;
			if ( shield != null )
				shield.ResetShield();
		}

		public override void Deactivate()
		{
			// This guard makes repeat calls harmless, so Remove and world removal can both reach
			// this method.
			if ( !isActive )
				return;

			isActive = false;
			if (ownOrbit != null)
				ownOrbit.Terminate();
			// This loop ends only if each Terminate takes its orbit out of moonOrbits, because
			// index 0 is read again on every pass.
			while (moonOrbits.Count > 0)
				moonOrbits[0].Terminate();
			cannotOrbit.Clear();
		}

		public override void Remove()
		{
			if (isActive)
				Deactivate();
		}

		/// <summary>
		/// other may be null, as in MultiStar's forced collapse with force 0.
		/// </summary>
		public virtual void Collision( Body other, float force )
		{
			world.Chaos.ReportChaos(force);
			// tell orbit something hit us.
			if (ownOrbit != null)
			{
				// The planet and asteroid sound flag is set only when this body is a planet and
				// the other body is an asteroid.
				var playPlanetAsteroidCollisionSound = this.bodyType == BodyType.Planet && other != null && other.bodyType == BodyType.Asteroid;
				ownOrbit.MoonCollided(playPlanetAsteroidCollisionSound);
			}
		}

		public override void Damage( GameObject obj, float damage, float rotation )
		{
			world.Chaos.ReportChaos(damage);
		}

		/// <summary>
		/// Picks the lightest body among direct moons and moons of moons, keeping the first found
		/// on ties. Its own parent absorbs it, and that parent may be one of this body's moons.
		/// Example: a planet of mass 50 with an asteroid of mass 2 gives the asteroid, which the
		/// planet absorbs.
		/// </summary>
		public virtual void AbsorbSmallest()
		{
			// find smallest moon.
			Orbit smallestOrbit = null;
			for (int i = 0; i < moonOrbits.Count; ++i)
			{
				Body moon = moonOrbits[i].moon;
				if (smallestOrbit == null || moon.mass < smallestOrbit.moon.mass)
				{
					smallestOrbit = moon.ownOrbit;
				}
				for (int j = 0; j < moon.moonOrbits.Count; ++j)
				{
					Body moon2 = moon.moonOrbits[j].moon;
					if (smallestOrbit == null || moon2.mass < smallestOrbit.moon.mass)
					{
						smallestOrbit = moon2.ownOrbit;
					}
				}
			}
			if (smallestOrbit != null)
			{
				if ( World.FireOnAction )
				{
					// In fire mode, a star orbiting a multi-star is never flung out.
					if ( smallestOrbit.parent.bodyType != BodyType.MultiStar || smallestOrbit.moon.bodyType != BodyType.Star )
						smallestOrbit.FireOutwards(FireOutwardsForce);
				}
				else
				{
					world.God.Missions.PlayerAbsorbedSomething(smallestOrbit.moon);
					smallestOrbit.parent.Absorb(smallestOrbit.moon);
				}
			}
		}

		/// <summary>
		/// Walks backwards because Absorb removes bodies and their orbits, which shrinks the lists.
		/// The isActive checks stop once this body has been deactivated. The bounds checks skip
		/// indices made invalid when more than one entry vanished. Only asteroids are taken: direct
		/// ones, and those orbiting a non-asteroid direct moon.
		/// </summary>
		public virtual void AbsorbAllAsteroids()
		{
			for (int i = moonOrbits.Count - 1; i >= 0 ; --i)
			{
				if (!isActive)
					return;
				if (i >= moonOrbits.Count)
					continue;
				Body moon = moonOrbits[i].moon;
				if (moon.bodyType == BodyType.Asteroid)
				{
					if ( World.FireOnAction )
					{
						moonOrbits[i].FireOutwards(FireOutwardsForce);
					}
					else
					{
						world.God.Missions.PlayerAbsorbedSomething(moon);
						Absorb(moon);
					}
				}
				else
				{
					for (int j = moon.moonOrbits.Count - 1; j >= 0; --j)
					{
						if (!isActive)
							return;
						if (j >= moon.moonOrbits.Count)
							continue;
						Body moon2 = moon.moonOrbits[j].moon;
						if (moon2.bodyType == BodyType.Asteroid)
						{
							if ( World.FireOnAction )
							{
								moon.moonOrbits[j].FireOutwards(FireOutwardsForce);
							}
							else
							{
								world.God.Missions.PlayerAbsorbedSomething(moon2);
								moon.Absorb(moon2);
							}
						}
					}
				}
			}
		}

		public virtual void AbsorbSelected(Body body)
		{
			// Only a direct moon of this body qualifies. Stars and the body the player controls
			// are refused.
			if (body != this && body.ownOrbit != null && body.ownOrbit.parent == this)
			{
				if (body.bodyType == BodyType.Star || world.Player.isControl(body))
					return;

				if ( World.FireOnAction )
				{
					if (this.bodyType != BodyType.MultiStar || this.bodyType != BodyType.Star)
						body.ownOrbit.FireOutwards(FireOutwardsForce);
				}
				else
				{
					world.God.Missions.PlayerAbsorbedSomething(body);
					Absorb(body);
				}
			}
		}

		/// <summary>
		/// The moon's particles shrink to 0.2 of its scale while fading to alpha 0, and then the
		/// body leaves the world.
		/// </summary>
		public virtual void Absorb( Body body )
		{
			Absorb(body, 0, .2f);

			world.RemoveObject(body);
		}

		/// <summary>
		/// Spawns the visual and audio effect only and does not remove the body. temp is the body's
		/// offset from this absorber, and temp2 = -temp / 0.35 carries a particle from that offset
		/// to the absorber's centre in the 0.35 lifetime. Example: an offset of (70, 0) gives a
		/// velocity of (-200, 0), which reaches 0 after 0.35.
		/// </summary>
		public virtual void Absorb(Body body, float finalAlpha, float scaleFactor)
		{
			Vector2 temp = Vector2.Subtract(body.position, position);
			Vector2 temp2 = temp * -1 / .35f;
			if (body.bodyType == BodyType.Planet)
			{
				// The cast assumes every body of type Planet is a Planet. The star branch makes
				// the same assumption for Star.
				var p = body as Planet;
				SpriteSheet spritesheet = world.Graphics.GetSheetOnName("gameplay");
				for ( int i = 0; i < p.dynamicGraphics.Length; ++i )
				{
					DynamicGraphic dg = p.dynamicGraphics[i];
					if ( dg.GetAnimIndex() == -1 )
						continue;
					world.Particles.AbsorbParticles.NewSimpleParticle(
						spritesheet.GetAnim(dg.GetAnimIndex()),
						this,
						temp,
						temp2,
						dg.rotation,
						.35f,
						dg.color,
						1,
						finalAlpha,
						body.scale,
						body.scale * scaleFactor);
				}
				world.Audio.PlayBasicCue("absorbed_planet", emitter, world.Camera);
			}
			else if (body.bodyType == BodyType.Star)
			{
				var star = body as Star;

				SpriteSheet spritesheet = world.Graphics.GetSheetOnName("gameplay");
				var starShineAnim = spritesheet.GetAnim(70);
				// The shine is tinted 30% of the way from the glow colour toward white. glowColor
				// must hold a value here.
				var starShineAnimColor = Color.Lerp(star.glowColor.Value, Color.White, 0.3f);
				world.Particles.StarAbsorbParticles.NewSimpleParticle(
					starShineAnim,
					this,
					temp,
					temp2,
					0,
					.35f,
					starShineAnimColor,
					1,
					finalAlpha,
					body.scale * 2,
					body.scale * scaleFactor);

				// Steps by 2, so only every other star layer becomes a particle.
				for ( int i = 0; i < star.starGraphics.Length; i+=2 )
				{
					DynamicGraphic dg = star.starGraphics[i];
					world.Particles.StarAbsorbParticles.NewSimpleParticle(
						spritesheet.GetAnim(dg.GetAnimIndex()),
						this,
						temp,
						temp2,
						dg.rotation,
						.35f,
						dg.color,
						1,
						finalAlpha,
						body.scale,
						body.scale * scaleFactor);
				}

				world.Audio.PlayBasicCue("absorbed_star", emitter, world.Camera);
			}
			else
			{
				// Asteroids keep their mirror flip. Any other remaining type gets the black hole
				// cue.
				SpriteEffects effect = SpriteEffects.None;
				if (body.bodyType == BodyType.Asteroid)
				{
					effect = (body as Asteroid).mirror;
					world.Audio.PlayBasicCue("absorbed_asteroid", emitter, world.Camera);
				}
				else
				{
					world.Audio.PlayBasicCue("absorbed_blackhole", emitter, world.Camera);
				}
				world.Particles.AbsorbParticles.NewSimpleParticle(
						body.anim,
						this,
						temp,
						temp2,
						body.rotation,
						.35f,
						body.color,
						1,
						finalAlpha,
						body.scale,
						body.scale * scaleFactor,
						effect);
			}
		}

		/// <summary>
		/// When the timer fires and the body is within a 3-radius margin of the screen, spawns one
		/// particle on a ring at 1.7 radius. Its inward velocity brings it to the centre in 0.4.
		/// </summary>
		public void UpdateDarkMatterParticles(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem, int darkMatterSpecialCount)
		{
			if ( !darkMatterTimer.Update(elapsed) )
				return;
			if (world != null && !world.Camera.OnScreen(this.position, radius * 3))
				return;

			float random = Funk.RandAngle();
			Vector2 position = Funk.Polar(random, radius * 1.7f);
			Vector2 velocity = -position / .4f;
			particleSystem.NewSimpleParticle(
				darkMatterAnim,
				this,
				position,
				velocity,
				Funk.RandAngle(),
				2,
				.4f,
				Color.White,
				0,
				1,
				radius*0.11f,
				0,
				Funk.RandMirror());
		}

		/// <summary>
		/// Spawns one particle within half the radius, moving inward at a third of its offset per
		/// unit time, so it would reach the centre after 3.
		/// </summary>
		public void UpdateAlienArtifactParticles(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem, int alienArtifactSpecialCount)
		{
			if ( !alienArtifactTimer.Update(elapsed) )
				return;

			float random = Funk.RandAngle();
			Vector2 position = Funk.RandVector(random, radius * 0.5f);
			Vector2 velocity = -position / 3;
			particleSystem.NewSimpleParticle(
				alienArtifactAnim,
				this,
				position,
				velocity,
				0,
				0,
				3,
				Color.White,
				1,
				0,
				0,
				radius * 0.045f,
				SpriteEffects.None);
		}

		/// <summary>
		/// Counts planets among direct moons only. Moons of moons are not included.
		/// </summary>
		public int PlanetsInOrbit()
		{
			int ret = 0;
			for (int i = 0; i < moonOrbits.Count; ++i)
			{
				if (moonOrbits[i].moon.bodyType == BodyType.Planet)
					ret++;
			}
			return ret;
		}

		public bool HasMoon(Body moon)
		{
			for (int i = 0; i < moonOrbits.Count; ++i)
			{
				if (moonOrbits[i].moon == moon)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Sums the phase of living planets among direct moons. MultiStar uses the total to switch
		/// its stars' shields on and size them.
		/// </summary>
		public int TotalPhase()
		{
			int ret = 0;
			for (int i = 0; i < moonOrbits.Count; ++i)
			{
				if (moonOrbits[i].moon.bodyType == BodyType.Planet)
				{
					Planet planet = moonOrbits[i].moon as Planet;
					if (planet.life.isLife)
						ret += planet.life.phase;
				}
			}
			return ret;
		}

		/// <summary>
		/// Damage between two bodies is scaled down heavily: 5000 becomes 5 between two stars and
		/// 10 otherwise. A null or non-body source passes through unchanged.
		/// </summary>
		public float ScaleDamage(GameObject obj, float damage)
		{
			if (obj != null && obj.objectType == ObjectType.Body)
			{
				var b = obj as Body;

				if ( b.bodyType == BodyType.Star && this.bodyType == BodyType.Star )
					return .001f * damage;
				else
					return .002f * damage;
			}
			else
			{
				return damage;
			}
		}

		public override void Update(float elapsed)
		{
			if (ownOrbit != null)
				ownOrbit.UpdateOrbit(elapsed);

			position.X += velocity.X * elapsed;
			position.Y += velocity.Y * elapsed;
			rotation += rotationSpeed * elapsed;
			// The audio emitter follows the body so that positional cues track it.
			emitter.Position = new Vector3(position, 0);
			emitter.Velocity = new Vector3(velocity, 0);

			if (ownOrbit == null && moonOrbits.Count > 0 && world != null)
			{
				// This condition reduces to "not a BossMultiStar", so bosses never get their tree
				// arranged here.
				if (bodyType != BodyType.MultiStar || bodyType == BodyType.MultiStar && !(this is BossMultiStar))
					world.Orbits.ArrangeOrbitTree(this, out systemRadius);
			}
			else
				systemRadius = radius;

			if ( World.ShowMotionPaths && world != null )
			{
				var color2 = this.bodyType == BodyType.BlackHole || this.bodyType == BodyType.MultiStar ? Color.White : this.color;
				// The debug line shows one time unit of travel along the current velocity.
				DebugShapeRenderer.AddLine(position, position + velocity, color2 * .8f);
			}
		}

		/// <summary>
		/// A per-frame hook for particles and scale that subclasses fill in. It does nothing in the
		/// base class.
		/// </summary>
		public virtual void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
		{
		}

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
		{
			Draw(spriteBatch, spritesheet, position, scale);
		}
		public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			spriteBatch.Draw(spritesheet.Texture, localPosition, anim.GetRectangle(), Color.White, rotation, anim.GetOrigin(), localScale, SpriteEffects.None, 1);
		}

		public static int HerpyDurrrrrrrrrr = 134902;
	}

	/// <summary>
	/// A pooled body whose scale grows with its mass. It plays a looped cue near the camera and
	/// starts the Big Crunch endgame when the player's hole grows past 1,000,000 mass.
	/// </summary>
	public class BlackHole : Body
	{
		public PooledDepthContainer<BlackHole> container;

		public Anim particleAnim;

		public DynamicEasedFloat easedScale = new DynamicEasedFloat(30);
		readonly Timer timer = new Timer(0.016666668f);

		public SoundEffectInstance loopedEffect = null;

		public BlackHole( World world, GraphicsDepthManager graphics, PooledDepthContainer<BlackHole> container )
			: base( world, graphics )
		{
			this.container = container;
			this.bodyType = BodyType.BlackHole;
			scale = 1;
			easedScale.AbsoluteValue = 1;
			this.radius = 150;
			this.particleAnim = graphics.GetAnim("gameplay", 68);
			anim = graphics.GetAnim("gameplay", 18);
			this.color = Color.White;
		}

		/// <summary>
		/// Starting the eased scale at 0 makes a new hole grow in from nothing. At scale 0 the
		/// radius is 50.
		/// </summary>
		private void Activate(Vector2 position, float mass)
		{
			base.Activate();
			this.position = position;
			this.mass = mass;

			easedScale.AbsoluteValue = 0;
			scale = easedScale.Value;
			radius = 50 + scale * 50;
		}

		public override void Deactivate()
		{
			base.Deactivate();

			if ( loopedEffect != null && loopedEffect.State != SoundState.Stopped )
			{
				world.Audio.StopInstance(loopedEffect);
			}
			loopedEffect = null;
		}

		/// <summary>
		/// Deactivates first, so orbits and sound are released before the object returns to the
		/// pool.
		/// </summary>
		public override void Remove()
		{
			base.Remove();

			container.ReturnObject(this);
		}

		public override void Update( float elapsed )
		{
			base.Update( elapsed );

			// The loop is started only within 1500 of the screen. If the first play fails, it
			// retries as a silent non-looping instance and turns looping back on only if that play
			// succeeds. Otherwise the field stays null and the next frame tries again.
			if ( loopedEffect == null )
			{
				if ( world.Camera.OnScreen(position, 1500) )
				{
					var wrapper = world.Audio.GetCueWrapper("loop_blackhole");
					loopedEffect = wrapper.SoundPool.GetInstance();
					if ( loopedEffect != null )
					{
						if ( !world.Audio.PlayInstance(loopedEffect, 0, false) )
						{
							if ( loopedEffect != null )
							{
								loopedEffect.IsLooped = false;
								loopedEffect.Volume = 0;
								if ( !world.Audio.PlayInstance(loopedEffect, 0, false) )
								{
									loopedEffect = null;
								}
								else
								{
									loopedEffect.IsLooped = true;
								}
							}
						}
					}
				}
			}
			if ( loopedEffect != null )
			{
				if ( loopedEffect.State == SoundState.Stopped )
				{
					loopedEffect = null;
				}
				else
				{
					var wrapper = world.Audio.GetCueWrapper("loop_blackhole");
					wrapper.UpdateInstance3D(loopedEffect, world.Audio.Listener, emitter, world.Camera.CameraHalfWidth(), 0);
					// The cue starts at a margin of 1500 but stops only beyond 2000, so a hole
					// near that edge doesn't toggle its sound every frame.
					if ( !world.Camera.OnScreen(position, 2000) )
					{
						world.Audio.StopInstance(loopedEffect);
						loopedEffect = null;

					}
				}
			}

			// This overload also recomputes scale and radius from the current mass.
			Update( elapsed, world.Particles.BodyExtraParticles );

			// The endgame check runs only while the endgame hasn't started and the player controls
			// this hole.
			if ( mass > 1000000 && !world.God.isEndgame )
			{
				if ( world.Player.isControl(this) )
				{
					world.God.BeginEndgame(GameStage.BigCrunch);
					world.WorldObjectives.TryTripObjective("o_bigCrunch");
				}
			}

			// Holes drift out of play beyond 5000 unless they are mission objects or the player's.
			if ( !missionObject && !world.Camera.OnScreen(position, 5000) )
			{
				if (!world.Player.isControl(this))
					world.RemoveObject(this);
			}
		}

		public override void Update( float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem )
		{
			// The target scale is (0.000004 * mass + 0.2) / 3, approximately. Mass 100000 gives
			// 0.2 and a radius of 60. Mass 1000000 gives 1.4 and a radius of 70.
			easedScale.Value = (4*.000001f * mass + .2f) * 0.3333f;
			easedScale.Update(elapsed);

			scale = easedScale.Value;
			radius = 50 + scale * 50;

			// Each tick spawns one particle on the rim and one at 0.4 of the radius, both with
			// velocity -2.5 times their offset.
			if ( timer.Update(elapsed) )
			{
				for ( int i = 0; i < 1; ++i )
				{
					var random = Funk.RandAngle();
					var pos = Funk.Polar(random, radius);
					var vel = -pos * 2.5f;
					particleSystem.NewSimpleParticle(particleAnim, this, pos, vel, Funk.RandAngle(), 5, 0.4f, Color.White, 0, 0.6f, 3 * scale + 5, 0, Funk.RandMirror() );
				}
				for ( int i = 0; i < 1; ++i ) // inwards
				{
					var random = Funk.RandAngle();
					var pos = Funk.Polar(random, radius * 0.4f);
					var vel = -pos * 2.5f;
					particleSystem.NewSimpleParticle(particleAnim, this, pos, vel, Funk.RandAngle(), 3, 0.4f, Color.White, 0, 0.8f, (3 * scale + 5) * 0.4f, 0, Funk.RandMirror() );
				}
			}
		}

		/// <summary>
		/// Takes the whole mass of any body it touches. Missions are told before Absorb removes the
		/// body, and the player is destroyed if they controlled it.
		/// </summary>
		public override void Collision(Body other, float force)
		{
			if ( other.bodyType == BodyType.BlackHole )
				this.mass += other.mass * 1;
			else
				this.mass += other.mass;

			world.God.Missions.BlackHoleSucked(this, other);
			this.Absorb(other);

			if ( world.Player.isControl(other) )
			{
				world.Player.PlayerDestroyed();
			}
		}

		/// <summary>
		/// A ship adds only 1 mass. Its particle shrinks to scale 0, and the -PiOver2 offset turns
		/// the ship's rotation to the sprite's orientation.
		/// </summary>
		public void AbsorbShip( Ship ship )
		{
			mass += 1;
			var posOffset = Vector2.Subtract(ship.position, position);
			var velocity = posOffset * -1 / .35f;

			if ( !ship.isNomad )
				ship.life.OwnShipDestroyedEvent(this);
			ship.Destroy(false);

			world.Audio.PlayBasicCue("absorbed_ship", emitter, world.Camera);
			
			world.Particles.AbsorbParticles.NewSimpleParticle(ship.anim, this, posOffset, velocity, ship.rotation - MathHelper.PiOver2, 0.35f, ship.teamColor, 1, 1, ship.scale, ship.scale * 0.0f);
			
			world.God.Missions.BlackHoleSucked(this, ship);
		}

		/// <summary>
		/// Asteroids, planets and stars count toward stats, and other types are not counted. The
		/// effect keeps full alpha and shrinks to 0 before the body is removed.
		/// </summary>
		public override void Absorb(Body body)
		{
			switch (body.bodyType)
			{
				case BodyType.Asteroid:
					StatsData.IncrementInteger("s_asteroidsDestroyed", 1);
					break;
				case BodyType.Planet:
					StatsData.IncrementInteger("s_planetsDestroyed", 1);
					break;
				case BodyType.Star:
					StatsData.IncrementInteger("s_starsDestroyed", 1);
					break;
			}

			base.Absorb(body, 1, 0);
			world.RemoveObject(body);
		}

		public override void Draw( SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale )
		{
			base.Draw(spriteBatch, spritesheet, localPosition, localScale);

			// Add trollface image.
			if ( World.UseTrollFace && world != null )
			{
				// The overlay scales more gently than the hole: 0.6 times the scale plus 0.3.
				float localScale2 = localScale * 0.6f + 0.3f;
				var animTrollFace = world.Graphics.GetAnim("gameplay", 71);
				spriteBatch.Draw(spritesheet.Texture, localPosition, animTrollFace.GetRectangle(), Color.White,
					0, animTrollFace.GetOrigin(),
					localScale2,
					SpriteEffects.None, 1);
			}
		}

		/// <summary>
		/// When the pool is empty, adds 10 new instances and reads the world from
		/// container.objects[0], so the container must already hold at least one object.
		/// </summary>
		public static BlackHole NewBlackHole( PooledDepthContainer<BlackHole> container, Vector2 position, float mass )
		{
			// if we are out, just create a new one on demand.
			if ( container.IsPoolEmpty() )
			{
				World world = container.objects[0].world;
				const int initialPeekCount = 10;
				for (int i = 0; i < initialPeekCount; ++i)
					container.AddToPool(new BlackHole(world, world.Graphics, container));
			}

			// fetch a pooled one
			BlackHole blackHole = container.GetNewObject();
			blackHole.Activate(position, mass);

			return blackHole;
		}
	}

	/// <summary>
	/// A parent of several stars that draws nothing itself. Its mass is the sum of its stars'
	/// masses, and it collapses into its only star when just one remains.
	/// </summary>
	public class MultiStar : Body
	{
		public PooledDepthContainer<MultiStar> container;

		/// <summary>
		/// The reference star whose angle the other stars space themselves from. It is replaced
		/// when it leaves this multi-star.
		/// </summary>
		public Body easeStar = null;
		/// <summary>
		/// Falls as the star count grows, from 0.6 with two stars or fewer to a floor of 0.05.
		/// </summary>
		public float soundMultiplier = 0;

		public MultiStar( World world, GraphicsDepthManager graphics, PooledDepthContainer<MultiStar> container ) : base(world, graphics)
		{
			this.container = container;
			this.bodyType = BodyType.MultiStar;
			scale = 1;
			mass = 1;
			radius = 100;
		}

		protected void Activate( Vector2 position )
		{
			base.Activate();

			this.position = position;
			// A placeholder mass until the first Update sums the stars' masses.
			mass = 2000;
		}

		public override void Remove()
		{
			base.Remove();

			if ( container != null )
				container.ReturnObject(this);

			easeStar = null;
		}

		public override void Update( float elapsed )
		{
			Update( elapsed, this.world.Particles.BodyExtraParticles );

			if ( !missionObject && !world.Camera.OnScreen(position, 4000) )
			{
				if (!world.Player.isControl(this))
					world.RemoveObject(this);
			}

			// The outer bound is computed once, so the loop makes star count minus 1 passes, each
			// ending the first star orbit still listed. With 4 stars, 3 are cut, and Collision
			// then sees one star and collapses.
			if ( world.Player.isControl(this) && !Main.IsFullVersion )
			{
				// Remove any extra stars if the player is playing.
				FillTemp();
				for (int max = tempOrbits.Count - 1, i = 0; i < max; ++i)
				{
					for (int j = 0; j < moonOrbits.Count; ++j)
					{
						if (moonOrbits[j].moon.bodyType == BodyType.Star)
						{
							moonOrbits[j].Terminate();
							break;
						}
					}
				}

				// Always collision.
				Collision(null, 0);
			}
		}

		/// <summary>
		/// Removes itself once no stars remain. The shield turns on for all stars when the total
		/// phase is at least 6, and the maximum is split evenly. Example: a phase of 9 gives 180,
		/// which over 3 stars is 60 each.
		/// </summary>
		public override void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
		{
			base.Update(elapsed);

			FillTemp();
			if (isActive && tempOrbits.Count == 0)
			{
				if ( world.Player.isControl(this) )
					world.Player.PlayerDestroyed();

				world.RemoveObject(this);
				return;
			}

			EaseStarsInTemp();
			int totalPhase = TotalPhase();
			bool hasShield = totalPhase >= 6;
			float shieldValue = totalPhase * 20;
			mass = 0;

			for (int i = 0; i < tempOrbits.Count; ++i)
			{
				var star = tempOrbits[i].moon as Star;

				if ( hasShield && !star.shield.ShieldActive )
				{
					star.shield.ShieldActive = true;
				}
				else if ( !hasShield && star.shield.ShieldActive )
				{
					star.shield.ShieldActive = false;
					star.shield.SetShield(0);
				}
				if ( star.shield.ShieldActive )
					star.shield.SetMaxShield(shieldValue / tempOrbits.Count);

				mass += star.mass;
			}

			// Counts from 0 to 8 use the table. For 9, FactorInverse(13, 0.5) is about 0.867, and
			// 1 - 0.867 * 1.6 is negative, which clamps to 0.05. Larger counts clamp the same way.
			switch (tempOrbits.Count)
			{
				case 0:
				case 1:
				case 2:
					soundMultiplier = 0.6f;
					break;
				case 3:
					soundMultiplier = 0.5f;
					break;
				case 4:
					soundMultiplier = 0.4f;
					break;
				case 5:
					soundMultiplier = 0.35f;
					break;
				case 6:
					soundMultiplier = 0.3f;
					break;
				case 7:
					soundMultiplier = 0.25f;
					break;
				case 8:
					soundMultiplier = 0.2f;
					break;
				default:
					if ( tempOrbits.Count > 3 )
					{
						soundMultiplier = MathHelper.Clamp(1.0f - FactorInverse(tempOrbits.Count + 4, 0.5f) * 1.6f, 0.05f, 0.2f);
					}
					break;
			}
		}

		float FactorInverse( int amount, float equationFactor )
		{
			// Computes 1 - 1 / (amount * equationFactor + 1), which rises from 0 at amount 0
			// toward 1.
			return -1f / (amount * equationFactor + 1) + 1f;
		}

		/// <summary>
		/// Lets a subclass run Body.Update while skipping this class's own Update logic.
		/// </summary>
		protected void CallBodyUpdate( float elapsed )
		{
			base.Update(elapsed);
		}

		/// <summary>
		/// With one star left, every other moon moves to that star with its angle and perpendicular
		/// speed kept. The star's own orbit ends, making it a root, and player control moves to it
		/// before this multi-star is removed. With two or more stars nothing happens, and with none
		/// an exception is thrown.
		/// </summary>
		public override void Collision(Body other, float force)
		{
			if (!isActive)
				return;

			FillTemp();
			Body replace = tempOrbits.Count > 0 ? tempOrbits[0].moon : null;
			if (tempOrbits.Count == 1)
			{
				while (moonOrbits.Count > 0)
				{
					Orbit orbit = moonOrbits[0];
					if (orbit.moon == replace)
					{
						orbit.Terminate();
						// continue reads index 0 again, which requires Terminate to have removed
						// that orbit from the list.
						continue;
					}
					float angle = orbit.CurrentAngle;
					float perpSpeed = orbit.PerpSpeed;
					Body body = orbit.moon;
					orbit.Terminate();
					world.Orbits.InitiateOrbit(replace, body, perpSpeed, angle);
				}
				if ( world.Player.isControl(this) )
					world.Player.SetControl(replace);
				world.RemoveObject(this);
			}
			else if ( tempOrbits.Count == 0)
			{
				throw new Exception("Oh ddears, multi star has no stars");
			}
		}

		/// <summary>
		/// Shared by every MultiStar instance. It is valid only straight after FillTemp, and any
		/// later refill for another instance replaces its contents.
		/// </summary>
		protected readonly static List<Orbit> tempOrbits = new List<Orbit>(10);

		public void FillTemp()
		{
			tempOrbits.Clear();
			for (int i = 0; i < moonOrbits.Count; ++i)
			{
				if (moonOrbits[i].moon.bodyType == BodyType.Star)
					tempOrbits.Add(moonOrbits[i]);
			}
		}

		public virtual void EaseStarsInTemp()
		{
			// Needs at least two stars for spacing to mean anything.
			if ( tempOrbits.Count < 2 )
				return;

			// Stars try to get into a circle.

			if ( easeStar == null || !easeStar.isActive || easeStar.ownOrbit == null ||
				easeStar.ownOrbit.parent != this )
				easeStar = tempOrbits[0].moon;

			tempOrbits.Sort();
			// Rotates the sorted list so easeStar comes first. easeStar was taken from this list
			// or kept only while it still orbits this multi-star, and the loop ends only when it
			// is found.
			while ( tempOrbits[0].moon != easeStar )
			{
				var ro = tempOrbits[0];
				tempOrbits.RemoveAt(0);
				tempOrbits.Add(ro);
			}

			float speed = 0;
			for (int i = 0; i < tempOrbits.Count; ++i)
				speed += tempOrbits[i].PerpSpeed;
			speed /= tempOrbits.Count;
			// Stars are eased toward even spacing from the first star: with 4 stars, targets lie
			// Pi/2 apart. Their perpendicular speeds are eased toward the average speed.
			float factor = MathHelper.TwoPi / tempOrbits.Count;

			for ( int i = 0; i < tempOrbits.Count; ++i )
			{
				// First moon always tries to keep the same relative angle.
				// So we are anything but the first moon, we rely on our neighbor to distant angle.
				float easedAngle = tempOrbits[0].CurrentAngle + factor * i;
				float copy = tempOrbits[i].CurrentAngle;
				Funk.EasedAngle(ref copy, easedAngle, 10);
				tempOrbits[i].CurrentAngle = copy;

				float spdPerp = tempOrbits[i].PerpSpeed;
				Funk.EasedFloat(ref spdPerp, speed, 10);
				tempOrbits[i].PerpSpeed = spdPerp;
			}
		}

		public int StarCount()
		{
			FillTemp();
			return tempOrbits.Count;
		}

		/// <summary>
		/// Stars are never absorbed here. Any other body goes to the lightest star, so at least one
		/// star moon is required.
		/// </summary>
		public override void Absorb( Body body )
		{
			if ( body.bodyType == BodyType.Star )
			{
				return;
			}
			// take smallest into consideration.
			Body smallest = null;
			for ( int i = 0; i < moonOrbits.Count; ++i )
			{
				if ( moonOrbits[i].moon.bodyType != BodyType.Star )
					continue;

				if ( smallest == null  ||  moonOrbits[i].moon.mass < smallest.mass )
					smallest = moonOrbits[i].moon;
			}
			smallest.Absorb(body);
		}

		/// <summary>
		/// Draws nothing: the stars draw themselves.
		/// </summary>
		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
		{
		}

		/// <summary>
		/// Uses the same pooling rule as NewBlackHole, so the container must already hold an object
		/// when the pool is empty.
		/// </summary>
		public static MultiStar NewMultiStar( PooledDepthContainer<MultiStar> container, Vector2 position )
		{
			// if we are out, just create a new one on demand.
			if ( container.IsPoolEmpty() )
			{
				World world = container.objects[0].world;
				const int initialPeekCount = 10;
				for (int i = 0; i < initialPeekCount; ++i)
					container.AddToPool(new MultiStar(world, world.Graphics, container));
			}

			// fetch a pooled one
			MultiStar blackHole = container.GetNewObject();
			blackHole.Activate(position);

			return blackHole;
		}
	}

	/// <summary>
	/// Not pooled: its null container makes Remove skip ReturnObject. Body.Update never arranges
	/// its orbit tree.
	/// </summary>
	public class BossMultiStar : MultiStar
	{
		public BossMultiStar( World world, GraphicsDepthManager graphics )
			: base( world, graphics, null )
		{
		}

		public void ActivateBoss( Vector2 position )
		{
			Activate(position);
		}

		public override void Update(float elapsed)
		{
			Update( elapsed, this.world.Particles.BodyExtraParticles );

			if ( !missionObject && !world.Camera.OnScreen(position, 4000) )
			{
				if (!world.Player.isControl(this))
					world.RemoveObject(this);
			}
		}

		public override void Update(float elapsed, ParticleCPUSystem<ParticleCPU> particleSystem)
		{
			// Skips MultiStar's logic, so there are no shields, no star easing and no removal when
			// it has no stars. Only the summed mass is kept.
			CallBodyUpdate(elapsed);

			FillTemp();
			mass = 0;
			for (int i = 0; i < tempOrbits.Count; ++i)
			{
				mass += tempOrbits[i].moon.mass;
			}
		}
	}
}
