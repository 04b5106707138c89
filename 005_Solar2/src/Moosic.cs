/*
 * Plays music through MediaPlayer. Cue names are mapped to .ogg paths and played as gameplay
 * tracks; when nothing is playing, an ambient song fades in instead. Update, run each frame,
 * chooses between them. A finished boss cue restarts, anything else falls back to ambient, and
 * after a random 60 to 120 second ambient spell a random gameplay track not among the last two is
 * played. Volumes ease through EasedFloat and are scaled by the saved music volume and a per-track
 * multiplier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Power;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework;

namespace Solar2
{
	public class Moosic
	{
		AudioManager audioManager;
		Timer ambientTimer;
		Timer preparingToPlayAmbientTimer;
		SoundEffectInstance ambientTrack;

		EasedFloat ambientVolume = new EasedFloat(5.0f, Ease.quadEaseInOut),
			activeVolume = new EasedFloat(2f, Ease.quadEaseInOut);

		const string format = ".ogg";

		float activeMultiplier = 1.0f;

		string currentlyPlayingCue;
		bool isAmbientSongPlaying;

		const int previouslyPlayedCount = 2;
		/// <summary>
		/// One extra slot because a cue is added before the list is trimmed, so it briefly holds
		/// three.
		/// </summary>
		List<string> previouslyPlayedRandomTracks = new List<string>(previouslyPlayedCount + 1);

		const float minAmbientPlayTime = 60;
		const float maxAmbientPlayTime = 120;

		public Moosic(AudioManager audioManager)
		{
			this.audioManager = audioManager;

			ambientTimer = new Timer(1, 1);
			preparingToPlayAmbientTimer = new Timer(2.0f, 1);

			ambientMultiplier = AudioManager.XACTVolumeToSEVolume(-2);

			// Starting the ambient volume at 0 makes the first PlayAmbient fade in rather than
			// start loud.
			if (audioManager.SoundEffectEnabled)
				ambientVolume.AbsoluteValue = 0f;
		}

		float ambientMultiplier;

		public void Unload()
		{
			MediaPlayer.Stop();
		}

		/// <summary>
		/// Throws for null and for any cue without a case, including music_solfood and therefore
		/// music_pause.
		/// </summary>
		string CueToLink(string cueName)
		{
			if (cueName != null)
			{
				switch (cueName)
				{
					case Solar2Music.music_solar2v3:
						return "MonoContent/AudioXACT/Music/solar 2 v3.ogg";

					case Solar2Music.music_bigbang:
						return "MonoContent/AudioXACT/Music/big bang.ogg";

					case Solar2Music.music_bigcrunch:
						return "MonoContent/AudioXACT/Music/big crunch.ogg";

					case Solar2Music.music_boss:
						return "MonoContent/AudioXACT/Music/solar 2 boss v2.ogg";

					case Solar2Music.music_constel:
						return "MonoContent/AudioXACT/Music/Constellations xtend.ogg";

					case Solar2Music.music_geom:
						return "MonoContent/AudioXACT/Music/ZiS 2 wave.ogg";

					case Solar2Music.music_mom:
						return "MonoContent/AudioXACT/Music/Mind Over Metal Theme.ogg";

					case Solar2Music.music_suspense:
						return "MonoContent/AudioXACT/Music/solar 2 suspense.ogg";

					case Solar2Music.music_discoveries:
						return "MonoContent/AudioXACT/Music/Discoveries Wave2.ogg";

					case Solar2Music.music_finalcutscene:
						return "MonoContent/AudioXACT/Music/solar 2 cutscene moar fx.ogg";
				}
			}

			throw new Exception(string.Empty);
		}

		/// <summary>
		/// The track starts at volume 0. activeVolume jumps to 0 and then targets 1, so Update
		/// fades it in. The discoveries cue gets a quieter multiplier.
		/// </summary>
		public void PlayTrack(string musicCue, bool addToPreviouslyPlayed)
		{
			if (!audioManager.SoundEffectEnabled)
				return;

			var song = new Song(CueToLink(musicCue));

			MediaPlayer.Play(song);
			MediaPlayer.Volume = 0;

			activeVolume.AbsoluteValue = 0;
			activeVolume.Value = 1;

			activeMultiplier = musicCue == Solar2Music.music_discoveries ? AudioManager.XACTVolumeToSEVolume(-4) : 1;

			currentlyPlayingCue = musicCue;
			// Clearing this flag makes Update stop treating the player as being in ambient mode.
			isAmbientSongPlaying = false;

			if (addToPreviouslyPlayed)
			{
				previouslyPlayedRandomTracks.Add(musicCue);

				// Keeps only the last two cues: [a, b] plus c becomes [a, b, c], then [b, c].
				while (previouslyPlayedRandomTracks.Count > previouslyPlayedCount)
					previouslyPlayedRandomTracks.RemoveAt(0);
			}
		}

		/// <summary>
		/// The ambient song is started only once per ambient spell. Until
		/// ambientVolume.AbsoluteValue reaches exactly 1, every call sets the target again and
		/// re-arms the timer with a fresh random 60 to 120 second span.
		/// </summary>
		public void PlayAmbient()
		{
			if (!isAmbientSongPlaying)
			{
				var song = new Song(@"MonoContent/AudioSoundEffect/effects/Adrift.ogg");
				
				MediaPlayer.Play(song);
				MediaPlayer.Volume = 0;
				isAmbientSongPlaying = true;

				// Cleared so a later stop is not mistaken for the boss cue ending.
				currentlyPlayingCue = null;
			}

			if (ambientVolume.AbsoluteValue == 1)
				return;

			ambientVolume.Value = 1;
			ambientTimer.Reset(Funk.RandFloat(minAmbientPlayTime, maxAmbientPlayTime), 1);
		}

		public void Update(float elapsed)
		{
			// True when the player has stopped, or when the song playing is the ambient one.
			bool mustPlayAmbient = (MediaPlayer.State == MediaState.Stopped || isAmbientSongPlaying);

			// When the boss cue ends it replays straight away at full volume, skipping the fade
			// and the recent-track history.
			if (mustPlayAmbient)
				if (currentlyPlayingCue == Solar2Music.music_boss)
				{
					PlayTrack(currentlyPlayingCue, false);
					activeVolume.AbsoluteValue = 1;
				}
				else
					PlayAmbient();

			else if (!mustPlayAmbient && ambientVolume.AbsoluteValue != 0)
				ambientVolume.Value = 0;

			//time to play ambient song?
			if (mustPlayAmbient)
				if (ambientTimer.Update(elapsed))
				{
					//get track to play
					var track = AnyGameplayTrack();

					//make sure track isn't recently played
					for (int i = 0; previouslyPlayedRandomTracks.Contains(track) && i++ < 40; track = AnyGameplayTrack()) ;

					//play track
					PlayTrack(track, true);
				}

			if (ambientTrack != null)
			{
				ambientTrack.Volume = ambientVolume.Value * Main.CurrentSaveGame.SavedOptions().musicVolume * ambientMultiplier;
				ambientVolume.Update(elapsed);
			}

			if (MediaPlayer.State == MediaState.Playing)
			{
				if (!isAmbientSongPlaying)
				{
					MediaPlayer.Volume = activeVolume.Value * Main.CurrentSaveGame.SavedOptions().musicVolume * activeMultiplier;
					activeVolume.Update(elapsed);
				}
				else
				{
					float multiplier = 1;

					// Fades the ambient out over the last 5 seconds before the timer ticks. For
					// example, with TickTime 90 and Time 87.5 the multiplier is 2.5 / 5 = 0.5.
					if (ambientTimer.TickTime - ambientTimer.Time < 5)
					{
						multiplier = (ambientTimer.TickTime - ambientTimer.Time) / 5f;
						multiplier = MathHelper.Clamp(multiplier, 0, 1);
					}

					MediaPlayer.Volume = multiplier * ambientVolume.Value * Main.CurrentSaveGame.SavedOptions().musicVolume * ambientMultiplier;

					ambientVolume.Update(elapsed);
				}
			}
		}

		/// <summary>
		/// Draws from Solar2Music.allGameplayMusic, which holds four cues.
		/// </summary>
		public string AnyGameplayTrack()
		{
			return Solar2Music.allGameplayMusic[Funk.R.Next(Solar2Music.allGameplayMusic.Length)];
		}
	}
}
