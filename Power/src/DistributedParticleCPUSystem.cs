/*
 * Pools particle objects and the containers that group them, so effects can be spawned and retired
 * without new allocations. A caller takes a container from GetContainer, then asks for particles
 * through NewSimpleParticle or GetRawParticle; each particle comes from the shared particle pool
 * and is added to that container, and the container's first particle marks it active. Update
 * advances every active container, and once a container has no particles it is flagged inactive,
 * reported through the optional deactivation callback and returned to the container pool.
 * Containers give their particles back through ReturnParticle, which is installed on each
 * container when it is built.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power
{
	public class DistributedParticleCPUSystem<C, P> where C : DistributedParticleCPUContainer<P>, new() where P : ParticleCPU, new()
	{
		/// <summary>
		/// One particle pool shared by every container of this system.
		/// </summary>
		GenericPool<P> particles;
		GenericPool<C> containers;

		/// <summary>
		/// These factories fill the pools and also build the single extra item when an empty pool
		/// grows.
		/// </summary>
		CreateContainer<P> createNewContainer;
		CreateParticle<P> createNewParticle;

		/// <summary>
		/// Optional callback; when it is null, deactivation is silent.
		/// </summary>
		ManagerContainerDeactivated<C, P> containerDeactivated;

		/// <summary>
		/// When true, an empty particle pool grows by one item per request; when false, requests
		/// return null instead.
		/// </summary>
		bool createMoreParticles = false;

		/// <summary>
		/// Containers holding particles that have not yet been handed back; Update and
		/// ClearAllParticles walk it backwards.
		/// </summary>
		List<C> activeContainers = new List<C>();

		public DistributedParticleCPUSystem(int particleCount, int containerCount, bool createMoreParticles, CreateParticle<P> createNewParticle, CreateContainer<P> createNewContainer)
		{
			// The factories must be assigned before CreateParticles and CreateContainers run,
			// because both call them.
			this.createMoreParticles = createMoreParticles;
			this.createNewParticle = createNewParticle;
			this.createNewContainer = createNewContainer;

			CreateParticles(particleCount);
			CreateContainers(containerCount);
		}

		public DistributedParticleCPUSystem(int basicParticlesCount, int basicContainersCount, bool createMoreParticles)
		{
			this.createMoreParticles = createMoreParticles;

			// Without user factories, particles are built with P's own constructor.
			createNewParticle = CreateParticleCPU<P>;
			// Containers are built with C's parameterless constructor.
			createNewContainer = () => new C();

			CreateParticles(basicParticlesCount);
			CreateContainers(basicContainersCount);
		}

		public DistributedParticleCPUSystem(int basicParticlesCount, int basicContainersCount, bool createMoreParticles, CreateContainer<P> createNewContainer)
		{
			this.createMoreParticles = createMoreParticles;

			createNewParticle = CreateParticleCPU<P>;
			this.createNewContainer = createNewContainer;

			CreateParticles(basicParticlesCount);
			CreateContainers(basicContainersCount);
		}

		public void SetDeactivatedEvent(ManagerContainerDeactivated<C, P> containerDeactivated)
		{
			this.containerDeactivated = containerDeactivated;
		}

		/// <summary>
		/// Builds a new pool and assigns it to the field, replacing the previous pool. With count 0
		/// and createMoreParticles false, every particle request returns null.
		/// </summary>
		public void CreateParticles(int count)
		{
			P[] array = new P[count];
			for (int i = 0; i < count; i++)
				array[i] = createNewParticle();

			particles = new GenericPool<P>(array);
		}

		public void CreateContainers(int count)
		{
			C[] array = new C[count];
			for (int i = 0; i < count; i++)
			{
				array[i] = (C)createNewContainer();
				// Wires the container back to this system so the particles it drops return to this
				// pool.
				array[i].SetRemoveParticle(ReturnParticle);
			}

			containers = new GenericPool<C>(array);
		}

		/* easy to use method to just draw a single texture related to this particle system */
		public void NewSimpleParticle(C container, Anim anim, Vector2 position, Vector2 velocity, float rotationSpeed, float time, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror)
		{
			// Uses a random starting angle and white faded by alpha, so startAlpha 0.5 gives
			// Color.White * 0.5; the origin at half the sprite size rotates it about its centre.
			NewSimpleParticle(container,
				anim,
				0, ParticleAnimationType.None, null,
				position,
				velocity,
				Funk.RandAngle(),
				rotationSpeed,
				time,
				(Color.White * startAlpha),
				(Color.White * endAlpha),
				new Vector2(startScale),
				new Vector2(endScale),
				anim.GetSize() * 0.5f,
				mirror);
		}
		public void NewSimpleParticle(C container, Anim anim, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror)
		{
			// The rotation is fixed here, because rotationSpeed is passed as 0.
			NewSimpleParticle(container,
				anim,
				0, ParticleAnimationType.None, null,
				position,
				velocity,
				rotation,
				0,
				time,
				(color * startAlpha),
				(color * endAlpha),
				new Vector2(startScale),
				new Vector2(endScale),
				anim.GetSize() * 0.5f,
				mirror);
		}
		public void NewSimpleParticle(C container, Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror)
		{
			NewSimpleParticle(container,
				anim,
				0, ParticleAnimationType.None, relativePosition,
				position,
				velocity,
				rotation,
				0,
				time,
				(color * startAlpha),
				(color * endAlpha),
				new Vector2(startScale),
				new Vector2(endScale),
				anim.GetSize() * 0.5f,
				mirror);
		}

		public void NewSimpleParticle(C container, Anim anim, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color color, float startAlpha, float endAlpha, float startScale, float endScale, SpriteEffects mirror)
		{
			NewSimpleParticle(container,
				anim,
				0, ParticleAnimationType.None, relativePosition,
				position,
				velocity,
				rotation,
				rotationSpeed,
				time,
				(color * startAlpha),
				(color * endAlpha),
				new Vector2(startScale),
				new Vector2(endScale),
				anim.GetSize() * 0.5f,
				mirror);
		}
		/* easy to use method to just draw a single texture related to this particle system */

		public P NewSimpleParticle(C container, Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, Vector2 origin, SpriteEffects mirror)
		{
			// Null means the pool was empty and growth is disabled; otherwise the particle is
			// already in the container before Init runs.
			P particle = GetRawParticle(container);
			if (particle == null)
				return null;

			particle.Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, origin, mirror);
			return particle;
		}

		//just get the raw particle itself and do I want
		public P GetRawParticle(C container)
		{
			if (particles.IsPoolEmpty())
			{
				if (createMoreParticles)
				{
					particles.AddToPool(createNewParticle());
				}
				else
				{
					return null;
				}
			}

			P particle = particles.GetNextItem();

			// The IsActive check registers the container in activeContainers only once, on its
			// first particle, however many particles are later added.
			container.AddParticle(particle);
			if (!container.IsActive)
			{
				activeContainers.Add(container);
				container.isActive = true;
			}

			return particle;
		}

		public void ReturnParticle(P particle)
		{
			// Clears relativePosition so a pooled particle no longer refers to the object it
			// followed.
			particle.relativePosition = null;
			particles.ReturnItem(particle);
		}

		public void ClearAllParticles()
		{
			while (particles.Count > 0)
				ReturnParticle(particles[0]);

			// Each container is emptied, flagged inactive and reported before it goes back to the
			// pool; the list is cleared once the loop ends.
			for (int i = activeContainers.Count - 1; i >= 0; i--)
			{
				activeContainers[i].ClearAllParticles();
				activeContainers[i].isActive = false;
				if (containerDeactivated != null)
				{
					containerDeactivated(this, activeContainers[i]);
				}
				ReturnContainer(activeContainers[i]);
			}

			activeContainers.Clear();
		}

		public C GetContainer()
		{
			C container;
			// Unlike particles, containers always grow on demand, whatever createMoreParticles
			// says.
			if (containers.IsPoolEmpty())
			{
				C c = (C)createNewContainer();
				c.SetRemoveParticle(ReturnParticle);
				containers.AddToPool(c);
			}

			container = containers.GetNextItem();

			// The container is not tracked yet; it only joins activeContainers once GetRawParticle
			// adds a particle to it.
			return container;
		}

		public void ReturnContainer(C container)
		{
			containers.ReturnItem(container);
		}

		public void Update(float elapsed)
		{
			// Walking backwards lets RemoveAt(i) drop entries without skipping the next container.
			for (int i = activeContainers.Count - 1; i >= 0; i--)
			{
				activeContainers[i].Update(elapsed);
				if (!activeContainers[i].HasParticles)
				{
					activeContainers[i].isActive = false;
					if (containerDeactivated != null)
					{
						containerDeactivated(this, activeContainers[i]);
					}
					ReturnContainer(activeContainers[i]);
					activeContainers.RemoveAt(i);
				}
			}
		}

		//unless done by the user, the base creation of particles is defined here
		PP CreateParticleCPU<PP>() where PP : ParticleCPU, new() => new PP();
	}
}
