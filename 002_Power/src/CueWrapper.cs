/*
 * Plays one pooled sound effect whose volume and pitch are built up by multiplication. A base
 * value, either fixed or drawn from a min/max range, is scaled in turn by every registered
 * global-variable function and local-variable function, and for the 3D overloads by every
 * listener/emitter function. Play takes an instance from the SoundInstancePool, applies the result
 * and starts it. UpdateInstance and UpdateInstance3D recompute the same product for an instance
 * that is already playing. The 3D paths also set stereo pan from the horizontal offset between
 * emitter and listener.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Power
{
	public class CueWrapper
    {
        /// <summary>
        /// Shared by every wrapper: PanFactor is the horizontal emitter-to-listener distance that
        /// maps to a pan of 1 before clamping, and MaxPan is the clamp limit, so changing either
        /// affects all cues at once.
        /// </summary>
        public static float PanFactor = 1500f;
        public static float MaxPan = .9f;

        private AudioManager manager;
        private SoundInstancePool soundPool;

        public SoundInstancePool SoundPool
        {
            get { return soundPool; }
        }


        /// <summary>
        /// The defaults give a fixed volume of 1 and a pitch of 0; since pitch functions only
        /// multiply, a cue whose pitch range stays at 0 keeps pitch 0 whatever they return.
        /// </summary>
        private float minVolume = 1f;
        private float maxVolume = 1f;
        private float minPitch = 0f;
        private float maxPitch = 0;
        


        /// <summary>
        /// Each list holds functions whose results are multiplied together, so an empty list leaves
        /// the value unchanged and the order of registration does not affect the product.
        /// </summary>
        private List<RPCFunctionOn3D> volumeRPCs3D = new List<RPCFunctionOn3D>(4);
        private List<RPCFunctionOn3D> pitchRPCs3D = new List<RPCFunctionOn3D>(4);

        private List<RPCFunctionOnVariable> volumeRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);
        private List<RPCFunctionOnVariable> pitchRPCsGlobalVariable = new List<RPCFunctionOnVariable>(4);

        /// <summary>
        /// The two dictionaries share their keys: each local variable has a function and a stored
        /// input value that starts at 0 and is replaced through SetLocalVariableRPC.
        /// </summary>
        private Dictionary<string, RPCFunctionOnLocalVariable> localVolumeRPCVariableFunctions = new Dictionary<string, RPCFunctionOnLocalVariable>(4);
        private Dictionary<string, float> localVolumeRPCVariableTempStorage = new Dictionary<string, float>(4);

        public CueWrapper(AudioManager manager, SoundInstancePool soundPool)
        {
            this.manager = manager;
            this.soundPool = soundPool;
        }

        public void AddBasicSettings(float minVolume, float maxVolume,
            float minPitch, float maxPitch)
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

        public void AddVolumeRPCLocalVariable(string variableName, RPCFunctionOnLocalVariable function)
        {
            // Dictionary.Add throws ArgumentException on a name that is already registered, so a
            // second registration under the same name fails here before either map changes.
            localVolumeRPCVariableTempStorage.Add(variableName, 0f);
            localVolumeRPCVariableFunctions.Add(variableName, function);
        }

       

        public SoundEffectInstance Play(bool loop, bool force)
        {
            float volume = 0f;
            float pitch = 0f; 

            InternalApplyBasicSettings(ref volume, ref pitch);

            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);

            InternalApplyLocalVariableRPCs(ref volume, ref pitch);            

            // A one-shot sound at volume 0.04 or below is skipped without claiming an instance;
            // the negated test also skips a NaN volume. Looped sounds start even when silent, so
            // their volume can rise later through UpdateInstance.
            if (!(volume > 0.04f) && !loop)
                return null;

            SoundEffectInstance instance;
            // With force, the next instance in rotation is taken and cut off if it is still
            // playing; without it, only an already stopped instance is used and null comes back
            // when all of them are busy.
            if (force)
                instance = soundPool.GetInstance();
            else
                instance = soundPool.TryGetInstance();

            if (instance == null)
                return null;

            // XNA accepts a volume from 0 to 1 and a pitch from -1 to 1, so the multiplied results
            // have to stay within those ranges when they are assigned here.
            instance.Volume = volume;
            instance.Pitch = pitch;

            // Looping is changed only when it differs from the requested mode, and always before
            // Play, because a reused instance keeps the mode from its previous use.
            if (loop && !instance.IsLooped)
                instance.IsLooped = true;
            else if (!loop && instance.IsLooped)
                instance.IsLooped = false;

            instance.Play();
            return instance;
        }



        public SoundEffectInstance Play(bool loop, bool force, AudioListener listener, AudioEmitter emitter)
        {
            float volume = 0f;
            float pitch = 0f; 

            InternalApplyBasicSettings(ref volume, ref pitch);

            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);

            // Here the 3D factors come before the local ones and in UpdateInstance3D after them;
            // since every step multiplies, the order does not change the result.
            InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);

            InternalApplyLocalVariableRPCs(ref volume, ref pitch);
            
            if(!(volume > 0.04f) && !loop)
                return null;

            SoundEffectInstance instance;
            if(force)
                instance = soundPool.GetInstance();
            else
                instance = soundPool.TryGetInstance();
            
            if(instance == null)
                return null;

            instance.Volume = volume;
            instance.Pitch = pitch;

            if (loop && !instance.IsLooped)
                instance.IsLooped = true;
            else if (!loop && instance.IsLooped)
                instance.IsLooped = false;

            // Pan is set after volume and pitch but before Play, so the sound is already
            // positioned when it first plays.
            ApplyPanOn3D(instance, listener, emitter);

            instance.Play();
            return instance;
        }

        private void InternalApplyBasicSettings(ref float volume, ref float pitch)
        {
            // Equal bounds skip the random draw; otherwise the value comes from Funk.RandFloat
            // over the two bounds on every call, so a ranged cue can differ each time it plays.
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

        /// <summary>
        /// Only volume has local-variable functions. Each is called with the manager and the value
        /// last stored for its name; for example, a stored 0.5 with a function that returns its
        /// input halves the volume.
        /// </summary>
        private void InternalApplyLocalVariableRPCs(ref float volume, ref float pitch)
        {
            foreach(KeyValuePair<string, float> rpcPair in localVolumeRPCVariableTempStorage)
                volume *= localVolumeRPCVariableFunctions[rpcPair.Key](manager, rpcPair.Value);
        }

        /// <summary>
        /// A name that was never added through AddVolumeRPCLocalVariable is ignored.
        /// </summary>
        public void SetLocalVariableRPC(string name, float value)
        {
            if (localVolumeRPCVariableFunctions.ContainsKey(name))
                localVolumeRPCVariableTempStorage[name] = value;
        }

        /// <summary>
        /// Recomputes the product for an instance already in use. The base value is redrawn
        /// whenever min and max differ, so calling this every frame on a ranged cue gives a new
        /// level on each call.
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

        public void UpdateInstance3D(SoundEffectInstance instance, AudioListener listener, AudioEmitter emitter)
        {
            float volume = 0f;
            float pitch = 0f;

            InternalApplyBasicSettings(ref volume, ref pitch);

            InternalApplyGlobalVariableRPCs(ref volume, ref pitch);

            InternalApplyLocalVariableRPCs(ref volume, ref pitch);

            InternalApply3DRPCs(listener, emitter, ref volume, ref pitch);

            instance.Volume = volume;
            instance.Pitch = pitch;

            ApplyPanOn3D(instance, listener, emitter);
        }


        /// <summary>
        /// Only the X axis counts: an emitter 750 units right of the listener gives 750 / 1500 =
        /// 0.5, while 3000 units gives 2, which is clamped to 0.9. Negative offsets pan left the
        /// same way.
        /// </summary>
        public void ApplyPanOn3D(SoundEffectInstance instance, AudioListener listener, AudioEmitter emitter)
        {
            float pan;
            pan = emitter.Position.X - listener.Position.X;

            float panScale = pan / PanFactor;
            instance.Pan = MathHelper.Clamp(panScale, -MaxPan, MaxPan);
        }
    }
}
