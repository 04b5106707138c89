/*
 * Wraps the body the player currently controls and drives its movement, camera, touch actions and
 * respawning. Each frame, Input stores a movement vector and may trigger absorbs, and Update turns
 * that vector into velocity, recomputes the dark-matter flag, logs travel distance and eases the
 * camera toward a target set by body type. Losing control goes through Respawn, which stores a
 * pending spawn delegate and sets control to null; Update waits 1.5 seconds, then runs the
 * delegate, which creates a new body and passes it to SetControl. SaveCurrentPlayerState records
 * either a snapshot of the body or the pending delegate, and SpawnPlayerFromIngameStateFunction
 * later restores from whichever was kept. ScreenClick and ScreenDrag share cooldownBody and
 * delayTimer: a click on a planet arms it, and a later drag onto the star absorbs it.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    //Adds special (but vital) behavious to the player body
    //ie, abosrb, kill, move. (Motion is done in control.velocity persistently. Could also add move inputs ie joytick or dpad input)

    public class Player
    {
        /// <summary>
        /// Read-only view of the controlled body; SetControl and SetControlChallenge are the only
        /// methods here that assign it.
        /// </summary>
        public Body Control { get { return control; } }

        //Don't want player Get set
        private World world;

        /// <summary>
        /// Null between losing a body and the delayed respawn, so every public entry point checks
        /// it before use.
        /// </summary>
        private Body control;
        /// <summary>
        /// The camera runs in three stages: the target is recomputed each frame, the velocity
        /// buffer eases toward the target, and the current position eases toward the buffer. All
        /// three start at the world start position.
        /// </summary>
        public Vector2 cameraTargetPosition = World.Start_Position;
        public Vector2 cameraVelocityBuffer = World.Start_Position;
        public Vector2 cameraCurrentPosition = World.Start_Position;
        /// <summary>
        /// Update clamps the target zoom to this range, but the camera-lock zoom is applied after
        /// the clamp and so can fall outside it.
        /// </summary>
        public const float MinZoom = 0.21f;
        public const float MaxZoom = 0.65f;
        public float cameraTargetZoom = MinZoom;
        public float cameraCurrentZoom = MinZoom;

        /// <summary>
        /// Written by Input with its length capped at 1, and read by Update each frame until the
        /// next Input call replaces it.
        /// </summary>
        private Vector2 movementFactor = Vector2.Zero;

        //Spawning
        private RespawnPlayerFunction spawnPlayerAsteroid;
        /// <summary>
        /// Each spawn delegate is built once in the constructor, so respawnFunction and
        /// savedRespawnFunction can be compared against these fields, as SaveCurrentPlayerState and
        /// SpawnPlayerFromIngameStateFunction do.
        /// </summary>
        private RespawnPlayerFunction spawnPlayerDarkMatterAsteroid;
        private RespawnPlayerFunction spawnPlayerPlanet;
        private RespawnPlayerFunction spawnPlayerStar;
        private RespawnPlayerFunction spawnPlayerNeutronStar;
        private RespawnPlayerFunction spawnPlayerBinaryStar;
        private RespawnPlayerFunction spawnPlayerBlackhole;
        private RespawnPlayerFunction spawnPlayerFromIngameState;
        private RespawnPlayerFunction spawnPlayerFromSavedBody;
        /// <summary>
        /// The pending spawn set by Respawn; Update invokes it once and then clears it.
        /// </summary>
        private RespawnPlayerFunction respawnFunction;

        /// <summary>
        /// Only counts while control is null; Update adds elapsed time here until it passes 1.5
        /// seconds.
        /// </summary>
        private bool currentlyRespawning = false;
        private float currentSpawnTime = 0;

        /// <summary>
        /// Set by the manual saved-body respawn and consumed, then cleared, by
        /// RespawnPlayerFromSavedBodyFunction.
        /// </summary>
        private SavedBody savedBodyRespawn;
        /// <summary>
        /// A pooled snapshot of the controlled body taken by SaveCurrentPlayerState. It is returned
        /// to world.SavedBodies whenever it is replaced or dropped.
        /// </summary>
        private SavedBody savedPlayer;
        /// <summary>
        /// The respawn to fall back on when no body snapshot exists; null while a snapshot is held.
        /// </summary>
        private RespawnPlayerFunction savedRespawnFunction;

        public bool CurrentlyRespawning { get { return currentlyRespawning; } }
        //Distance checking
        private Timer distanceCheck = new Timer(1);
        /// <summary>
        /// The position at the last one-second travel sample. It is reset after each respawn so the
        /// jump to the spawn point is not counted as travel.
        /// </summary>
        private Vector2 previousPosition = World.Start_Position;

        /// <summary>
        /// Updated every frame outside challenge missions, so after a challenge it still holds the
        /// type the player had before. SaveCurrentPlayerState uses it to pick a basic respawn.
        /// </summary>
        private BodyType lastSavedBodyType = BodyType.Asteroid;
        /// <summary>
        /// Recomputed each frame while a body is controlled and kept after control is lost, so the
        /// delayed spawn functions read the last value.
        /// </summary>
        private bool wasDarkMatter = false;

        //Input tap or clicking hit
        public static float TapHitAreaRadius = 1f;

        /// <summary>
        /// Binds each spawn method to its delegate field; respawnFunction stays null until Respawn
        /// sets it.
        /// </summary>
        public Player(World world)
        {
            this.world = world;
            spawnPlayerAsteroid = new RespawnPlayerFunction(SpawnPlayerAsteroidFunction);
            spawnPlayerDarkMatterAsteroid = new RespawnPlayerFunction(SpawnPlayerDarkMatterAsteroidFunction);
            spawnPlayerPlanet = new RespawnPlayerFunction(SpawnPlayerPlanetFunction);
            spawnPlayerStar = new RespawnPlayerFunction(SpawnPlayerStarFunction);
            spawnPlayerNeutronStar = new RespawnPlayerFunction(SpawnPlayerNeutronStarFunction);
            spawnPlayerBinaryStar = new RespawnPlayerFunction(SpawnPlayerBinaryStarFunction);
            spawnPlayerBlackhole = new RespawnPlayerFunction(SpawnPlayerBlackholeFunction);
            spawnPlayerFromIngameState = new RespawnPlayerFunction(SpawnPlayerFromIngameStateFunction);
            spawnPlayerFromSavedBody = new RespawnPlayerFunction(RespawnPlayerFromSavedBodyFunction);
        }

        /// <summary>
        /// Null is accepted here (Respawn passes it) and still notifies missions, but only a real
        /// body has its type recorded in the save's bodiesPlayedAs list.
        /// </summary>
        public void SetControl(Body body)
        {
            control = body;
            world.God.Missions.PlayerControlChanged();

            // The Contains check keeps each body type in the list at most once.
            if(control != null && !Main.CurrentSaveGame.bodiesPlayedAs.Contains(control.bodyType))
            {
                Main.CurrentSaveGame.bodiesPlayedAs.Add(control.bodyType);
            }
        }

        /// <summary>
        /// Skips the mission notification and the bodiesPlayedAs record. Clearing
        /// currentlyRespawning stops Update from running a pending respawn that would replace the
        /// challenge body.
        /// </summary>
        public void SetControlChallenge(Body body)
        {
            control = body;
            //ASSUMED challenge mission setup- do no other setups required
            
            //As a safety
            currentlyRespawning = false;
            currentSpawnTime = 0;
        }

        //Used for HUD Render to see if the HUD target matches the player control- 
        //could instead loop through HUD orbits to see but this was faster
        public bool isControl(Body body)
        {
            // A reference comparison, so a copy of the same body does not match.
            if (Control == null)
                return false;

            return (body == Control);
        }

        public bool isType(BodyType type)
        {
            if (Control == null)
                return false;

            return (Control.bodyType == type);
        }

        /// <summary>
        /// Returns the flag from the last frame a body was controlled, so it stays meaningful
        /// during the respawn wait.
        /// </summary>
        public bool isDarkMatter()
        {
            return wasDarkMatter;
        }

        
        //Just directly positions the camera
        public void SetCamera(Vector2 cameraPosition, float zoom)
        {
            // Setting all three camera stages to the same value removes any easing, so the view
            // snaps at once.
            cameraTargetPosition = cameraPosition;
            cameraVelocityBuffer = cameraPosition;
            cameraCurrentPosition = cameraPosition;

            cameraTargetZoom = zoom;
            cameraCurrentZoom = zoom;

            world.Camera.SetCamera(cameraPosition, zoom);
            world.UpdateCamera();
        }

        /// <summary>
        /// While the lock is on, Update replaces the target zoom and target position. The view
        /// still eases to them through the buffer stages.
        /// </summary>
        private bool CameraLockedToPosition = false;
        private Vector2 CameraLockPosition = Vector2.Zero;
        private float CameraLockZoom = 1f;

        public void SetCameraLock(bool lockOn, Vector2 lockPosition, float lockZoom)
        {
            CameraLockedToPosition = lockOn;
            CameraLockPosition = lockPosition;
            CameraLockZoom = lockZoom;

        }

        //Per god command only
        public void PlayerDestroyed()
        {
            // Missions are told first, while Control still refers to the destroyed body.
            world.God.Missions.PlayerDestroyedEvent();

            // A neutron star has the Star body type, so its wasNeutron flag picks the neutron
            // respawn. Every other type goes through BodyTypeToRespawnType, which throws for types
            // it does not list.
            if (Control != null)
            {
                //Respawn purely by type
                if (Control.bodyType == BodyType.Star && ((Star)Control).wasNeutron)
                {
                    Respawn(spawnPlayerNeutronStar);
                }
                else
                    Respawn(BodyTypeToRespawnType(Control.bodyType));
            }
        }

        public void ManualRespawnPlayer(BasicPlayerRespawn respawnType)
        {
            //General function works across all respawns
            world.God.Missions.PlayerManualRespawnEvent();
            // Both the missions and the world objectives record a manual respawn before it is
            // queued.
            world.WorldObjectives.PlayerManualRespawn();

            Respawn(respawnType);
            // This is cleared after queuing but before Update runs the spawn 1.5 seconds later, so
            // a manual respawn never produces a dark-matter variant through wasDarkMatter.
            wasDarkMatter = false;
        }

        //Deep copy of saved body
        public void ManualRespawnPlayer(SavedBody manualSavedBody)
        {
            world.God.Missions.PlayerManualRespawnEvent();
            world.WorldObjectives.PlayerManualRespawn();

            // Must be stored before Respawn, because the queued RespawnPlayerFromSavedBodyFunction
            // throws if this is null.
            savedBodyRespawn = manualSavedBody;

            Respawn(spawnPlayerFromSavedBody);
            wasDarkMatter = false;
        }

        //Respawn from given save
        public void RespawnPlayerFromSaved()
        {
            // Relies on SaveCurrentPlayerState having stored either savedPlayer or
            // savedRespawnFunction beforehand.
            Respawn(spawnPlayerFromIngameState);
        }

        //Internal functionality to respawn the player for specific type
        private void Respawn(BasicPlayerRespawn respawnType)
        {
            // Maps the enum to a stored delegate; a value not listed falls to default and queues
            // nothing, so control stays as it was.
            switch (respawnType)
            {
                case BasicPlayerRespawn.Asteroid:
                    Respawn(spawnPlayerAsteroid);
                    break;
                case BasicPlayerRespawn.DarkMatter:
                    Respawn(spawnPlayerDarkMatterAsteroid);
                    break;
                case BasicPlayerRespawn.Planet:
                    Respawn(spawnPlayerPlanet);
                    break;
                case BasicPlayerRespawn.Star:
                    Respawn(spawnPlayerStar);
                    break;
                case BasicPlayerRespawn.NeutronStar:
                    Respawn(spawnPlayerNeutronStar);
                    break;
                case BasicPlayerRespawn.BinaryStar:
                    Respawn(spawnPlayerBinaryStar);
                    break;
                case BasicPlayerRespawn.BlackHole:
                    Respawn(spawnPlayerBlackhole);
                    break;
                default:
                    break;
            }
        }

        //Internal functionality to respawn the player by calling a given spawn function
        private void Respawn(RespawnPlayerFunction newRespawnFunction)
        {
            // Queues the spawn and starts the 1.5 second wait. SetControl(null) drops the current
            // body and tells missions, so Update switches to its respawn branch.
            respawnFunction = newRespawnFunction;

            currentlyRespawning = true;
            currentSpawnTime = 0;

            SetControl(null);
        }

        /// <summary>
        /// Converts the type of a destroyed body into a basic respawn; for example, MultiStar
        /// becomes BinaryStar. DarkMatter and NeutronStar never come from here, only from the
        /// neutron check or a manual choice.
        /// </summary>
        private BasicPlayerRespawn BodyTypeToRespawnType(BodyType bodyType)
        {
            switch (bodyType)
            {
                case BodyType.Asteroid:
                    return BasicPlayerRespawn.Asteroid;
                case BodyType.Planet:
                    return BasicPlayerRespawn.Planet;
                case BodyType.Star:
                    return BasicPlayerRespawn.Star;
                case BodyType.MultiStar:
                    return BasicPlayerRespawn.BinaryStar;
                case BodyType.BlackHole:
                    return BasicPlayerRespawn.BlackHole;
                default:
                    throw new Exception("What body type? " + bodyType);
            }
        }

        //We give the player direct input so it knows what direction to move towards and control to absorb objects
        public void Input(Vector2 movement, bool smallestAbsorb, bool allAsteroidAbsorb)
        {
            if (Control == null)
                return;
            
            movementFactor = movement;
            // Only vectors longer than 1 are normalized. For example, (1,1) with length about
            // 1.414 becomes about (0.707,0.707), while a partial stick input of (0.3,0.4) is kept
            // as is.
            if (movementFactor.LengthSquared() > 1)
                Funk.SafeNormalize(ref movementFactor);

            //Absorbs- NEW: it can absorb GROUND ASTEROIDS- requiring only the smallest to be absorbed for now
            if (smallestAbsorb)
            {
                // If both flags are set, the smallest absorb wins.
                Control.AbsorbSmallest();
            }
            else if(allAsteroidAbsorb)
            {
                Control.AbsorbAllAsteroids();
            }

        }

        //This function adds custom functionality when the control body taps or clicks within hitting distance
        public bool ScreenTap(Vector2 mouseScreenPosition)
        {
            // The conversion runs before the null check, so it happens even when the result goes
            // unused.
            Vector2 cameraPosition = world.Camera.ScreenToCamera(mouseScreenPosition, (float)WorldCamera.DefaultWidth, (float)WorldCamera.DefaultHeight);

            //Control is null can't do shit
            if (Control == null)
                return false;

            Body bodyTouched = null;
            Color color = Color.White;
            // True only when the tap triggered an absorb; opening the monitor alone still returns
            // false.
            bool returnBool = false;

            //Just check planet > moon hitting for now.
            //  Hits on a planet or the moons should hit a little bit bigger than their actual sprites.
            switch (Control.bodyType)
            {
                // Asteroids and black holes have no tap action, so the tap is reported as not
                // handled.
                case BodyType.Asteroid:
                case BodyType.BlackHole:
                    return false;
                case BodyType.Planet:
                    // For a planet, the tap absorbs only if it lands within the zoom-scaled hit
                    // radius of the planet and the planet has at least one moon.
                    if (Vector2.Distance(cameraPosition, Control.Position) < FinalTapHitRadius() && Control.moonOrbits.Count > 0)
                    {
                        Control.AbsorbAllAsteroids();
                        bodyTouched = Control;
                        color = Color.Lime;
                        returnBool = true;
                    }
                    break;
                case BodyType.Star:
                case BodyType.MultiStar:
                    Body minMoon = null;
                    float minDistance = float.MaxValue;
                    for (int i = 0; i < Control.moonOrbits.Count; i++)
                    {
                        // The minMoon == null test makes the first orbiting body the starting
                        // candidate; any later one must be strictly closer to replace it.
                        if (minMoon == null || Vector2.Distance(Control.moonOrbits[i].moon.position, cameraPosition) < minDistance)
                        {
                            minDistance = Vector2.Distance(Control.moonOrbits[i].moon.position, cameraPosition);
                            minMoon = Control.moonOrbits[i].moon;
                        }
                    }
                    // A single star also competes as a target, so tapping the star itself can be
                    // chosen. A MultiStar parent is not a candidate and is instead tested
                    // separately below.
                    if (Control.bodyType == BodyType.Star)
                    {
                        if (minMoon == null || Vector2.Distance(Control.position, cameraPosition) < minDistance)
                        {
                            minMoon = Control;
                            minDistance = Vector2.Distance(Control.position, cameraPosition);
                        }
                    }

                    // It counts as a hit when the nearest candidate is within range, or for a
                    // MultiStar when the tap is near the parent. In the second case the nearest
                    // child star is still what minMoon holds.
                    if (Vector2.Distance(cameraPosition, minMoon.position) < FinalTapHitRadius()
                        || (Control.bodyType == BodyType.MultiStar && Vector2.Distance(cameraPosition, Control.position) < FinalTapHitRadius()))
                    {
                        //Ignore the multistar out of this because its being picked because its to the side of the star
                        if (minMoon.bodyType == BodyType.Star || minMoon.bodyType == BodyType.MultiStar)
                        {
                            
                            //Everything else pays attention to the max thunkage right?
                            if (Control.moonOrbits.Count > 0)
                            {
                                // The star absorbs only if at least one orbiting planet has moons
                                // of its own. Orbits with no qualifying planet, or none at all,
                                // leave returnBool false.
                                bool foundValidPlanet = false;
                                for (int i = 0; i < Control.moonOrbits.Count; i++)
                                {
                                    if (Control.moonOrbits[i].moon.bodyType == BodyType.Planet && Control.moonOrbits[i].moon.moonOrbits.Count > 0)
                                    {
                                        foundValidPlanet = true;
                                        break;
                                    }
                                }
                                // When this holds, the splash is drawn on the chosen star; the
                                // monitor below opens for it whether or not an absorb happened.
                                if (foundValidPlanet)
                                {
                                  Control.AbsorbAllAsteroids();
                                  bodyTouched = minMoon;
                                  color = Color.Lime;
                                  returnBool = true;
                                }
                            }
                            
                            //If the star body is MultiStar, don't pull up the monitor for it

                            if (minMoon.bodyType != BodyType.MultiStar)
                                world.LeftInterface.SetMonitor(minMoon);
                        }
                        
                    }
                    break;
                default:
                    break;
            }
            // Splash feedback is drawn only for the tap branches that set bodyTouched.
            if (bodyTouched != null)
            {
                CreateSplash(bodyTouched.position, color, 4, 3);
            }
            return returnBool;
        }

        //This function adds custom functionality when the object taps or clicks within hitting distance
        public void ScreenClick(Vector2 mouseScreenPosition)
        {
            // The click selects a planet around a star, absorbs its asteroids if it has moons,
            // opens its monitor, and arms the drag-to-star gesture.
            Vector2 cameraPosition = world.Camera.ScreenToCamera(mouseScreenPosition, (float)WorldCamera.DefaultWidth, (float)WorldCamera.DefaultHeight);

            if (Control == null)
                return;

            //Just check planet > moon hitting for now.
            //  Hits on a planet or the moons should hit a little bit bigger than their actual sprites.
            switch (Control.bodyType)
            {
                case BodyType.Asteroid:
                case BodyType.Planet:
                case BodyType.BlackHole:
                    return;
                case BodyType.Star:
                case BodyType.MultiStar:
                    Body minMoon = null;
                    float minDistance = float.MaxValue;
                    for (int i = 0; i < Control.moonOrbits.Count; i++)
                    {
                        // Non-planet orbits are skipped, so only planets can be clicked here.
                        if (Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                            continue;
                        if (minMoon == null || Vector2.Distance(Control.moonOrbits[i].moon.position, cameraPosition) < minDistance)
                        {
                            minDistance = Vector2.Distance(Control.moonOrbits[i].moon.position, cameraPosition);
                            minMoon = Control.moonOrbits[i].moon;
                        }
                    }
                    // The minMoon != null check covers stars with no orbiting planets.
                    if (minMoon != null && Vector2.Distance(cameraPosition, minMoon.position) < FinalTapHitRadius()
                        && minMoon.bodyType == BodyType.Planet)
                    {
                        if (minMoon.moonOrbits.Count > 0)
                        {
                            minMoon.AbsorbAllAsteroids();
                            CreateSplash(minMoon.position, Color.Lime, 4, 3);
                        }
                        world.LeftInterface.SetMonitor(minMoon);
                        // Storing the planet and restarting delayTimer arms the drag; ScreenDrag
                        // can absorb it only after the timer finishes.
                        cooldownBody = minMoon;
                        delayTimer.Reset();

                    }
                    break;
                default:
                    break;
            }
        }

        public void ScreenDrag(Vector2 mouseScreenPosition)
        {
            Vector2 cameraPosition = world.Camera.ScreenToCamera(mouseScreenPosition, (float)WorldCamera.DefaultWidth, (float)WorldCamera.DefaultHeight);

            if (Control == null)
                return;
            
            Body bodyTouched = null;
            Color color = Color.White;
            switch (Control.bodyType)
            {
                case BodyType.Asteroid:
                case BodyType.Planet:
                case BodyType.BlackHole:
                    return;
                case BodyType.Star:
                case BodyType.MultiStar:
                    // The drag absorbs only when a planet was armed by ScreenClick, the delay has
                    // passed, and the pointer is within hit range of the controlled star. Clearing
                    // cooldownBody afterwards makes each click count for at most one absorb.
                    if (cooldownBody != null && delayTimer.Finished && Vector2.Distance(cameraPosition, Control.position) < FinalTapHitRadius())
                    {
                        Control.AbsorbSelected(cooldownBody);
                        cooldownBody = null;
                        bodyTouched = Control;
                        color = Color.Lime;
                    }
                    break;
                default:
                    break;
            }
            if (bodyTouched != null)
            {
                CreateSplash(bodyTouched.position, color, 4, 3);
            }
        }

        public void ScreenDragComplete()
        {
            // Releasing the drag disarms the gesture, so a later drag cannot absorb the planet
            // clicked before.
            cooldownBody = null;
        }

        /// <summary>
        /// The hit radius is divided by zoom so it stays the same size on screen. For example, a
        /// radius of 1 at zoom 0.25 gives 4 world units, and at zoom 0.5 it gives 2.
        /// </summary>
        private float FinalTapHitRadius()
        {
            //Avoids zero divide from a glitch
            if (world.Camera.GetZoom() == 0)
                return 31f;
            // A zoom of exactly 0 returns a fixed 31 instead of dividing.
            return (TapHitAreaRadius / world.Camera.GetZoom());
        }
        
        //Create splashes
        private void CreateSplash(Vector2 position, Color color, int amount, float multiplier)
        {
            // Post-decrement runs the loop exactly amount times, so 4 gives four particles and 0
            // or less gives none. Each particle is offset by Funk.RandVector(0, 20), and its final
            // size argument scales with multiplier.
            while (amount-- > 0)
            {
                Vector2 randPos = Power.Funk.RandVector(0, 20);
                world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67), null, position + randPos, Vector2.Zero, 0, .2f, color, .5f, 0, 1f, 1.5f * multiplier);
            }
        }

        /// <summary>
        /// Kept for as long as the gesture is armed; Update drops it if the body becomes inactive.
        /// </summary>
        private Body cooldownBody;
        /// <summary>
        /// Fires every 0.05 seconds to draw the white guide splashes between the armed planet and
        /// the player's body.
        /// </summary>
        private Power.Timer cooldownTimer = new Timer(.05f);
        private Power.Timer delayTimer = new Timer(.2f, 1);
        public bool HasCooldownBody()
        {
            return (cooldownBody != null);
        }

        public void Update(float elapsed, Power.WorldCamera camera)
        {
            // Dropping an inactive armed body stops a later drag from absorbing something that is
            // no longer in play.
            if(cooldownBody != null && !cooldownBody.isActive)
            {
                cooldownBody = null;
            }
            delayTimer.Update(elapsed);
            // Because of &&, cooldownTimer only advances after delayTimer has finished, so the
            // guide splashes start after the same 0.2 second delay that gates the drag.
            if (delayTimer.Finished && cooldownTimer.Update(elapsed))
            {
           
                if (cooldownBody != null && Control != null)
                {
                    CreateSplash(cooldownBody.position, Color.White, 1, 1);
                    CreateSplash(Control.position, Color.White, 1, 1);
                }
            }

            //Control MAY be null because of respawn wait times
            if (control != null)
            {
                //Check if player is still in control of its previous body type. (Just incase its ever sucked up and put to play with)
                //THIS IS USED FOR RESPAWNING!!!!!!!!!
                if (!world.God.Missions.IsChallengeMission)
                {
                    // Skipped during challenge missions, so SaveCurrentPlayerState keeps the body
                    // type from before the challenge.
                    lastSavedBodyType = control.bodyType;
                }

                //Run all the controll stuff here
                //Body contolled stuff
                switch (Control.bodyType)
                {
                    case BodyType.Asteroid:
                        // An asteroid counts as dark matter by its own type. Planets and stars
                        // need at least 20 dark-matter specials.
                        wasDarkMatter = (((Asteroid)Control).asteroidType == AsteroidType.DarkMatter);
                        break;
                    case BodyType.Planet:
                        wasDarkMatter = (((Planet)Control).specials.TypeCount(AsteroidType.DarkMatter) >= 20);
                        break;
                    case BodyType.Star:
                        wasDarkMatter = (((Star)Control).specials.TypeCount(AsteroidType.DarkMatter) >= 20);
                        break;
                    case BodyType.MultiStar:
                        //Shared specials were throwing it off on the isControl function because the control is either of the suns not the mutlistar parent
                        int specialCount = 0;
                        // A MultiStar sums the specials of its orbiting stars; for example, 12
                        // plus 9 gives 21, which reaches the threshold of 20.
                        for(int i = 0; i < Control.moonOrbits.Count; i++)
                        {
                            if (Control.moonOrbits[i].moon.bodyType != BodyType.Star)
                                continue;
                            specialCount += ((Star)Control.moonOrbits[i].moon).specials.TypeCount(AsteroidType.DarkMatter);
                        }
                        wasDarkMatter = specialCount >= 20;
                        break;
                    case BodyType.BlackHole:
                        //Black hole's basically start you out with maximum power... cheat.
                        wasDarkMatter = false;
                        break;

                    default:
                        break;
                }

                
                //Distance checking for player control travel
                if (distanceCheck.Update(elapsed))
                {
                    // Sampled once per second by distanceCheck. The distance is rounded to an
                    // integer before being added to the stat, so short hops are still counted each
                    // second.
                    float travelDistance = Vector2.Distance(previousPosition, world.Player.Control.position);
                    StatsData.IncrementInteger("s_travelDistance", (int)Math.Round(travelDistance));
                    previousPosition = world.Player.Control.position;
                }

                //Actual control code
                switch (control.bodyType)
                {
                    case BodyType.Asteroid:
                        // Acceleration is the per-type constant times elapsed time times the
                        // global speed factor, and Funk.FIMultiplier is then applied with a
                        // per-type factor. Each type sets its own target zoom here.
                        control.velocity += movementFactor * 350 * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;

                        Funk.FIMultiplier(ref control.velocity, 3, elapsed);
                        cameraTargetZoom = .6f;
                        break;
                    case BodyType.Planet:
                        control.velocity += movementFactor * 300 * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3, elapsed);

                        // The zoom falls as the system radius grows. For example, a radius of 500
                        // gives 0.6 minus 0.1393, about 0.461, which is then clamped to the range
                        // 0.21 to 0.56 and reaches MinZoom at about 1400.
                        cameraTargetZoom = (-.0002786f * Control.systemRadius) + .600000f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, .56f);

                        break;
                    case BodyType.Star:
                        control.velocity += movementFactor * 280 * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);

                        // Same slope as for planets but from a lower start. For example, a radius
                        // of 1000 gives about 0.289, and the value reaches MinZoom at about 1283.
                        cameraTargetZoom = (-.0002786f * Control.systemRadius) + .5674850f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, .5f);

                        break;
                    case BodyType.MultiStar:
                        control.velocity += movementFactor * 280 * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);

                        //Choose the smallest zoom for the children or the parent
                        float newZoom1 = (-.0002786f * Control.systemRadius) + .5674850f;
                        // A second zoom based on the body's own radius; for example, a radius of
                        // 300 gives about 0.335. The smaller of the two zooms is used, so
                        // whichever extent is larger sets the framing.
                        float newZoom2 = (-.0003086f * Control.radius) + .427485f;

                        cameraTargetZoom = MathHelper.Clamp(MathHelper.Min(newZoom1, newZoom2), MinZoom, .5f);
                        break;
                    case BodyType.BlackHole:
                        control.velocity += movementFactor * 380 * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 7, elapsed);
                        cameraTargetZoom = .3f;
                        break;

                    default:

                        break;
                }


                //Set the camera (Return relative to object)
                cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, MaxZoom);

                // Applied after the range clamp, so a locked zoom is used exactly as given.
                if (CameraLockedToPosition)
                {
                    cameraTargetZoom = CameraLockZoom;
                }

                // Moves the current zoom a fraction of the remaining gap toward the target each
                // frame, with the fraction from Funk.FIDividor based on elapsed time.
                cameraCurrentZoom += (cameraTargetZoom - cameraCurrentZoom) * Power.Funk.FIDividor(60f, elapsed, 60);

                // The target leads the body along its velocity. For example, a velocity of (100,0)
                // with a speed factor of 1 puts the target 45 units ahead.
                cameraTargetPosition = Control.position + (.45f / GameStats.Adjust_PlayerSpeed_Factor.Value) * Control.velocity;

                if (CameraLockedToPosition)
                {
                    cameraTargetPosition = CameraLockPosition;
                }

                //Like the guy follows the camera but eventually the camera catches up
                cameraVelocityBuffer += (cameraTargetPosition - cameraVelocityBuffer) * Funk.FIDividor(10f, elapsed);

                // Two chained easings, with 10 for the buffer and 3 for the current position, make
                // the view trail the target and then catch up once the body slows.
                cameraCurrentPosition += (cameraVelocityBuffer - cameraCurrentPosition) * Funk.FIDividor(3f, elapsed);



                //Set the camera position
                camera.SetCamera(cameraCurrentPosition, cameraCurrentZoom);
            }
            //No one is controlling the body
            else
            {
                //We are respawning- so lets dealy the spawn
                if (currentlyRespawning)
                {
                    // Time accumulates only while control is null. With 1/60 second frames, the
                    // spawn runs after roughly 90 frames.
                    currentSpawnTime += elapsed;

                    if (currentSpawnTime > 1.5f)
                    {
                        respawnFunction();

                        // Read from Control after the spawn, which relies on every spawn delegate
                        // ending in SetControl with a body.
                        previousPosition = world.Player.Control.position;

                        //Reset
                        currentlyRespawning = false;
                        currentSpawnTime = 0;
                        // Clearing the delegate lets SaveCurrentPlayerState see that no respawn is
                        // pending.
                        respawnFunction = null;
                    }
                }
            }
        }

        private void SpawnPlayerAsteroidFunction()
        {
            // The spawn point is 700 units beyond the visible screen in a random direction, and
            // nearby objects within 200 units are despawned to clear room. The dark-matter flag
            // carried over from the lost body picks the asteroid type.
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(spawnPosition, 200f);
            Asteroid newAsteroid = Asteroid.NewAsteroid(world.asteroids, spawnPosition, wasDarkMatter ? AsteroidType.DarkMatter : AsteroidType.Normal);
            newAsteroid.mass = 2;
            SetControl(newAsteroid);
        }

        /// <summary>
        /// Always dark matter, regardless of wasDarkMatter, with the same mass of 2 as the normal
        /// asteroid spawn.
        /// </summary>
        private void SpawnPlayerDarkMatterAsteroidFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(spawnPosition, 200f);
            Asteroid newAsteroid = Asteroid.NewAsteroid(world.asteroids, spawnPosition, AsteroidType.DarkMatter);
            newAsteroid.mass = 2;
            SetControl(newAsteroid);
        }

        private void SpawnPlayerPlanetFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(spawnPosition, 200f);

            Planet newPlanet;
            if (wasDarkMatter)
            {
                // The dark-matter planet gets grey colours and 21 to 24 specials (Next excludes
                // its upper bound). That is above the threshold of 20, so Update keeps
                // wasDarkMatter true for the new body.
                newPlanet = Planet.NewPlanet(world.planets, spawnPosition, (float)Solar2.Create.RandSmallPlanetMass(), new Color(80, 80, 80), new Color(40, 40, 40), Funk.R.Next(0, 6), Funk.R.Next(1, 14), Funk.RandAngle());
                newPlanet.AddSpecials(Funk.R.Next(21, 25));
            }
            else
            {
                newPlanet = Planet.NewPlanet(world.planets, spawnPosition, (float)Solar2.Create.RandSmallPlanetMass());
            }
            SetControl(newPlanet);
        }

        private void SpawnPlayerStarFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(spawnPosition, 200f);

            float mass = Solar2.Create.RandSmallStarMass();

            // Outside the full version, star mass is clamped to at most 1499.
            if (!Main.IsFullVersion)
            {
                mass = MathHelper.Clamp(mass, 0, 1499f);
            }

            Star star = Star.NewStar(world.stars, spawnPosition, mass);
            if (wasDarkMatter)
            {
                star.AddSpecials(Funk.R.Next(21, 25));
            }

            SetControl(star);
        }

        private void SpawnPlayerNeutronStarFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(spawnPosition, 200f);
            // Uses the neutron-star mass range but the same Star.NewStar call. The dark-matter
            // rule is the same as for a normal star.
            float mass = Solar2.Create.RandSmallNeutronStarMass();

            Star star = Star.NewStar(world.stars, spawnPosition, mass);
            if (wasDarkMatter)
            {
                star.AddSpecials(Funk.R.Next(21, 25));
            }

            SetControl(star);
        }

        private void SpawnPlayerBinaryStarFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(spawnPosition, 300f);

            MultiStar multiStar = MultiStar.NewMultiStar(world.multiStars, spawnPosition);

            // Two stars are placed evenly around the parent, with a step of TwoPi / 2 = π radians,
            // so star 0 sits at angle 0 and star 1 at π. Each is set 50 units out and started in
            // orbit with the value -40.
            int starCount = 2;
            float angleDegrees = MathHelper.TwoPi / starCount;
            for (int i = 0; i < starCount; i++)
            {
                float angle = i * angleDegrees;
                float radius = 50;
                //If location constraints are ever a problem, we can replace multiStar.position with world randomspawn spots and bypass the following line
                Vector2 position = Create.OrbitPosition(multiStar, radius, angle);
                Star star = Star.NewStar(world.stars, position, Create.RandSmallStarMass());
                world.Orbits.InitiateOrbit(multiStar, star, -40, angle); ;
            }

            SetControl(multiStar);
        }

        private void SpawnPlayerBlackholeFunction()
        {
            Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 2000);
            world.DespawnAllAroundPoint(spawnPosition, 300f);

            // Mass is 100000 plus Next(0, 20000), so it ranges from 100000 to 119999. The cleared
            // area is the larger 300 units and the spawn distance is 2000.
            BlackHole blackHole = BlackHole.NewBlackHole(world.blackHoles, spawnPosition, 100000 + world.random.Next(0, 20000));
            SetControl(blackHole);
        }

        /// <summary>
        /// With a body, it takes a fresh snapshot and returns the old one to the pool. Without a
        /// body, it keeps whatever will rebuild the player: the pending respawn, or a type-based
        /// fallback when an in-game-state respawn is pending with no snapshot. With neither a body
        /// nor a pending respawn, it throws.
        /// </summary>
        public void SaveCurrentPlayerState()
        {
            if (Control == null)
            {
                if (respawnFunction != null && respawnFunction == spawnPlayerFromIngameState)
                {
                    //It already is saved, so dont interfere
                    if (savedPlayer == null)
                    {
                        //Alright so if we are coming back from a challenge and we are waiting on the respawn function // world save save... save the basic respawn type then
                        //If the challenge actually respawns you in game it handles the latest save
                        switch (lastSavedBodyType)
                        {
                            // Only four types are mapped here; MultiStar and any other type fall
                            // to default and get an asteroid.
                            case BodyType.Asteroid:
                                savedRespawnFunction = spawnPlayerAsteroid;
                                break;
                            case BodyType.Planet:
                                savedRespawnFunction = spawnPlayerPlanet;
                                break;
                            case BodyType.Star:
                                savedRespawnFunction = spawnPlayerStar;
                                break;
                            case BodyType.BlackHole:
                                savedRespawnFunction = spawnPlayerBlackhole;
                                break;
                            default:
                                savedRespawnFunction = spawnPlayerAsteroid;
                                break;
                        }
                        //If for whatever reason we don't have a proper lastSavedBodyType, this will give us an asteroid.
                    }
                    else
                    {
                        // A snapshot already exists, so the fallback is cleared and the snapshot
                        // wins.
                        savedRespawnFunction = null;
                    }
                }
                else if(respawnFunction != null)
                {
                    if (savedPlayer != null)
                    {
                        // The previous snapshot goes back to the pool before a different pending
                        // respawn is stored in its place.
                        world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);
                    }

                    savedPlayer = null;
                    savedRespawnFunction = respawnFunction;
                }
                else
                {
                    throw new Exception("No respawn function and no Control... weird");
                }

            }
            else
            {
                if (savedPlayer != null)
                {
                    world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);
                }
                // The fallback is cleared because a snapshot now exists, and
                // SpawnPlayerFromIngameStateFunction checks the snapshot first.
                savedPlayer = world.SavedBodies.SaveIngameBody(Control);
                savedRespawnFunction = null;
            }
        }

        //Spawn from a saved state - assuming that it has already been saved with the respawn gdame state thing
        private void SpawnPlayerFromIngameStateFunction()
        {
            if(savedPlayer != null)
            {
                // A restored snapshot is placed 5000 units off-screen. It clears 1000 units around
                // the spawn point and adds a quarantine of the same radius there.
                Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
                world.DespawnAllAroundPoint(spawnPosition, 1000f);
                world.God.Seeds.AddQuarantine(QuarantineType.Nothing, spawnPosition, 1000f);

                Body loadedIngameBody = world.SavedBodies.LoadIngameSavedBody(savedPlayer, spawnPosition, true);

                SetControl(loadedIngameBody);

                // Cleared after loading, so the snapshot is used only once.
                savedPlayer = null;
            }
            else if(savedRespawnFunction != spawnPlayerFromIngameState)
            {
                // The comparison stops the fallback from calling this same method again when no
                // snapshot exists.
                savedRespawnFunction();
            }
            else
            {
                throw new Exception("Trying to function respawn from SpawnPlayerFromIngameStateFunction.... where's savedPlayer?");
            }
        }
        
        //Shit from the savedState screen
        private void RespawnPlayerFromSavedBodyFunction()
        {
            // A manual saved-body respawn must have set savedBodyRespawn before Respawn queued
            // this method.
            if (savedBodyRespawn == null)
            {
                throw new Exception("Tried to create a savedBody respawn when none exists in saved");
            }
            else
            {
                Vector2 spawnPosition = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
                world.DespawnAllAroundPoint(spawnPosition, 1000f);
                world.God.Seeds.AddQuarantine(QuarantineType.Nothing, spawnPosition, 1000f);

                //Ignores the location of changes in the saved game- treats it like a totally different thing.
                //  So like moving backwards doesn't really work here.
                Body loadedIngameBody = world.SavedBodies.LoadIngameSavedBody(savedBodyRespawn, spawnPosition, false);

                SetControl(loadedIngameBody);
                // Cleared so that a repeat call throws instead of loading the same body twice.
                savedBodyRespawn = null;
            }
        }


    }
}
