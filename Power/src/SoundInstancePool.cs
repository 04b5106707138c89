using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	/// <summary>
	/// Holds a fixed set of instances of one SoundEffect, handed out round-robin. A sound therefore
	/// plays at most totalInstances times at once through the pool.
	/// </summary>
	public class SoundInstancePool
	{
		AudioManager manager;
		SoundEffect effect;
		SoundEffectInstance[] instances;
		string link;

		int totalInstances;

		/// <summary>
		/// This is the next slot to hand out. Forced and unforced lookups share it.
		/// </summary>
		int currentInstance = 0;

		public int TotalInstances
		{
			get { return totalInstances; }
		}

		public bool LoadedIn = false;
		public int Priority = 0;
		public SoundInstancePool(AudioManager manager, SoundEffect effect, int totalInstances, int priority)
		{
			this.manager = manager;
			this.effect = effect;
			this.totalInstances = totalInstances;
			this.Priority = priority;

			//the maximum number a single sound might play at once
			instances = new SoundEffectInstance[totalInstances];

			//some audio may be in the sound sheets to reference but not actually loaded yet
			if (effect != null)
			{
				//create instances
				for (int x = 0; x < totalInstances; x++)
				{
					instances[x] = effect.CreateInstance();
				}
			}

			LoadedIn = true;
		}

		public SoundInstancePool(AudioManager manager, string link, int totalInstances, int priority)
		{
			this.manager = manager;
			this.totalInstances = totalInstances;
			this.link = link;
			this.Priority = priority;

			//the maximum number a single sound might play at once
			instances = new SoundEffectInstance[totalInstances];

			//the effect is loaded later through Load()
			LoadedIn = false;
		}

		public void Load(ContentManager content)
		{
			effect = content.Load<SoundEffect>(link);

			//create instances
			for (int x = 0; x < totalInstances; x++)
			{
				instances[x] = effect.CreateInstance();
			}

			LoadedIn = true;
		}

		public void Unload()
		{
			//stop all the instances we have, and destroy/unload the  instances
			for (int x = 0; x < totalInstances; x++)
			{
				manager.StopInstance(instances[x]);
				instances[x] = null;
			}

			effect = null;

			LoadedIn = false;
		}

		/// <summary>
		/// Returns a sound that is either currently unused, or the next one in the cycle if forced
		/// </summary>
		/// <param name="force">should we force a sound instance if all are playing?</param>
		public SoundEffectInstance GetInstance(bool force = false)
		{
			// A pool with zero instances, or with no effect loaded, never supplies one.
			if (instances.Length == 0 || instances[0] == null)
				return null;

			//return the oldest playing item
			if (force)
			{
				// The slot at the cursor is reused even while playing, after stopping it. Because
				// the cursor cycles in order, this is the earliest handed out.
				SoundEffectInstance instance = instances[currentInstance];

				//stop playing the item we cycled back to
				if (instance.State != SoundState.Stopped)
				{
					manager.StopInstance(instance);
				}

				currentInstance++;
				if (currentInstance >= totalInstances)
					currentInstance = 0;

				return instance;
			}
			//attempt to find an item that is already stopped, and return that one
			else
			{
				SoundEffectInstance instance;
				// Each slot is checked at most once, starting at the cursor. The cursor is left
				// just past the slot returned.
				int instanceStart = currentInstance;

				//loop through each of our instances once until we find one that's available
				do
				{
					instance = instances[currentInstance];

					currentInstance++;
					if (currentInstance >= totalInstances)
						currentInstance = 0;

					if (instance.State == SoundState.Stopped)
						return instance;
				} while (currentInstance != instanceStart);
			}

			return null; //no free instance found
		}

		/// <summary>
		/// Determines whether this pool has an instance it can supply with its GetInstance() SoundInstancePool
		/// </summary>
		public bool HasFreeInstance()
		{
			for (int x = 0; x < instances.Length; x++)
			{
				if (instances[x] != null && instances[x].State == SoundState.Stopped)
					return true;
			}

			return false;
		}

		/// <summary>
		/// The returned instance is not in the pool, so pause, resume and stop do not reach it.
		/// </summary>
		public SoundEffectInstance CreateNewInstance()
		{
			if (effect == null)
				return null;

			return effect.CreateInstance();
		}

		public void PauseAllInstances()
		{
			for (int x = 0; x < instances.Length; x++)
			{
				// Slots can be null after Unload or when built without an effect.
				if (instances[x] != null && instances[x].State == SoundState.Playing)
					instances[x].Pause();
			}
		}

		public void ResumeAllInstances()
		{
			for (int x = 0; x < instances.Length; x++)
			{
				if (instances[x] != null && instances[x].State == SoundState.Paused)
					instances[x].Resume();
			}
		}

		public void StopAllInstances()
		{
			for (int x = 0; x < instances.Length; x++)
			{
				if (instances[x] != null && !instances[x].IsDisposed)
				{
					manager.StopInstance(instances[x]);
				}
			}
		}

		/// <summary>
		/// The clone shares the effect but gets its own instances. A pool with no effect clones to
		/// null slots.
		/// </summary>
		public SoundInstancePool Clone()
		{
			return new SoundInstancePool(manager, effect, totalInstances, Priority);
		}
	}
}
