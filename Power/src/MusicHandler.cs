using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;

namespace Power
{
	/// <summary>
	/// A class for handling the playing of music. Won't play more than one song at a time.
	/// </summary>
	public class MusicHandler
	{
		/// <summary>
		/// CurrentMusic is the instance whose volume Update drives. FadeToMusic starts only after
		/// CurrentMusic has faded fully out.
		/// </summary>
		SoundEffectInstance CurrentMusic;
		SoundEffectInstance FadeToMusic;
		AudioManager manager;

        public SoundEffectInstance MusicInstance
        {
            get { return CurrentMusic; }
        }

        public bool IsPaused
        {
            get { return isPaused; }
        }

		//fading
		float totalFadeTime = 0;
		float currentFadeTime = 0;
		/// <summary>
		/// These hold the fade-in time and volume for the queued music. They are copied into
		/// totalFadeTime and musicVolume when the fade-out completes.
		/// </summary>
		float impendingFadeTime = 0;
		
		float musicVolume = 1;
		float impendingMusicVolume = 1;

		/// <summary>
		/// With fadeComplete this forms the fade state. Update advances while currentFadeTime &lt;
		/// totalFadeTime, then runs the completion branch once.
		/// </summary>
		bool musicFadingIn = true; //false = out
		bool fadeComplete = false;

		bool isPaused = false;

		/// <summary>
		/// Creates an instance of the music stream
		/// </summary>
		public MusicHandler(AudioManager manager)
		{
			this.manager = manager;
		}

		/// <summary>
		/// Schedules new music to be faded into
		/// </summary>
		/// <param name="index">file index</param>
		/// <param name="sheetName">the name of the sheet this music comes from</param>
		/// <param name="volume">target music volume</param>
		/// <param name="fadeInTime">time in seconds it will take for the music to reach target volume</param>
        /// <param name="fadeOutTime">time in seconds it will take for the CURRENT music to fade out</param>
		public void FadeInMusic(int index, string sheetName, float volume, float fadeInTime, float fadeOutTime)
		{
			//if music is playing and should fade out, fade it out and keep the new settings for the fade in
			if (CurrentMusic != null && fadeOutTime > 0)
			{
				if (FadeToMusic != null) manager.StopInstance(FadeToMusic);
				impendingFadeTime = fadeInTime;
				impendingMusicVolume = volume;

				// The previous fade has already finished, so the fade-out starts from zero.
				if (fadeComplete)
				{
					musicFadingIn = false;
					fadeComplete = false;
					currentFadeTime = 0;
					totalFadeTime = fadeOutTime;
				}
				else
				{
					//keep the fade position proportional to the new fade-out time
					musicFadingIn = false;
					fadeComplete = false;
					// Mid-fade, progress is rescaled to the same fraction of the new time. For
					// example, 1s into a 2s fade becomes 1.5s into a 3s fade-out.
					currentFadeTime *= fadeOutTime / totalFadeTime;
					totalFadeTime = fadeOutTime;
				}
			}
			else
			{
				//if fade out is set to 0, and music is playing currently, stop it instantly
				if (CurrentMusic != null)
				{
					manager.StopInstance(CurrentMusic);
					CurrentMusic = null;
				}

				musicFadingIn = true;
				fadeComplete = false;
				currentFadeTime = 0;
				FadeToMusic = null;

				// There is no pending fade-out here, so the target volume applies at once.
				musicVolume = volume;

				totalFadeTime = fadeInTime;
				FadeToMusic = null;
			}
		}

		public void FadeOutMusic(float fadeOutTime)
		{
			if (CurrentMusic == null)
				return;
			//if fade-out time is set to zero, just stop the current playback
			if (fadeOutTime <= 0)
			{
				manager.StopInstance(CurrentMusic);
				return;
			}

			musicFadingIn = false;

			fadeComplete = false;
			currentFadeTime = 0;

			FadeToMusic = null;

			totalFadeTime = fadeOutTime;
		}

		public void TogglePause()
		{
			Pause(!isPaused);
		}

		public void Pause(bool doPause)
		{
			if (CurrentMusic == null)
				return;

			//pausing
			if (doPause && !isPaused)
			{
				CurrentMusic.Pause();
				isPaused = true;
			}
			//resuming
			else if (!doPause && isPaused)
			{
				CurrentMusic.Resume();
				isPaused = false;
			}
		}

		public void Update(float elapsed)
		{
			// While paused, neither fade time nor volume moves, so a fade continues where it
			// stopped.
			if (isPaused)
				return;

			if (musicFadingIn && CurrentMusic != null)
			{
				if (currentFadeTime < totalFadeTime)
				{
					currentFadeTime += elapsed;
					// The clamp makes the last step land exactly on totalFadeTime. A zero fade
					// time jumps straight to the target and avoids dividing by zero. For example,
					// 0.5s into a 2s fade at volume 0.8 gives 0.2.
					currentFadeTime = MathHelper.Clamp(currentFadeTime, 0, totalFadeTime);
					if (totalFadeTime == 0) CurrentMusic.Volume = 1 * musicVolume;
					else CurrentMusic.Volume = (currentFadeTime / totalFadeTime) * musicVolume;
				}
				else if (!fadeComplete)
				{
					fadeComplete = true;
					currentFadeTime = totalFadeTime;
					CurrentMusic.Volume = 1 * musicVolume;
				}
			}
			else if (CurrentMusic != null)
			{
				if (currentFadeTime < totalFadeTime)
				{
					currentFadeTime += elapsed;
					currentFadeTime = MathHelper.Clamp(currentFadeTime, 0, totalFadeTime);
					// For example, 1.5s into a 2s fade-out at volume 0.8 gives (1 - 0.75) * 0.8 =
					// 0.2.
					if (totalFadeTime == 0) CurrentMusic.Volume = 0; else CurrentMusic.Volume = (1 - (currentFadeTime / totalFadeTime)) * musicVolume;
				}
				else if (!fadeComplete)
				{
					fadeComplete = true;
					currentFadeTime = totalFadeTime;
					CurrentMusic.Volume = 0;

					// The queued music takes over and fades in from zero using the impending
					// settings.
					if (FadeToMusic != null)
					{
						//stop our current music from playing
						manager.StopInstance(CurrentMusic);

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
						//stop our current music from playing
						manager.StopInstance(CurrentMusic);

						CurrentMusic = null;
					}
				}
			}
		}
	}
}
