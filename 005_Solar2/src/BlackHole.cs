/*
 * Runs a pooled black hole that swallows whatever it collides with, adds the victim's mass to its
 * own and grows as its mass rises. NewBlackHole takes an instance from a PooledDepthContainer and
 * calls the private Activate, which restarts the eased scale from zero and starts a looped
 * positional sound. Remove hands the instance back to the same container. Each Update refreshes
 * that sound and recomputes scale and radius from mass. It also spawns inward-falling particles,
 * may start the Big Crunch endgame, and removes the hole once it is far off-screen.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;


namespace Solar2
{
	public class BlackHole : Body
	{
		/// <summary>
		/// Pool that created this instance. Remove returns the object here, so it must be the
		/// container that was passed to NewBlackHole.
		/// </summary>
		public PooledDepthContainer<BlackHole> container;

		public Anim particleAnim;
		/// <summary>
		/// Looping positional sound, or null when none is playing; the null check in Activate
		/// relies on this to avoid starting a second loop.
		/// </summary>
		public SoundEffectInstance loopedEffect;

		/// <summary>
		/// Holds the scale target set from mass each frame and eases toward it, so growth after
		/// absorbing mass is gradual rather than a jump.
		/// </summary>
		public DynamicEasedFloat easedScale = new DynamicEasedFloat(30);
		/// <summary>
		/// Limits the trail particles to one burst per 1/60 s of elapsed time.
		/// </summary>
		Timer timer = new Timer(1 / 60f);


		public BlackHole(World world, GraphicsManager graphics, PooledDepthContainer<BlackHole> container)
			: base(world, graphics)
		{
			this.container = container;

			bodyType = BodyType.BlackHole;
			scale = 1;

			easedScale.AbsoluteValue = 1;
			radius = 150;

			particleAnim = graphics.GetAnim("gameplay", 68);
			anim = graphics.GetAnim("gameplay", 18);

			color = Color.White;
		}

		void Activate(Vector2 position, float mass)
		{
			base.Activate();

			this.position = position;
			this.mass = mass;

			// Resetting to zero makes a reused hole grow in from nothing, with its radius starting
			// at 50.
			easedScale.AbsoluteValue = 0;
			scale = easedScale.Value;
			radius = 50 + scale * 50;

			if (loopedEffect == null && world != null && world.AudioXACT.SoundEffectEnabled)
			{
				CueWrapper loop = world.AudioXACT.GetCueWrapper("loop_blackhole");
				loopedEffect = loop.Play(true, false, world.AudioXACT.Listener, emitter);
			}
		}

		#region Event functions

		public override void Deactivate()
		{
			base.Deactivate();

			if (loopedEffect != null && loopedEffect.State != SoundState.Stopped)
				loopedEffect.Stop(true);
			loopedEffect = null;
		}

		public override void Remove()
		{
			base.Remove();
			container.ReturnObject(this);
		}

		public override void Update(float elapsed)
		{
			base.Update(elapsed);

			if (loopedEffect != null)
			{
				CueWrapper loop = world.AudioXACT.GetCueWrapper("loop_blackhole");
				loop.UpdateInstance3D(loopedEffect, world.AudioXACT.Listener, emitter);
			}

			Update(elapsed, world.Particles.BodyExtraParticles);

			// Only a player-controlled hole past a mass of one million starts the endgame, and the
			// isEndgame check keeps it from starting twice.
			if (mass > 1000000 && !world.God.isEndgame && world.Player.isControl(this))
			{
				world.God.BeginEndgame(GameStage.BigCrunch);
				world.WorldObjectives.TryTripObjective("o_bigCrunch");
			}

			// Mission holes and the player's hole stay alive however far they drift; others are
			// removed once outside the camera view plus a 5000 margin.
			if (!missionObject && !world.Camera.OnScreen(position, 5000) && !world.Player.isControl(this))
				world.RemoveObject(this);
		}

		public override void Update(float elapsed, ParticleCPUSystem particleSystem)
		{
			// The target scale grows linearly with mass. Mass 1,000,000 gives (4 + .2) * .3333 ≈
			// 1.4 and, once eased, a radius of 50 + 1.4 * 50 = 120. Mass 0 still gives about .067.
			easedScale.Value = (4e-06f * mass + .2f) * .3333f;
			easedScale.Update(elapsed);
			scale = easedScale.Value;
			radius = 50 + scale * 50;

			// Special trail particles
			if (timer.Update(elapsed))
			{
				for (int i = 0; i < 1; i++)
				{
					float angle = Funk.RandAngle();
					Vector2 position = Funk.Polar(angle, radius);
					// The velocity is -2.5 times the offset, so a particle moving at it covers the
					// distance to the centre in .4 s; its size follows scale as 3 * scale + 5.
					Vector2 velocity = -position * 2.5f;
					particleSystem.NewSimpleParticle(particleAnim, this, position, velocity,
						Funk.RandAngle(), 5, .4f, Color.White, 0, .6f, 3 * scale + 5, 0, Funk.RandMirror());
				}

				// The second burst starts at 40% of the radius, with particles at 40% of the size,
				// forming an inner ring.
				for (int i = 0; i < 1; i++)
				{
					float angle = Funk.RandAngle();
					Vector2 position = Funk.Polar(angle, radius * .4f);
					Vector2 velocity = -position * 2.5f;
					particleSystem.NewSimpleParticle(particleAnim, this, position, velocity,
						Funk.RandAngle(), 3, .4f, Color.White, 0, .8f, (3 * scale + 5) * .4f, 0, Funk.RandMirror());
				}
			}
		}

		public override void Collision(Body other, float force)
		{
			// Absorb the body
			float massFactor = other.bodyType == BodyType.BlackHole ? 1 : 1;
			// The whole mass of the other body is added, so merging two holes yields the sum of
			// their masses.
			mass += other.mass * massFactor;

			world.God.Missions.BlackHoleSucked(this, other);

			Absorb(other);

			// Player case
			if (world.Player.isControl(other))
				world.Player.PlayerDestroyed();
		}

		public void AbsorbShip(Ship ship)
		{
			// A ship adds exactly one unit of mass, whatever its size.
			mass++;

			Vector2 relativePosition;
			Vector2.Subtract(ref ship.position, ref position, out relativePosition);

			// -2.857143 is -1/.35, matching the .35 passed below, so moving at this velocity for
			// that span carries the ship sprite onto this hole's centre.
			Vector2 relativeVelocity = relativePosition * -2.857143f;

			// if not from the fleet - add to kills
			if (!ship.isNomad)
				ship.life.OwnShipDestroyedEvent(this);

			// Only non-nomad ships report the loss to their life above; every ship is then
			// destroyed and drawn falling in.
			ship.Destroy(false);

			world.AudioXACT.PlayBasicCue("absorbed_ship", emitter, world.Camera);

			world.Particles.AbsorbParticles.NewSimpleParticle(ship.anim, this,
				relativePosition, relativeVelocity, ship.rotation-MathHelper.PiOver2,
				.35f, ship.teamColor, 1, 1, ship.scale, ship.scale * 0, SpriteEffects.None);

			world.God.Missions.BlackHoleSucked(this, ship);
		}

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

			// Passes finalAlpha 1 and scaleFactor 0, so absorbed bodies stay opaque but shrink to
			// nothing as they fall in. The base Absorb(Body) uses 0 and .2 instead.
			base.Absorb(body, 1, 0);
			world.RemoveObject(body);
		}
		#endregion

		public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			// Overridable Draw function
			spriteBatch.Draw(spritesheet.Texture, localPosition, anim.GetRectangle(), Color.White, rotation,
				anim.GetOrigin(), localScale, SpriteEffects.None, 1);

            if (World.UseTrollFace && world != null)
            {
                // The overlay scale follows the hole's own: localScale 1 gives .9, and localScale
                // 2 gives 1.5.
                float localScale2 = localScale * .6f + .3f;

                Anim trollFace = world.Graphics.GetAnim("gameplay", 71);
                spriteBatch.Draw(spritesheet.Texture, localPosition, trollFace.GetRectangle(), Color.White, 0,
                    trollFace.GetOrigin(), localScale2, SpriteEffects.None, 1);
            }
		}

		public static BlackHole NewBlackHole(PooledDepthContainer<BlackHole> container, Vector2 position, float mass)
		{
			// Refilling reads the world from objects[0], so the container must already hold at
			// least one object. Ten new holes are added each time the pool runs dry.
			if (container.IsPoolEmpty())
			{
				World world = container.objects[0].world;
				for (int i = 0; i < 10; i++)
					container.AddToPool(new BlackHole(world, world.Graphics, container));
			}
			BlackHole blackHole = container.GetNewObject();
			blackHole.Activate(position, mass);
			return blackHole;
		}
	}
}
