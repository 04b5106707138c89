namespace Solar2
{
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Audio;
    using Power;

    /// <summary>
    /// Sound setup for the game. It attaches distance, zoom, global volume, collision force and
    /// star speed attenuation to the cues, then fixes each cue's base loudness and pitch range.
    /// </summary>
    public class SolarAudio : AudioManager 
    {
        /// <summary>
        /// Cue names passed on as exceptions when the manager is built. The list is not used
        /// anywhere in this class, so adding a cue here does not give it any attenuation.
        /// </summary>
        public static readonly string[] CueExceptions = new string[]
        {
            "absorbed_asteroid", 
            "absorbed_blackhole", 
            "absorbed_planet", 
            "absorbed_ship", 
            "absorbed_star", 
            "collision_asteroid_asteroid", 
            "collision_planet_asteroid", 
            "collision_planet_planet", 
            "collision_star_asteroid", 
            "collision_star_planet", 
            "collision_star_star", 
            "explode_asteroid", 
            "explode_aura", 
            "explode_capital", 
            "explode_heavy", 
            "explode_missile", 
            "explode_planet", 
            "explode_star", 
            "explode_striker", 
            "loop_blackhole", 
            "loop_star", 
            "orbit_planet_to_asteroid", 
            "orbit_star_to_planet", 
            "shield_powerdown", 
            "shield_powerup", 
            "shoot_aura", 
            "shoot_capital", 
            "shoot_heavy", 
            "shoot_striker", 
            "shoot_turret", 
            "spawned_aura", 
            "spawned_capital", 
            "spawned_heavy", 
            "spawned_striker", 
            "spawned_turret", 
            "transform_asteroid_to_planet", 
            "transform_planet_to_star", 
            "transform_star_to_blackhole", 
            "mission_kittyplanetdestroyed"
        };

        /// <summary>
        /// Static, so every SolarAudio instance shares one effect volume. GlobalSoundEffectVolume
        /// returns this value to every cue that received the global volume RPC.
        /// </summary>
        public static float GlobalSoundVolume = 1f;

        /// <summary>
        /// Names in this list skip the distance, zoom and global volume attenuation in ScriptCues.
        /// A new music cue has to be added here too, or it will fade with camera distance and zoom
        /// like a sound effect.
        /// </summary>
        public static readonly List<string> MusicCues = new List<string>
        {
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
            "music_geom"
        };
 
        /// <summary>
        /// Last CameraZoom value sent to the manager. It is compared against the raw camera zoom,
        /// not against the remapped value it holds.
        /// </summary>
        protected float savedZoom;
 
        //distance attenuation curve
        private RPCCurve distanceCurve = new RPCCurve(new Vector3[]
        {
            new Vector3(0, 0, 0),
            new Vector3(1500, -3f, 3f),
            new Vector3(3000, -96f, 0f) 
    	}); 

        //zoom global variable attenuation curve
        private RPCCurve zoomCurve = new RPCCurve(new Vector3[] { 
            new Vector3(0, -2, 0), 
            new Vector3(1, 0, 0)
        });

        //star speed local variable attenuation curve
        //remember that MLV only accepts values amongst [-96,0]
        private RPCCurve starSpeedCurve = new RPCCurve(new Vector3[] {
            new Vector3(0, -96, 1), 
            new Vector3(800, 0, 0)
        });

        //collision force local variable attenuation curve
        private RPCCurve collisionCurve = new RPCCurve(new Vector3[] { 
            new Vector3(0, -30, 0),
            new Vector3(1, 0, 0) 
        });

        //music fade-in curve
        private RPCCurve musicFadeInCurve = new RPCCurve(new Vector3[] {
            new Vector3(0, -96, 3),
            new Vector3(2, 0, 0)
        });

        //music fade-out curve
        private RPCCurve musicFadeOutCurve = new RPCCurve(new Vector3[] {
            new Vector3(0, 0, 3), 
            new Vector3(2, -96, 0)
        });

        //initialize default values
        public SolarAudio(bool useXACTByDefault, params string[] cueExceptionsStrings)
            : base(useXACTByDefault, cueExceptionsStrings)
        {
            // Seeds CameraZoom so ZoomAttenuation has a value to read before the first camera
            // update. 0 lies on the first point of zoomCurve, which gives -2.
            SetGlobalSoundEffectVariable("CameraZoom", 0f);
        }

        /// <summary>
        /// Order matters. The cue wrappers must exist before RPCs are attached, and each
        /// soundEffectCues[...] lookup throws if that cue is missing. Only the music cues are
        /// checked first with ContainsCue.
        /// </summary>
        public override void ScriptCues()
        {
            // Builds the soundEffectCues entries that the rest of this method indexes.
            CreateCueWrappersOnWaveSheets();

            //add global attenuations for each cue
            foreach (KeyValuePair<string, CueWrapper> cueData in soundEffectCues)
            {
                // Music and menu or message cues are left unattenuated, so UI and music stay
                // audible at any distance or zoom.
                if (!MusicCues.Contains(cueData.Key)
                    && cueData.Key != "menu_back"
                    && cueData.Key != "menu_rollover"
                    && cueData.Key != "menu_select"
                    && cueData.Key != "message_new")
                {
                    // Adds the three volume terms: 3D distance, then camera zoom, then the shared
                    // global effect volume.
                    cueData.Value.AddVolumeRPC3D(DistanceAttenuation);
                    cueData.Value.AddVolumeRPCGlobalVariable(ZoomAttenuation);
                    cueData.Value.AddVolumeRPCGlobalVariable(GlobalSoundEffectVolume);
                }
            }

            //Collision local attenuations
            soundEffectCues["collision_asteroid_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);
            // All six collision cues share one force curve. A force of 0 gives -30 and a force of
            // 1 or more gives 0.
            soundEffectCues["collision_planet_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);
            // This is the same force curve as the other collision cues. Its value is set per play
            // through the CollisionForceFactor local variable.
            soundEffectCues["collision_planet_planet"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);
            // A star-asteroid collision is attenuated by impact force in the same way.
            soundEffectCues["collision_star_asteroid"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);
            // A star-planet collision is attenuated by impact force in the same way.
            soundEffectCues["collision_star_planet"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);
            // A star-star collision is attenuated by impact force in the same way.
            soundEffectCues["collision_star_star"].AddVolumeRPCLocalVariable(
                "CollisionForceFactor", CollisionForceCurve);

            //star speed
            soundEffectCues["loop_star"].AddVolumeRPCLocalVariable(
                "BodySpeed", StarSpeedAttenuation);

            // Now adjust the basic settings for each one.
            // (All adjustments are made AFTER the attenuation values are set above.)

            // Set relative loundness/pitch for all SFXs

            //looping cues
            if (ContainsCue("music_ambient"))
            {
                // Ambient music gets a fixed low loudness of 0.1, given directly on the 0 to 1
                // scale and not converted from XACT units.
                soundEffectCues["music_ambient"].AddBasicSettings(
                    0.1f, 0.1f, 0f, 0f);
            }

            {
                // Since we're here, also set the loudness of all the other sound effects.
                // This is a good idea to do anyway, even if you don't mean to mix.

                // To set the loudness of sound effect cues, use the function:
                //     AddBasicSettings(MinVolume, MaxVolume, MinPitch, MaxPitch)
                // Volume values can range from 0.0 (silent) to 1.0 (maximum)
                // Pitch values can range from -1.0 (lower pitch) to 1.0 (higher pitch).

                float absorbVol = AudioManager.XACTVolumeToSEVolume(-5f);
                // All absorbed_* cues share one -5 XACT volume, so one change to absorbVol moves
                // them all together.
                soundEffectCues["absorbed_asteroid"].AddBasicSettings(absorbVol, absorbVol, 0f, 0f);
                soundEffectCues["absorbed_blackhole"].AddBasicSettings(absorbVol, absorbVol, 0f, 0f);
                soundEffectCues["absorbed_planet"].AddBasicSettings(absorbVol, absorbVol, 0f, 0f);
                soundEffectCues["absorbed_ship"].AddBasicSettings(absorbVol, absorbVol, 0f, 0f);
                soundEffectCues["absorbed_star"].AddBasicSettings(absorbVol, absorbVol, 0f, 0f);

                // Min and max are equal, so there is no random volume spread. Asteroid-asteroid
                // hits sit 4 units louder than hits on larger bodies with asteroids.
                soundEffectCues["collision_asteroid_asteroid"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-4f), AudioManager.XACTVolumeToSEVolume(-4f), 0f, 0f);
                soundEffectCues["collision_planet_asteroid"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["collision_star_asteroid"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["collision_planet_planet"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-4f), AudioManager.XACTVolumeToSEVolume(-4f), 0f, 0f);
                soundEffectCues["collision_star_planet"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-4f), AudioManager.XACTVolumeToSEVolume(-4f), 0f, 0f);
                soundEffectCues["collision_star_star"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-4f), AudioManager.XACTVolumeToSEVolume(-4f), 0f, 0f);

                // Explosions get a random pitch between XACT -1 and +1 so that repeated blasts
                // don't sound identical.
                soundEffectCues["explode_aura"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_capital"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_heavy"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_striker"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_missile"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_asteroid"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                soundEffectCues["explode_planet"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));
                // The star explosion is much louder than the other explosions, at -1 against -8.
                soundEffectCues["explode_star"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-1f), AudioManager.XACTVolumeToSEVolume(-1f), AudioManager.XACTPitchToSEPitch(-1), AudioManager.XACTPitchToSEPitch(1));

                // Loop volumes are a base level. loop_star is also scaled by the BodySpeed curve
                // added above.
                soundEffectCues["loop_blackhole"].AddBasicSettings(
                   AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["loop_star"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);

                // Orbit cues are not symmetric: star-to-planet plays near full loudness while
                // planet-to-asteroid is at -8.
                soundEffectCues["orbit_planet_to_asteroid"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["orbit_star_to_planet"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-0.3f), AudioManager.XACTVolumeToSEVolume(-0.3f), 0f, 0f);

                // Shield sounds are kept quiet, with power-down 2 units below power-up.
                soundEffectCues["shield_powerdown"].AddBasicSettings(AudioManager.XACTVolumeToSEVolume(-18f), AudioManager.XACTVolumeToSEVolume(-18f), 0f, 0f);
                soundEffectCues["shield_powerup"].AddBasicSettings(AudioManager.XACTVolumeToSEVolume(-16f), AudioManager.XACTVolumeToSEVolume(-16f), 0f, 0f);

                // The pitch range for shoot_aura, -5 to -3, lies entirely below the original
                // pitch, so the aura shot always plays lower.
                soundEffectCues["shoot_aura"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-6f), AudioManager.XACTVolumeToSEVolume(-6f),
                    AudioManager.XACTPitchToSEPitch(-5f), AudioManager.XACTPitchToSEPitch(-3f));
                soundEffectCues["shoot_heavy"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f),
                    AudioManager.XACTPitchToSEPitch(-2f), AudioManager.XACTPitchToSEPitch(0f));
                soundEffectCues["shoot_striker"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f),
                    AudioManager.XACTPitchToSEPitch(-1f), AudioManager.XACTPitchToSEPitch(1f));
                soundEffectCues["shoot_turret"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f),
                    AudioManager.XACTPitchToSEPitch(-1f), AudioManager.XACTPitchToSEPitch(1f));
                // The capital ship shot is fixed at -14 with no pitch variation.
                soundEffectCues["shoot_capital"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-14f), AudioManager.XACTVolumeToSEVolume(-14f), 0f, 0f);

                soundEffectCues["spawned_aura"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["spawned_capital"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["spawned_heavy"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["spawned_striker"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["spawned_turret"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);

                soundEffectCues["transform_asteroid_to_planet"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["transform_planet_to_star"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                soundEffectCues["transform_star_to_blackhole"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);
                // mission_kittyplanetdestroyed uses the same -8 base level as the spawn and
                // transform cues.
                soundEffectCues["mission_kittyplanetdestroyed"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-8f), AudioManager.XACTVolumeToSEVolume(-8f), 0f, 0f);

                // Menu sounds bypass the attenuation loop above, so this fixed -21 is their final
                // level.
                soundEffectCues["menu_back"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-21f), AudioManager.XACTVolumeToSEVolume(-21f), 0f, 0f);
                soundEffectCues["menu_rollover"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-21f), AudioManager.XACTVolumeToSEVolume(-21f), 0f, 0f);
                soundEffectCues["menu_select"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-21f), AudioManager.XACTVolumeToSEVolume(-21f), 0f, 0f);
                soundEffectCues["message_new"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-15f), AudioManager.XACTVolumeToSEVolume(-15f), 0f, 0f);
                // mission_alarm is indexed directly, so this cue must exist in the loaded sound
                // set.
                soundEffectCues["mission_alarm"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(-12f), AudioManager.XACTVolumeToSEVolume(-12f), 0f, 0f);

                // Music cues may be absent from the loaded set, so they are checked with
                // ContainsCue before indexing.
                if (ContainsCue("music_solar2v3"))
                {
                    soundEffectCues["music_solar2v3"].AddBasicSettings(
                        AudioManager.XACTVolumeToSEVolume(0f), AudioManager.XACTVolumeToSEVolume(0f), 0f, 0f);
                }

                if (ContainsCue("music_discoveries"))
                {
                    soundEffectCues["music_discoveries"].AddBasicSettings(
                        AudioManager.XACTVolumeToSEVolume(-4f), AudioManager.XACTVolumeToSEVolume(-4f), 0f, 0f);
                }

                if (ContainsCue("music_suspense"))
                {
                    soundEffectCues["music_suspense"].AddBasicSettings(
                        AudioManager.XACTVolumeToSEVolume(0f), AudioManager.XACTVolumeToSEVolume(0f), 0f, 0f);
                }

                if (ContainsCue("music_constel"))
                {
                    soundEffectCues["music_constel"].AddBasicSettings(
                        AudioManager.XACTVolumeToSEVolume(0f), AudioManager.XACTVolumeToSEVolume(0f), 0f, 0f);
                }

                // music_pause is indexed with no ContainsCue check, so it must always be present.
                soundEffectCues["music_pause"].AddBasicSettings(
                    AudioManager.XACTVolumeToSEVolume(0f), AudioManager.XACTVolumeToSEVolume(0f), 0f, 0f);
            }
        }

        /// <summary>
        /// Calculates Distance Attenuation over 3D cues.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float DistanceAttenuation(AudioListener listener, AudioEmitter emitter)
        {
            //calculates the distance between the two objects (euclidian distance 3D)
            //returns the pair <x,y> on the distance attenuation curve
            float atten = distanceCurve.GetY((listener.Position - emitter.Position).Length());

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates Zoom Attenuation over global variable CameraZoom and all cues.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float ZoomAttenuation(AudioManager manager)
        {
            //returns the pair <x,y> over the zoom attenuation curve [0,1]
            float atten = zoomCurve.GetY(
                manager.GetGlobalSoundEffectVariable("CameraZoom")); //0 is not distant, 1 is max zoom-out

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates Star Speed Attenuation over local variable BodySpeed 
        ///     and cue "loop_star".
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float StarSpeedAttenuation(AudioManager manager, float value)
        {
            //the speed that a Star travels (through a CelestialObject call or updating)
            //returns the pair <x,y> on the speed attenuation curve
            //remember: it is clamped to [-96,0]
            float atten = MathHelper.Clamp(starSpeedCurve.GetY(value), -96f, 0f);

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates the Collision Force Attenuation over local variable
        ///     CollisionForceFactor.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float CollisionForceCurve(AudioManager manager, float value)
        {
            //force value for each collision (computed later)
            //returns the pair <x,y> on the collision attenuation curve
            float atten = collisionCurve.GetY(value);

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates the Music Fade-in Attenuation over global variable MusicVolume.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float MusicFadeInCurve(AudioManager manager, float value)
        {
            //returns the pair <x,y> on the music fade-in attenuation curve
            float atten = musicFadeInCurve.GetY(value);

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates the Music Fade-out Attenuation over global variable MusicVolume.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float MusicFadeOutCurve(AudioManager manager, float value)
        {
            //returns the pair <x,y> on the music fade-out attenuation curve
            float atten = musicFadeOutCurve.GetY(value);

            //converts form MLV [-96,0] to SEV [0,1]
            return XACTVolumeToSEVolume(atten);
        }

        /// <summary>
        /// Calculates the global effect volume over global variable 
        ///     GlobalSoundEffectVolume.
        /// </summary>
        /// <returns>Returns the sound effect volume (from 0 to 1).</returns>
        public float GlobalSoundEffectVolume(AudioManager manager)
        {
            // Returns the shared static volume directly, already on the 0 to 1 scale, so no curve
            // conversion is applied.
            return GlobalSoundVolume;
        }

        /// <summary>
        /// Updates the global variable CameraZoom from the camera zoom.
        /// </summary>
        public override void UpdateCamera(WorldCamera camera)
        {
            // The base update runs first so listener state is current before CameraZoom is
            // refreshed.
            base.UpdateCamera(camera);

            // A dead band of 0.05 keeps small zoom changes from updating the variable every frame.
            // The comparison uses savedZoom, which holds the remapped value, not the raw zoom.
            if (Math.Abs(savedZoom - camera.GetZoom()) > 0.05)
            {
                // Maps zoom onto the zoomCurve input range: 0.25 becomes 0, 0.65 becomes 1 and
                // 0.45 becomes 0.5.
                savedZoom = 2.5f * camera.GetZoom() - 0.625f;
                // Every cue's ZoomAttenuation reads this value on its next volume evaluation.
                SetGlobalSoundEffectVariable("CameraZoom", savedZoom);
            }
        }
    }
}
