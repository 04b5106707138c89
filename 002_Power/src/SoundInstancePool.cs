/*
 * Keeps a fixed set of instances of one SoundEffect, created up front, and hands them out in
 * rotation through a single cursor. GetInstance always returns the next instance, stopping it
 * first if needed, while TryGetInstance returns only a stopped one or null; both advance the
 * cursor past whatever they look at. The pause, resume and stop methods act on this fixed set
 * only.
 */
using Microsoft.Xna.Framework.Audio;

namespace Power
{
    public class SoundInstancePool
    {
        private SoundEffect effect;
        private SoundEffectInstance[] instances;
        private int totalInstances;
        private int currentInstance;

        public int TotalInstances
        {
            get { return totalInstances; }
        }

        public SoundInstancePool(SoundEffect effect, int totalInstances)
        {
            this.effect = effect;
            this.totalInstances = totalInstances;
            instances = new SoundEffectInstance[totalInstances];
            // A count of zero leaves the array empty, and then GetInstance and TryGetInstance
            // throw IndexOutOfRangeException.
            for (int i = 0; i < totalInstances; i++)
                instances[i] = effect.CreateInstance();
        }


        public SoundEffectInstance PlayInstance(float volume, float pitch, float pan)
        {
            // PlayInstance and PlayLoopedInstance go through GetInstance, so when every instance
            // is busy they cut off the one handed out earliest in the rotation.
            SoundEffectInstance instance = GetInstance();

            if(instance.IsLooped)
                instance.IsLooped = false;

            instance.Volume = volume;
            instance.Pitch = pitch;
            instance.Pan = pan;

            instance.Play();

            return instance;
        }

        public SoundEffectInstance PlayLoopedInstance(float volume, float pitch, float pan)
        {
            SoundEffectInstance instance = GetInstance();

            if(!instance.IsLooped)
                instance.IsLooped = true;

            instance.Volume = volume;
            instance.Pitch = pitch;
            instance.Pan = pan;

            instance.Play();

            return instance;
        }


        public SoundEffectInstance GetInstance()
        {
            SoundEffectInstance instance = instances[currentInstance];

            // Stop(true) halts the sound at once, so the returned instance is free to be
            // reconfigured and played. For example, with 3 instances and the cursor at 2, instance
            // 2 is returned and the cursor wraps to 0.
            if(instance.State != SoundState.Stopped)
                instance.Stop(true);

            currentInstance++;

            if(currentInstance >= totalInstances)
                currentInstance = 0;

            return instance;
        }


        public SoundEffectInstance TryGetInstance()
        {
            int startingPlace = currentInstance;
            SoundEffectInstance instance;

            // Checks each slot at most once, starting at the cursor. For example, with 4
            // instances, the cursor at 1 and only instance 3 stopped, instance 3 is returned and
            // the cursor moves to 0; if none is stopped, the cursor ends where it began.
            do
            {
                instance = instances[currentInstance];

                currentInstance++;
                if(currentInstance >= totalInstances)
                    currentInstance = 0;

                if(instance.State == SoundState.Stopped)
                    return instance;
            }
            while(currentInstance != startingPlace);

            return null;
        }


        public SoundEffectInstance GetNewInstance()
        {
            // Created outside the array, so the pool's pause, resume and stop methods never reach
            // it and the caller owns it.
            return effect.CreateInstance();
        }

        public void PauseAllInstances()
        {
            for(int i = 0; i < instances.Length; i++)
            {
                if(instances[i].State == SoundState.Playing)
                    instances[i].Pause();
            }
        }

        public void ResumeAllInstances()
        {
            for(int i = 0; i < instances.Length; i++)
            {
                if(instances[i].State == SoundState.Paused)
                    instances[i].Resume();
            }
        }

        public void StopAllInstances()
        {
            for(int i = 0; i < instances.Length; i++)
            {
                // Disposed instances are skipped, and all others stop immediately whatever their
                // state.
                if(!instances[i].IsDisposed)
                    instances[i].Stop(true);
            }
        }

        public SoundInstancePool Clone()
        {
            // The copy shares the SoundEffect but gets its own fresh instances, with its cursor at
            // 0.
            return new SoundInstancePool(effect, totalInstances);
        }
    }
}
