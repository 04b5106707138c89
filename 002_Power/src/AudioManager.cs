#region Using Statements
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace Power
{
    /// <summary>
    /// Central audio entry point: routes each cue either to the XACT sound bank or to pooled
    /// SoundEffect voices, depending on the default chosen at construction and a per-cue exception
    /// list that flips that choice.
    /// </summary>
    public class AudioManager
    {
        #region XACT Fields

        // This is set to true when the XACT engine loads.
        protected bool xactEnabled;
        // This is set to true when sound effects load.
        protected bool soundEffectEnabled;

        // XACT references
        protected AudioEngine engine;
        private SoundBank soundBank;
        private SoundBank musicBank;
        private WaveBank waveSoundsBank;
        private WaveBank waveMusicBank;
        /// <summary>
        /// The listener is created once and only moved by UpdateCamera; positional playback reads
        /// it at play time, so a stale camera gives stale panning.
        /// </summary>
        protected AudioListener listener = new AudioListener();

        // Sound effect references
        protected Dictionary<string, SoundInstancePool> soundEffectPools;

        // Collection of CueWrappers
        protected Dictionary<string, CueWrapper> soundEffectCues = new Dictionary<string, CueWrapper>(10);

        // Default selection
        private bool useXACTByDefault;

        // Exceptions 
        private Dictionary<string, bool> cueExceptions = new Dictionary<string, bool>(); 

        // GlobalVariables
        private Dictionary<string, float> globalSoundEffectVariables = new Dictionary<string,float>(4);

        #endregion


        #region XACT Properties
        /// <summary>
        /// Returns a reference to the listener.
        /// </summary>
        public AudioListener Listener
        {
            get { return listener; }
        }

        /// <summary>
        /// Returns a reference to the sound bank.
        /// </summary>
        public SoundBank SoundBank
        {
            get { return soundBank; }
        }

        /// <summary>
        /// Returns a reference to the music bank.
        /// </summary>
        public SoundBank MusicBank
        {
            get { return musicBank; }
        }

        /// <summary>
        /// Returns true if the xact engine, soundSheets, soundbank, and musicbank are enabled.
        /// </summary>
        public bool XACTEnabled
        {
            // Loading XACT sets the flag, but the engine reference is also checked, so passing a
            // null engine still reports XACT as unavailable.
            get { return xactEnabled && engine != null; }
        }

        /// <summary>
        /// Returns true if SoundEffect sound effects are enabled.
        /// </summary>
        public bool SoundEffectEnabled
        {
            get { return soundEffectEnabled; }
        }
        
        #endregion
        
        // Constructor!
        public AudioManager(bool useXACTByDefault)
            : base()
        {
            this.useXACTByDefault = useXACTByDefault;
        }

        public AudioManager(bool useXACTByDefault, params string[] cueExceptionStrings)
            : base()
        {
            this.useXACTByDefault = useXACTByDefault;
            // A null params array clears the exception list rather than throwing.
            SetExceptions(cueExceptionStrings);
        }




        public void LoadXACT(AudioEngine engine, SoundBank soundBank, SoundBank musicBank,
            WaveBank waveSoundsBank, WaveBank waveMusicBank)
        {
            this.engine = engine;
            this.soundBank = soundBank;
            this.musicBank = musicBank;
            this.waveSoundsBank = waveSoundsBank;
            this.waveMusicBank = waveMusicBank;
            this.xactEnabled = true;
        }



        /// <summary>
        /// Builds one voice pool per sound name across all sheets. When two sheets share a name,
        /// the first sheet in array order wins and later ones are skipped. Calling this again
        /// replaces every pool, so earlier CueWrappers keep their old pools.
        /// </summary>
        public void LoadSoundEffects(WaveSheet[] waveSheets)
        {
            soundEffectPools = new Dictionary<string,SoundInstancePool>();

            for(int i = 0; i < waveSheets.Length; i++)
            {
                for(int j = 0; j < waveSheets[i].TotalSounds; j++)
                {
                    string soundName = waveSheets[i].GetName(j);
                    if (!soundEffectPools.ContainsKey(soundName))
                    {
                        soundEffectPools.Add(soundName,
                            new SoundInstancePool(waveSheets[i].GetSound(j), waveSheets[i].GetInstances(j)));
                    }
                }
            }

            soundEffectEnabled = true;
        }




        /// <summary>
        /// Must run after LoadSoundEffects, because it iterates the pools. Calling it twice throws,
        /// since Dictionary.Add rejects a key that already exists.
        /// </summary>
        public void CreateCueWrappersOnWaveSheets()
        {
            foreach (KeyValuePair<string, SoundInstancePool> pool in soundEffectPools)
            {
                soundEffectCues.Add(pool.Key, new CueWrapper(this, pool.Value));
            }
        }





        /// <summary>
        /// Override me! This method is meant for the game to pre-determine
        /// some properties of uncomplicated sound events.
        /// </summary>
        public virtual void ScriptCues()
        {}


        public bool ContainsCue(string cueName)
        {
            return soundEffectCues.ContainsKey(cueName);
        }

        public void SetExceptions(params string[] cueExceptionStrings)
        {
            cueExceptions.Clear();
            if (cueExceptionStrings != null)
            {
                for (int i = 0; i < cueExceptionStrings.Length; i++)
                    cueExceptions.Add(cueExceptionStrings[i], true);
            }
        }

        public bool IsExceptions()
        {
            return cueExceptions.Count > 0;
        }

        /// <summary>
        /// Decision order: an exception entry sends the cue to the non-default backend, but only if
        /// that backend is loaded; otherwise it falls through to the default backend. A
        /// sound-effect route with a name that has no CueWrapper throws KeyNotFoundException.
        /// </summary>
        public void PlayBasicCue(string cueName)
        {
            if (useXACTByDefault)
            {
                if (cueExceptions.ContainsKey(cueName) && soundEffectEnabled)
                    soundEffectCues[cueName].Play(false, true);
                else if (xactEnabled)
                    soundBank.PlayCue(cueName);
            }
            else
            {
                if (cueExceptions.ContainsKey(cueName) && xactEnabled)
                    soundBank.PlayCue(cueName);
                else if (soundEffectEnabled)
                    soundEffectCues[cueName].Play(false, true);
            }
        }

        /// <summary>
        /// Same routing as the plain overload, but passes the shared listener and the given emitter
        /// so volume, pitch and pan react to position. The camera argument is not read here; call
        /// UpdateCamera separately.
        /// </summary>
        public void PlayBasicCue(string cueName, AudioEmitter emitter, WorldCamera camera)
        {
            if (useXACTByDefault)
            {
                if (cueExceptions.ContainsKey(cueName) && soundEffectEnabled)
                    soundEffectCues[cueName].Play(false, true, listener, emitter);
                else if (xactEnabled)
                    soundBank.PlayCue(cueName, listener, emitter);
            }
            else
            {
                if (cueExceptions.ContainsKey(cueName) && xactEnabled)
                    soundBank.PlayCue(cueName, listener, emitter);
                else if (soundEffectEnabled)
                    soundEffectCues[cueName].Play(false, true, listener, emitter);
            }
        }


        public CueWrapper GetCueWrapper(string cueName)
        {
            // Returns null when sound effects are off, but throws for an unknown name when they
            // are on.
            if(!soundEffectEnabled)
                return null;
            else
                return soundEffectCues[cueName];
        }

        /// <summary>
        /// Hands out the next pooled voice, stopping it if it was still playing, so the caller
        /// shares it with later plays of the same cue.
        /// </summary>
        public SoundEffectInstance GetSoundEffectInstance(string cue)
        {
            if (soundEffectCues.ContainsKey(cue) && soundEffectEnabled)
                return soundEffectCues[cue].SoundPool.GetInstance();

            return null;
        }


        /// <summary>
        /// Creates a voice outside the pool, so pause, resume and stop-all never reach it and the
        /// caller owns its lifetime.
        /// </summary>
        public SoundEffectInstance GetNewSoundEffectInstance(string cue)
        {
            if (soundEffectCues.ContainsKey(cue) && soundEffectEnabled)
                return soundEffectCues[cue].SoundPool.GetNewInstance();

            return null;
        }


        public void SetGlobalSoundEffectVariable(string variableName, float value)
        {
            if(!globalSoundEffectVariables.ContainsKey(variableName))
                globalSoundEffectVariables.Add(variableName, value);
            else
                globalSoundEffectVariables[variableName] = value;
        }

        /// <summary>
        /// Throws rather than returning a default, so every global variable an RPC reads must be
        /// set before the first play.
        /// </summary>
        public float GetGlobalSoundEffectVariable(string variableName)
        {
            if(globalSoundEffectVariables.ContainsKey(variableName))
                return globalSoundEffectVariables[variableName];
            else
                throw new Exception("GlobalSoundEffectVariable not found: " + variableName);
        }



        /// <summary>
        /// Sets the volume of the specified category.
        /// </summary>
        /// <param name="category">The category to set.<paramref name="category"/></param>
        /// <param name="volume">The volume to set the category to.<paramref name="volume"/></param>
        public void SetCategoryVolume(string category, float volume)
        {
            if (!xactEnabled)
                return;
        }

        /// <summary>
        /// Pauses the specified category of sounds.
        /// </summary>
        /// <param name="category">The category to pause.<paramref name="category"/></param>
        public void PauseCategory(string category)
        {
            if (!xactEnabled)
                return;
        }

        /// <summary>
        /// Resumes the specified category from a paused state.
        /// </summary>
        /// <param name="category">The category to resume.<paramref name="category"/></param>
        public void ResumeCategory(string category)
        {
            if (!xactEnabled)
                return;
        }


        /// <summary>
        /// Pause all sound effects.
        /// </summary>
        public void PauseAllSoundEffects()
        {
            if(!soundEffectEnabled)
                return;

            foreach(KeyValuePair<string, SoundInstancePool> pool in soundEffectPools)
                pool.Value.PauseAllInstances();
        }

        /// <summary>
        /// Resume all paused sound effects.
        /// </summary>
        public void ResumeAllSoundEffects()
        {
            if(!soundEffectEnabled)
                return;
            foreach(KeyValuePair<string, SoundInstancePool> pool in soundEffectPools)
                pool.Value.ResumeAllInstances();
        }


        /// <summary>
        /// Stops all sound effects.
        /// </summary>
        public void StopAllSoundEffects()
        {
            if(!soundEffectEnabled)
                return;
            foreach(KeyValuePair<string, SoundInstancePool> pool in soundEffectPools)
                pool.Value.StopAllInstances();
        }

        /// <summary>
        /// Sets the volume for all SoundEffect sounds.
        /// </summary>
        /// <param name="volume">The volume.<paramref name="volume"/></param>
        public void SetSoundEffectsVolume(float volume)
        {
            // This is a process-wide SoundEffect setting; it scales every SoundEffect voice, not
            // only those from these pools.
            SoundEffect.MasterVolume = volume;
        }

        /// <summary>
        /// Returns the total SoundEffect instances.
        /// </summary>
        /// <returns>The total instances.</returns>
        public int TotalInstances()
        {
            if (soundEffectPools == null)
                return 0;

            int total = 0;
            
            foreach (KeyValuePair<string, SoundInstancePool> pool in soundEffectPools)
                total += pool.Value.TotalInstances;

            return total;
        }


        public void Update(float elapsed)
        {
            if(engine != null)
                engine.Update();
        }


        public virtual void UpdateCamera(WorldCamera camera)
        {
            // Only X and Y follow the camera; Z is held at 500 so the listener sits above the play
            // plane. Panning uses only the X difference.
            listener.Position = new Vector3(camera.CameraCenter(), 500f);
        }


        /// <summary>
        /// Converts the XACT volume [-96,0] to the SoundEffect volume [0,1].
        /// </summary>
        public static float XACTVolumeToSEVolume(float xactVolume)
        {
            // Exponential fit for decibel-style input. For example, 0 gives about 0.983 and -6
            // gives about 0.983·e^-0.692 ≈ 0.49, so each -6 step roughly halves the volume.
            return 0.9832088f * (float)Math.Exp((double)(0.11532328f * xactVolume));
        }

        /// <summary>
        /// Converts the XACT pitch [-1200,1200] to the SoundEffect pitch [0,2^1].
        /// </summary>
        public static float XACTPitchToSEPitch(float xactPitch)
        {
            // Divides by 12: 1200 gives 100, which is far outside SoundEffect's -1..1 pitch range,
            // so callers must scale the result further.
            return xactPitch / 12;
        }
    }
}
