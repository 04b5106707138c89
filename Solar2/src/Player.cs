/*
 * Tracks which body the player controls, turns movement input into velocity each frame, and steers
 * a smoothed camera that leads the body along its velocity and zooms by how big the body is. When
 * the body is lost, Respawn stores a spawn delegate and clears control; Update counts the delay,
 * and RespawnActual runs the delegate, which builds a new body off screen and hands it to
 * SetControl. Touch handlers form a chain on shared state: ScreenClick marks a planet as
 * cooldownBody and restarts delayTimer, ScreenDrag absorbs it into the controlled star once that
 * timer completes, and ScreenDragComplete clears it. SaveCurrentPlayerState stores either a
 * SavedBody snapshot or a spawn delegate, and SpawnPlayerFromIngameStateFunction later restores
 * from whichever was kept.
 */
using System;
using System.Linq;
using Power;
using PowerRuntime;
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;

namespace Solar2
{
    //The Player class will interact with the whole game.
    public class Player
    {
        /// <summary>
        /// Bounds for cameraTargetZoom in Update, and the starting zoom; a camera lock zoom is
        /// applied after the clamp, so it is not limited by them.
        /// </summary>
        public const float MinZoom = 0.14f;
        public const float MaxZoom = 0.65f;
        World world;

        public Body Control { get { return control; } }
        Body control = null;

        /// <summary>
        /// One delegate per spawn routine, built once in the constructor so that
        /// SaveCurrentPlayerState and SpawnPlayerFromIngameStateFunction can compare a pending
        /// delegate against these fields with ==.
        /// </summary>
        RespawnPlayerFunction spawnPlayerAsteroid;
        RespawnPlayerFunction spawnPlayerDarkMatterAsteroid;
        RespawnPlayerFunction spawnPlayerPlanet;
        RespawnPlayerFunction spawnPlayerStar;
        RespawnPlayerFunction spawnPlayerNeutronStar;
        RespawnPlayerFunction spawnPlayerBinaryStar;
        RespawnPlayerFunction spawnPlayerBlackhole;

        RespawnPlayerFunction spawnPlayerFromIngameState;
        RespawnPlayerFunction spawnPlayerFromSavedBody;
        /// <summary>
        /// Pending respawn: set by Respawn, then run and cleared by RespawnActual.
        /// </summary>
        RespawnPlayerFunction respawnFunction;
        /// <summary>
        /// Fallback used by SpawnPlayerFromIngameStateFunction when no savedPlayer snapshot exists;
        /// filled in by SaveCurrentPlayerState.
        /// </summary>
        RespawnPlayerFunction savedRespawnFunction;

        /// <summary>
        /// The camera moves in stages: Update sets the target, cameraVelocityBuffer eases toward
        /// it, and cameraCurrentPosition eases toward the buffer, which gives a two-step lag.
        /// </summary>
        public Vector2 cameraTargetPosition = World.Start_Position;
        public Vector2 cameraVelocityBuffer = World.Start_Position;
        public Vector2 cameraCurrentPosition = World.Start_Position;
        public float cameraTargetZoom = Player.MinZoom;
        public float cameraCurrentZoom = Player.MinZoom;

        public bool CurrentlyRespawning { get { return currentlyRespawning; } }
        bool currentlyRespawning = false;
        /// <summary>
        /// Seconds spent without a body while respawning; Update calls RespawnActual once this
        /// passes 1.5.
        /// </summary>
        float currentSpawnTime = 0;

        /// <summary>
        /// Direction set by Input; its length never exceeds 1, and Update multiplies it by the
        /// per-type acceleration.
        /// </summary>
        Vector2 movementFactor = Vector2.Zero;
        float movementMultiplier = 1.1f;

        /// <summary>
        /// Body handed in by the manual respawn overload; RespawnPlayerFromSavedBodyFunction uses
        /// it once and then clears it.
        /// </summary>
        SavedBody savedBodyRespawn = null;
        /// <summary>
        /// Snapshot of the controlled body taken by SaveCurrentPlayerState; it is given back to
        /// world.SavedBodies whenever it is replaced or thrown away.
        /// </summary>
        SavedBody savedPlayer = null;
        /// <summary>
        /// Updated every frame except in challenge missions, so SaveCurrentPlayerState can pick a
        /// spawn type that matches the last body type.
        /// </summary>
        BodyType lastSavedBodyType = BodyType.Asteroid;

        /// <summary>
        /// Each time Update sees this timer fire, it adds the distance moved since previousPosition
        /// to the travel statistic.
        /// </summary>
        Timer distanceCheck = new Timer(1f);
        Vector2 previousPosition = World.Start_Position;

        /// <summary>
        /// Worked out each frame from the controlled body and kept while control is null, so the
        /// spawn routines can build a dark-matter version of what was lost. Manual respawns clear
        /// it.
        /// </summary>
        bool wasDarkMatter = false;

        /// <summary>
        /// While the lock is on, Update replaces both the camera target position and the target
        /// zoom with these values.
        /// </summary>
        bool CameraLockedToPosition = false;
        Vector2 CameraLockPosition = Vector2.Zero;
        float CameraLockZoom = 1.0f;

        /// <summary>
        /// Planet picked by ScreenClick, waiting to be absorbed by a drag; Update clears it if the
        /// body stops being active.
        /// </summary>
        Body cooldownBody = null;
        Timer cooldownTimer = new Timer(0.05f);
        /// <summary>
        /// ScreenClick resets this timer, and ScreenDrag only absorbs after it has completed, so
        /// the tap that picks a planet cannot also count as the drag.
        /// </summary>
        Timer delayTimer = new Timer(0.2f, 1);
        /// <summary>
        /// Builds every spawn delegate once; the respawn paths only ever assign these stored
        /// instances.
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
        /// Sets the body and tells missions even when it is null, because the respawn path uses a
        /// null body here to mark the player as gone. A body type is added to the save's
        /// bodiesPlayedAs list only if it is not there yet, so the list holds no duplicates.
        /// </summary>
        public void SetControl(Body body)
        {
            control = body;
            world.God.Missions.PlayerControlChanged();

            if (control != null)
            {
                if (!Main.CurrentSaveGame.bodiesPlayedAs.Contains(control.bodyType))
                    Main.CurrentSaveGame.bodiesPlayedAs.Add(control.bodyType);
            }
        }

        /// <summary>
        /// Sets the body directly for challenges: it sends no mission event and makes no
        /// bodiesPlayedAs entry. Clearing the flag stops Update from running any pending
        /// respawnFunction.
        /// </summary>
        public void SetControlChallenge(Body body)
        {
            control = body;
            currentlyRespawning = false;
            currentSpawnTime = 0;
        }

        /// <summary>
        /// The null check matters: without it, isControl(null) would return true while the player
        /// has no body.
        /// </summary>
        public bool isControl(Body body)
        {
            if (Control == null)
                return false;

            return body == Control;
        }

        public bool isType(BodyType type)
        {
            if (Control == null)
                return false;

            return Control.bodyType == type;
        }

        /// <summary>
        /// Returns the cached flag, so it still holds the last body's state during a respawn.
        /// </summary>
        public bool isDarkMatter()
        {
            return wasDarkMatter;
        }

        /// <summary>
        /// Sets every smoothing stage to the same point and zoom, so the camera jumps there with no
        /// glide, and pushes the result to the world camera at once.
        /// </summary>
        public void SetCamera(Vector2 cameraPosition, float zoom)
        {
            cameraTargetPosition = cameraPosition;
            cameraVelocityBuffer = cameraPosition;
            cameraCurrentPosition = cameraPosition;
            cameraTargetZoom = zoom;
            cameraCurrentZoom = zoom;

            world.Camera.SetCamera(cameraPosition, zoom);
            world.UpdateCamera();
        }

        /// <summary>
        /// Only stores the lock; Update applies it on the next frame in which the player has a
        /// body.
        /// </summary>
        public void SetCameraLock(bool lockOn, Vector2 lockPosition, float lockZoom)
        {
            CameraLockedToPosition = lockOn;
            CameraLockPosition = lockPosition;
            CameraLockZoom = lockZoom;
        }

        /// <summary>
        /// Respawns as the same kind of body that was destroyed. A star flagged wasNeutron comes
        /// back as a neutron star instead of a normal star. wasDarkMatter is left as it is, so a
        /// dark-matter body comes back as dark matter.
        /// </summary>
        public void PlayerDestroyed()
        {
            world.God.Missions.PlayerDestroyedEvent();

            if (control != null) //Should always be true...
            {
                if (Control.bodyType == BodyType.Star && ((Star)Control).wasNeutron)
                    Respawn(spawnPlayerNeutronStar);
                else
                    Respawn(BodyTypeToRespawnType(Control.bodyType));
            }
        }

        /// <summary>
        /// wasDarkMatter is cleared after Respawn, but the spawn delegate only runs later in
        /// RespawnActual, so it sees false. Update does not recompute the flag while control is
        /// null.
        /// </summary>
        public void ManualRespawnPlayer(BasicPlayerRespawn respawnType)
        {
            world.God.Missions.PlayerManualRespawnEvent();
            world.WorldObjectives.PlayerManualRespawn();

            Respawn(respawnType);
            wasDarkMatter = false;
        }

        public void ManualRespawnPlayer(SavedBody manualSavedBody)
        {
            world.God.Missions.PlayerManualRespawnEvent();
            world.WorldObjectives.PlayerManualRespawn();

            // The spawn delegate runs after the respawn delay, so the body is stored until then.
            savedBodyRespawn = manualSavedBody;
            Respawn(spawnPlayerFromSavedBody);
            wasDarkMatter = false;
        }

        /// <summary>
        /// Respawns from the in-game snapshot after the usual delay.
        /// </summary>
        public void RespawnPlayerFromSaved()
        {
            Respawn(spawnPlayerFromIngameState);
        }

        /// <summary>
        /// Runs the restore at once: it skips the delay and does not touch currentlyRespawning,
        /// respawnFunction or previousPosition.
        /// </summary>
        public void InstantRespawnPlayerFromSaved()
        {
            spawnPlayerFromIngameState();
        }

        /// <summary>
        /// Maps the enum to a stored delegate; an enum value not listed here starts no respawn.
        /// </summary>
        void Respawn(BasicPlayerRespawn respawnType)
        {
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
            }
        }

        /// <summary>
        /// SetControl(null) tells missions the player is gone, and the null body is what makes
        /// Update start counting currentSpawnTime.
        /// </summary>
        void Respawn(RespawnPlayerFunction newRespawnFunction)
        {
            respawnFunction = newRespawnFunction;
            currentlyRespawning = true;
            currentSpawnTime = 0;
            SetControl(null);
        }

        /// <summary>
        /// The delegate must give the player a new body through SetControl before the next line
        /// reads its position. Resetting previousPosition there keeps the jump to the spawn point
        /// out of the travel-distance statistic.
        /// </summary>
        public void RespawnActual()
        {
            respawnFunction();
            previousPosition = world.Player.Control.position;
            currentlyRespawning = false;
            currentSpawnTime = 0;
            respawnFunction = null;
        }

        /// <summary>
        /// Types not listed, such as a neutron star given as BodyType, throw. PlayerDestroyed
        /// handles the neutron case before calling this.
        /// </summary>
        BasicPlayerRespawn BodyTypeToRespawnType(BodyType bodyType)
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
                    throw new Exception("What body type? " + bodyType.ToString());
            }
        }

        /// <summary>
        /// Input longer than 1 is scaled down to unit length, but shorter analog input keeps its
        /// size: (3,4) becomes (0.6,0.8), while (0.3,0.4) stays as it is. Only one absorb runs per
        /// call, and smallestAbsorb wins over allAsteroidAbsorb.
        /// </summary>
        public void Input(Vector2 movement, bool smallestAbsorb, bool allAsteroidAbsorb)
        {
            if (Control == null) return;

            movementFactor = movement;
            if (movementFactor.LengthSquared() > 1) Funk.SafeNormalize(ref movementFactor);

            if (smallestAbsorb)
                Control.AbsorbSmallest();
            else if (allAsteroidAbsorb)
                Control.AbsorbAllAsteroids();
        }

        /// <summary>
        /// Opens or points the left interface at what was tapped. For an asteroid, planet or black
        /// hole, only a tap on the player's own body counts. For a star system, the nearest body in
        /// the system is used: a planet or single star is set as the monitor target, and a tapped
        /// MultiStar does nothing. When onlyWhenInterfaceVisible is true, nothing changes unless
        /// the interface is already showing.
        /// </summary>
        public bool TrySelectObject(Vector2 mouseScreenPosition, float radiusBuffer, float absoluteRadius, bool onlyWhenInterfaceVisible)
        {
            Vector2 screenToCamera = world.Camera.ScreenToCamera(mouseScreenPosition, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight);

            if (Control == null) return false;

            Body selectedBody = null; 
            Color selectedColor = Color.White;
            bool doNotDoFurther = false;

            switch (Control.bodyType)
            {
                case BodyType.Asteroid:
                case BodyType.Planet:
                case BodyType.BlackHole:
                    if (HasTappedBody(screenToCamera, Control, radiusBuffer, absoluteRadius))
                    {
                        if (!onlyWhenInterfaceVisible || world.LeftInterface.InterfaceVisible)
                        {
                            if (!world.LeftInterface.InterfaceVisible)
                            {
                                world.LeftInterface.Toggle();
                                doNotDoFurther = false;
                            }
                        }
                    }
                    break;

                case BodyType.Star:
                case BodyType.MultiStar:
                    
                    Body hasTapped = null;
                    if (HasTappedSystem(screenToCamera, radiusBuffer, absoluteRadius, out hasTapped))
                    {
                        if (hasTapped.bodyType == BodyType.Star || hasTapped.bodyType == BodyType.MultiStar)
                        {
                            if (hasTapped.bodyType != BodyType.MultiStar)
                            {
                                if (!onlyWhenInterfaceVisible || world.LeftInterface.InterfaceVisible)
                                {
                                    // The monitor is cleared before the tapped body is set.
                                    world.LeftInterface.SetMonitor(null);
                                    world.LeftInterface.SetMonitor(hasTapped);
                                    if (!world.LeftInterface.InterfaceVisible)
                                    {
                                        world.LeftInterface.Toggle();
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!onlyWhenInterfaceVisible || world.LeftInterface.InterfaceVisible)
                            {
                                world.LeftInterface.SetMonitor(null);
                                world.LeftInterface.SetMonitor(hasTapped);
                                if (!world.LeftInterface.InterfaceVisible)
                                {
                                    world.LeftInterface.Toggle();
                                }
                            }
                        }
                    }
                    break;
            }

            if (selectedBody != null)
            {
                CreateSplash(selectedBody.position, selectedColor * 0.7f, 2, 3);
            }

            return doNotDoFurther;
        }

        /// <summary>
        /// Only a star or multistar player can pick a planet. The planet nearest the tap becomes
        /// cooldownBody, and delayTimer restarts so ScreenDrag has to wait before absorbing it.
        /// </summary>
        public void ScreenClick(Vector2 mouseScreenPosition, float radiusBuffer, float absoluteRadius)
        {
            Vector2 screenToCamera = world.Camera.ScreenToCamera(mouseScreenPosition, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight);

            if (Control == null) return;

            switch (Control.bodyType)
            {
                case BodyType.Asteroid:
                case BodyType.Planet:
                case BodyType.BlackHole:
                    break;

                case BodyType.Star:
                case BodyType.MultiStar:
                    Body hasTapped = null;
                    if (HasTappedSystem(screenToCamera, radiusBuffer, absoluteRadius, out hasTapped))
                    {
                        if (hasTapped.bodyType == BodyType.Planet)
                        {
                            cooldownBody = hasTapped;
                            delayTimer.Reset();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns true when the tap has been used and later handlers should not act on it. An
        /// asteroid or black hole never uses the tap. A planet uses any tap on itself, but only
        /// absorbs if it has moons. From a star, tapping a planet with moons makes that planet
        /// absorb its asteroids; tapping a moonless planet makes the star absorb the planet, but
        /// only with tryAbsorbPlanetToo. Tapping the star itself absorbs system-wide only if some
        /// orbiting planet has moons.
        /// </summary>
        public bool TryAbsorbAllAsteroids(Vector2 mouseScreenPosition, float radiusBuffer, float absoluteRadius, bool tryAbsorbPlanetToo)
        {
            Vector2 screenToCamera = world.Camera.ScreenToCamera(mouseScreenPosition, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight);

            if (Control == null) return false;

            Body selectedBody = null;
            Color selectedColor = Color.White;
            bool doNotDoFurther = false;

            switch (Control.bodyType)
            {
                case BodyType.Asteroid: //Nothing can be asteroid absorbed from an asteroid
                case BodyType.BlackHole:
                    return false;

                case BodyType.Planet:   //Only your entire system can be asteroid absorbed
                    if(HasTappedBody(screenToCamera, Control, radiusBuffer, absoluteRadius))
                    {
                        if (Control.moonOrbits.Count > 0)
                        {
                            Control.AbsorbAllAsteroids();

                            selectedBody = Control;
                            selectedColor = Color.LightGreen;
                            doNotDoFurther = true;
                        }
                        else
                        {
                            doNotDoFurther = true;
                        }
                    }
                    break;

                case BodyType.Star:
                case BodyType.MultiStar:
                    
                    Body hasTapped = null;
                    if (HasTappedSystem(screenToCamera, radiusBuffer, absoluteRadius, out hasTapped))
                    {
                        if (hasTapped.bodyType == BodyType.Planet)
                        {
                            if (hasTapped.moonOrbits.Count > 0)
                            {
                                hasTapped.AbsorbAllAsteroids();

                                selectedBody = hasTapped;
                                selectedColor = Color.LightGreen;
                                doNotDoFurther = true;
                            }
                            else if (tryAbsorbPlanetToo)
                            {
                                Control.Absorb(hasTapped);

                                selectedBody = Control;
                                selectedColor = Color.LightGreen;
                                doNotDoFurther = true;
                            }
                        }
                        else if (hasTapped.bodyType == BodyType.Star || hasTapped.bodyType == BodyType.MultiStar)
                        {
                            // Only direct moons that are planets with their own moons count. With
                            // none, the tap is still used but nothing is absorbed.
                            if (Control.moonOrbits.Count > 0)
                            {
                                bool hasPlanetWithMoons = false;
                                for (int i = 0; i < Control.moonOrbits.Count; i++)
                                {
                                    if (Control.moonOrbits[i].moon.bodyType == BodyType.Planet && Control.moonOrbits[i].moon.moonOrbits.Count > 0)
                                    {
                                        hasPlanetWithMoons = true;
                                        break;
                                    }
                                }

                                if (hasPlanetWithMoons)
                                {
                                    Control.AbsorbAllAsteroids();

                                    selectedBody = hasTapped;
                                    selectedColor = Color.LightGreen;
                                    doNotDoFurther = true;
                                }
                                else
                                {
                                    doNotDoFurther = true;
                                }
                            }
                        }
                    }

                    break;
            }

            if (selectedBody != null)
            {
                // The splash is bigger than the selection splash in TrySelectObject (6 particles
                // at multiplier 5, against 2 at 3).
                CreateSplash(selectedBody.position, selectedColor * 0.8f, 6, 5);
            }

            return doNotDoFurther;
        }

        /// <summary>
        /// Second half of the click-then-drag absorb. It needs a cooldownBody, a completed
        /// delayTimer, and a drag point over the controlled star itself. With onlySplash set, it
        /// only shows the green highlight and leaves the planet selected.
        /// </summary>
        public void ScreenDrag(Vector2 mouseScreenPosition, float radiusBuffer, float absoluteRadius, bool onlySplash)
        {
            Vector2 screenToCamera = world.Camera.ScreenToCamera(mouseScreenPosition, WorldCamera.DefaultWidth, WorldCamera.DefaultHeight);

            if (Control == null) return;

            Body selectedBody = null;
            Color selectedColor = Color.White;
            
            switch (Control.bodyType)
            {
                case BodyType.Asteroid:
                case BodyType.Planet:
                case BodyType.BlackHole:
                    return;

                case BodyType.Star:
                case BodyType.MultiStar:
                    if (cooldownBody != null && delayTimer.Completed && HasTappedBody(screenToCamera, Control, radiusBuffer, absoluteRadius))
                    {
                        selectedBody = Control;
                        selectedColor = Color.LightGreen;

                        if (!onlySplash)
                        {
                            Control.AbsorbSelected(cooldownBody);
                            // Clearing cooldownBody here also skips the planet splash further down
                            // in this call.
                            cooldownBody = null;
                            CreateSplash(selectedBody.position, selectedColor * 0.8f, 4, 5);
                        }
                    }
                    break;
            }

            if (selectedBody != null)
            {
                CreateSplash(selectedBody.position, selectedColor * 0.7f, 2, 4);
            }

            // The picked planet gets a splash on every drag update. It is white unless the drag
            // point is over the star, in which case it matches the star's green.
            if (cooldownBody != null)
            {
                CreateSplash(cooldownBody.position, selectedColor * 0.7f, 2, 3);
            }
        }

        public void ScreenDragComplete()
        {
            cooldownBody = null;
        }

        public bool HasCooldownBody()
        {
            return cooldownBody != null;
        }

        /// <summary>
        /// A tap hits when it lies within the body's radius plus radiusBuffer, or within
        /// absoluteRadius of its centre, whichever reaches further. For example, with radius 30,
        /// buffer 20 and absoluteRadius 80, a tap 70 away hits through the absolute test, while a
        /// body of radius 100 is hit at 110 through the first test.
        /// </summary>
        public bool HasTappedBody(Vector2 tapPos, Body body, float radiusBuffer, float absoluteRadius)
        {
            if (Vector2.Distance(tapPos, body.position) < body.radius + radiusBuffer)
                return true;

            return Vector2.Distance(tapPos, body.position) < absoluteRadius;
        }

        /// <summary>
        /// Finds the direct moon of the controlled body that is nearest the tap. The first moon is
        /// always taken, then replaced by any moon that is closer. A single star's own centre also
        /// competes, but a MultiStar's does not. The MultiStar instead accepts a tap on its own
        /// body as a hit, even though closestBody then still names a moon. Moons of moons are not
        /// considered.
        /// </summary>
        public bool HasTappedSystem(Vector2 tapPos, float radiusBuffer, float absoluteRadius, out Body closestBody)
        {
            closestBody = null;
            float closestDistance = float.MaxValue;

            for (int i = 0; i < Control.moonOrbits.Count; i++)
            {
                if (closestBody == null || Vector2.Distance(Control.moonOrbits[i].moon.position, tapPos) < closestDistance)
                {
                    closestDistance = Vector2.Distance(Control.moonOrbits[i].moon.position, tapPos);
                    closestBody = Control.moonOrbits[i].moon;
                }
            }

            if (Control.bodyType == BodyType.Star && (closestBody == null || Vector2.Distance(Control.position, tapPos) < closestDistance))
            {
                closestBody = Control;
            }

            if (HasTappedBody(tapPos, closestBody, radiusBuffer, absoluteRadius)
                || (Control.bodyType == BodyType.MultiStar && HasTappedBody(tapPos, Control, radiusBuffer, absoluteRadius)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Emits amount particles, none if amount is zero or less, each placed at a random offset
        /// from Funk.RandVector(0, 25f) around the position.
        /// </summary>
        void CreateSplash(Vector2 position, Color color, int amount, float multiplier)
        {
            while (amount-- > 0)
            {
                Vector2 offset = Funk.RandVector(0, 25f);
                world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67), (IRelativePosition)null, position + offset, Vector2.Zero, 0, 0.2f, color, 0.5f, 0.0f, 1f, 1.5f * multiplier, SpriteEffects.None);
            }
        }

        /// <summary>
        /// Runs once per frame. The order is: drop a dead cooldownBody, advance the timers, then
        /// either count down a pending respawn or move the body and the camera. The camera is only
        /// updated while there is a body, so during a respawn it stays where it was last set.
        /// </summary>
        public void Update(float elapsed, WorldCamera camera)
        {
            if (cooldownBody != null && !cooldownBody.isActive)
            {
                cooldownBody = null;
            }

            delayTimer.Update(elapsed);
            if (delayTimer.Completed)
                cooldownTimer.Update(elapsed);

            if (control == null)
            {
                if (currentlyRespawning)
                {
                    currentSpawnTime += elapsed;
                    // The check is strictly greater than 1.5, so the respawn fires on the first
                    // frame that goes past 1.5 seconds.
                    if (currentSpawnTime > 1.5f)
                    {
                        RespawnActual();
                    }
                }
            }
            else
            {
                if (!world.God.Missions.IsChallengeMission)
                {
                    lastSavedBodyType = control.bodyType;
                }

                // A body counts as dark matter if it is a dark-matter asteroid, or if it carries
                // at least 20 dark-matter specials. For a MultiStar the counts of its orbiting
                // stars are added together, so two stars with 12 each (24 in total) qualify. A
                // black hole never counts.
                switch (Control.bodyType)
                {
                    case BodyType.Asteroid:
                        wasDarkMatter = ((Asteroid)Control).asteroidType == AsteroidType.DarkMatter;
                        break;
                    case BodyType.Planet:
                        wasDarkMatter = ((Planet)Control).specials.TypeCount(AsteroidType.DarkMatter) >= 20;
                        break;
                    case BodyType.Star:
                        wasDarkMatter = ((Star)Control).specials.TypeCount(AsteroidType.DarkMatter) >= 20;
                        break;
                    case BodyType.MultiStar:
                        int dark = 0;
                        for (int i = 0; i < Control.moonOrbits.Count; i++)
                        {
                            if (Control.moonOrbits[i].moon.bodyType != BodyType.Star) continue;
                            dark += ((Star)Control.moonOrbits[i].moon).specials.TypeCount(AsteroidType.DarkMatter);
                        }
                        wasDarkMatter = dark >= 20;
                        break;
                    case BodyType.BlackHole:
                        wasDarkMatter = false;
                        break;
                }

                // Distance is rounded to whole units before it is added to the statistic.
                if (distanceCheck.Update(elapsed))
                {
                    float distance = Vector2.Distance(previousPosition, world.Player.Control.position);
                    StatsData.IncrementInteger("s_travelDistance", (int)Math.Round(distance));
                    previousPosition = world.Player.Control.position;
                }

                // Share of the velocity used to lead the camera; stars and multistars raise it to
                // 0.75 and 0.8.
                float exposeMultiplierPlayer = 0.7f;
                switch (control.bodyType)
                {
                    case BodyType.Asteroid:
                        // Acceleration is direction × 1.1 × a per-type base (350 here) × elapsed ×
                        // the player speed setting, and Funk.FIMultiplier is then applied to the
                        // velocity with a per-type factor.
                        control.velocity += movementFactor * movementMultiplier * 350f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3, elapsed);
                        cameraTargetZoom = 0.6f;
                        break;
                    case BodyType.Planet:
                        control.velocity += movementFactor * movementMultiplier * 300f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3, elapsed);
                        // Zoom shrinks as the system grows: a systemRadius of 500 gives 0.6 -
                        // 0.1393 = 0.4607. It reaches MinZoom at a systemRadius of about 1651, and
                        // it can never go above 0.56.
                        cameraTargetZoom = -0.0002786f * Control.systemRadius + 0.6f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, 0.56f);
                        break;
                    case BodyType.Star:
                        exposeMultiplierPlayer = 0.75f;
                        control.velocity += movementFactor * movementMultiplier * 280f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);
                        // A systemRadius of 1000 gives 0.482485 - 0.2286 ≈ 0.254, capped at 0.5.
                        cameraTargetZoom = -0.0002286f * Control.systemRadius + 0.482485f;
                        cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, 0.5f);
                        break;
                    case BodyType.MultiStar:
                        exposeMultiplierPlayer = 0.8f;
                        control.velocity += movementFactor * movementMultiplier * 280f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 3.35f, elapsed);
                        float zoomSysRad = -0.0002286f * Control.systemRadius + 0.482485f;
                        float zoomRad = -0.0002286f * Control.radius + 0.482485f;
                        // Uses whichever of systemRadius and radius gives the smaller zoom, so the
                        // wider of the two decides how far the camera pulls out.
                        cameraTargetZoom = MathHelper.Clamp(MathHelper.Min(zoomSysRad, zoomRad), MinZoom, 0.5f);
                        break;
                    case BodyType.BlackHole:
                        control.velocity += movementFactor * movementMultiplier * 380f * elapsed * GameStats.Adjust_PlayerSpeed_Factor.Value;
                        Funk.FIMultiplier(ref control.velocity, 7, elapsed);
                        cameraTargetZoom = 0.3f;
                        break;
                }

                // The lock zoom is applied after this clamp, so it can fall outside
                // MinZoom–MaxZoom.
                cameraTargetZoom = MathHelper.Clamp(cameraTargetZoom, MinZoom, MaxZoom);

                if (CameraLockedToPosition)
                    cameraTargetZoom = CameraLockZoom;

                // Frames of 0.05 seconds or longer snap straight to the target instead of easing,
                // so there is no overshoot or lag after a long frame.
                if (elapsed < 0.05f)
                {
                    cameraCurrentZoom += (cameraTargetZoom - cameraCurrentZoom) * Funk.FIDividor(60, elapsed);
                }
                else { cameraCurrentZoom = cameraTargetZoom; }

                // Dividing by the speed setting undoes the factor added during acceleration, and
                // the lead is capped at 800. A star moving at (1200,0) gives 0.75 × 1200 = 900,
                // which is cut to (800,0).
                Vector2 velocity = exposeMultiplierPlayer / GameStats.Adjust_PlayerSpeed_Factor.Value * Control.velocity;
                if (velocity.Length() > 800f)
                {
                    Funk.SafeNormalize(ref velocity);
                    velocity *= 800f;
                }

                cameraTargetPosition = Control.position + velocity;

                if (CameraLockedToPosition)
                    cameraTargetPosition = CameraLockPosition;

                if (elapsed < 0.05f)
                {
                    // The buffer moves toward the target at rate 10, and the position moves toward
                    // the buffer at rate 3, so the camera responds more slowly than the buffer
                    // does.
                    cameraVelocityBuffer += (cameraTargetPosition - cameraVelocityBuffer) * Funk.FIDividor(10f, elapsed);
                    cameraCurrentPosition += (cameraVelocityBuffer - cameraCurrentPosition) * Funk.FIDividor(3f, elapsed);
                }
                else
                {
                    cameraCurrentPosition = cameraTargetPosition;
                }

                camera.SetCamera(cameraCurrentPosition, cameraCurrentZoom);
            }
        }

        /// <summary>
        /// Spawns 700 units off screen at a random angle from the current camera position, clears
        /// everything within 200 of that point first, and starts at mass 2. It is a dark-matter
        /// asteroid if the lost body was dark matter.
        /// </summary>
        void SpawnPlayerAsteroidFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(position, 200);
            Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, wasDarkMatter ? AsteroidType.DarkMatter : AsteroidType.Normal);
            asteroid.mass = 2;
            SetControl(asteroid);
        }

        void SpawnPlayerDarkMatterAsteroidFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(position, 200);
            Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.DarkMatter);
            asteroid.mass = 2;
            SetControl(asteroid);
        }

        void SpawnPlayerPlanetFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 700);
            world.DespawnAllAroundPoint(position, 200);

            Planet newPlanet;

            // The dark-matter planet gets fixed grey colours and Funk.RandInt(21, 25) specials
            // added. The normal planet uses the default NewPlanet overload.
            if (wasDarkMatter)
            {
                newPlanet = Planet.NewPlanet(world.planets, position, Create.RandSmallPlanetMass.Invoke(), new Color(80, 80, 80), new Color(40, 40, 40), Funk.RandInt(0, 6), Funk.RandInt(1, 14), Funk.RandAngle());
                newPlanet.AddSpecials(Funk.RandInt(21, 25), 0);
            }
            else
            {
                newPlanet = Planet.NewPlanet(world.planets, position, Create.RandSmallPlanetMass.Invoke());
            }
            SetControl(newPlanet);
        }

        void SpawnPlayerStarFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(position, 200);
            float mass = Create.RandSmallStarMass.Invoke();
            // Outside the full version, star mass is capped at 1499.
            if (!Main.IsFullVersion)
            {
                mass = MathHelper.Clamp(mass, 0f, 1499);
            }
            Star newStar = Star.NewStar(world.stars, position, mass);
            if (wasDarkMatter)
            {
                newStar.AddSpecials(Funk.RandInt(21, 25), 0);
            }
            SetControl(newStar);
        }

        /// <summary>
        /// Same as the normal star spawn, except for the neutron mass source and the missing
        /// full-version cap.
        /// </summary>
        void SpawnPlayerNeutronStarFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(position, 200);
            float mass = Create.RandSmallNeutronStarMass.Invoke();
            Star newStar = Star.NewStar(world.stars, position, mass);
            if (wasDarkMatter)
            {
                newStar.AddSpecials(Funk.RandInt(21, 25), 0);
            }
            SetControl(newStar);
        }

        void SpawnPlayerBinaryStarFunction()
        {
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 1000);
            world.DespawnAllAroundPoint(position, 300);
            MultiStar newMultiStar = MultiStar.NewMultiStar(world.multiStars, position);

            // Two stars are placed at angles 0 and π, 50 units from the centre, and both join an
            // orbit around the new MultiStar. The MultiStar is what the player controls.
            int numBinaryStars = 2;
            float factor = MathHelper.Pi * 2 / numBinaryStars;
            for (int i = 0; i < numBinaryStars; i++)
            {
                float angle = i * factor;
                float radius = 50f;
                Vector2 newStarPosition = Create.OrbitPosition(newMultiStar, radius, angle);
                Star newStar = Star.NewStar(world.stars, newStarPosition, Create.RandSmallStarMass.Invoke());
                world.Orbits.InitiateOrbit(newMultiStar, newStar, -40, angle);
            }

            SetControl(newMultiStar);
        }

        void SpawnPlayerBlackholeFunction()
        {
            // Spawns 2000 units off screen, clearing 300 around the point first. Its mass is
            // 100000 plus world.random.Next(0, 20000).
            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 2000);
            world.DespawnAllAroundPoint(position, 300);
            BlackHole newBlackHole = BlackHole.NewBlackHole(world.blackHoles, position, 100000 + world.random.Next(0, 20000));
            SetControl(newBlackHole);
        }

        /// <summary>
        /// Stores what is needed to bring the player back later. With a body, it replaces the
        /// pooled snapshot with a fresh one. While a normal respawn is pending, it drops the
        /// snapshot and keeps that delegate. While an in-game restore is pending, it keeps the
        /// snapshot, or picks a spawn type from lastSavedBodyType if there is none. With neither a
        /// body nor a pending respawn, it throws.
        /// </summary>
        public void SaveCurrentPlayerState()
        {
            if (Control == null)
            {
                if (respawnFunction != null && respawnFunction == spawnPlayerFromIngameState)
                {
                    if (savedPlayer == null)
                    {
                        // MultiStar and any other type not listed fall back to the asteroid spawn.
                        switch (lastSavedBodyType)
                        {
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
                    }
                    else
                    {
                        // A snapshot still exists, so the restore will use it and needs no
                        // fallback.
                        savedRespawnFunction = null;
                    }
                }
                else if (respawnFunction != null)
                {
                    if (savedPlayer != null)
                        world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);
                    
                    savedPlayer = null;
                    savedRespawnFunction = respawnFunction;
                }
                else
                    throw new Exception("No respawn function and no Control... weird");
            }
            else
            {
                if (savedPlayer != null) world.SavedBodies.ReturnSavedBodyToPool(savedPlayer);
                savedPlayer = world.SavedBodies.SaveIngameBody(Control);
                savedRespawnFunction = null;
            }
        }

        /// <summary>
        /// Restores the snapshot 5000 units off screen, after clearing and quarantining 1000 units
        /// around the point; the snapshot is used only once. With no snapshot, it runs
        /// savedRespawnFunction instead. It refuses to call itself, which stops it from recursing
        /// forever.
        /// </summary>
        void SpawnPlayerFromIngameStateFunction()
        {
            if (savedPlayer != null)
            {
                Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
                world.DespawnAllAroundPoint(position, 1000);
                world.God.Seeds.AddQuarantine(QuarantineType.Nothing, position, 1000);
                SetControl(world.SavedBodies.LoadIngameSavedBody(savedPlayer, position, true));
                savedPlayer = null;
            }
            else
            {
                if (savedRespawnFunction != spawnPlayerFromIngameState) savedRespawnFunction(); //to prevent any possible infinite loop
                else throw new Exception("Trying to function respawn from SpawnPlayerFromIngameStateFunction.... where's savedPlayer?");
            }
        }

        /// <summary>
        /// Throws if the manual overload stored no body. Otherwise it places the body the same way
        /// as the in-game restore, but passes false instead of true to LoadIngameSavedBody, and
        /// then clears savedBodyRespawn.
        /// </summary>
        void RespawnPlayerFromSavedBodyFunction()
        {
            if (savedBodyRespawn == null)
                throw new Exception("Tried to create a savedBody respawn when none exists in saved");

            Vector2 position = world.Camera.BeyondScreen(cameraCurrentPosition, Funk.RandAngle(), 5000);
            world.DespawnAllAroundPoint(position, 1000);
            world.God.Seeds.AddQuarantine(QuarantineType.Nothing, position, 1000);
            SetControl(world.SavedBodies.LoadIngameSavedBody(savedBodyRespawn, position, false));
            savedBodyRespawn = null;
        }
    }
}
