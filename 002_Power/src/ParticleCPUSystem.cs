/*
 * Runs a fixed set of sprite particles on the CPU, created once in the constructor and reused
 * through a pool. The system takes a particle from the pool and Init fills it. Each frame, Update
 * moves, fades and scales it. The particle hands itself back through the manager interface when
 * its lifetime runs out or when its animation controller reports a finished segment. Draw adds an
 * optional followed position, so a particle can ride along with another object.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
	/// <summary>
	/// One pooled particle with three modes. None lives for the time it is given and fades and
	/// scales across that time. NonLooped plays its frames once, and its lifetime is frames / fps.
	/// Looped cycles its frames and is not timed, so only the controller's finish callback removes
	/// it.
	/// </summary>
	public class ParticleCPU
	{
		public ParticleAnimationType type;
		public Anim anim;
		public AnimationController controller;

		public Color startColor;
		public Color endColor;
		public Vector2 position;
		public Vector2 velocity;
		public float rotation;
		public float rotationSpeed;
		public float time;
		public float totalTime;
		public Vector2 startScale;
		public Vector2 endScale;
		public SpriteEffects mirror;

		/// <summary>
		/// These are the values actually drawn; Update recomputes them from the start/end pairs and
		/// the current animation frame.
		/// </summary>
		public Color color;
		public Vector2 scale;
		public Rectangle animRect;
		public Vector2 animOrigin;

		public IRelativePosition relativePosition;

		IParticleCPUManager manager;
		/// <summary>
		/// Init sets these flags so that Update skips the lerp when the start and end values are
		/// equal.
		/// </summary>
		bool lerpColors;
		bool lerpScale;

		public ParticleCPU(IParticleCPUManager manager)
		{
			this.manager = manager;
			// AnimationSegmentFinished is passed as the controller's callback, which returns this
			// particle to the pool.
			controller = new AnimationController(AnimationSegmentFinished, null);
		}

		public virtual void Init(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, 
			float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror)
		{
			this.anim = anim;
			this.type = type;
			this.relativePosition = relativePosition;
			this.position = position;
			this.velocity = velocity;
			this.rotation = rotation;
			this.rotationSpeed = rotationSpeed;
			this.startColor = startColor;
			this.endColor = endColor;
			this.startScale = startScale;
			this.endScale = endScale;
			this.mirror = mirror;

			lerpColors = startColor != endColor;
			lerpScale = startScale != endScale;
			color = startColor;
			scale = startScale;
			animRect = anim.GetRectangle();
			animOrigin = anim.GetOrigin();

			// None keeps the caller's time as its lifetime. NonLooped derives its lifetime from
			// the frame count, for example 12 frames at 24 fps last 0.5 s. Looped leaves time and
			// totalTime untouched because that mode never reads them.
			switch (type)
			{
				case ParticleAnimationType.None:
					this.time = 0f;
					totalTime = time;
					break;
				case ParticleAnimationType.Looped:
					controller.Reset();
					controller.NewSimpleAnimation(anim.TotalFrames, true, fps);
					break;
				case ParticleAnimationType.NonLooped:
					controller.Reset();
					controller.NewSimpleAnimation(anim.TotalFrames, false, fps);
					this.time = 0f;
					// An fps of 0 makes totalTime infinite, so the lifetime check never ends the
					// particle.
					totalTime = ((float)anim.TotalFrames) / ((float)fps);
					break;
			}
		}

		public virtual void Update(float elapsed)
		{
			position.X += velocity.X * elapsed;
			position.Y += velocity.Y * elapsed;
			rotation += rotationSpeed * elapsed;

			if (type == ParticleAnimationType.Looped)
			{
				controller.Update(elapsed);
				animRect = anim.GetRectangle(controller.currentFrame);
				animOrigin = anim.GetOrigin(controller.currentFrame);
			}
			else
			{
				time += elapsed;
				// timer is the fraction of life used: 0.3 s of a 0.6 s life gives 0.5, halfway
				// between the start and end colour and scale. A lifetime of 0 removes the particle
				// on the first Update with positive elapsed.
				float timer = time / totalTime;

				if (timer > 1f)
				{
					manager.RemoveParticle(this);
					// Returns at once so a particle already handed back to the pool is not updated
					// further this frame.
					return;
				}

				if (lerpColors)
				{
					color = Color.Lerp(startColor, endColor, timer);
				}

				if (lerpScale)
				{
					Vector2.Lerp(ref startScale, ref endScale, timer, out scale);
				}

				if (type == ParticleAnimationType.NonLooped)
				{
					controller.Update(elapsed);
					animRect = anim.GetRectangle(controller.currentFrame);
					animOrigin = anim.GetOrigin(controller.currentFrame);
				}
			}
		}

		public virtual void Draw(SpriteBatch spriteBatch, SpriteSheet sheet)
		{
			// When relativePosition is set, position is treated as an offset from the followed
			// object, and velocity still moves that offset.
			Vector2 drawPosition = position;

			if (relativePosition != null)
			{
				drawPosition += relativePosition.Position;
			}

			spriteBatch.Draw(sheet.Texture, drawPosition, animRect, color, rotation, animOrigin, scale, mirror, 1f);
		}

		public void AnimationSegmentFinished(int segmentIndex, AnimationController controller)
		{
			manager.RemoveParticle(this);
		}

		public void EndLoop()
		{
			controller.EndSegment();
		}
	}

	public class ParticleCPUSystem : IDrawableObject, IParticleCPUManager
	{
		public GenericPool<ParticleCPU> pool;

		/// <summary>
		/// Each particle is built up front with this system as its manager, so the particle count
		/// never grows past totalParticles.
		/// </summary>
		public ParticleCPUSystem(int totalParticles)
		{
			ParticleCPU[] array = new ParticleCPU[totalParticles];

			for(int i = 0; i < totalParticles; i++)
			{
				array[i] = new ParticleCPU(this);
			}
			pool = new GenericPool<ParticleCPU>(array);
		}

		public void NewSimpleParticle(Anim anim, Vector2 position, Vector2 velocity, float rotationSpeed, float time, float startAlpha, float endAlpha, 
			float startScale, float endScale, SpriteEffects mirror)
		{
			// The rotation starts at a random angle. Multiplying Color.White by an alpha scales
			// every channel, not only alpha.
			NewParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, Funk.RandAngle(), rotationSpeed, time, Color.White * (startAlpha), Color.White * (endAlpha),
				new Vector2(startScale), new Vector2(endScale), mirror);
		}

		public void NewSimpleParticle(Anim anim, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, 
			float startScale, float endScale, SpriteEffects mirror)
		{
			NewParticle(anim, 0, ParticleAnimationType.None, null, position, velocity, rotation, 0f, time, color * (startAlpha), color * (endAlpha),
				new Vector2(startScale), new Vector2(endScale), mirror);
		}

		public void NewSimpleParticle(Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, 
			float startScale, float endScale, SpriteEffects mirror)
		{
			NewParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, 0f, time, color * (startAlpha), color * (endAlpha),
				new Vector2(startScale), new Vector2(endScale), mirror);
		}

		public void NewSimpleParticle(Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color color, float startAlpha, float endAlpha, 
			float startScale, float endScale, SpriteEffects mirror)
		{
			NewParticle(anim, 0, ParticleAnimationType.None, relativePosition, position, velocity, rotation, rotationSpeed, time, color * (startAlpha), color * (endAlpha),
				new Vector2(startScale), new Vector2(endScale), mirror);
		}

		public ParticleCPU NewParticle(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, 
			float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror)
		{
			// Returns null when the pool reports empty, so callers must handle a dropped request.
			if (pool.IsPoolEmpty())
			{
				return null;
			}

			ParticleCPU particle = pool.GetNextItem();
			particle.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, mirror);
			return particle;
		}

		public void RemoveParticle(ParticleCPU particle)
		{
			// Clears the followed object so a reused particle does not keep a link to it.
			particle.relativePosition = null;
			pool.ReturnItem(particle);
		}

		public void ClearAllParticles()
		{
			while(pool.Count > 0)
			{
				RemoveParticle(pool[0]);
			}
		}

		public void Update(float elapsed)
		{
			// Walks from the end so that a particle returning itself to the pool during its own
			// Update does not disturb the indices still to be visited.
			for(int i = pool.Count - 1; i >= 0; i--)
			{
				pool[i].Update(elapsed);
			}
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheet sheet)
		{
			for (int i = 0; i < pool.Count; i++)
			{
				pool[i].Draw(spriteBatch, sheet);
			}
		}
	}
}
