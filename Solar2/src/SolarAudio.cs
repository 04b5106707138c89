/*
 * Sets up the game's sound cues on top of the AudioManager base and turns world and camera state
 * into volume. ScriptCues sets static pan values on CueWrapper and builds the wrappers from the
 * wave sheets. It then gives most sound effects three volume RPCs (listener distance, camera zoom
 * and a global level), adds per-cue local-variable curves for collisions and the star loop, and
 * assigns fixed volume and pitch settings converted from XACT units. The curve callbacks read
 * RPCCurve tables whose Y values are XACT volumes and convert them with
 * AudioManager.XACTVolumeToSEVolume. UpdateCamera writes the CameraZoom global variable that
 * ZoomAttenuation reads; the constructor seeds that variable with 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Power;
using System.IO;
using System.Xml.Serialization;

namespace Solar2
{
    //
    //	SolarAudio conforms to the audio wavebank protocol.
    //	
    //	in short, XACT cues should be named the same way as the constants here in AudioManager.
    //	make sure WSB and WAV files also match. when the constants change, Solar 2 is in trouble.
    //
    // 	Songs and sound bites should be sequentially numbered from 0 to the maximum number from these lists.
    public class SolarAudio :
        AudioManager
    {
        /// <summary>
        /// Static, so one level is shared by every SolarAudio instance and by every cue given the
        /// GlobalSoundEffectVolume RPC. It is returned without XACT conversion, so it is already on
        /// the sound-effect volume scale.
        /// </summary>
        public static float GlobalSoundVolume = 1f;

        /// <summary>
        /// Cue names treated as music. ScriptCues skips the distance, zoom and global-volume RPCs
        /// for every name in this list, so the camera and positions do not scale music through
        /// those RPCs.
        /// </summary>
        public static readonly List<string> MusicCues = new List<string>(new string[]{
                "music_ambient",
                "music_solar2v3",
                "music_pause",
                "music_mom",
                "music_discoveries",
                "music_suspense",
                "music_boss",
				"music_finalcutscene",
				"music_bigbang",
				"music_bigcrunch",
				"music_constel",
				"music_geom",
                "music_solfood",
        });

        /* SE CURVES SPECS
         * Volume 
         *      Starts  	Ends	        1st Double	    2nd Double	         File  
         * -----------------------------------------------------------------------
         *      0.0		    0.3		        -3.0		3.0		         Attenuation.xlsx
         *      0.5		    0.8				-3.0		3.0		         StarLoop.xlsx
         *      1.0		    2.0		        -2.0		0.0		         AsteroidCollisionCurve.xlsx
         *      2.0	        3.0	            -30.0		0.0		         PlanetCollisionCurve.xlsx
         *      3.0	        5.0	            -96.0		3.0		         Music Fade In
         *      6.0		    8.0	            0.0			-96.0		     Music Fade Out
         */

        protected float savedZoom = 0;

        /// <summary>
        /// XACT volume by listener-to-emitter distance: the points at 0, 1500 and 3000 units give
        /// 0, -3 and -96. An emitter 1500 units away therefore gets -3 XACT before conversion.
        /// </summary>
        private RPCCurve distanceCurve = new RPCCurve(
            new Vector3(0f, 0f, 0f),
            new Vector3(1500f, -3f, 3f),
            new Vector3(3000f, -96f, 0f));

        /// <summary>
        /// Reads the CameraZoom variable: 0 gives -2 XACT and 1 gives 0. UpdateCamera maps camera
        /// zoom 0.25 to 0 and 0.65 to 1, the two ends of this curve.
        /// </summary>
        private RPCCurve zoomCurve = new RPCCurve(
            new Vector3 (0f, -2f, 0f),
            new Vector3 (1f, 0f, 0f));

        /// <summary>
        /// Driven by the star loop's BodySpeed variable: speed 0 gives -96 XACT and speed 800 gives
        /// 0. StarSpeedAttenuation clamps the result to that span.
        /// </summary>
        private RPCCurve starSpeedCurve = new RPCCurve(
            new Vector3(0f, -96f, 1f),
            new Vector3(800f, 0f, 0f));

        /// <summary>
        /// Used by the six collision cues: CollisionForceFactor 0 gives -30 XACT and 1 gives 0.
        /// </summary>
        private RPCCurve collisionCurve = new RPCCurve(
            new Vector3(0f, -30f, 0f),
            new Vector3(1f, 0f, 0f));

        /// <summary>
        /// Fade-in rises from -96 XACT at 0 to 0 at 2. The fade-out curve below mirrors it, falling
        /// from 0 at 0 to -96 at 2. The input is whatever callers pass to MusicFadeInCurve or
        /// MusicFadeOutCurve.
        /// </summary>
        private RPCCurve musicFadeInCurve = new RPCCurve(
            new Vector3(0f, -96f, 3f),
            new Vector3(2f, 0f, 0f));

        private RPCCurve musicFadeOutCurve = new RPCCurve(
            new Vector3(0f, 0f, 3f),
            new Vector3(2f, -96f, 0f)
        );

        /// <summary>
        /// Seeds CameraZoom so ZoomAttenuation has a value before the first UpdateCamera; at 0 the
        /// zoom curve gives -2 XACT.
        /// </summary>
        public SolarAudio()
        {
            SetGlobalSoundEffectVariable("CameraZoom", 0);
        }

        public override void ScriptCues()
        {
            // Static pan values shared by all CueWrapper instances, set before the wrappers are
            // created on the next step.
            CueWrapper.PanFactor = 1700;
            CueWrapper.MaxPan = 0.9f;
            CueWrapper.DoubleInstancePanHack = true;

            // Fills soundEffectCues from the wave sheets. Every lookup and RPC attachment below
            // relies on this having run first.
            CreateCueWrappersOnWaveSheets();

            //
            // attach RPCs
            //
           

            foreach (KeyValuePair<string, CueWrapper> pair in soundEffectCues)
            {
                // Music and the four interface sounds (menu_back, menu_rollover, menu_select,
                // message_new) get none of the three RPCs here; every other cue gets all three.
                if (!MusicCues.Contains(pair.Key) &&
                    pair.Key != "menu_back" &&
                    pair.Key != "menu_rollover" &&
                    pair.Key != "menu_select" &&
                    pair.Key != "message_new")
                {
                    // The distance RPC uses the 3D listener and emitter positions. The zoom and
                    // global-volume RPCs read manager-wide values instead.
                    pair.Value.AddVolumeRPC3D(DistanceAttenuation);
                    pair.Value.AddVolumeRPCGlobalVariable(ZoomAttenuation);
                    pair.Value.AddVolumeRPCGlobalVariable(GlobalSoundEffectVolume);
                }
            }

            // custom RPCs for exceptions above, like if they use local variables :D yup

            soundEffectCues["collision_asteroid_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );
            // Each collision cue reads CollisionForceFactor as a local variable. The force
            // supplied with a collision therefore drives collisionCurve, in addition to the three
            // RPCs attached in the loop.
            soundEffectCues["collision_planet_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );
            soundEffectCues["collision_planet_planet"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );
            soundEffectCues["collision_star_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );
            soundEffectCues["collision_star_planet"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );
            soundEffectCues["collision_star_star"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve
            );

            // loop_star reads a per-cue BodySpeed value through StarSpeedAttenuation, alongside
            // its distance, zoom and global-volume RPCs.
            soundEffectCues["loop_star"].AddVolumeRPCLocalVariable(
                "BodySpeed", StarSpeedAttenuation
            );


            // music_ambient is configured only if the sheets contain it, like the other music cues
            // at the end. Its two 0.1 values are passed directly instead of being converted from
            // XACT units.
            if (ContainsCue("music_ambient"))
            {
                soundEffectCues["music_ambient"].AddBasicSettings(0.1f, 0.1f, 0f, 0f);
            }

            // One converted level, -5 XACT, shared by all five absorbed cues.
            var FOO = AudioManager.XACTVolumeToSEVolume(-5);
            soundEffectCues["absorbed_asteroid"].AddBasicSettings(FOO, FOO, 0f, 0f);
            soundEffectCues["absorbed_blackhole"].AddBasicSettings(FOO, FOO, 0f, 0f);
            soundEffectCues["absorbed_planet"].AddBasicSettings(FOO, FOO, 0f, 0f);
            soundEffectCues["absorbed_ship"].AddBasicSettings(FOO, FOO, 0f, 0f);
            soundEffectCues["absorbed_star"].AddBasicSettings(FOO, FOO, 0f, 0f);

            // Collision cues use -4 XACT, except planet/asteroid and star/asteroid, which use -8.
            // All of them pass 0 for the last two arguments.
            soundEffectCues["collision_asteroid_asteroid"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-4f),
                AudioManager.XACTVolumeToSEVolume(-4f),
                0f, 0f);

            soundEffectCues["collision_planet_asteroid"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f);

            soundEffectCues["collision_star_asteroid"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f);

            soundEffectCues["collision_planet_planet"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-4f),
                AudioManager.XACTVolumeToSEVolume(-4f),
                0f, 0f);

            soundEffectCues["collision_star_planet"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-4f),
                AudioManager.XACTVolumeToSEVolume(-4f),
                0f, 0f);

            soundEffectCues["collision_star_star"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-4f),
                AudioManager.XACTVolumeToSEVolume(-4f),
                0f, 0f);

            // Explosions pass the same volume twice plus a pitch pair of -1 and 1 in XACT units,
            // converted by XACTPitchToSEPitch. explode_star is set louder than the rest, at -1
            // XACT.
            soundEffectCues["explode_aura"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_capital"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_heavy"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_striker"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_missile"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_asteroid"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_planet"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTVolumeToSEVolume(-8f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            soundEffectCues["explode_star"].AddBasicSettings(
                 AudioManager.XACTVolumeToSEVolume(-1f),
                 AudioManager.XACTVolumeToSEVolume(-1f),
                 AudioManager.XACTPitchToSEPitch(-1f),
                 AudioManager.XACTPitchToSEPitch(1f)
             );

            // Loops, orbits, spawns and transforms pass 0 and 0 for the last two arguments instead
            // of a converted pitch pair.
            soundEffectCues["loop_blackhole"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["loop_star"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["orbit_planet_to_asteroid"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            // orbit_star_to_planet sits at -0.3 XACT, close to full level, while the other orbit
            // cue uses -8.
            soundEffectCues["orbit_star_to_planet"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-0.3f),
                AudioManager.XACTVolumeToSEVolume(-0.3f),
                0f, 0f
            );

            // The shield cues are among the quietest effects: -18 XACT for powering down and -16
            // for powering up.
            soundEffectCues["shield_powerdown"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-18f),
                AudioManager.XACTVolumeToSEVolume(-18f),
                0f, 0f
            );

            soundEffectCues["shield_powerup"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-16f),
                AudioManager.XACTVolumeToSEVolume(-16f),
                0f, 0f
            );

            // shoot_aura is the only shot whose pitch pair lies wholly below zero (-5 to -3 XACT).
            // shoot_heavy spans -2 to 0, and shoot_striker and shoot_turret span -1 to 1.
            soundEffectCues["shoot_aura"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-6f),
                AudioManager.XACTVolumeToSEVolume(-6f),
                AudioManager.XACTPitchToSEPitch(-5f),
                AudioManager.XACTPitchToSEPitch(-3f)
             );

            soundEffectCues["shoot_heavy"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTPitchToSEPitch(-2f),
                AudioManager.XACTPitchToSEPitch(0f)
            );

            soundEffectCues["shoot_striker"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTPitchToSEPitch(-1f),
                AudioManager.XACTPitchToSEPitch(1f)
            );

            soundEffectCues["shoot_turret"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTPitchToSEPitch(-1f),
                AudioManager.XACTPitchToSEPitch(1f)
            );

            // shoot_capital has a fixed -14 XACT level and no pitch pair, unlike the other shots.
            soundEffectCues["shoot_capital"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-14f),
                AudioManager.XACTVolumeToSEVolume(-14f),
                0f, 0f
            );

            soundEffectCues["spawned_aura"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["spawned_capital"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["spawned_heavy"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["spawned_striker"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["spawned_turret"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["transform_asteroid_to_planet"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["transform_planet_to_star"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["transform_star_to_blackhole"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

            soundEffectCues["mission_kittyplanetdestroyed"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-8f),
                AudioManager.XACTVolumeToSEVolume(-8f),
                0f, 0f
            );

           

            // These interface sounds were skipped by the RPC loop above, so this step is where
            // ScriptCues sets their level: -21 XACT, and -15 for message_new.
            soundEffectCues["menu_back"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-21), 
                AudioManager.XACTVolumeToSEVolume(-21),
                0f, 0f
            );

            soundEffectCues["menu_rollover"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-21),
                AudioManager.XACTVolumeToSEVolume(-21), 
                0f, 0f
            );

            soundEffectCues["menu_select"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-21),
                AudioManager.XACTVolumeToSEVolume(-21), 
                0f, 0f
            );

            soundEffectCues["message_new"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-15),
                AudioManager.XACTVolumeToSEVolume(-15), 
                0f, 0f
            );

            // mission_alarm is an ordinary effect, so it keeps the distance, zoom and global RPCs
            // on top of this -12 XACT level.
            soundEffectCues["mission_alarm"].AddBasicSettings(
                AudioManager.XACTVolumeToSEVolume(-12),
                AudioManager.XACTVolumeToSEVolume(-12), 
                0f, 0f
            );
           
            // Only music cues are guarded by ContainsCue, so sheets that lack a song simply skip
            // its settings. The effect and interface cues above are indexed without that guard.
            if (ContainsCue("music_solar2v3"))
            {
                soundEffectCues["music_solar2v3"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(0),
                    AudioManager.XACTVolumeToSEVolume(0),
                    0f, 0f
                );
            }
           

            if (ContainsCue("music_discoveries"))
            {
                // music_discoveries is set 4 XACT below the other music cues configured here,
                // which all use 0.
                soundEffectCues["music_discoveries"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-4),
                    AudioManager.XACTVolumeToSEVolume(-4), 
                    0f, 0f
                );
            }


            if (ContainsCue("music_suspense"))
            {
                soundEffectCues["music_suspense"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(0),
                    AudioManager.XACTVolumeToSEVolume(0), 
                    0f, 0f
                );
            }

            if (ContainsCue("music_constel"))
            {
                soundEffectCues["music_constel"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(0),
                    AudioManager.XACTVolumeToSEVolume(0), 
                    0f, 0f
                );
            }

            if (ContainsCue("music_pause"))
            {
                soundEffectCues["music_pause"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(0),
                    AudioManager.XACTVolumeToSEVolume(0),
                    0f, 0f
                );
            }
        }

        // SE curve
        public float DistanceAttenuation(AudioListener listener, AudioEmitter emitter)
        {
            float distance = Vector3.Distance(listener.Position, emitter.Position);
            float volumeXACT = distanceCurve.GetY(distance);
            return AudioManager.XACTVolumeToSEVolume(volumeXACT);
        }

        public float ZoomAttenuation(AudioManager manager)
        {
            // Reads the value UpdateCamera last stored (0 before the first update) and converts
            // the curve's XACT result.
            float zoom = zoomCurve.GetY(manager.GetGlobalSoundEffectVariable("CameraZoom"));
            return AudioManager.XACTVolumeToSEVolume(zoom);
        }

        public float StarSpeedAttenuation(AudioManager manager, float value)
        {
            // The clamp keeps the result within -96..0 XACT whatever GetY returns for speeds
            // outside the curve's 0..800 points.
            float vol = MathHelper.Clamp(starSpeedCurve.GetY(value), -96, 0);
            return AudioManager.XACTVolumeToSEVolume(vol);
        }

        public float CollisionForceCurve(AudioManager manager, float value)
        {
            // The value is the cue's CollisionForceFactor; 0 maps to -30 XACT and 1 maps to 0.
            float volumeXACT = collisionCurve.GetY(value);
            return AudioManager.XACTVolumeToSEVolume(volumeXACT);
        }

        public float MusicFadeInCurve(AudioManager manager, float value)
        {
            float volumeXACT = musicFadeInCurve.GetY(value);
            return AudioManager.XACTVolumeToSEVolume(volumeXACT);
        }

        public float MusicFadeOutCurve(AudioManager manager, float value)
        {
            float volumeXACT = musicFadeOutCurve.GetY(value);
            return AudioManager.XACTVolumeToSEVolume(volumeXACT);
        }

        public float GlobalSoundEffectVolume(AudioManager manager)
        {
            // Unlike the other callbacks, this one returns the static level as it is, with no XACT
            // conversion.
            return GlobalSoundVolume;
        }

        public override void UpdateCamera(WorldCamera camera)
        {
            // Base camera handling runs first; the zoom variable is refreshed afterwards.
            base.UpdateCamera(camera);
            // CameraZoom is rewritten only when the stored value and the current camera zoom
            // differ by more than 0.05; otherwise the previous value stays.
            if (Math.Abs(savedZoom - camera.GetZoom()) > .05)
            {
                // Linear map of camera zoom: 2.5 × zoom − 0.625, so zoom 0.25 gives 0 and 0.65
                // gives 1, the two ends of zoomCurve. savedZoom keeps this mapped value, not the
                // raw zoom.
                savedZoom = 2.5f * camera.GetZoom() - 1f/8*5;
                SetGlobalSoundEffectVariable("CameraZoom", savedZoom);
            }
            
        }
    }
}
