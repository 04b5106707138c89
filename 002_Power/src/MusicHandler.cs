/*
 * Drives the volume of one music SoundEffectInstance through timed fades, advanced by Update with
 * the elapsed seconds of each frame. The fields form a small state machine: musicFadingIn picks
 * the direction, currentFadeTime runs toward totalFadeTime, and fadeComplete marks that the
 * end-of-fade step has run once. When a fade-out finishes, a queued FadeToMusic replaces
 * CurrentMusic and starts its own fade-in with the held volume and time; if nothing is queued, the
 * music is stopped and dropped. Pausing freezes both the instance and the fade clock.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace Power
{
    /// <summary>
    /// This component handles fading bewteen two music instances.
    /// </summary>
    public class MusicHandler
    {
        /// <summary>
        /// CurrentMusic is the instance whose volume the fades drive; FadeToMusic waits until the
        /// fade-out of CurrentMusic has ended.
        /// </summary>
        private SoundEffectInstance CurrentMusic = null;
        private SoundEffectInstance FadeToMusic = null;
        private float totalFadeTime;
        private float currentFadeTime;
        /// <summary>
        /// impendingFadeTime and impendingMusicVolume hold the fade-in settings for FadeToMusic
        /// until it takes over.
        /// </summary>
        private float impendingFadeTime;
        private bool fadeComplete = false;

        /// <summary>
        /// musicVolume scales every fade, so fades run between 0 and this value rather than between
        /// 0 and 1.
        /// </summary>
        private float musicVolume = 1;
        private float impendingMusicVolume = 1;
        private bool musicFadingIn = true;

        // control pause stuff
        private bool isPaused;
        private AudioManager manager;

        public SoundEffectInstance MusicInstance
        {
            get { return CurrentMusic; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }



        public MusicHandler(AudioManager manager)
            : base()
        {
            this.manager = manager;
        }





        /// <summary>
        /// Smoothly fades in the specified music cue
        /// </summary>
        public void FadeInMusic(int index, string sheetName, float volume, float fadeInTime, float fadeOutTime)
        {
            // With music already playing and a positive fade-out time, the current track fades out
            // first and the new volume and fade-in time are held until then. This branch calls
            // FadeToMusic.Stop only when a track is queued.
            if(CurrentMusic != null && fadeOutTime > 0f)
            {
                if (FadeToMusic != null) FadeToMusic.Stop();
                impendingFadeTime = fadeInTime;
                impendingMusicVolume = volume;

                // After a finished fade, the fade-out clock starts again from zero.
                if (fadeComplete)
                {
                    musicFadingIn = false;
                    fadeComplete = false;
                    currentFadeTime = 0f;
                    totalFadeTime = fadeOutTime;
                }
                else
                {
                    musicFadingIn = false;
                    fadeComplete = false;
                    // A fade still running keeps its progress fraction: 1 s into a 2 s fade, given
                    // a 4 s fade-out, becomes 2 s into 4 s, still halfway.
                    currentFadeTime *= (fadeOutTime / totalFadeTime);
                    totalFadeTime = fadeOutTime;
                }
            }
            else
            {
                // Without a fade-out, any current track is cut off at once and the handler is
                // reset to a fade-in at the given volume and time, with nothing queued.
                if (CurrentMusic != null)
                {
                    CurrentMusic.Stop();
                    CurrentMusic = null;
                }

                musicFadingIn = true;
                fadeComplete = false;
                currentFadeTime = 0f;
                FadeToMusic = null;
                musicVolume = volume;
                totalFadeTime = fadeInTime;

                FadeToMusic = null;
            }
        }


        /// <summary>
        /// Smoothly fades out the current music cue, leaving you
        /// with silence.
        /// </summary>
        /// <param name="fadeOutTime">The time in seconds you have before the music fades.<paramref name="fadeOutTime"/></param>
        public void FadeOutMusic(float fadeOutTime)
        {
            // With no current music there is nothing to fade, and the call does nothing.
            if (CurrentMusic == null)
                return;

            if (fadeOutTime > 0f)
            {
                musicFadingIn = false;
                fadeComplete = false;
                currentFadeTime = 0f;
                FadeToMusic = null;
                totalFadeTime = fadeOutTime;
            }
            else
            {
                // A zero or negative time stops the track at once, while CurrentMusic and the fade
                // fields keep their values.
                CurrentMusic.Stop();
            }

        }

        /// <summary>
        /// Toggles pausing the music.
        /// </summary>
        public void TogglePause()
        {
            Pause(!isPaused);
        }


        /// <summary>
        /// Pauses or resumes the current music based on state.
        /// </summary>
        public void Pause(bool doPause)
        {
            // Without current music the pause flag is left unchanged, so TogglePause does nothing
            // then; repeated calls asking for the state already in force are ignored.
            if (CurrentMusic == null)
                return;

            if (doPause && !isPaused)
            {
                CurrentMusic.Pause();
                isPaused = true;
            }
            else if (!doPause && isPaused)
            {
                CurrentMusic.Resume();
                isPaused = false;
            }
        }

        /// <summary>
        /// Update and fade the music.  Call me!
        /// </summary>
        public void Update(float elapsed)
        {
            // While paused the fade clock does not advance, so a fade resumes where it stopped.
            if(isPaused)
                return;

            // During a fade-in the volume grows as currentFadeTime / totalFadeTime times
            // musicVolume; for example, 0.5 s into a 2 s fade at musicVolume 0.8 gives 0.25 × 0.8
            // = 0.2.
            if(musicFadingIn && CurrentMusic != null)
            {
                if(currentFadeTime < totalFadeTime)
                {
                    currentFadeTime += elapsed;
                    // Clamping stops a long last frame from pushing the ratio above 1, so the
                    // final step lands exactly on musicVolume.
                    currentFadeTime = MathHelper.Clamp(currentFadeTime, 0, totalFadeTime);
                    if(totalFadeTime == 0f)
                        CurrentMusic.Volume = 1f * musicVolume;
                    else
                        CurrentMusic.Volume = (currentFadeTime / totalFadeTime) * musicVolume;
                }
                else if(!fadeComplete)
                {
                    // Runs once per fade and pins the volume at its end value. With a zero
                    // totalFadeTime, the first Update lands here directly because 0 < 0 is false.
                    fadeComplete = true;
                    currentFadeTime = totalFadeTime;
                    CurrentMusic.Volume = 1f * musicVolume;
                }
            }
            else if(CurrentMusic != null)
            {
                // Fade-out mirrors fade-in, with the volume falling as (1 − progress) ×
                // musicVolume.
                if(currentFadeTime < totalFadeTime)
                {
                    currentFadeTime += elapsed;
                    currentFadeTime = MathHelper.Clamp(currentFadeTime, 0, totalFadeTime);
                    if(totalFadeTime == 0f)
                        CurrentMusic.Volume = 0f;
                    else
                        CurrentMusic.Volume = (1f - (currentFadeTime / totalFadeTime)) * musicVolume;
                }
                else if(!fadeComplete)
                {
                    fadeComplete = true;
                    currentFadeTime = totalFadeTime;
                    CurrentMusic.Volume = 0f;

                    // A queued track takes over: the old one stops, the new one starts playing,
                    // and the held fade-in time and volume begin a fresh fade-in from zero.
                    if(FadeToMusic != null)
                    {
                        CurrentMusic.Stop();
                        FadeToMusic.Play();
                        CurrentMusic = FadeToMusic;
                        FadeToMusic = null;
                        totalFadeTime = impendingFadeTime;
                        currentFadeTime = 0;
                        fadeComplete = false;
                        musicFadingIn = true;
                        musicVolume = impendingMusicVolume;
                    }
                    else
                    {
                        // With nothing queued the music ends; once CurrentMusic is null, later
                        // Update, Pause and FadeOutMusic calls do nothing.
                        CurrentMusic.Stop();
                        CurrentMusic = null;
                    }
                }
            }
        }
    }
}
