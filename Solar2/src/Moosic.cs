/*
 * Plays the game's music: a looping ambient track that runs from construction and is faded up or
 * down, plus at most one foreground track. UseMediaPlayer starts false and no code here sets it.
 * Foreground tracks are therefore sound instances whose content a worker thread loads into a
 * private ContentManager. PlayTrack plays a loaded cue at once, or records it as waiting and
 * queues its load. Update runs every frame: it retries failed starts, notices a finished track,
 * fades ambient in when nothing plays, picks a random gameplay track when the ambient timer fires,
 * sets volumes from config and starts the next load.
 */
using Timer = Power.Timer;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Media;
using Power;
using Microsoft.Xna.Framework.Audio;
using System.Threading;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public static class Solar2Music
    {
        public const string music_solar2v3 = "music_solar2v3";
        public const string music_discoveries = "music_discoveries";
        public const string music_suspense = "music_suspense";
        public const string music_constel = "music_constel";
        public const string music_ambient = "music_ambient";
        public const string music_mom = "music_mom";
        public const string music_geom = "music_geom";
        public const string music_solfood = "music_solfood";
        public const string music_boss = "music_boss";
        public const string music_finalcutscene = "music_finalcutscene";
        public const string music_bigbang = "music_bigbang";
        public const string music_bigcrunch = "music_bigcrunch";
        /// <summary>
        /// The only cues Update may pick at random.
        /// </summary>
        public static readonly string[] allGameplayMusic = new [] { music_solar2v3, music_discoveries, music_suspense, music_constel, music_solfood };
    }

    public class Moosic
    {
        Thread backgroundThread = null;
        ContentManager musicContent = null;

        bool UseMediaPlayer = false;
        AudioManager audioManager = null;
        PowerMain main = null;

        /// <summary>
        /// Number of recent random picks a new pick avoids; the list below is created with capacity
        /// 3 so it holds one over the limit before trimming.
        /// </summary>
        const int previouslyPlayedCount = 2;

        /// <summary>
        /// Bounds for the random time ambient stays at full volume before Update picks a gameplay
        /// track.
        /// </summary>
        const float minAmbientPlayTime = 60.0f;
        const float maxAmbientPlayTime = 120.0f;
        Timer ambientTimer = new Timer(1);
        Timer preparingToPlayAmbientTimer = new Timer(2);
        SoundEffectInstance ambientTrack = null;
        EasedFloat ambientVolume = new EasedFloat(5.0f, Ease.quadEaseInOut);

        SoundEffectInstance activeMusic = null;
        /// <summary>
        /// False only after PlayInstance reports a failed start; Update then retries the same
        /// instance instead of reading its stopped state as the end of the track.
        /// </summary>
        bool musicPlaySuccess = true;
        EasedFloat activeVolume = new EasedFloat(2.0f, Ease.quadEaseInOut);
        float activeMultiplier = 1;

        string currentlyPlayingCue = null;
        /// <summary>
        /// waitingToPlayCue holds at most one cue whose content is not in yet, loadingCue is the
        /// one the worker thread is loading, and cueLoadWaitList is the queue of cues still to
        /// load, oldest first.
        /// </summary>
        string waitingToPlayCue = null;
        string loadingCue = null;
        List<string> cueLoadWaitList = new List<string>();
        /// <summary>
        /// A cue is added here before its load begins, so it counts as loaded for queueing while
        /// the worker is still reading it.
        /// </summary>
        List<string> currentlyLoadedCues = new List<string>();

        List<string> previouslyPlayedRandomTracks = new List<string>(3);

        float ambientMultiplier = AudioManager.XACTVolumeToSEVolume(-2.0f);

        public Moosic(AudioManager audioManager, PowerMain main)
        {
            this.audioManager = audioManager;
            this.main = main;

            CueWrapper ambientWrapper = audioManager.GetCueWrapper(Solar2Music.music_ambient);

            // The ambient instance starts silent and looped, so later fades only move
            // ambientVolume and never restart playback.
            ambientTrack = ambientWrapper.SoundPool.GetInstance();
            ambientTrack.IsLooped = true;
            ambientTrack.Volume = 0.0f;

            audioManager.PlayInstance(ambientTrack, ambientWrapper.SoundPool.Priority);
            ambientVolume.AbsoluteValue = 0.0f;

            NewContentManager();
        }

        public void Unload()
        {
            if (UseMediaPlayer)
            {
                MediaPlayer.Stop();
            }

            //we've stopped music, now unload the content
            if (musicContent != null)
            {
                musicContent.Unload();
                musicContent = null;
            }
        }

        private void NewContentManager()
        {
            if (musicContent != null)
            {
                for (int i = 0; i < currentlyLoadedCues.Count; i++)
                {
                    // Each loaded pool is unloaded before the manager holding its content, and the
                    // list is emptied so no cue still counts as loaded.
                    audioManager.GetCueWrapper(currentlyLoadedCues[i]).SoundPool.Unload();
                }
                currentlyLoadedCues.Clear();

                musicContent.Unload();
                musicContent = null;
            }

            // A separate manager over the same services and root lets music content be dropped
            // without touching main.Content.
            musicContent = new ContentManager(main.Services, main.Content.RootDirectory);
        }

        public void PlayTrack(string musicCue, bool addToPreviouslyPlayed)
        {
            if (UseMediaPlayer)
            {
                MediaPlayer.Stop();
                MediaPlayer.Volume = 0;

                MediaPlayer.IsRepeating = (musicCue == Solar2Music.music_boss);
                MediaPlayer.Play(audioManager.GetSong(musicCue));

                MediaPlayer.IsMuted = false;

                activeVolume.AbsoluteValue = 0;
                activeVolume.Value = 1;

                currentlyPlayingCue = musicCue;
            }
            else
            {
                // An unloaded cue becomes the only waiting cue, replacing any earlier one. It is
                // queued unless it is already queued, already in currentlyLoadedCues or being
                // loaded now, and Update plays it once LoadedIn turns true.
                if (audioManager.GetCueWrapper(musicCue).SoundPool.LoadedIn)
                {
                    waitingToPlayCue = null;
                    ActualPlayTrack(musicCue);
                }
                else
                {
                    waitingToPlayCue = musicCue;
                    if (!cueLoadWaitList.Contains(musicCue) && !currentlyLoadedCues.Contains(musicCue) && loadingCue != musicCue)
                    {
                        cueLoadWaitList.Add(musicCue);
                    }
                }
            }

            if (addToPreviouslyPlayed)
            {
                // Keeps only the last two: with [A, B], adding C gives [A, B, C], and the loop
                // then drops the front to leave [B, C].
                previouslyPlayedRandomTracks.Add(musicCue);
                while (previouslyPlayedRandomTracks.Count > previouslyPlayedCount) previouslyPlayedRandomTracks.RemoveAt(0);
            }
        }

        private void ActualPlayTrack(string musicCue)
        {
            if (activeMusic != null)
            {
                audioManager.StopInstance(activeMusic);
                activeMusic = null;
            }

            CueWrapper cueWrapper = audioManager.GetCueWrapper(musicCue);

            activeMusic = cueWrapper.SoundPool.GetInstance();

            // Set before the null check, so a missing instance counts as no track rather than as a
            // failed start to retry.
            musicPlaySuccess = true;

            if (activeMusic != null)
            {
                activeMusic.IsLooped = (musicCue == Solar2Music.music_boss);
                musicPlaySuccess = audioManager.PlayInstance(activeMusic, cueWrapper.SoundPool.Priority);
            }

            activeVolume.AbsoluteValue = 0;
            activeVolume.Value = 1;
            // Only the discoveries track is lowered, by XACTVolumeToSEVolume(-3); every other cue
            // plays at multiplier 1.
            activeMultiplier = musicCue == Solar2Music.music_discoveries ? AudioManager.XACTVolumeToSEVolume(-3) : 1.0f;

            currentlyPlayingCue = musicCue;
        }

        public void PlayAmbient()
        {
            if (UseMediaPlayer)
            {
                MediaPlayer.Stop();
            }
            else
            {
                if (activeMusic != null)
                {
                    audioManager.StopInstance(activeMusic);
                    activeMusic = null;
                }
            }

            currentlyPlayingCue = null;

            if (ambientTrack.State == SoundState.Stopped)
            {
                audioManager.PlayInstance(ambientTrack, audioManager.GetCueWrapper(Solar2Music.music_ambient).SoundPool.Priority);
            }

            // While ambient is below full, each call sets its target Value to 1 and re-rolls the
            // timer to between 60 and 120. Update calls this every frame until the value reaches
            // 1, so the wait before a random track in effect starts once the fade-in ends.
            if (ambientVolume.AbsoluteValue != 1)
            {
                ambientVolume.Value = 1;
                ambientTimer.Reset(Funk.RandFloat(minAmbientPlayTime, maxAmbientPlayTime));
            }
        }

        private void BackgroundWorkerThread()
        {
            // Runs on the worker thread; the cue is recorded as loaded before Load, so PlayTrack
            // will not queue it again during the load.
            currentlyLoadedCues.Add(loadingCue);
            audioManager.GetCueWrapper(loadingCue).SoundPool.Load(musicContent);
        }

        public void GamePaused()
        {
            if (UseMediaPlayer)
            {
                if (MediaPlayer.State == MediaState.Playing) MediaPlayer.Pause();
            }
        }

        public void GameResumed()
        {
            if (UseMediaPlayer)
            {
                if (MediaPlayer.State == MediaState.Paused) MediaPlayer.Resume();
            }
        }

        public void Update(float elapsed)
        {
            //first lets see if the active music failed
            if (activeMusic != null && !musicPlaySuccess && currentlyPlayingCue != null)
            {
                // A failed start is retried every frame while the instance stays stopped, and
                // musicPlaySuccess takes whatever the retry reports.
                if (activeMusic.State == SoundState.Stopped)
                {
                    musicPlaySuccess = audioManager.PlayInstance(activeMusic, audioManager.GetCueWrapper(currentlyPlayingCue).SoundPool.Priority);
                }
            }

            // After a successful start, a stopped instance means the track has ended, so the
            // foreground is cleared.
            if (musicPlaySuccess && activeMusic != null && activeMusic.State == SoundState.Stopped)
            {
                currentlyPlayingCue = null;
                activeMusic = null;
            }

            bool hasNoTrack;
            if (UseMediaPlayer)
            {
                hasNoTrack = (MediaPlayer.State == MediaState.Stopped);
            }
            else
            {
                // A start that failed and is still being retried does not count as no track, so
                // ambient stays faded down in the meantime.
                hasNoTrack = activeMusic == null || (musicPlaySuccess && activeMusic.State == SoundState.Stopped);
            }

            if (hasNoTrack)
            {
                if (ambientTrack == null || ambientTrack.State == SoundState.Stopped || ambientVolume.AbsoluteValue != 1)
                {
                    PlayAmbient();
                }
            }
            else
            {
                if (ambientVolume.AbsoluteValue != 0)
                {
                    ambientVolume.Value = 0;
                }
            }

            if (waitingToPlayCue != null)
            {
                if (audioManager.GetCueWrapper(waitingToPlayCue).SoundPool.LoadedIn)
                {
                    ActualPlayTrack(waitingToPlayCue);
                    waitingToPlayCue = null;
                }
            }
            else
            {
                // A random track is chosen only when no cue is waiting and nothing is playing, and
                // then only once the ambient timer fires or has already completed.
                if (hasNoTrack  && (ambientTimer.Update(elapsed) || ambientTimer.Completed))
                {
                    string randomTrack = AnyGameplayTrack();

                    int tryCount;
                    // Re-picks while the choice is one of the last two, at most 40 times: the
                    // post-increment stops the loop when tryCount reaches 40. After that, a repeat
                    // is played anyway.
                    for (tryCount = 0; previouslyPlayedRandomTracks.Contains(randomTrack) && tryCount++ < 40; randomTrack = AnyGameplayTrack());
                    PlayTrack(randomTrack, true);
                }
            }

            if (ambientTrack != null)
            {
                float mVol = Main.Config.GetFloat("MusicVolume=");
                // The volume is written from the eased value before that value's Update, so it
                // trails by one frame; the configured music volume scales both ambient and
                // foreground.
                ambientTrack.Volume = ambientVolume.Value * mVol * ambientMultiplier;
                
                ambientVolume.Update(elapsed);
            }

            if (UseMediaPlayer)
            {
                if (MediaPlayer.State == MediaState.Playing)
                {
                    float mVol = Main.Config.GetFloat("MusicVolume=");
                    MediaPlayer.Volume = activeVolume.Value * mVol * activeMultiplier;

                    activeVolume.Update(elapsed);
                }
            }
            else
            {
                if (activeMusic != null)
                {
                    float mVol = Main.Config.GetFloat("MusicVolume=");
                    activeMusic.Volume = activeVolume.Value * mVol * activeMultiplier;

                    activeVolume.Update(elapsed);
                }
            }

            //if we don't already have a thread currently trying to load something in
            if(backgroundThread == null || !backgroundThread.IsAlive)
            {
                // loadingCue is cleared only after the worker has ended, because that thread reads
                // it.
                backgroundThread = null;
                loadingCue = null;

                //if we have any content loaded in on the content manager, throw away and create a new content manager.
                if (currentlyLoadedCues.Count > 0 && !currentlyLoadedCues.Contains(currentlyPlayingCue) && !currentlyLoadedCues.Contains(waitingToPlayCue))
                {
                    // The manager drops all its content at once, so it is replaced only when no
                    // loaded cue is playing or waiting.
                    NewContentManager();
                }

                // One load at a time, oldest queued first; the next cue starts on a new thread
                // only after the previous one has ended.
                if (cueLoadWaitList.Count > 0)
                {
                    loadingCue = cueLoadWaitList[0];
                    cueLoadWaitList.RemoveAt(0);

                    backgroundThread = new Thread(BackgroundWorkerThread);
                    backgroundThread.Start();
                }
            }
        }

        public string AnyGameplayTrack()
        {
            // Picks only from the five gameplay cues, never ambient, boss or cutscene ones.
            return Solar2Music.allGameplayMusic[Funk.RandInt(Solar2Music.allGameplayMusic.Length)];
        }

    }
}
