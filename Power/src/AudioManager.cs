/*
 * Loads sound effects and songs from wave sheets into named pools, wraps each pool in a cue, and
 * plays, pauses and stops them while capping how many effect instances sound at once.
 * LoadSoundEffects must run before CreateCueWrappersOnWaveSheets, which creates one CueWrapper for
 * each pool under the same name; the cue and lookup methods then go through those wrappers.
 * CueWrapper calls back into PlayInstance. When culling is on, PlayInstance records each started
 * instance with its priority and the game time stamped by Update, and evicts the lowest-priority,
 * oldest entries when the limit would be exceeded. Update also drops entries whose instances have
 * stopped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Power
{
	public class AudioManager
	{
		/// <summary>
		/// Read by PlayInstance, StopInstance and Update; when false, no instance is tracked and
		/// SoundEffectLimit is ignored.
		/// </summary>
		public static bool DoSoundEffectCulling = true;
		/// <summary>
		/// Maximum number of tracked playing instances; a two-instance pan play counts as two.
		/// </summary>
		public static int SoundEffectLimit = 32;

		/// <summary>
		/// One tracked instance, with the priority it was started at and the game time in seconds
		/// when it started; PurgeLowestOldestSoundEffect uses both to pick what to evict.
		/// </summary>
		private struct PlayingInstance
		{
			static public PlayingInstance Worst = new PlayingInstance() { priority = -1, startTime = 0f };
			public SoundEffectInstance instance;
			public int priority;
			public float startTime;

		};

		/// <summary>
		/// Holds instances started through PlayInstance while culling is on; entries leave on
		/// StopInstance, when found stopped, or when evicted.
		/// </summary>
		private List<PlayingInstance> allPlayingInstances = new List<PlayingInstance>();

		/// <summary>
		/// Game time in seconds copied in Update; every instance added in the same frame gets the
		/// same value, so same-frame plays tie on age.
		/// </summary>
		private float currentStartTime = 0f;


		/// <summary>
		/// Stays null until LoadSoundEffects runs, and the loops that walk it need it loaded first.
		/// </summary>
		protected Dictionary<string, SoundInstancePool> soundEffectPools = null;
		protected Dictionary<string, CueWrapper> soundEffectCues = new Dictionary<string, CueWrapper>(10);
		private Dictionary<string, float> globalSoundEffectVariables = new Dictionary<string, float>(4);

		protected Dictionary<string, Song> songs = null;




		protected AudioListener listener = new AudioListener();
		public AudioListener Listener
		{
			get { return listener; }
		}


		public AudioManager()
		{
		}


		#region Loading

		/// <summary>
		/// Both dictionaries are recreated, so a second call discards earlier pools and songs.
		/// Within one call, a repeated effect name keeps its first pool, while a repeated song name
		/// makes Dictionary.Add throw.
		/// </summary>
		public void LoadSoundEffects(WaveSheet[] waveSheets)
		{
			soundEffectPools = new Dictionary<string, SoundInstancePool>();
			songs = new Dictionary<string, Song>();

			for (int i = 0; i < waveSheets.Length; i++)
			{
				for (int s = 0; s < waveSheets[i].TotalSounds; s++)
				{
					string name = waveSheets[i].GetName(s);
					if (waveSheets[i].IsSoundEffect(s))
					{
						if (!soundEffectPools.ContainsKey(name))
						{
							soundEffectPools.Add(name, new SoundInstancePool(this, waveSheets[i].GetSound(s), waveSheets[i].GetInstances(s), waveSheets[i].GetPriority(s)));
						}
					}
					else if (waveSheets[i].IsSoundEffectUnloaded(s))
					{
						if (!soundEffectPools.ContainsKey(name))
						{
							soundEffectPools.Add(name, new SoundInstancePool(this, waveSheets[i].GetLink(s), waveSheets[i].GetInstances(s), waveSheets[i].GetPriority(s)));
						}
					}
					else if (waveSheets[i].IsSong(s))
					{
						songs.Add(name, waveSheets[i].GetSong(s));
					}
				}
			}
		}

		/// <summary>
		/// Must follow LoadSoundEffects; a second call throws on the first name already in
		/// soundEffectCues.
		/// </summary>
		public void CreateCueWrappersOnWaveSheets()
		{
			foreach (KeyValuePair<string, SoundInstancePool> pair in soundEffectPools)
			{
				soundEffectCues.Add(pair.Key, new CueWrapper(this, pair.Value));
			}
		}

		/// <summary>
		/// Empty here; being virtual, a subclass can override it to configure the cue wrappers
		/// through AddBasicSettings or the RPC methods.
		/// </summary>
		public virtual void ScriptCues()
		{

		}

		#endregion


		#region Cueing / GetInstance
		public bool ContainsCue(string cueName)
		{
			return soundEffectCues.ContainsKey(cueName);
		}

		public void PlayBasicCue(string cueName)
		{
			if (!soundEffectCues.ContainsKey(cueName)) return;
			soundEffectCues[cueName].Play(false, true);
		}
		/// <summary>
		/// Pans against the shared listener and uses the camera half-width as the pan radius, which
		/// CueWrapper scales by 0.8.
		/// </summary>
		public void PlayBasicCue(string cueName, AudioEmitter emitter, WorldCamera camera)
		{
			if (!soundEffectCues.ContainsKey(cueName)) return;
			soundEffectCues[cueName].Play(false, true, listener, emitter, camera.CameraHalfWidth(), CueWrapper.MaxPan);
		}

		public CueWrapper GetCueWrapper(string cueName)
		{
			if (!soundEffectCues.ContainsKey(cueName)) return null;
			return soundEffectCues[cueName];
		}

		/// <summary>
		/// Both this and GetNewSoundEffectInstance ask the cue's pool for CreateNewInstance and
		/// return null for an unknown cue; the instance is not tracked for culling until it goes
		/// through PlayInstance.
		/// </summary>
		public SoundEffectInstance GetSoundEffectInstance(string cue)
		{
			if (soundEffectCues.ContainsKey(cue))
				return soundEffectCues[cue].SoundPool.CreateNewInstance();
			return null;
		}
		public SoundEffectInstance GetNewSoundEffectInstance(string cue)
		{
			if (soundEffectCues.ContainsKey(cue))
				return soundEffectCues[cue].SoundPool.CreateNewInstance();
			return null;
		}

		public Song GetSong(string songName)
		{
			if (songs.ContainsKey(songName))
				return songs[songName];

			return null;
		}

		#endregion


		#region GlobalSoundEffectVariables

		public void SetGlobalSoundEffectVariable(string variableName, float value)
		{
			if (!globalSoundEffectVariables.ContainsKey(variableName))
				globalSoundEffectVariables.Add(variableName, value);
			else
				globalSoundEffectVariables[variableName] = value;
		}

		/// <summary>
		/// Unlike the setter, a name that was never set throws instead of returning a default.
		/// </summary>
		public float GetGlobalSoundEffectVariable(string variableName)
		{
			if (globalSoundEffectVariables.ContainsKey(variableName))
				return globalSoundEffectVariables[variableName];

			throw new Exception("GlobalSoundEffectVariable not found: " + variableName);
		}

		#endregion



		#region VolumeCategories

		public void SetCategoryVolume(string category, float volume)
		{
		}

		public void PauseCategory(string category)
		{
		}

		public void ResumeCategory(string category)
		{
		}

		#endregion



		#region Control

		public void PauseAllSoundEffects()
		{
			foreach (KeyValuePair<string, SoundInstancePool> pair in soundEffectPools)
			{
				pair.Value.PauseAllInstances();
			}
		}

		public void ResumeAllSoundEffects()
		{
			foreach (KeyValuePair<string, SoundInstancePool> pair in soundEffectPools)
			{
				pair.Value.ResumeAllInstances();
			}
		}

		public void StopAllSoundEffects()
		{
			foreach (KeyValuePair<string, SoundInstancePool> pair in soundEffectPools)
			{
				pair.Value.StopAllInstances();
			}
		}

		/// <summary>
		/// Sets the framework-wide SoundEffect.MasterVolume, which applies to every sound effect,
		/// not only to the pools here.
		/// </summary>
		public void SetSoundEffectsVolume(float volume)
		{
			SoundEffect.MasterVolume = volume;
		}
		#endregion

		#region Sound Effect Culling
		/// <summary>
		/// Single-instance form; returns whether the instance started and was accepted.
		/// </summary>
		public bool PlayInstance(SoundEffectInstance instance, int priority, bool force = false)
		{
			return PlayInstance(instance, null, priority, force);
		}
		//Special case where the second instance is only used for the dummy pan logic.
		public bool PlayInstance(SoundEffectInstance instance1, SoundEffectInstance instance2, int priority, bool force)
		{
			if (DoSoundEffectCulling)
			{
				int numberAddingInstances = instance2 == null ? 1 : 2;
				// First tries to free room by dropping entries whose instances have already
				// stopped.
				if (allPlayingInstances.Count + numberAddingInstances > SoundEffectLimit)
				{
					UpdateStoppedInstances(true);
				}

				// Without force the play is refused while still full: with a limit of 32, 32 live
				// entries and two instances to add, it returns false.
				if (!force && allPlayingInstances.Count + numberAddingInstances > SoundEffectLimit)
				{
					return false;
				}

				// With force, entries are evicted until there is room; in that example two
				// evictions leave 30, and adding the pair brings the count back to 32.
				while (allPlayingInstances.Count + numberAddingInstances > SoundEffectLimit && allPlayingInstances.Count > 0)
				{
					PurgeLowestOldestSoundEffect();
				}
			}

			bool fail = false;

			try
			{
				// Play can throw InstancePlayLimitException at the platform voice limit; the
				// instance is then stopped and false is returned without tracking it.
				instance1.Play();
				fail = false;
			}
			catch (InstancePlayLimitException)
			{
				instance1.Stop(true);
				fail = true;
			}

			if (fail)
			{
				return false;
			}

			if (instance2 != null)
			{
				try
				{
					instance2.Play();
					fail = false;
				}
				catch (InstancePlayLimitException)
				{
					// If the second instance fails, the already playing first one is stopped too,
					// so a pair never plays half.
					instance1.Stop(true);
					instance2.Stop(true);
					fail = true;
				}
			}

			if (fail)
			{
				return false;
			}

			if (DoSoundEffectCulling)
			{
				// Removing earlier entries for the same instance keeps a replayed instance from
				// being tracked twice.
				RemoveAllExistingInstances(instance1);
				if (instance2 != null)
				{
					RemoveAllExistingInstances(instance2);
				}

				allPlayingInstances.Add(new PlayingInstance { instance = instance1, priority = priority, startTime = currentStartTime });
				if (instance2 != null)
				{
					allPlayingInstances.Add(new PlayingInstance { instance = instance2, priority = priority, startTime = currentStartTime });
				}
			}
			return true;
		}

		public void StopInstance(SoundEffectInstance instance)
		{
			if (DoSoundEffectCulling)
			{
				RemoveAllExistingInstances(instance);
			}
			instance.Stop(true);
		}

		private void RemoveAllExistingInstances(SoundEffectInstance instance)
		{
			for (int i = allPlayingInstances.Count - 1; i >= 0; i--)
			{
				if (allPlayingInstances[i].instance == instance)
				{
					allPlayingInstances.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Picks the lowest priority and, among equal priorities, the earliest startTime; a full
		/// tie keeps the lower index. For priorities [2,1,1] with times [5,3,4], index 1 is
		/// evicted.
		/// </summary>
		private void PurgeLowestOldestSoundEffect()
		{
			if (allPlayingInstances.Count == 0) return;
			int lowestIndex = 0;
			for (int i = 1; i < allPlayingInstances.Count; i++)
			{
				if (allPlayingInstances[i].priority < allPlayingInstances[lowestIndex].priority)
				{
					lowestIndex = i;
				}
				else if (allPlayingInstances[i].priority == allPlayingInstances[lowestIndex].priority)
				{
					if (allPlayingInstances[i].startTime < allPlayingInstances[lowestIndex].startTime)
						lowestIndex = i;
				}
			}
			allPlayingInstances[lowestIndex].instance.Stop(true);
			allPlayingInstances.RemoveAt(lowestIndex);
		}


		/// <summary>
		/// Sums the pools' own instance counts, which can include instances never tracked here;
		/// returns 0 before loading.
		/// </summary>
		public int TotalInstances()
		{
			if (soundEffectPools == null) return 0;
			int instances = 0;

			foreach (KeyValuePair<string, SoundInstancePool> pair in soundEffectPools)
				instances += pair.Value.TotalInstances;

			return instances;
		}

		/// <summary>
		/// Counts tracked entries only, and these can include stopped instances that have not been
		/// pruned yet.
		/// </summary>
		public int TotalPlayingInstances()
		{
			return allPlayingInstances.Count;
		}

		#endregion


		#region Update
		public void Update(GameTime gameTime)
		{
			// Plays made after this call in the same frame get this time as their startTime.
			currentStartTime = (float)gameTime.TotalGameTime.TotalSeconds;

			if (DoSoundEffectCulling)
			{
				UpdateStoppedInstances(false);
			}
		}

		public void UpdateStoppedInstances(bool too)
		{
			// Walks backwards so that RemoveAt does not shift the next unchecked entry into the
			// current index.
			for (int i = allPlayingInstances.Count - 1; i >= 0; i--)
			{
				if (allPlayingInstances[i].instance.State == SoundState.Stopped)
				{
					allPlayingInstances.RemoveAt(i);
				}
			}
		}

		public virtual void UpdateCamera(WorldCamera camera)
		{
			// The listener follows the camera centre in X and Y at a fixed Z of 500; pan only uses
			// the X difference.
			listener.Position = new Vector3(camera.CameraCenter(), 500f);
		}
		#endregion



		#region Conversion Helpers
		public static float XACTVolumeToSEVolume(float xactVolume)
		{
			// An xactVolume of 0 gives about 0.983, and each +1 multiplies the result by about
			// 1.122 (e^0.1153).
			return 0.9832088f * (float)Math.Exp(0.11532328f * xactVolume);
		}
		public static float XACTPitchToSEPitch(float xactPitch)
		{
			// Dividing by 12 maps 12 to 1.0 and -12 to -1.0, the ends of the
			// SoundEffectInstance.Pitch range.
			return xactPitch / 12.0f;
		}
		#endregion
	}
}
