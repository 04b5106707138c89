/*
 * Holds every simulated object of a level and advances them once per frame. The constructor builds
 * the managers, fills fixed-size object pools and registers each drawable layer with the
 * GraphicsManager. Update moves bodies and ships, then does the pairwise body physics. Without
 * forcing, that physics runs on every other call and alternates with ship targeting. After that
 * come missions, particles, camera, background and interface. Removal is deferred: RemoveObject
 * deactivates at once and queues the object, and the queue is drained at two fixed points in
 * Update. Collisions use an elastic momentum exchange, report bodies the player destroyed to the
 * objectives manager, and trigger controller rumble and a positional sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using SpriteSheetRuntime;
using ExtendedInputManaging;
using Power;

namespace Solar2 {
	/// <summary>
	/// Works on body and ship lists it does not declare, namely allStars, allPlanets, allAsteroids,
	/// allShips, activeLife and nomadShips. It also uses the pools asteroids, planets, stars,
	/// multiStars, blackHoles and the ship pools. These come through CoreWorld.
	/// </summary>
	public class World : CoreWorld {
		public Epsilon epsilon;

		public GraphicsManager Graphics;
		public AudioManager AudioXACT;
		public Moosic Music;
		public God God;
		public SweepAndPrune AsteroidCollider;
		public Quadrants Quadrants, Quadrants2;
		public NebulaBase NebulaBase;

		public WorldCamera Camera = new WorldCamera();
		public Random random = new Random();
		public ParticleFactory Particles;

		public StatsAndObjectiveManager WorldObjectives;

		public static bool UseTrollFace = false;
		public static bool ShowFullOrbits = false;
		public static StarColorMode StarColorMode = StarColorMode.Normal;
		public static SpawnMode SpawnMode = SpawnMode.Off;
		public static bool FireOnAction = false;
		public static bool ShowMotionPaths = false;

		/// <summary>
		/// Centre point around which CreateStartingObjects scatters its asteroids.
		/// </summary>
		public static Vector2 Start_Position = new Vector2(273, 369);

		public BcakgroundMissionText BackgroundMissionText;

		public LeftInterface LeftInterface;
		public RightInterface RightInterface;
		public TabletInterface TabletInterface;
		public IndicatorManager Indicators;
		public BoundingAreaManager BoundingAreas;
		public ChaosManager Chaos;

		/// <summary>
		/// Objects waiting for their final Remove call; the stack is drained by
		/// ClearObjectRemovalList, and 100 is only the starting capacity.
		/// </summary>
		public Stack<GameObject> objectsToRemove = new Stack<GameObject>(100);

		#region extra reference
		/// <summary>
		/// Index into allShips where the next batch of ResolveShipSearchNearbyBodies resumes; it
		/// wraps to 0 once the end of the list is reached.
		/// </summary>
		int nearbyBodyCurrent = 0;
		/// <summary>
		/// Ships refreshed per batch, and also the size of the multi-star and black-hole pools in
		/// the constructor, so changing it changes both.
		/// </summary>
		const int nearbyBodyPerFrame = 10;
		int nomadToLifeCurrent = 0;
		const int nomadToLifeFrame = 1;
		/// <summary>
		/// Resumable cursor over pairs (i, j) of activeLife with j &gt; i, kept across calls so
		/// ResolveShipRanges can spread hostile-pair checks over several frames.
		/// </summary>
		int lifeToLife_i = 0;
		int lifeToLife_j = 1;
		/// <summary>
		/// ResolveShipRanges stops a pass after more than this many interacting pairs, so up to
		/// four close hostile pairs are handled per call.
		/// </summary>
		const int lifeToLifeFrame = 3;
		/// <summary>
		/// Alternates 0,1,0,… so ResolveShipCheckNearbyBodies with step 2 checks the even-indexed
		/// ships on one triggered frame and the odd-indexed ones on the next.
		/// </summary>
		int nearbyBodyUpdateCount =0;

		#endregion

		/// <summary>
		/// Set at the end of Update and read by the gravity resolvers during the next frame's
		/// physics.
		/// </summary>
		float localGravFactor = 1f;
		float localCollisionDamageFactor = 1f;
		public Player Player;

		/// <summary>
		/// Construction order matters: God and its missions must exist before the mission lookups
		/// in the depth registration below, and the pools must be filled before their lists are
		/// added as depths.
		/// </summary>
		public World(Epsilon epsilon, SpriteSheet[] sheets) {
			this.epsilon = epsilon;
			Graphics = new GraphicsManager();
			Graphics.AddSheets(sheets);
			this.AudioXACT = epsilon.Main.GlobalAudio;

			this.Music = new Moosic(AudioXACT);

			Player = new Player(this);

			BackgroundMissionText = new BcakgroundMissionText(this);

			AsteroidCollider = new SweepAndPrune(20);
			SavedBodies = new SavedBodyManager(this);
			Quadrants = new Quadrants(this, 0f, 1f);
			NebulaBase = new NebulaBase(this);
			Orbits = new OrbitManager(this);

			Indicators = new IndicatorManager(this);
			this.RightInterface = new RightInterface(this);


			WorldObjectives = new StatsAndObjectiveManager(this);

			Chaos = new ChaosManager(this, epsilon.Main.FontsContent["venus_12"]);

			Particles = new ParticleFactory(this);
			BoundingAreas = new BoundingAreaManager(this);

			LeftInterface = new LeftInterface(this);
			TabletInterface = new TabletInterface(this);

			#region BufferStuff
			Graphics.DefaultSamplerState.Filter = TextureFilter.Anisotropic;

			// CreateMissionAPI runs before CreateMissions, and both run before the GetMission
			// calls further down, which look missions up by key.
			God = new God(this);
			God.CreateMissionAPI();

			God.Missions.CreateMissions();
			#endregion

			#region Pools
			// Each pool is filled up front with fixed-size arrays of preallocated objects; every
			// object is built with a reference to its own pool.
			Asteroid[] asteroidArray = new Asteroid[40];
			for (int i = 0; i < asteroidArray.Length; i++)
				asteroidArray[i] = new Asteroid(this, this.Graphics, asteroids);
			asteroids.FillPool(asteroidArray);

			Planet[] planetArray = new Planet[20];
			for (int i = 0; i < planetArray.Length; i++)
				planetArray[i] = new Planet(this, Graphics, planets);
			planets.FillPool(planetArray);

			Star[] starArray = new Star[20];
			for (int i = 0; i < starArray.Length; i++)
				starArray[i] = new Star(this, this.Graphics, stars);
			stars.FillPool(starArray);

			// Pool size reuses nearbyBodyPerFrame (10), the ship batch constant, rather than its
			// own count.
			MultiStar[] mstarArray = new MultiStar[nearbyBodyPerFrame];
			for (int i = 0; i < mstarArray.Length; i++)
				mstarArray[i] = new MultiStar(this, this.Graphics, multiStars);
			multiStars.FillPool(mstarArray);

			BlackHole[] blackHoleArray = new BlackHole[nearbyBodyPerFrame];
			for (int i = 0; i < blackHoleArray.Length; i++)
				blackHoleArray[i] = new BlackHole(this, this.Graphics, blackHoles);
			blackHoles.FillPool(blackHoleArray);

			Striker[] strikerArray = new Striker[30];
			for (int i = 0; i < strikerArray.Length; i++)
				strikerArray[i] = new Striker(this, strikers);
			strikers.FillPool(strikerArray);

			Capital[] capitalArray = new Capital[20];
			for (int i = 0; i < capitalArray.Length; i++)
				capitalArray[i] = new Capital(this, capitals);
			capitals.FillPool(capitalArray);

			Aura[] auraArray = new Aura[10];
			for (int i = 0; i < auraArray.Length; i++)
				auraArray[i] = new Aura(this, auras);
			auras.FillPool(auraArray);

			Heavy[] heavyAray = new Heavy[20];
			for (int i = 0; i < heavyAray.Length; i++)
				heavyAray[i] = new Heavy(this, heavys);
			heavys.FillPool(heavyAray);

			Missile[] missileArray = new Missile[20];
			for (int i = 0; i < missileArray.Length; i++)
				missileArray[i] = new Missile(this, missiles);
			missiles.FillPool(missileArray);

			Turret[] turretArray = new Turret[30];
			for (int i = 0; i < turretArray.Length; i++)
				turretArray[i] = new Turret(this, turrets);
			turrets.FillPool(turretArray);
			#endregion

			// Each call adds a drawable layer with a group name, a draw order and a camera mode.
			// Layers given no arguments take the manager's defaults. SortDepths must run after the
			// last AddDepth.
			Graphics.AddDepth(God.FinalCutscene);
			Graphics.AddDepth(God.Missions, "menus", DrawMethod.Front, CameraMethod.Fixed);
			Graphics.AddDepth(LeftInterface, "menus", DrawMethod.Front, CameraMethod.Fixed);
			Graphics.AddDepth(RightInterface, "menus", DrawMethod.Front, CameraMethod.Fixed);
			Graphics.AddDepth(TabletInterface, "gameplay", DrawMethod.Front, CameraMethod.Fixed);
			Graphics.AddDepth(Indicators, "menus", DrawMethod.Front, CameraMethod.Fixed);
			Graphics.AddDepth(God.Missions.GetMission("m_planetDodger") as PlanetDodger, "gameplay", DrawMethod.Middle, CameraMethod.Normal);
			Graphics.AddDepth(God.Missions.GetMission("c_concertEncore") as ConcertChallenge, "gameplay", DrawMethod.Middle, CameraMethod.Normal);
			Graphics.AddDepth(God.Missions.GetMission("c_geometry") as GeometryChallenge, "gameplay", DrawMethod.Middle, CameraMethod.Normal);
			Graphics.AddDepth(stars, "gameplay", DrawMethod.Middle);
			Graphics.AddDepth(Particles.StarAbsorbParticles, "gameplay", DrawMethod.Middle, CameraMethod.Normal);
			Graphics.AddDepth(Particles.CutsceneParticles, "gameplay", DrawMethod.Back, CameraMethod.Normal);
			Graphics.AddDepth(Particles.BodySmokeParticles);
			Graphics.AddDepth(Particles.ShipSmokeParticles);
			Graphics.AddDepth(Particles.BodyDustParticles);
			Graphics.AddDepth(Particles.ShipExhaustParticles);
			Graphics.AddDepth(Particles.FragmentParticles);
			Graphics.AddDepth(Particles.CutsceneSparkParticles);
			Graphics.AddDepth(Particles.ShipSparkParticles);
			Graphics.AddDepth(Particles.ZapParticles, "gameplay");
			Graphics.AddDepth(Particles.AbsorbParticles, "gameplay");
			Graphics.AddDepth(planets, "gameplay");
			Graphics.AddDepth(asteroids, "gameplay");
			Graphics.AddDepth(strikers, "gameplay");
			Graphics.AddDepth(missiles, "gameplay");
			Graphics.AddDepth(heavys, "gameplay");
			Graphics.AddDepth(auras, "gameplay");
			Graphics.AddDepth(capitals, "gameplay");
			Graphics.AddDepth(blackHoles, "gameplay");
			Graphics.AddDepth(Particles.BodyExtraParticles, "gameplay", DrawMethod.Middle);
			Graphics.AddDepth(BoundingAreas, "gameplay", DrawMethod.Back);
			Graphics.AddDepth(God.Missions.GetMission("m_finalBoss") as FinalBoss, "gameplay", DrawMethod.Back, CameraMethod.Normal);
			Graphics.AddDepth(new FullOrbitHelper(this), "gameplay", DrawMethod.Back, CameraMethod.Normal);
			Graphics.AddDepth(Orbits, "gameplay", DrawMethod.Back, CameraMethod.Normal);
			Graphics.AddDepth(Quadrants, "backgrounds", DrawMethod.Middle);
			Graphics.AddDepth(NebulaBase);
			Graphics.SortDepths();

			// Runs last, after every manager and mission exists and the layers are sorted.
			God.EndGameScenes.SetScripts();
		}

		/// <summary>
		/// Only when the player's body is an asteroid or a planet, spawns 20 normal asteroids. Each
		/// is placed at Start_Position plus Funk.RandVector(400, 1400) and given a velocity of
		/// Funk.RandVector(0, 15).
		/// </summary>
		public void CreateStartingObjects() {
			if (Player.isType(BodyType.Asteroid) || Player.isType(BodyType.Planet)) {
				for (int i = 0; i < 20; i++) {
					Vector2 v = World.Start_Position + Funk.RandVector(400, 1400);
					Asteroid a = Asteroid.NewAsteroid(asteroids, v, AsteroidType.Normal);
					a.velocity = Funk.RandVector(0, 15);
				}
			}
		}

		#region Update
		/// <summary>
		/// Interval timer of 1/60 s whose result gates the costlier ship-versus-body work in
		/// Update.
		/// </summary>
		private Timer frameRateTimer = new Timer(1 / 60f);
		public bool ForceRun60Physics = false;
		public bool ForceShipBodyCollisionMax = false;
		public bool frameRate60Trigger = false;

		/// <summary>
		/// Only the first loop group must run before the physics step; the later managers read the
		/// positions that this frame's physics produced.
		/// </summary>
		public void Update(float elapsed) {
			frameRate60Trigger = frameRateTimer.Update(elapsed);
			// Frames longer than 1/70 s always trigger. At 60 fps (elapsed ≈ 0.0167 > 0.0143) the
			// heavy ship checks therefore run every frame, and only faster frame rates depend on
			// the timer.
			if (elapsed > 1 / 70f)
				frameRate60Trigger = true;

			// Drains objects queued during drawing or the previous frame, so the lists below hold
			// no removed objects.
			ClearObjectRemovalList();
			#region UpdateObjects
			for (int i = 0; i < planets.objects.Count; i++)
				planets.objects[i].Update(elapsed);
			for (int i = 0; i < asteroids.objects.Count; i++)
				asteroids.objects[i].Update(elapsed);
			for (int i = 0; i < multiStars.objects.Count; i++)
				multiStars.objects[i].Update(elapsed);
			for (int i = 0; i < stars.objects.Count; i++)
				stars.objects[i].Update(elapsed);
			for (int i = 0; i < blackHoles.objects.Count; i++)
				blackHoles.objects[i].Update(elapsed);

			for (int i = 0; i < allShips.Count; i++)
				allShips[i].Update(elapsed);
			// On triggered frames one batch of ships re-searches nearby bodies, then a share of
			// ships checks against them. The share is all ships when ForceShipBodyCollisionMax is
			// set, otherwise every second ship.
			if (frameRate60Trigger) {
				ResolveShipSearchNearbyBodies();
				if (ForceShipBodyCollisionMax) {
					ResolveShipCheckNearbyBodies(0, 1);
				}
				else {
					ResolveShipCheckNearbyBodies(nearbyBodyUpdateCount, 2);
					nearbyBodyUpdateCount++;
					if (nearbyBodyUpdateCount >= 2)
						nearbyBodyUpdateCount = 0;
				}
			}
			#endregion

			// Full body physics every frame is forced for the asteroid and black-hole player forms
			// or when ForceRun60Physics is set; otherwise it runs every other frame.
			bool forceFullBodyPhysics = ForceRun60Physics || Player.isType(BodyType.Asteroid) || Player.isType(BodyType.BlackHole);

			// flipper alternates each call. On one frame body physics runs; on the other, ship
			// ranges are resolved and body physics runs again only if forced. Example: without
			// forcing, 60 calls give 30 physics passes and 30 ship-range passes.
			if (flipper) {
				ResolveBodyCollisionsAndGravity();
			}
			else {
				ResolveShipRanges();
				if (forceFullBodyPhysics) {
					ResolveBodyCollisionsAndGravity();
				}
			}
			flipper = !flipper;

			#region overide update normal
			God.Update(elapsed);
			#endregion

			// Second drain removes anything destroyed by the physics step or by God.Update before
			// particles, camera and interfaces run.
			ClearObjectRemovalList();

			Particles.Update(elapsed);
			Player.Update(elapsed, Camera);
			Camera.Update(elapsed);
			Quadrants.Update(elapsed);
			NebulaBase.Update(elapsed);
			BackgroundMissionText.Update(elapsed);
			Music.Update(elapsed);
			UpdateCamera();

			WorldObjectives.Update(elapsed);
			LeftInterface.Update(elapsed);
			Indicators.Update(elapsed);
			this.RightInterface.Update(elapsed);
			BoundingAreas.Update(elapsed);
			TabletInterface.Update(elapsed);

			Rumbler.Update(elapsed);

			// Scales gravity by frame time so that at elapsed = 1/60 the factor equals the tuned
			// Adjust_Grav_Factor. It is halved when physics is forced to run every frame, keeping
			// the pull per second close to the unforced every-other-frame rate.
			localGravFactor = GameStats.Adjust_Grav_Factor.Value * elapsed * 60;
			localGravFactor = forceFullBodyPhysics ? localGravFactor * 0.5f : localGravFactor;
			localCollisionDamageFactor = GameStats.Adjust_CollisionDamage_Factor.Value;
		}

		/// <summary>
		/// Pushes the current camera matrices to the particle system and the camera to the audio
		/// manager; Update calls it after the camera has moved.
		/// </summary>
		public void UpdateCamera() {
			Particles.UpdateCamera(Camera.GetProjectionMatrix(), Camera.GetCameraMatrix());
			AudioXACT.UpdateCamera(Camera);
		}
		public void UpdateAllCompositions() {
		}

		/// <summary>
		/// Deactivates at once, so the isActive checks in the physics loops skip the object for the
		/// rest of the frame, but the actual Remove waits for the next drain. The Contains check
		/// keeps an object from being queued and removed twice.
		/// </summary>
		public void RemoveObject(GameObject obj) {
			if (objectsToRemove.Contains(obj))
				return;
			obj.Deactivate();
			objectsToRemove.Push(obj);
		}

		/// <summary>
		/// Pops until empty, calling Remove on each queued object in last-queued-first order.
		/// </summary>
		private void ClearObjectRemovalList() {
			while (objectsToRemove.Count > 0) {
				GameObject obj = objectsToRemove.Pop();
				obj.Remove();
			}
		}
		#endregion

		/// <summary>
		/// Toggled at the end of every Update to alternate body physics with ship-range checks.
		/// </summary>
		bool flipper;

		#region Physics
		#region Collisions and Gravity

		public bool EnableCollisionGravity = true;

		/// <summary>
		/// Runs pair loops per category, each with one rule. Touching pairs, where distance is
		/// below the radius sum, get a momentum collision and Collision calls on both bodies. Pairs
		/// within 3000 units get gravity or an orbit-capture attempt. Farther pairs are ignored.
		/// Distances stay squared throughout to avoid square roots.
		/// </summary>
		public void ResolveBodyCollisionsAndGravity() {
			Body b1, b2;
			Vector2 D;
			float distSquared, force1, force2;

			#region Star Start
			// Inner loop starts at i + 1 so each unordered star pair is handled once and no star
			// is paired with itself.
			for (int i = 0; i < allStars.Count; i++) {
				b1 = allStars[i];
				if (!b1.isActive)
					continue;
				for (int j = i + 1; j < allStars.Count; j++) {
					b2 = allStars[j];
					if (!b2.isActive)
						continue;

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					// Squared comparison: radii 40 and 60 touch when distSquared < 100 × 100 =
					// 10000.
					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

						// Activity is saved before the Collision calls so a body that those calls
						// deactivate can be told apart from one that was already inactive; only
						// the former is reported as destroyed.
						bool b1Active = b1.isActive, b2Active = b2.isActive;
						CollisionEvent(b1, b2, force1);
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						if (b1Active && !b1.isActive) {
							// Credit goes to the player when the surviving star is the player's
							// body or orbits it.
							if (b2 == this.Player.Control || (b2.ownOrbit != null && b2.ownOrbit.parent == this.Player.Control)) {
								WorldObjectives.StarDestroyedByPlayerCollision(b1);
							}
						}
						if (b2Active && !b2.isActive) {
							if (b1 == this.Player.Control || (b1.ownOrbit != null && b1.ownOrbit.parent == this.Player.Control)) {
								WorldObjectives.StarDestroyedByPlayerCollision(b2);
							}
						}

					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						// Stars orbiting the same parent pull on each other no further; gravity
						// only applies between stars of different systems or loose stars.
						if (!(b1.ownOrbit != null && b2.ownOrbit != null && b1.ownOrbit.parent == b2.ownOrbit.parent)) {
							ResolveStarGravity(b1, b2, D, distSquared);
						}
					}
				}
			}
			#endregion

			#region Planet Planet
			for (int i = 0; i < allPlanets.Count; i++) {
				b1 = allPlanets[i];
				if (!b1.isActive)
					continue;
				for (int j = i + 1; j < allPlanets.Count; j++) {
					b2 = allPlanets[j];
					if (!b2.isActive)
						continue;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

						bool b1Active = b1.isActive, b2Active = b2.isActive;
						CollisionEvent(b1, b2, force1);
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						if (b1Active && !b1.isActive) {
							if (b2 == this.Player.Control) {
								WorldObjectives.PlanetDestroyedByPlayerCollision(b1);
							}
						}
						if (b2Active && !b2.isActive) {
							if (b1 == this.Player.Control) {
								WorldObjectives.PlanetDestroyedByPlayerCollision(b2);
							}
						}

					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			#region Star And Planet
			// Here b1 is the planet and b2 the star, swapped from the star loops, so the
			// destroyed-by-player checks below name the types the other way round.
			for (int i = 0; i < allStars.Count; i++) {
				b2 = allStars[i];
				if (!b2.isActive)
					continue;
				for (int j = 0; j < allPlanets.Count; j++) {
					b1 = allPlanets[j];
					if (!b1.isActive)
						continue;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

						bool b1Active = b1.isActive, b2Active = b2.isActive;
						CollisionEvent(b1, b2, force1);
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						if (b1Active && !b1.isActive) {
							if (b2 == this.Player.Control || (b2.ownOrbit != null && b2.ownOrbit.parent == this.Player.Control)) {
								WorldObjectives.PlanetDestroyedByPlayerCollision(b1);
							}
						}
						if (b2Active && !b2.isActive) {
							if (b1 == this.Player.Control) {
								WorldObjectives.StarDestroyedByPlayerCollision(b2);
							}
						}

					}
					else if (distSquared < 3000 * 3000) {
						// A star within range may capture the planet into orbit before gravity is
						// applied.
						if (Orbits.CheckForOrbit(b2, b1, distSquared)) {
							Orbits.TryToMoveIntoOrbit(b2, b1);
						}

						// Gravity is skipped when the planet already orbits this star, or when
						// planet and star orbit the same parent, since the orbit handles their
						// motion.
						if (!((b1.ownOrbit != null && b1.ownOrbit.parent == b2) ||
							(b2.ownOrbit != null && b1.ownOrbit != null && b1.ownOrbit.parent == b2.ownOrbit.parent))) {
							// D points from planet to star because ResolveStarGravity takes the
							// star as its first argument.
							Vector2.Subtract(ref b2.position, ref b1.position, out D);
							Funk.SafeNormalize(ref D);
							ResolveStarGravity(b2, b1, D, distSquared);
						}
					}
				}
			}
			#endregion

			#region MultiStar And Planet
			// Multi-stars only try to capture nearby planets into orbit; this loop applies no
			// collision and no gravity.
			for (int i = 0; i < multiStars.objects.Count; i++) {
				b2 = multiStars.objects[i];
				if (!b2.isActive)
					continue;
				for (int j = 0; j < allPlanets.Count; j++) {
					b1 = allPlanets[j];
					if (!b1.isActive)
						continue;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					//Start orbit check
					if (distSquared < 3000 * 3000) {
						if (Orbits.CheckForOrbit(b2, b1, distSquared)) {
							Orbits.TryToMoveIntoOrbit(b2, b1);
						}
					}
					//End orbit check
				}
			}
			#endregion

			#region Planet And Asteroid
			for (int i = 0; i < allPlanets.Count; i++) {
				b1 = allPlanets[i];
				if (!b1.isActive)
					continue;
				for (int j = 0; j < allAsteroids.Count; j++) {
					b2 = allAsteroids[j];
					if (!b2.isActive)
						continue;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

						bool b1Active = b1.isActive, b2Active = b2.isActive;
						CollisionEvent(b1, b2, force1);
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						if (b1Active && !b1.isActive) {
							if (b2 == this.Player.Control) {
								WorldObjectives.PlanetDestroyedByPlayerCollision(b1);
							}
						}
						if (b2Active && !b2.isActive) {
							if (b1 == this.Player.Control) {
								WorldObjectives.AsteroidDestroyedByPlayerCollision(b2);
							}
						}

					}
					else if (distSquared < 3000 * 3000) {
						// Planets may capture asteroids within 3000 units, and gravity is still
						// applied in the same pass.
						if (Orbits.CheckForOrbit(b1, b2, distSquared)) {
							Orbits.TryToMoveIntoOrbit(b1, b2);
						}

						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			#region Star And Asteroid
			for (int i = 0; i < allStars.Count; i++) {
				b1 = allStars[i];
				if (!b1.isActive)
					continue;
				for (int j = 0; j < allAsteroids.Count; j++) {
					b2 = allAsteroids[j];
					if (!b2.isActive)
						continue;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

						bool b1Active = b1.isActive, b2Active = b2.isActive;
						CollisionEvent(b1, b2, force1);
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						if (b1Active && !b1.isActive) {
							if (Player.isControl(b2)) {
								WorldObjectives.StarDestroyedByPlayerCollision(b1);
							}
						}
						if (b2Active && !b2.isActive) {
							// The player gets credit when the star is the player's body or the
							// star orbits the player's body.
							if (Player.isControl(b1) || (b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent))) {
								WorldObjectives.AsteroidDestroyedByPlayerCollision(b2);
							}
						}

					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveStarGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			// Asteroid pairs come from the sweep-and-prune collider instead of a nested loop.
			// These pairs are not filtered by isActive, and non-touching pairs get gravity with no
			// 3000-unit cut-off.
			var asteroidCollision = AsteroidCollider.FindCollisions();
			for (int i = 0; i < asteroidCollision.Count; i++) {
				ExtentPair pair = asteroidCollision[i];

				b1 = pair.e1.parent;
				b2 = asteroidCollision[i].e2.parent;

				Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

				if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
					Vector2.Subtract(ref b1.position, ref b2.position, out D);
					ResolveMomentumCollision(b1, b2, D, distSquared, out force1, out force2);

					CollisionEvent(b1, b2, force1);
					b1.Collision(b2, force2);
					b2.Collision(b1, force1);
				}
				else {
					Vector2.Subtract(ref b1.position, ref b2.position, out D);
					Funk.SafeNormalize(ref D);
					ResolveGravity(b1, b2, D, distSquared);
				}
			}

			#region BlackHole vs Star
			// A black hole handles its own swallowing in its Collision call with force 0; the star
			// receives no Collision call and no momentum exchange.
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allStars.Count; j++) {
					b1 = blackHoles.objects[i];
					b2 = allStars[j];

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					}
					else if (distSquared < 3000 * 3000) {
						// D runs from black hole to star so the star, passed first to
						// ResolveStarGravity, is pulled toward the black hole and the black hole
						// toward it.
						Vector2.Subtract(ref b2.position, ref b1.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveStarGravity(b2, b1, D, distSquared);
					}
				}
			}
			#endregion

			#region BlackHole vs Planet
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allPlanets.Count; j++) {
					b1 = blackHoles.objects[i];
					b2 = allPlanets[j];

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			#region BlackHole vs Asteroid
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allAsteroids.Count; j++) {
					b1 = blackHoles.objects[i];
					b2 = allAsteroids[j];

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			#region BlackHole vs BlackHole
			// For touching black holes only the heavier one's Collision runs, taking the other;
			// with equal masses b2 is the one called.
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = i + 1; j < blackHoles.objects.Count; j++) {
					b1 = blackHoles.objects[i];
					b2 = blackHoles.objects[j];

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						if (b1.mass > b2.mass) {
							b1.Collision(b2, 0);
						}
						else {
							b2.Collision(b1, 0);
						}
					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveGravity(b1, b2, D, distSquared);
					}
				}
			}
			#endregion

			#region BlackHole vs ShipAbsorp
			// Touching ships are absorbed; ships within 3000 units are pulled one way toward the
			// black hole, and the hole itself is not moved.
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allShips.Count; j++) {
					b1 = blackHoles.objects[i];
					Ship ship = allShips[j];

					Vector2.DistanceSquared(ref b1.position, ref ship.position, out distSquared);

					if (distSquared < (b1.radius + ship.radius) * (b1.radius + ship.radius)) {
						(b1 as BlackHole).AbsorbShip(ship);
					}
					else if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref ship.position, out D);
						Funk.SafeNormalize(ref D);
						ResolveShipGravity(b1, ship, D, distSquared);
					}
				}
			}
			#endregion

			#region BlackHole Range Affected Star
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < multiStars.objects.Count; j++) {
					b1 = blackHoles.objects[i];
					b2 = multiStars.objects[j];

					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < 3000 * 3000) {
						Vector2.Subtract(ref b1.position, ref b2.position, out D);
						Funk.SafeNormalize(ref D);
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Separates two overlapping bodies in proportion to mass, then exchanges velocity along
		/// the contact normal with the 1D elastic-collision formula, keeping tangential components.
		/// The two out values are the impulse magnitudes of b1 and b2 scaled by
		/// localCollisionDamageFactor. Exchanging only the normal component conserves momentum, so
		/// in exact arithmetic force1 and force2 are equal.
		/// </summary>
		public void ResolveMomentumCollision(Body b1, Body b2, Vector2 D, float distSquared, out float force1, out float force2) {
			float d = (float)Math.Sqrt(distSquared);
			float m1 = (b1.mass * b1.collisionMassFactor);
			float m2 = (b2.mass * b2.collisionMassFactor);

			// A star inside an orbit collides with the mass of its orbit's parent, so hitting one
			// member behaves like hitting the whole system.
			if (b1.bodyType == BodyType.Star && b1.ownOrbit != null)
				m1 = b1.ownOrbit.parent.mass;
			if (b2.bodyType == BodyType.Star && b2.ownOrbit != null)
				m2 = b2.ownOrbit.parent.mass;

			// The +1 leaves a one-unit gap. Example: radii 10 and 20 at d = 25 give overlap 6.
			// With m1 = 1 and m2 = 3, b1 moves 6 × 0.75 = 4.5 along D and b2 moves 1.5 the other
			// way, ending 31 apart.
			float overlap = (b1.radius + b2.radius - d + 1);

			float MASS1_RAT = (m1 / (m1 + m2));
			float MASS2_RAT = (m2 / (m1 + m2));

			// Guards the normalisation of D against division by zero when the centres coincide;
			// overlap has already been computed with the true distance.
			if (d == 0)
				d = 1;

			D.X /= d;
			D.Y /= d;

			b1.position.X += D.X * MASS2_RAT * overlap;
			b1.position.Y += D.Y * MASS2_RAT * overlap;
			b2.position.X -= D.X * MASS1_RAT * overlap;
			b2.position.Y -= D.Y * MASS1_RAT * overlap;

			// theta is the angle of the contact normal; each velocity is rotated into normal (N)
			// and tangent (T) parts relative to it.
			float theta = (float)Math.Atan2(D.Y, D.X);

			float speed1 = b1.velocity.Length();
			float speed2 = b2.velocity.Length();

			double AbsPlayerAngle1 = Math.Atan2((double)b1.velocity.Y, (double)b1.velocity.X);
			double AbsPlayerAngle2 = Math.Atan2((double)b2.velocity.Y, (double)b2.velocity.X);

			double RotatedPlayerMomentumN1 = speed1 * Math.Cos(AbsPlayerAngle1 - theta);
			double RotatedPlayerMomentumT1 = speed1 * Math.Sin(AbsPlayerAngle1 - theta);
			double RotatedPlayerMomentumN2 = speed2 * Math.Cos(AbsPlayerAngle2 - theta);
			double RotatedPlayerMomentumT2 = speed2 * Math.Sin(AbsPlayerAngle2 - theta);

			// Elastic exchange along the normal: N1' = ((m1 − m2)N1 + 2m2N2)/(m1 + m2). With equal
			// masses the normal components simply swap, so a moving body hitting a resting one
			// stops and passes its speed on.
			double RotatedPlayerMomentumAfterN1 = ((m1 - m2) * RotatedPlayerMomentumN1 + (m2 + m2) * RotatedPlayerMomentumN2) / (m1 + m2);
			double RotatedPlayerMomentumAfterT1 = RotatedPlayerMomentumT1;
			double RotatedPlayerMomentumAfterN2 = ((m1 + m1) * RotatedPlayerMomentumN1 + (m2 - m1) * RotatedPlayerMomentumN2) / (m1 + m2);
			double RotatedPlayerMomentumAfterT2 = RotatedPlayerMomentumT2;

			double PlayerAfterX1 = Math.Cos(theta) * RotatedPlayerMomentumAfterN1 + Math.Cos(theta + MathHelper.PiOver2) * RotatedPlayerMomentumAfterT1;
			double PlayerAfterY1 = Math.Sin(theta) * RotatedPlayerMomentumAfterN1 + Math.Sin(theta + MathHelper.PiOver2) * RotatedPlayerMomentumAfterT1;
			double PlayerAfterX2 = Math.Cos(theta) * RotatedPlayerMomentumAfterN2 + Math.Cos(theta + MathHelper.PiOver2) * RotatedPlayerMomentumAfterT2;
			double PlayerAfterY2 = Math.Sin(theta) * RotatedPlayerMomentumAfterN2 + Math.Sin(theta + MathHelper.PiOver2) * RotatedPlayerMomentumAfterT2;

			double velocityDifferenceX1 = PlayerAfterX1 - b1.velocity.X;
			double velocityDifferenceY1 = PlayerAfterY1 - b1.velocity.Y;

			// force2 is b1's change in velocity times m1, i.e. the impulse b1 received; force1
			// below is b2's.
			force2 = (float)Math.Sqrt(velocityDifferenceX1 * velocityDifferenceX1 + velocityDifferenceY1 * velocityDifferenceY1) * m1 * localCollisionDamageFactor;

			double velocityDifferenceX2 = PlayerAfterX2 - b2.velocity.X;
			double velocityDifferenceY2 = PlayerAfterY2 - b2.velocity.Y;

			force1 = (float)Math.Sqrt(velocityDifferenceX2 * velocityDifferenceX2 + velocityDifferenceY2 * velocityDifferenceY2) * m2 * localCollisionDamageFactor;

			// An orbiting star passes its velocity change to the orbit's parent instead of setting
			// its own velocity, so the whole system recoils.
			if (b1.ownOrbit != null && b1.bodyType == BodyType.Star)
				b1.ownOrbit.parent.velocity += new Vector2((float)velocityDifferenceX1, (float)velocityDifferenceY1);
			else
				b1.velocity = new Vector2((float)PlayerAfterX1, (float)PlayerAfterY1);

			if (b2.ownOrbit != null && b2.bodyType == BodyType.Star)
				b2.ownOrbit.parent.velocity += new Vector2((float)velocityDifferenceX2, (float)velocityDifferenceY2);
			else
				b2.velocity = new Vector2((float)PlayerAfterX2, (float)PlayerAfterY2);
		}

		/// <summary>
		/// Mutual pull along D, which points from b2 to b1. Each body's speed changes by 80 ×
		/// localGravFactor × the other body's mass / distSquared. Example: distSquared 10000,
		/// factor 1 and m2 = 50 give b1 a change of 0.4 toward b2.
		/// </summary>
		public void ResolveGravity(Body b1, Body b2, Vector2 D, float distSquared) {
			float factor = 80f / distSquared * localGravFactor;
			float scale = factor * b2.mass;
			b1.velocity.X -= D.X * scale;
			b1.velocity.Y -= D.Y * scale;

			scale = factor * b1.mass;
			b2.velocity.X += D.X * scale;
			b2.velocity.Y += D.Y * scale;
		}

		/// <summary>
		/// Same pull as ResolveGravity. When the star is in an orbit, its share goes to the parent,
		/// scaled by star.mass / parent.mass, so the system drifts as a whole. The second body is
		/// redirected only if it is itself an orbiting star.
		/// </summary>
		public void ResolveStarGravity(Body star, Body maybeStar, Vector2 D, float distSquared) {
			float factor = 80f / distSquared * localGravFactor;
			float scale = factor * maybeStar.mass;
			if (star.ownOrbit != null) {
				float m = star.mass / star.ownOrbit.parent.mass;
				star.ownOrbit.parent.velocity.X -= D.X * scale * m;
				star.ownOrbit.parent.velocity.Y -= D.Y * scale * m;
			}
			else {
				star.velocity.X -= D.X * scale;
				star.velocity.Y -= D.Y * scale;
			}

			scale = factor * star.mass;
			if (maybeStar.bodyType == BodyType.Star && maybeStar.ownOrbit != null) {
				float m = maybeStar.mass / maybeStar.ownOrbit.parent.mass;

				maybeStar.ownOrbit.parent.velocity.X += D.X * scale * m;
				maybeStar.ownOrbit.parent.velocity.Y += D.Y * scale * m;
			}
			else {
				maybeStar.velocity.X += D.X * scale;
				maybeStar.velocity.Y += D.Y * scale;
			}
		}

		/// <summary>
		/// One-way pull: only affectedByTheGravity moves, by 80 × inducer mass / distSquared ×
		/// localGravFactor along D.
		/// </summary>
		public void ResolveSingleGravity(Body gravityInducer, Body affectedByTheGravity, Vector2 D, float distSquared) {
			float scalar = 80 * (gravityInducer.mass / distSquared) * localGravFactor;

			affectedByTheGravity.velocity.X += D.X * scalar;
			affectedByTheGravity.velocity.Y += D.Y * scalar;
		}

		/// <summary>
		/// Same one-way pull applied to a ship, with D pointing from ship toward the body.
		/// </summary>
		public void ResolveShipGravity(Body body, Ship ship, Vector2 D, float distSquared) {
			float scalar = 80 * (body.mass / distSquared) * localGravFactor;

			ship.velocity.X += D.X * scalar;
			ship.velocity.Y += D.Y * scalar;
		}

		/// <summary>
		/// Refreshes nearby-body lists in batches of nearbyBodyPerFrame. Example with 25 ships:
		/// successive calls cover indices 0–9, 10–19, then 20–24, after which the cursor wraps to
		/// 0.
		/// </summary>
		public void ResolveShipSearchNearbyBodies() {
			if (ForceShipBodyCollisionMax) {
				for (int i = 0; i < allShips.Count; i++) {
					allShips[i].UpdateNearbyBodies();
				}
			}
			else {
				int end = nearbyBodyCurrent + nearbyBodyPerFrame;
				bool maxedOut = false;

				// If the batch would reach or pass the end, it is clipped to the list length and
				// the cursor resets after this pass; this also copes with a shrunken list.
				if (end >= allShips.Count) {
					end = allShips.Count;
					maxedOut = true;
				}

				while (nearbyBodyCurrent < end) {
					allShips[nearbyBodyCurrent].UpdateNearbyBodies();
					nearbyBodyCurrent++;
				}
				if (maxedOut)
					nearbyBodyCurrent = 0;
			}
		}
		/// <summary>
		/// Visits ships startValue, startValue + step, …; with step 2 and an alternating start,
		/// each ship is checked every second triggered frame.
		/// </summary>
		public void ResolveShipCheckNearbyBodies(int startValue, int step) {
			for (int i = startValue; i < allShips.Count; i += step) {
				allShips[i].CheckNearbyBodies();
			}
		}
		/// <summary>
		/// Lets ships and turrets detect targets in two parts. First, each active life is checked
		/// against every nomad ship. Second, a resumable pass works over pairs of active lives,
		/// visiting at most a few hostile pairs per call.
		/// </summary>
		public void ResolveShipRanges() {
			Turret t;
			Life life1, life2;
			Ship ship1, ship2;
			Vector2 D = default(Vector2);
			float distSquared1 = 0;
			#region
			int end = nomadToLifeCurrent + nomadToLifeFrame;
			bool maxedOut = false;

			// The cursor is set to 0 and end to the full activeLife count, so this part walks
			// every active life against every nomad ship on each call.
			nomadToLifeCurrent = 0;

			end = activeLife.Count;
			if (end >= activeLife.Count) {
				end = activeLife.Count;
				maxedOut = true;
			}

			while (nomadToLifeCurrent < end) {
				life1 = activeLife[nomadToLifeCurrent];
				for (int j = 0; j < nomadShips.Count; j++) {
					ship1 = nomadShips[j];

					Vector2.DistanceSquared(ref ship1.position, ref life1.body.position, out distSquared1);

					// Nomads farther than 3360 units from a life's body are skipped before any
					// per-ship or per-turret work.
					if (distSquared1 > 3360 * 3360)
						continue;

					//Start of Tower
					for (int k = 0; k < life1.ships.Count; k++) {
						ship2 = life1.ships[k];
						Vector2.DistanceSquared(ref ship1.position, ref ship2.position, out distSquared1);
						// Both directions are checked because either ship may be able to attack
						// the other.
						ship1.CheckAttack(ship2, distSquared1);
						ship2.CheckAttack(ship1, distSquared1);
					}
					#region Check Turrets
					for (int i = 0; i < life1.turrets.Count; i++) {
						t = life1.turrets[i];
						Vector2 tPosition = t.Position;

						Vector2.Subtract(ref ship1.position, ref tPosition, out D);

						// Turrets receive the squared distance and the angle from turret to ship,
						// presumably for range and firing-arc tests inside CheckAttack.
						t.CheckAttack(ship1, (D.X * D.X + D.Y * D.Y), (float)Math.Atan2(D.Y, D.X));
						#endregion
					}
					//End of Tower-------------------------------------------------------------------------------------
				}

				nomadToLifeCurrent++;
			}

			if (maxedOut) {
				nomadToLifeCurrent = 0;
			}
			#endregion

			#region
			bool maxedOut2 = false;
			int lifeToLifeInteract = 0;

			// Clamps the saved cursor if activeLife shrank since the last call.
			if (lifeToLife_i > activeLife.Count) {
				lifeToLife_i = 0;
			}
			if (lifeToLife_j > activeLife.Count) {
				lifeToLife_j = lifeToLife_i + 1;
			}
			while (lifeToLife_i < activeLife.Count) {
				life1 = activeLife[lifeToLife_i];

				// j carries over from the previous call, so a pass resumes at the exact pair where
				// it stopped.
				for (; lifeToLife_j < activeLife.Count; lifeToLife_j++) {
					life2 = activeLife[lifeToLife_j];

					Vector2.DistanceSquared(ref life2.body.position, ref life1.body.position, out distSquared1);

					// Distant pairs and friendly pairs are skipped without using up the per-call
					// budget.
					if (distSquared1 > 3360 * 3360)
						continue;
					// FriendlyBody decides whether the two lives are allies; only non-friendly
					// pairs fight.
					if (life1.FriendlyBody(life2.body))
						continue;

					#region Start Life to Life Tower
					for (int k = 0; k < life1.ships.Count; k++) {
						for (int l = 0; l < life2.ships.Count; l++) {
							ship1 = life1.ships[k];
							ship2 = life2.ships[l];

							D.X = ship1.position.X - ship2.position.X;
							D.Y = ship1.position.Y - ship2.position.Y;

							distSquared1 = D.X * D.X + D.Y * D.Y;
							ship1.CheckAttack(ship2, distSquared1);
							ship2.CheckAttack(ship1, distSquared1);
						}
					}

					for (int k = 0; k < life1.turrets.Count; k++) {
						t = life1.turrets[k];
						Vector2 tPosition = t.Position;
						for (int l = 0; l < life2.ships.Count; l++) {
							ship2 = life2.ships[l];

							Vector2.Subtract(ref ship2.position, ref tPosition, out D);
							t.CheckAttack(ship2, (D.X * D.X + D.Y * D.Y), (float)Math.Atan2(D.Y, D.X));
						}
					}
					for (int k = 0; k < life2.turrets.Count; k++) {
						t = life2.turrets[k];
						Vector2 tPosition = t.Position;
						for (int l = 0; l < life1.ships.Count; l++) {
							ship1 = life1.ships[l];

							Vector2.Subtract(ref ship1.position, ref tPosition, out D);
							t.CheckAttack(ship1, (D.X * D.X + D.Y * D.Y), (float)Math.Atan2(D.Y, D.X));
						}
					}

					// After the fourth hostile pair in this call, j is advanced past it and the
					// loop exits, leaving i and j for the next call.
					lifeToLifeInteract++;
					if (lifeToLifeInteract > lifeToLifeFrame) {
						lifeToLife_j++;
						maxedOut2 = true;
						break;
					}
					#endregion
				}

				if (maxedOut2)
					break;

				// Moves to the next row; setting j to the old i + 2 before incrementing i makes it
				// the new i + 1.
				lifeToLife_j = lifeToLife_i + 2;
				lifeToLife_i++;
			}
			// A pass that finished without using up its budget restarts from the first pair next
			// time.
			if (!maxedOut2) {
				lifeToLife_i = 0;
				lifeToLife_j = 1;
			}
			#endregion
		}
		#endregion
		#endregion

		#region Helpers

		/// <summary>
		/// Pushes and damages every object of the list inside the radius except its creator.
		/// Strength falls off with squared distance through ExplosionTail. The push and the damage
		/// angle point away from the centre.
		/// </summary>
		public void Explosion<T>(List<T> objectList, GameObject explosionCreator, Vector2 explosionPosition, float explosionRadius, float maxForce, float maxDamage) where T : GameObject {
			GameObject obj;
			Vector2 D;
			float distSquared;
			float explosionRadiusSquared = explosionRadius * explosionRadius;

			for (int i = 0; i < objectList.Count; i++) {
				obj = objectList[i];

				if (obj == explosionCreator)
					continue;

				Vector2.Subtract(ref obj.position, ref explosionPosition, out D);
				distSquared = (D.X * D.X + D.Y * D.Y);
				if (distSquared < explosionRadiusSquared) {
					// Example: an object at half the radius has distSquared / radiusSquared =
					// 0.25, giving an input of 0.75 and a factor of about 0.871. So it receives
					// 87% of maxForce and maxDamage.
					float factor = ExplosionTail(1f - (distSquared / explosionRadiusSquared));
					Funk.SafeNormalize(ref D);
					obj.velocity += D * maxForce * factor;

					obj.Damage(explosionCreator, maxDamage * factor, (float)Math.Atan2(D.Y, D.X));
				}
			}
		}

		/// <summary>
		/// Quadratic falloff curve: about 0.0078 at the edge (input 0), 0.67 at input 0.5 and 0.986
		/// at the centre (input 1).
		/// </summary>
		private float ExplosionTail(float force) {
			return (float)-0.693 * force * force + (float)1.6708 * force + (float)0.007804;
		}

		/// <summary>
		/// Reports the collision to the missions. When the player's body, or an orbiting star whose
		/// parent is the player's body, takes part, it starts a controller rumble scaled by
		/// CollisionFactor. It then picks a sound cue for the pair of body types.
		/// </summary>
		public void CollisionEvent(Body b1, Body b2, float force) {
			this.God.Missions.BodyCollisionEvent(b1, b2);

			// Ordering the two types by enum value makes the later checks symmetric:
			// asteroid-planet and planet-asteroid choose the same branch.
			BodyType first = (int)b1.bodyType < (int)b2.bodyType ? b1.bodyType : b2.bodyType;
			BodyType second = (int)b1.bodyType < (int)b2.bodyType ? b2.bodyType : b1.bodyType;
			#region play collision sounds
			if (Player.isControl(b1) || Player.isControl(b2) || (b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent) || (b2.bodyType == BodyType.Star && b2.ownOrbit != null && Player.isControl(b2.ownOrbit.parent)))) {
				float factor = CollisionFactor(first, second, force);

				#region Rumble Player 1
				// Rumble goes to the controller of the player currently in control.
				int playerIndex = (int)epsilon.ControllingPlayer.Value;

				BodyType otherBodyType;
				BodyType playerBodyType;
				if (Player.isControl(b1) || (b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent))) {
					otherBodyType = b2.bodyType;
					playerBodyType = b1.bodyType;
				}
				else {
					otherBodyType = b1.bodyType;
					playerBodyType = b2.bodyType;
				}

				// Rumble length and motor strengths depend on the player's body type and the other
				// body's type. Pairs not listed, such as a black hole, get no rumble.
				switch (playerBodyType) {
					case BodyType.Asteroid:
						if (otherBodyType == BodyType.Asteroid)
							Rumbler.Player[playerIndex].StartTimedRumble(.3f, factor * .2f, factor * .4f);
						else
							Rumbler.Player[playerIndex].StartTimedRumble(.5f, factor * .6f, factor * 1f);
						break;
					case BodyType.Planet:
						switch (otherBodyType) {
							case BodyType.Asteroid:
								Rumbler.Player[playerIndex].StartTimedRumble(.3f, factor * .4f, factor * .4f);
								break;
							case BodyType.Planet:
								Rumbler.Player[playerIndex].StartTimedRumble(.6f, factor * .8f, factor * .8f);
								break;
							case BodyType.Star:
							case BodyType.MultiStar:
								Rumbler.Player[playerIndex].StartTimedRumble(.6f, factor * .8f, factor * .8f);
								break;
						}
						break;
					case BodyType.MultiStar:
					case BodyType.Star:
						switch (otherBodyType) {
							case BodyType.Asteroid:
								Rumbler.Player[playerIndex].StartTimedRumble(.3f, factor * .3f, factor * .3f);
								break;
							case BodyType.Planet:
								Rumbler.Player[playerIndex].StartTimedRumble(.6f, factor * .5f, factor * .5f);
								break;
							case BodyType.Star:
							case BodyType.MultiStar:
								Rumbler.Player[playerIndex].StartTimedRumble(.8f, factor * 1f, factor * 1f);
								break;
						}
						break;
				}
				#endregion
			}

			// Only same-type asteroid, planet or star pairs and mixed pairs that do not include an
			// asteroid reach the playing code below with a cue name.
			string cueLocation = null;
			if (first == second) {
				switch (first) {
					case BodyType.Asteroid:
						cueLocation = "collision_asteroid_asteroid";
						break;
					case BodyType.Planet:
						cueLocation = "collision_planet_planet";
						break;
					case BodyType.Star:
						cueLocation = "collision_star_star";
						break;
				}
			}
			else if (first == BodyType.Asteroid) {
				if (second == BodyType.Planet)
					cueLocation = "collision_planet_asteroid";
				else
					cueLocation = "collision_star_asteroid";
				return;
			}
			else {
				cueLocation = "collision_star_planet";
			}

			// Plays the cue at b1's emitter with the force factor as an RPC variable; an
			// InstancePlayLimitException from XNA, raised when too many instances of a cue are
			// playing, is swallowed so the collision goes silent instead of failing.
			try {
				if (AudioXACT.SoundEffectEnabled) {
					CueWrapper snd = AudioXACT.GetCueWrapper(cueLocation);
					snd.SetLocalVariableRPC("CollisionForceFactor", CollisionFactor(first, second, force));
					snd.Play(false, true, AudioXACT.Listener, b1.emitter);
				}
			}
			catch (Microsoft.Xna.Framework.Audio.InstancePlayLimitException) { }
			#endregion
		}

		/// <summary>
		/// Maps a collision impulse to a 0.1–1 intensity per type pair, used for rumble strength
		/// and the sound's RPC variable. Example: asteroids colliding with force 250 give 250 / 500
		/// = 0.5, and a force of 20 clamps up to 0.1.
		/// </summary>
		public float CollisionFactor(BodyType type1, BodyType type2, float force) {
			//Vector3, max velocity component is 40/sec, max velocity is 80.
			//Vector2, max velocity component is 30/sec, max velocity is 42.42

			if (type1 == type2) {
				switch (type1) {
					case BodyType.Asteroid:
						return MathHelper.Clamp(force / 500f, 0.1f, 1f);
					case BodyType.Planet:
						return MathHelper.Clamp(force / 20000f + 0.1f, 0.1f, 1f);//30207962 and 33263452 (384-31)
					case BodyType.Star:
						return MathHelper.Clamp(force / 1000000f + 0.2f, 0.1f, 1f);//31438113023 (11147-7235)
				}
				// Same-type pairs other than asteroid, planet or star, such as two multi-stars,
				// end here with an exception.
				throw new Exception("wheret CollisionFactor");
			}

			// Type order is normalised the same way as in CollisionEvent, so the mixed cases below
			// are symmetric.
			BodyType first = (int)type1 < (int)type2 ? type1 : type2;
			BodyType second = (int)type1 < (int)type2 ? type2 : type1;

			if (first == BodyType.Asteroid) {
				if (second == BodyType.Planet) {
					return MathHelper.Clamp(force / 1000f, 0.1f, 1f);//3016491 and 3468096 (1737-1852)
				}
				else {
					return MathHelper.Clamp(force / 1000f, 0.1f, 1f);//2020920 and 3140224 (1421-1772)
				}
			}
			else {
				return MathHelper.Clamp(force / 50000f + 0.2f, 0.1f, 1f);//42700135 and 122967967 (6533-11089)
			}
		}

		//old
		public void DespawnAllAroundPoint(Vector2 point, float buffer) {
			// Queues for removal each body or ship that is off screen, with a margin based on its
			// radius or system radius, and within buffer of point. Multi-stars with no moon orbits
			// left are queued even when on screen and far away.
			for (int i = allAsteroids.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allAsteroids[i].position, allAsteroids[i].radius * 2))
					continue;

				if (Vector2.DistanceSquared(allAsteroids[i].position, point) < buffer * buffer) {
					RemoveObject(allAsteroids[i]);
				}
			}
			for (int i = allPlanets.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allPlanets[i].position, allPlanets[i].systemRadius * 1.2f))
					continue;
				if (Vector2.DistanceSquared(allPlanets[i].position, point) < buffer * buffer) {
					RemoveObject(allPlanets[i]);
				}
			}
			for (int i = allStars.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allStars[i].position, allStars[i].systemRadius * 1.2f))
					continue;
				if (Vector2.DistanceSquared(allStars[i].position, point) < buffer * buffer) {
					RemoveObject(allStars[i]);
				}
			}

			for (int i = multiStars.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) && multiStars.objects[i].moonOrbits.Count != 0)
					continue;
				if (Vector2.DistanceSquared(multiStars.objects[i].position, point) < buffer * buffer || multiStars.objects[i].moonOrbits.Count == 0) {
					RemoveObject(multiStars.objects[i]);
				}
			}

			for (int i = blackHoles.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(blackHoles.objects[i].position, blackHoles.objects[i].radius * 3))
					continue;
				if (Vector2.DistanceSquared(blackHoles.objects[i].position, point) < buffer * buffer) {
					RemoveObject(blackHoles.objects[i]);
				}
			}

			for (int i = allShips.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allShips[i].position, allShips[i].radius * 2))
					continue;
				if (Vector2.DistanceSquared(allShips[i].position, point) < buffer * buffer) {
					RemoveObject(allShips[i]);
				}
			}
		}

		//new
		#region Despawn the Unseen
		public void DespawnAllOffscreen(float buffer) {
			// Queues for removal everything outside the camera view grown by buffer, except the
			// player's body and anything in an orbit tree topped by it. Ships are removed only
			// when they are nomads.
			for (int i = allAsteroids.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allAsteroids[i].position, buffer))
					continue;
				if (DespawnProtected(allAsteroids[i]))
					continue;

				RemoveObject(allAsteroids[i]);
			}
			for (int i = allPlanets.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allPlanets[i].position, buffer))
					continue;
				if (DespawnProtected(allPlanets[i]))
					continue;
				RemoveObject(allPlanets[i]);
			}
			for (int i = allStars.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allStars[i].position, buffer))
					continue;
				if (DespawnProtected(allStars[i]))
					continue;
				RemoveObject(allStars[i]);
			}

			for (int i = multiStars.objects.Count - 1; i >= 0; i--) {
				// && binds tighter than ||. A multi-star is kept when the player controls it, or
				// when it is on screen and still has moons. Every other multi-star is removed,
				// with no buffer test.
				if (Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) && multiStars.objects[i].moonOrbits.Count != 0 || Player.isControl(multiStars.objects[i]))
					continue;
				RemoveObject(multiStars.objects[i]);
			}

			for (int i = blackHoles.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(blackHoles.objects[i].position, buffer))
					continue;
				if (DespawnProtected(blackHoles.objects[i]))
					continue;
				RemoveObject(blackHoles.objects[i]);
			}

			for (int i = allShips.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allShips[i].position, buffer))
					continue;
				if (allShips[i].isNomad == false)
					continue;

				RemoveObject(allShips[i]);
			}
		}

		/// <summary>
		/// Protects the player's own body and any body whose orbit chain leads up to the player's
		/// body; with no controlled body nothing is protected.
		/// </summary>
		private bool DespawnProtected(Body body) {
			if (Player.Control == null)
				return false;

			return Player.isControl(body) || (body.ownOrbit != null && Orbits.TopOfOrbitTree(body.ownOrbit) == Player.Control);
		}
		#endregion

		/// <summary>
		/// The three background fade helpers forward the same value to both background layers, the
		/// quadrants and the nebula, so they fade together.
		/// </summary>
		public void SetBackgroundFadeOut(float fadeOutTime) {
			Quadrants.SetFadeOut(fadeOutTime);
			NebulaBase.SetFadeOut(fadeOutTime);
		}
		public void SetBackgroundFadeIn(float fadeInTime) {
			Quadrants.SetFadeIn(fadeInTime);
			NebulaBase.SetFadeIn(fadeInTime);
		}
		public void SetBackgroundAbsoluteFade(float fade) {
			Quadrants.SetAbsoluteFade(fade);
			NebulaBase.SetAbsoluteFade(fade);
		}
		#endregion

		#region Draw
		/// <summary>
		/// All layers registered in the constructor are drawn by the GraphicsManager, which gets
		/// both the full and the half camera matrix, presumably for different camera modes.
		/// </summary>
		public virtual void Draw(SpriteBatch spriteBatch) {
			Graphics.Draw(spriteBatch, Camera.GetCameraMatrix(), Camera.GetHalfCameraMatrix());
		}
		#endregion

		/// <summary>
		/// Debug helper that builds a three-point curve and draws it as pink line segments every 25
		/// units from 0 to 3000, with x scaled by 0.8 and y by −15.
		/// </summary>
		private void TestCurve() {

			RPCCurve curve = new RPCCurve();
			curve.AddPoint(0, 0, CurveVariants.InstantIn);
			curve.AddPoint(1250, -40, CurveVariants.InstantOut);
			curve.AddPoint(2750, -70, CurveVariants.InstantIn);



			for (int i = 0; i < 3000; i += 25) {
				Vector2 a = new Vector2((i) * 0.8f, curve.GetY((i)) * -15);
				Vector2 b = new Vector2((i + 25) * 0.8f, curve.GetY((i + 25)) * -15);

				DebugShapeRenderer.AddLine(a, b, Color.Pink);
			}
		}
	}
}
