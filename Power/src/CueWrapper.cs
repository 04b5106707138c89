/*
 * Computes volume, pitch and pan for one named sound from a base range and from chains of
 * multiplier functions, takes instances from a SoundInstancePool, and hands them to
 * AudioManager.PlayInstance for culling. AddBasicSettings and the Add…RPC methods configure the
 * wrapper. Each Play, SimplePlayInstance or UpdateInstance call then recomputes the values: the
 * base is drawn first, then multiplied by the global-variable and local-variable functions, and
 * for 3D calls by the listener/emitter functions. Pan comes from the horizontal distance between
 * emitter and listener. With DoubleInstancePanHack set, a panned sound plays as two instances
 * panned hard left and right, with the volume split according to the pan.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;

namespace Power
{
	public class CueWrapper
	{
		/// <summary>
		/// Pan divisor used by UpdateInstance3D; an emitter 850 units right of the listener pans
		/// +0.5 before clamping.
		/// </summary>
		public static float PanFactor = 1700f;
		/// <summary>
		/// Clamp limit that AudioManager.PlayBasicCue passes in for 3D cues.
		/// </summary>
		public static float MaxPan = 0.9f;

		/// <summary>
		/// When true, panned plays use a left/right instance pair, and UpdateInstance3D sets Pan to
		/// 0 on the single instance it is given.
		/// </summary>
		public static bool DoubleInstancePanHack = false;

		private AudioManager manager;
		private SoundInstancePool soundPool;
		public SoundInstancePool SoundPool
		{
			get { return soundPool; }
		}

		/// <summary>
		/// If AddBasicSettings is never called, these defaults give a fixed volume of 1 and a pitch
		/// of 0.
		/// </summary>
		private float minVolume = 1f;
		private float maxVolume = 1f;
		private float minPitch = 0f;
		private float maxPitch = 0f;

		/// <summary>
		/// The functions run in list order, but each result is multiplied in, so the order does not
		/// change the product.
		/// </summary>
		private List<RPCFunctionOn3D> volumeRPCs3D = new List<RPCFunctionOn3D>(4);
		private List<RPCFunctionOn3D> pitchRPCs3D = new List<RPCFunctionOn3D>(4);

		private List<RPCFunctionOnVariable> volumeRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);
		private List<RPCFunctionOnVariable> pitchRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);


		/// <summary>
		/// Keyed by variable name and paired with the temp storage, which holds the latest value
		/// set for that name.
		/// </summary>
		private Dictionary<string, RPCFunctionOnLocalVariable> localVolumeRPCVariableFunctions = new Dictionary<string, RPCFunctionOnLocalVariable>(4);
		private Dictionary<string, float> localVolumeRPCVariableTempStorage = new Dictionary<string, float>(4);



		public CueWrapper(AudioManager manager, SoundInstancePool soundPool)
		{
			this.manager = manager;
			this.soundPool = soundPool;
		}

		/// <summary>
		/// Equal min and max give fixed values; otherwise a fresh random value in the range is
		/// drawn on each play or update.
		/// </summary>
		public void AddBasicSettings(float minVolume, float maxVolume, float minPitch, float maxPitch)
		{
			this.minVolume = minVolume;
			this.maxVolume = maxVolume;
			this.minPitch = minPitch;
			this.maxPitch = maxPitch;
		}

		public void AddVolumeRPC3D(RPCFunctionOn3D function)
		{
			volumeRPCs3D.Add(function);
		}
		public void AddPitchRPC3D(RPCFunctionOn3D function)
		{
			pitchRPCs3D.Add(function);
		}

		public void AddVolumeRPCGlobalVariable(RPCFunctionOnVariable function)
		{
			volumeRPCsGlobalVariable.Add(function);
		}
		public void AddPitchRPCGlobalVariable(RPCFunctionOnVariable function)
		{
			pitchRPCsGlobalVariable.Add(function);
		}

		/// <summary>
		/// Starts the variable at 0; Dictionary.Add throws if the name was already added here or
		/// already stored by SetLocalVariableRPC.
		/// </summary>
		public void AddVolumeRPCLocalVariable(string variableName, RPCFunctionOnLocalVariable function)
		{
			localVolumeRPCVariableTempStorage.Add(variableName, 0f);
			localVolumeRPCVariableFunctions.Add(variableName, function);
		}



		/// <summary>
		/// Called by Cue... When loop is specified or when the volume is not no-audible, an instance is returned.
		/// Otherwise null is returned.
		/// </summary>
		public SoundEffectInstance Play(bool loop, bool force)
		{
			float volume = 0f;
			float pitch = 0f;

			// Pitch multipliers scale the base pitch, so a base pitch of 0 stays 0 whatever they
			// return.
			InternalApplyBasicSettings(ref volume, ref pitch);
			InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
			InternalApplyLocalVariableRPCs(ref volume, ref pitch);


			// Non-looping sounds at a volume of 0.04 or below are not played and return null;
			// looping sounds play at any volume.
			if (volume > 0.04f | loop)
			{
				// Null when the pool gives no instance for this force setting.
				SoundEffectInstance instance = soundPool.GetInstance(force);
				if (instance == null) return null;

				// Pan is set explicitly so that this non-3D play is always centred.
				instance.Pan = 0f;
				instance.Volume = volume;
				instance.Pitch = pitch;


				if (loop && !instance.IsLooped)
					instance.IsLooped = true;
				else if (!loop && instance.IsLooped)
					instance.IsLooped = false;


				// AudioManager may refuse the play under the culling limit or when the play fails,
				// and the caller then gets null.
				if (manager.PlayInstance(instance, soundPool.Priority, force))
				{
					return instance;
				}

				return null;
			}

			return null;
		}

		public SoundEffectInstance Play(bool loop, bool force, AudioListener listener, AudioEmitter emitter, float cameraRadius, float maxPan)
		{
			float volume = 0f;
			float pitch = 0f;

			InternalApplyBasicSettings(ref volume, ref pitch);
			InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
			// Scales volume and pitch by functions of the listener and emitter positions.
			InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);
			InternalApplyLocalVariableRPCs(ref volume, ref pitch);


			if (volume > 0.04f | loop)
			{
				if (DoubleInstancePanHack)
				{
					SoundEffectInstance leftInstance = soundPool.GetInstance(force);
					SoundEffectInstance rightInstance = soundPool.GetInstance(force);
					if (leftInstance == null || rightInstance == null) return null;

					leftInstance.Pitch = pitch;
					rightInstance.Pitch = pitch;

					if (loop && !leftInstance.IsLooped)
						leftInstance.IsLooped = true;
					else if (!loop && leftInstance.IsLooped)
						leftInstance.IsLooped = false;

					if (loop && !rightInstance.IsLooped)
						rightInstance.IsLooped = true;
					else if (!loop && rightInstance.IsLooped)
						rightInstance.IsLooped = false;


					leftInstance.Pan = -1f;
					rightInstance.Pan = 1f;

					// The pan divisor is 80% of the camera radius: a radius of 640 gives 512, so
					// an emitter 256 units to the right pans 0.5, then the result is clamped to
					// maxPan.
					float panValue = ApplyPanOn3D(listener, emitter, cameraRadius * 0.8f, maxPan);

					// For a near-centre pan only the left instance plays, at full volume with Pan
					// 0, and it counts as one against the limit.
					if (Math.Abs(panValue) < 0.05f)
					{
						leftInstance.Pan = 0f;
						leftInstance.Volume = volume;
						if (manager.PlayInstance((leftInstance), soundPool.Priority, force))
						{
							return leftInstance;
						}

						return null;
					}
					else
					{
						if (panValue < 0f)
						{
							float realPan = (float)Math.Abs(panValue);
							// The louder side gets 0.5+0.5·|pan|: a pan of -0.6 gives the left
							// 0.8·volume and the right 0.2·volume, and the two always add up to
							// volume.
							leftInstance.Volume = volume * (0.5f + (0.5f * realPan));
							rightInstance.Volume = volume * (0.5f - (0.5f * realPan));
						}
						else
						{
							float realPan = (float)Math.Abs(panValue);
							leftInstance.Volume = volume * (0.5f - (0.5f * realPan));
							rightInstance.Volume = volume * (0.5f + (0.5f * realPan));
						}
						// Both instances are tracked at the same priority, and the left one is
						// returned as the handle.
						if (manager.PlayInstance((leftInstance), (rightInstance), soundPool.Priority, force))
						{
							return leftInstance;
						}
						return null;
					}
				}
				else
				{
					SoundEffectInstance instance = soundPool.GetInstance(force);
					if (instance == null) return null;

					instance.Volume = volume;
					instance.Pitch = pitch;


					if (loop && !instance.IsLooped)
						instance.IsLooped = true;
					else if (!loop && instance.IsLooped)
						instance.IsLooped = false;

					instance.Pan = ApplyPanOn3D(listener, emitter, cameraRadius * 0.8f, maxPan);
					if (manager.PlayInstance((instance), soundPool.Priority, force))
					{
						return instance;
					}

					return null;
				}
			}

			return null;
		}

		/// <summary>
		/// Same paths as the 3D Play, but volume, pitch and pan come from the caller; neither base
		/// settings nor multipliers are applied.
		/// </summary>
		public SoundEffectInstance SimplePlayInstance(float volume, float pitch, float pan, bool loop, bool force)
		{
			if (volume > 0.04f | loop)
			{
				if (DoubleInstancePanHack)
				{
					SoundEffectInstance leftInstance = soundPool.GetInstance(force);
					SoundEffectInstance rightInstance = soundPool.GetInstance(force);
					if (leftInstance == null || rightInstance == null) return null;

					leftInstance.Pitch = pitch;
					rightInstance.Pitch = pitch;

					if (loop && !leftInstance.IsLooped)
						leftInstance.IsLooped = true;
					else if (!loop && leftInstance.IsLooped)
						leftInstance.IsLooped = false;

					if (loop && !rightInstance.IsLooped)
						rightInstance.IsLooped = true;
					else if (!loop && rightInstance.IsLooped)
						rightInstance.IsLooped = false;

					leftInstance.Pan = -1f;
					rightInstance.Pan = 1f;

					if (Math.Abs(pan) < 0.05f)
					{
						leftInstance.Pan = 0f;
						leftInstance.Volume = volume;
						if (manager.PlayInstance((leftInstance), soundPool.Priority, force))
						{
							return leftInstance;
						}

						return null;
					}
					else
					{
						if (pan < 0f)
						{
							float realPan = (float)Math.Abs(pan);
							leftInstance.Volume = volume * (0.5f + (0.5f * realPan));
							rightInstance.Volume = volume * (0.5f - (0.5f * realPan));
						}
						else
						{
							float realPan = (float)Math.Abs(pan);
							leftInstance.Volume = volume * (0.5f - (0.5f * realPan));
							rightInstance.Volume = volume * (0.5f + (0.5f * realPan));
						}
						if (manager.PlayInstance((leftInstance), (rightInstance), soundPool.Priority, force))
						{
							return leftInstance;
						}
						return null;
					}
				}
				else
				{
					SoundEffectInstance instance = soundPool.GetInstance(force);
					if (instance == null) return null;

					instance.Volume = volume;
					instance.Pitch = pitch;



					if (loop && !instance.IsLooped)
						instance.IsLooped = true;
					else if (!loop && instance.IsLooped)
						instance.IsLooped = false;

					instance.Pan = pan;

					if (manager.PlayInstance((instance), soundPool.Priority, force))
					{
						return instance;
					}

					return null;
				}
			}

			return null;
		}


		/// <summary>
		/// Overwrites rather than multiplies the incoming values, so it has to run first in every
		/// chain.
		/// </summary>
		private void InternalApplyBasicSettings(ref float volume, ref float pitch)
		{
			if (minVolume != maxVolume)
				volume = Funk.RandFloat(minVolume, maxVolume);
			else
				volume = minVolume;

			if (minPitch != maxPitch)
				pitch = Funk.RandFloat(minPitch, maxPitch);
			else
				pitch = minPitch;
		}
		private void InternalApply3DRPCs(AudioListener listener, AudioEmitter emitter, ref float volume, ref float pitch)
		{

			for (int i = 0; i < volumeRPCs3D.Count; i++)
				volume *= volumeRPCs3D[i](listener, emitter);

			for (int i = 0; i < pitchRPCs3D.Count; i++)
				pitch *= pitchRPCs3D[i](listener, emitter);
		}
		private void InternalApplyGlobalVariableRPCs(ref float volume, ref float pitch)
		{
			for (int i = 0; i < volumeRPCsGlobalVariable.Count; i++)
				volume *= volumeRPCsGlobalVariable[i](manager);

			for (int i = 0; i < pitchRPCsGlobalVariable.Count; i++)
				pitch *= pitchRPCsGlobalVariable[i](manager);
		}
		private void InternalApplyLocalVariableRPCs(ref float volume, ref float pitch)
		{
			// Every stored name has a function, because both are added together. A name first
			// introduced through SetLocalVariableRPC has no function and is skipped here.
			RPCFunctionOnLocalVariable function;
			foreach (KeyValuePair<string, float> pair in localVolumeRPCVariableTempStorage)
				if (localVolumeRPCVariableFunctions.TryGetValue(pair.Key, out function))
					volume *= function(manager, pair.Value);
		}


		/// <summary>
		/// The indexer adds or overwrites; the value is only read on the next play or update, not
		/// pushed to instances already playing.
		/// </summary>
		public void SetLocalVariableRPC(string name, float value)
		{
			localVolumeRPCVariableTempStorage[name] = value;
		}





		/// <summary>
		/// Recomputes volume and pitch for an instance already playing; with a min/max range the
		/// base is drawn again on each call, so the volume can jump between updates.
		/// </summary>
		public void UpdateInstance(SoundEffectInstance instance)
		{
			float volume = 0f;
			float pitch = 0f;
			InternalApplyBasicSettings(ref volume, ref pitch);
			InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
			InternalApplyLocalVariableRPCs(ref volume, ref pitch);

			instance.Volume = volume;
			instance.Pitch = pitch;
		}
		public void UpdateInstance3D(SoundEffectInstance instance, AudioListener listener, AudioEmitter emitter, float cameraRadius, float maxPan)
		{
			float volume = 0f;
			float pitch = 0f;
			InternalApplyBasicSettings(ref volume, ref pitch);
			InternalApplyGlobalVariableRPCs(ref volume, ref pitch);
			InternalApplyLocalVariableRPCs(ref volume, ref pitch);
			// Runs after the local-variable functions here but before them in Play; since every
			// step is a multiplication, the result is the same.
			InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);

			instance.Volume = volume;
			instance.Pitch = pitch;

			if (!DoubleInstancePanHack)
			{
				// Uses the static PanFactor as the divisor, whereas Play derives it from the
				// camera radius.
				instance.Pan = ApplyPanOn3D(listener, emitter, PanFactor, maxPan);
			}
			else
			{
				// With the pan hack the instance is centred, because the pair's volumes carry the
				// panning.
				instance.Pan = 0f;
			}
		}

		public float ApplyPanOn3D(AudioListener listener, AudioEmitter emitter, float panFactor, float maxPan)
		{
			// Only the X offset counts: an emitter at X 2000 with the listener at 300 and
			// panFactor 1700 gives 1.0, which is clamped to a maxPan of 0.9.
			float pan = emitter.Position.X - listener.Position.X;
			float returnPan = (pan / panFactor);
			return MathHelper.Clamp(returnPan, -maxPan, maxPan);
		}
	}
}
