/*
 * Runs one game world: the constructor builds the managers, fills object pools, creates missions
 * and registers every drawable with the depth manager. Update is called once per frame. It updates
 * bodies and ships, then does staggered ship-to-body searches, alternates body physics with ship
 * targeting, and then updates God, particles, player, camera and interfaces. Objects are removed
 * through RemoveObject, which deactivates them at once and queues them on objectsToRemove. The
 * queue is flushed at the start of Update and again after God.Update. Gravity and collision
 * factors are computed at the end of Update and are used by the next frame's physics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;

namespace Solar2 {
	/// <summary>
	/// The pools and lists used here without being declared (asteroids, planets, allShips,
	/// allStars, activeLife, nomadShips, Orbits, SavedBodies and others) are not declared in this
	/// class, so they come through the CoreWorld base.
	/// </summary>
	public class World : CoreWorld {
		/// <summary>
		/// CreateStartingObjects scatters its asteroids around this point.
		/// </summary>
		public static Vector2 Start_Position = new Vector2(273, 369);
		/// <summary>
		/// These static toggles are not read anywhere in this class; they are shared settings for
		/// whatever world is running.
		/// </summary>
		public static bool UseTrollFace = false;
		public static bool ShowFullOrbits = false;
		public static StarColorMode StarColorMode = StarColorMode.Normal;

		public static SpawnMode SpawnMode = SpawnMode.Off;
		public static bool ShowSpawnMenu = false;
		public static bool FireOnAction = false;

		public static bool ShowMotionPaths = false;

		public Epsilon epsilon;
		public GraphicsDepthManager Graphics;
		public AudioManager Audio;
		public Moosic Music;

		public God God;

		public SweepAndPrune AsteroidCollider;

		public Quadrants Quadrants;
		public Quadrants Quadrants2;
		public NebulaBase NebulaBase;

		public WorldCamera Camera = new WorldCamera();
		public StatsAndObjectiveManager WorldObjectives;

		public ParticleFactory Particles;

		public BcakgroundMissionText BackgroundMissionText;
		public LeftInterface LeftInterface;
		public RightInterface RightInterface;
		public TabletInterface TabletInterface;
		public IndicatorManager Indicators;
		public BoundingAreaManager BoundingAreas;
		public ChaosManager Chaos;

		public Random random = new Random();

		/// <summary>
		/// ResolveShipSearchNearbyBodies refreshes at most this many ships per trigger frame,
		/// unless ForceShipBodyCollisionMax is set.
		/// </summary>
		private const int nearbyBodyPerFrame = 10;
		private const int nomadToLifeFrame = 1;
		/// <summary>
		/// The life-to-life scan in ResolveShipRanges breaks once count exceeds this, so at most 4
		/// qualifying life pairs are handled per call.
		/// </summary>
		private const int lifeToLifeFrame = 3;

		public Player Player;

		/// <summary>
		/// A round-robin cursor into allShips for the batched nearby-body refresh; it wraps to 0
		/// after the last batch.
		/// </summary>
		private int nearbyBodyCurrent = 0;
		/// <summary>
		/// A cursor over activeLife in ResolveShipRanges; it is reset to 0 at the start and end of
		/// each call.
		/// </summary>
		private int nomadToLifeCurrent = 0;

		/// <summary>
		/// lifeToLife_i and lifeToLife_j are the pair (i, j) with j &gt; i at which the next
		/// life-to-life scan resumes. They are reset to (0, 1) when a full pass ends without
		/// breaking.
		/// </summary>
		private int lifeToLife_i = 0;
		private int lifeToLife_j = 1;

		// logic for checking collisions between bodies //////////////
		// ex. sun-planet, planet-planet, etc //////////////
		private bool flipper = false;
		/// <summary>
		/// Forces singleBodyPair, so body collisions and gravity run every frame instead of every
		/// other frame.
		/// </summary>
		public bool ForceRun60Physics = false;
		/// <summary>
		/// When set, every ship refreshes and checks its nearby bodies on every trigger frame,
		/// instead of in batches or alternating halves.
		/// </summary>
		public bool ForceShipBodyCollisionMax = false;
		/// <summary>
		/// Alternates between 0 and 1, so even-indexed ships are checked on one trigger frame and
		/// odd-indexed ships on the next.
		/// </summary>
		private int nearbyBodyUpdateCount = 0;
		/// <summary>
		/// Recomputed at the end of each Update as Adjust_Grav_Factor × elapsed × 60. At 60 fps
		/// (elapsed 1/60) it equals the stat; at 30 fps it is doubled. It is halved when physics
		/// runs every frame.
		/// </summary>
		private float localGravFactor = 1;
		/// <summary>
		/// Scales both forces returned by ResolveMomentumCollision; it is copied from GameStats
		/// each frame.
		/// </summary>
		private float localCollisionDamageFactor = 1;

		/// <summary>
		/// Paces the ship nearby-body work to roughly 60 Hz; its result is stored in
		/// frameRate60Trigger.
		/// </summary>
		private Timer frameRateTimer = new Timer(1f / 60f);
		/// <summary>
		/// True on frames where ship search and check work runs. Update also forces it true
		/// whenever the frame is slower than 1/70 s.
		/// </summary>
		public bool frameRate60Trigger = false;

		/// <summary>
		/// Construction order matters. Sheets go in before any pooled object is built. Managers
		/// exist before God. Missions are created before the mission lookups that feed AddDepth.
		/// SortDepths runs only after every depth is added.
		/// </summary>
		public World(Epsilon epsilon, SpriteSheet[] sheets) {
			/// CONTENT ///
			this.epsilon = epsilon;

			////GRAPHICS & AUDIO
			this.Graphics = new GraphicsDepthManager();
			Graphics.AddSheets(sheets);
			// Audio is shared with epsilon.Main rather than owned by this world.
			this.Audio = epsilon.Main.GlobalAudio;

			this.Music = new Moosic(Audio, epsilon.Main);

			//////// create factories /////////
			Player = new Player(this);

			BackgroundMissionText = new BcakgroundMissionText(this);

			// The broad-phase collider for asteroids; the pairs it reports are resolved near the
			// end of ResolveBodyCollisionsAndGravity.
			AsteroidCollider = new SweepAndPrune(20);

			//////// create managers /////////
			SavedBodies = new SavedBodyManager(this);

			Quadrants = new Quadrants(this, 0f, 1);
			NebulaBase = new NebulaBase(this);
			Orbits = new OrbitManager(this);
			Indicators = new IndicatorManager(this);
			RightInterface = new RightInterface(this);

			WorldObjectives = new StatsAndObjectiveManager(this);

			Chaos = new ChaosManager(this, epsilon.Main.FontsContent["venus_12"]);
			Particles = new ParticleFactory(this);
			BoundingAreas = new BoundingAreaManager(this);
			LeftInterface = new LeftInterface(this);
			TabletInterface = new TabletInterface(this);

			this.Graphics.DefaultSamplerState.Filter = TextureFilter.Anisotropic;

			/// CREATE GOD ///
			this.God = new God(this);
			// The mission API must exist before CreateMissions, and the missions must exist before
			// GetMission is used below; the explicit casts there throw if an id maps to another
			// mission type.
			this.God.CreateMissionAPI();
			this.God.Missions.CreateMissions();

			/// OBJECT POOLING ///
			/*/ Prime the object pool with the approprite number of each type /*/

			Asteroid[] asteroidPoolArray = new Asteroid[40];
			// Each pooled object is built with this world, the depth manager (bodies only) and its
			// owning pool. The array sizes set how many instances are created up front.
			for (int i = 0; i < asteroidPoolArray.Length; i++) asteroidPoolArray[i] = new Asteroid(this, Graphics, asteroids);
			asteroids.FillPool(asteroidPoolArray);

			Planet[] planetPoolArray = new Planet[20];
			for (int i = 0; i < planetPoolArray.Length; i++) planetPoolArray[i] = new Planet(this, Graphics, planets);
			planets.FillPool(planetPoolArray);

			Star[] starPoolArray = new Star[20];
			for (int i = 0; i < starPoolArray.Length; i++) starPoolArray[i] = new Star(this, Graphics, stars);
			stars.FillPool(starPoolArray);

			MultiStar[] multiStarPoolArray = new MultiStar[10];
			for (int i = 0; i < multiStarPoolArray.Length; i++) multiStarPoolArray[i] = new MultiStar(this, Graphics, multiStars);
			multiStars.FillPool(multiStarPoolArray);

			BlackHole[] blackHolePoolArray = new BlackHole[10];
			for (int i = 0; i < blackHolePoolArray.Length; i++) blackHolePoolArray[i] = new BlackHole(this, Graphics, blackHoles);
			blackHoles.FillPool(blackHolePoolArray);

			// Ship types take no graphics manager, unlike the body types above.
			Striker[] strikerPoolArray = new Striker[30];
			for (int i = 0; i < strikerPoolArray.Length; i++) strikerPoolArray[i] = new Striker(this, strikers);
			strikers.FillPool(strikerPoolArray);

			Capital[] capitalPoolArray = new Capital[20];
			for (int i = 0; i < capitalPoolArray.Length; i++) capitalPoolArray[i] = new Capital(this, capitals);
			capitals.FillPool(capitalPoolArray);

			Aura[] auraPoolArray = new Aura[10];
			for (int i = 0; i < auraPoolArray.Length; i++) auraPoolArray[i] = new Aura(this, auras);
			auras.FillPool(auraPoolArray);

			Heavy[] heavyPoolArray = new Heavy[20];
			for (int i = 0; i < heavyPoolArray.Length; i++) heavyPoolArray[i] = new Heavy(this, heavys);
			heavys.FillPool(heavyPoolArray);

			Missile[] missilePoolArray = new Missile[20];
			for (int i = 0; i < missilePoolArray.Length; i++) missilePoolArray[i] = new Missile(this, missiles);
			missiles.FillPool(missilePoolArray);

			Turret[] turretPoolArray = new Turret[30];
			for (int i = 0; i < turretPoolArray.Length; i++) turretPoolArray[i] = new Turret(this, turrets);
			turrets.FillPool(turretPoolArray);

			/*/ ADD DEPTHS /*/

			Graphics.AddDepth(God.FinalCutscene);

			// The string argument puts each entry in a named group ("menus", "gameplay" or
			// "backgrounds"), and DrawMethod/CameraMethod select how it is drawn. Entries without
			// them use AddDepth's defaults.
			Graphics.AddDepth(God.Missions, "menus", DrawMethod.NoSpriteBatch);
			Graphics.AddDepth(LeftInterface, "menus", DrawMethod.NoSpriteBatch);
			Graphics.AddDepth(RightInterface, "menus", DrawMethod.NoSpriteBatch);
			Graphics.AddDepth(TabletInterface, "gameplay", DrawMethod.NoSpriteBatch);

			Graphics.AddDepth(Indicators, "menus", DrawMethod.NoSpriteBatch);

			Graphics.AddDepth((PlanetDodger)God.Missions.GetMission("m_planetDodger"), "gameplay", DrawMethod.Normal, CameraMethod.Gameplay);
			Graphics.AddDepth((ConcertChallenge)God.Missions.GetMission("c_concertEncore"), "gameplay", DrawMethod.Normal, CameraMethod.Gameplay);
			Graphics.AddDepth((GeometryChallenge)God.Missions.GetMission("c_geometry"), "gameplay", DrawMethod.Normal, CameraMethod.Gameplay);

			Graphics.AddDepth(stars, "gameplay", DrawMethod.Normal);
			Graphics.AddDepth(Particles.StarAbsorbParticles, "gameplay", DrawMethod.Normal, CameraMethod.Gameplay);
			Graphics.AddDepth(Particles.CutsceneParticles, "gameplay", DrawMethod.Sprite, CameraMethod.Gameplay);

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

			Graphics.AddDepth(Particles.BodyExtraParticles, "gameplay", DrawMethod.Normal);
			Graphics.AddDepth(BoundingAreas, "gameplay", DrawMethod.Sprite);

			Graphics.AddDepth((FinalBoss)God.Missions.GetMission("m_finalBoss"), "gameplay", DrawMethod.Sprite, CameraMethod.Gameplay);

			// This helper is held only by the depth manager; no field of World keeps it.
			Graphics.AddDepth(new FullOrbitHelper(this), "gameplay", DrawMethod.Sprite, CameraMethod.Gameplay);
			Graphics.AddDepth(Orbits, "gameplay", DrawMethod.Sprite, CameraMethod.Gameplay);

			Graphics.AddDepth(Quadrants, "backgrounds", DrawMethod.Normal);
			Graphics.AddDepth(NebulaBase);

			// Must follow every AddDepth call so that all registered depths take part in the sort.
			Graphics.SortDepths();

			// Runs last, after missions and depths are set up.
			God.EndGameScenes.SetScripts();
		}

		/// <summary>
		/// Runs only when the player controls an asteroid or a planet. It spawns 20 normal
		/// asteroids from the pool, each offset from Start_Position by Funk.RandVector(400, 1400)
		/// and given a velocity from Funk.RandVector(0, 15).
		/// </summary>
		public void CreateStartingObjects() {
			if (Player.isType(BodyType.Asteroid) || Player.isType(BodyType.Planet)) {
				for (int i = 0; i < 20; i++) {
					Vector2 vui = World.Start_Position + Funk.RandVector(400, 1400);
					Asteroid a = Asteroid.NewAsteroid(this.asteroids, vui, AsteroidType.Normal);

					a.velocity = Funk.RandVector(0, 15);
				}
			}
		}

		/// <summary>
		/// A queue of objects already deactivated by RemoveObject and waiting for Remove. The 100
		/// is only the initial capacity; the stack grows past it.
		/// </summary>
		public Stack<GameObject> objectsToRemove = new Stack<GameObject>(100);

		public void Update(float elapsed) {
			// The 1/70 s override means that any frame below 70 fps does the ship work every
			// frame. For example, elapsed 0.02 s (50 fps) is greater than 0.0143, so the trigger
			// becomes true.
			frameRate60Trigger = frameRateTimer.Update(elapsed);

			// if frame rate drops below 70
			if (elapsed > 1f / 70f) frameRate60Trigger = true;

			// Flushes removals queued since the last frame before anything updates, so objects
			// removed last frame are not updated again.
			ClearObjectRemovalList();

			// Count is re-read each iteration, so an object added to a list during these updates
			// is also updated in the same frame.
			for (int i = 0; i < planets.objects.Count; i++) planets.objects[i].Update(elapsed);

			for (int i = 0; i < asteroids.objects.Count; i++) asteroids.objects[i].Update(elapsed);

			for (int i = 0; i < multiStars.objects.Count; i++) multiStars.objects[i].Update(elapsed);

			for (int i = 0; i < stars.objects.Count; i++) stars.objects[i].Update(elapsed);

			for (int i = 0; i < blackHoles.objects.Count; i++) blackHoles.objects[i].Update(elapsed);

			for (int i = 0; i < allShips.Count; i++) {
				allShips[i].Update(elapsed);
			}

			// On trigger frames, ship search runs first and then ships check their refreshed
			// nearby bodies. The check covers either every ship or one half of the ships, chosen
			// by index parity.
			if (frameRate60Trigger) {
				ResolveShipSearchNearbyBodies();
				// check ship-body collisions once every 2 times

				if (ForceShipBodyCollisionMax) {
					ResolveShipCheckNearbyBodies(0, 1);
				} else {
					ResolveShipCheckNearbyBodies(nearbyBodyUpdateCount, 2);
					nearbyBodyUpdateCount++;
					if (nearbyBodyUpdateCount >= 2) {
						nearbyBodyUpdateCount = 0;
					}
				}
			}


			// When true, body physics runs on both flipper phases, which makes it every frame;
			// localGravFactor is then halved below.
			bool singleBodyPair =
				ForceRun60Physics || Player.isType(BodyType.Asteroid) ||
				Player.isType(BodyType.BlackHole);

			// With flipper alternating, a frame does either body physics or ship ranges. Ship
			// targeting therefore runs every second frame.
			if (flipper) {
				ResolveBodyCollisionsAndGravity();
			} else {
				/// checks ship against nearby bodies to see if body-body collision are needed or not ///
				/// if ship isn't in range of a body pair, skip calculations for the body pair (major performance saver)
				ResolveShipRanges();
				if (singleBodyPair) ResolveBodyCollisionsAndGravity();
			}
			flipper = !flipper;

			// God may queue removals, and they are flushed straight away so that particles, the
			// player and the interfaces below don't see removed objects.
			God.Update(elapsed);
			ClearObjectRemovalList();
			Particles.Update(elapsed);
			Player.Update(elapsed, Camera);
			Camera.Update(elapsed);
			Quadrants.Update(elapsed);
			NebulaBase.Update(elapsed);
			BackgroundMissionText.Update(elapsed);
			Music.Update(elapsed);
			// Runs after Camera.Update, so the particles and audio get this frame's matrices.
			UpdateCamera();
			WorldObjectives.Update(elapsed);
			LeftInterface.Update(elapsed);
			Indicators.Update(elapsed);
			RightInterface.Update(elapsed);
			BoundingAreas.Update(elapsed);
			TabletInterface.Update(elapsed);

			Rumbler.Update(elapsed);

			// Computed after physics, so the next physics run uses this frame's elapsed. The
			// halving keeps totals equal: in alternating mode one run with factor F happens per
			// two frames, and with singleBodyPair two runs with F/2 happen per two frames.
			localGravFactor = GameStats.Adjust_Grav_Factor.Value;
			localGravFactor *= elapsed * 60f;

			localCollisionDamageFactor = GameStats.Adjust_CollisionDamage_Factor.Value;

			if (singleBodyPair) {
				localGravFactor *= 0.5f;
			}
		}

		/// <summary>
		/// Pushes the camera's projection and view matrices to the particles and hands the camera
		/// to audio for positional sound.
		/// </summary>
		public void UpdateCamera() {
			Particles.UpdateCamera(Camera.GetProjectionMatrix(), Camera.GetCameraMatrix());

			Audio.UpdateCamera(Camera);
		}

		public void UpdateAllCompositions() {
		}

		/// <summary>
		/// Deactivation is immediate, but Remove is deferred to ClearObjectRemovalList. The
		/// Contains check makes a duplicate request do nothing, so neither Deactivate nor Remove
		/// runs twice for the same object. The check is a linear search of the stack.
		/// </summary>
		public void RemoveObject(GameObject obj) {
			if (!objectsToRemove.Contains(obj)) {
				obj.Deactivate();
				objectsToRemove.Push(obj);
			}
		}

		/// <summary>
		/// Pops in LIFO order, so objects are removed in the reverse of the order they were queued.
		/// Count is re-read each pass, so anything queued by a Remove call is also flushed here.
		/// </summary>
		public void ClearObjectRemovalList() {
			while (objectsToRemove.Count > 0) {
				GameObject obj = objectsToRemove.Pop();
				obj.Remove();
			}
		}

		/// <summary>
		/// Runs body passes by category: star-star, planet-planet, star-planet, multistar-planet,
		/// planet-asteroid, star-asteroid, the asteroid broad-phase pairs, then black holes. A pair
		/// that overlaps gets a momentum collision, a CollisionEvent and a Collision call on both
		/// bodies. Otherwise, within gravityRadius, it gets gravity and, for some categories, an
		/// orbit capture attempt.
		/// </summary>
		public void ResolveBodyCollisionsAndGravity() {
			// All tests compare squared distances, which avoids a square root. The gravity cut-off
			// is 3000² = 9,000,000.
			const float gravityRadius = 3000f;
			const float gravityRadiusSquared = gravityRadius * gravityRadius;

			// STAR-STAR ////
			for (int i = 0; i < allStars.Count; i++) {
				Body b1 = allStars[i];
				if (!b1.isActive) continue;

				// Starting j at i + 1 visits each unordered star pair once.
				for (int j = i + 1; j < allStars.Count; j++) {
					Body b2 = allStars[j];
					if (!b2.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);


					// Overlap test on squared distance. For example, radii 50 and 30 give a
					// threshold of 80² = 6400, and centres 70 apart give 4900, so the pair
					// collides.
					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						Vector2.Subtract(ref b1.position, ref b2.position, out d);

						float force1, force2;
						ResolveMomentumCollision(b1, b2, d, distSquared, out force1, out force2);

						// Active flags are captured before the Collision calls, so that a body
						// destroyed by this collision can be told apart from one that was already
						// inactive.
						bool b1WasActive = b1.isActive;
						bool b2WasActive = b2.isActive;
						CollisionEvent(b1, b2, force1);
						// The forces cross over: each body receives the force worked out from the
						// other body's velocity change, as returned by ResolveMomentumCollision.
						b1.Collision(b2, force2);
						b2.Collision(b1, force1);

						// The player is credited when the survivor is the player's body or a star
						// whose orbit parent is the player's body.
						if (b1WasActive && !b1.isActive && (b2 == Player.Control || b2.ownOrbit != null && b2.ownOrbit.parent == Player.Control))
							WorldObjectives.StarDestroyedByPlayerCollision(b1 as Star);

						if (b2WasActive && !b2.isActive && (b1 == Player.Control || b1.ownOrbit != null && b1.ownOrbit.parent == Player.Control))
							WorldObjectives.StarDestroyedByPlayerCollision(b2 as Star);

					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b1.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);

						// Stars that share one orbit parent skip mutual gravity.
						if (b1.ownOrbit != null && b2.ownOrbit != null && b1.ownOrbit.parent == b2.ownOrbit.parent) {
							// stars in same orbit, skip!
						} else {
							ResolveStarGravity(b1 as Star, b2 as Star, d, distSquared);
						}

					}
				}

			}

			// PLANET-PLANET ////
			for (int i = 0; i < allPlanets.Count; i++) {
				Body p1 = allPlanets[i];
				if (!p1.isActive) continue;

				for (int j = i + 1; j < allPlanets.Count; j++) {
					Body p2 = allPlanets[j];
					if (!p2.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref p1.position, ref p2.position, out distSquared);

					// PLANET COLLISION //////////////////////////////////////////////////
					// Player destory checks
					if (distSquared < (p1.radius + p2.radius) * (p1.radius + p2.radius)) {

						Vector2.Subtract(ref p1.position, ref p2.position, out d);

						float force1, force2;
						ResolveMomentumCollision(p1, p2, d, distSquared, out force1, out force2);

						bool p1WasActive = p1.isActive;
						bool p2WasActive = p2.isActive;
						CollisionEvent(p1, p2, force1);
						p1.Collision(p2, force2);
						p2.Collision(p1, force1);

						if (p1WasActive && !p1.isActive && p2 == Player.Control)
							WorldObjectives.PlanetDestroyedByPlayerCollision(p1 as Planet);

						if (p2WasActive && !p2.isActive && p1 == Player.Control)
							WorldObjectives.PlanetDestroyedByPlayerCollision(p2 as Planet);
					} else if (distSquared < gravityRadiusSquared) {
						// GRAVITY //////////////////////////////////////////////////
						Vector2.Subtract(ref p1.position, ref p2.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveGravity(p1, p2, d, distSquared);

					}
				}
			}

			// STAR-PLANET ////
			for (int i = 0; i < allStars.Count; i++) {
				Body s1 = allStars[i];
				if (!s1.isActive) continue;

				// Stars and planets are separate lists, so j starts at 0 and covers the full cross
				// product.
				for (int j = 0; j < allPlanets.Count; j++) {
					Body p1 = allPlanets[j];
					if (!p1.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref p1.position, ref s1.position, out distSquared);

					// PLANET COLLISION //////////////////////////////////////////////////
					// Player destory checks
					if (distSquared < (p1.radius + s1.radius) * (p1.radius + s1.radius)) {

						Vector2.Subtract(ref p1.position, ref s1.position, out d);

						float force1, force2;
						ResolveMomentumCollision(p1, s1, d, distSquared, out force1, out force2);

						bool p1WasActive = p1.isActive;
						bool s1WasActive = s1.isActive;
						CollisionEvent(p1, s1, force1);
						p1.Collision(s1, force2);
						s1.Collision(p1, force1);

						if (p1WasActive && !p1.isActive && (s1 == Player.Control || s1.ownOrbit != null && s1.ownOrbit.parent == Player.Control))
							WorldObjectives.PlanetDestroyedByPlayerCollision(p1 as Planet);

						if (s1WasActive && !s1.isActive && p1 == Player.Control)
							WorldObjectives.StarDestroyedByPlayerCollision(s1 as Star);

					} else if (distSquared < gravityRadiusSquared) {
						// GRAVITY //////////////////////////////////////////////////
						// ONLY IF PLANET-STAR //////////////////////////////////////
						// CHECK FOR ORBIT //////////////////////////////////////////////////
						if (Orbits.CheckForOrbit(s1, p1, distSquared)) {
							Orbits.TryToMoveIntoOrbit(s1, p1);
						}
						// GRAVITY
						// if planet is under control of the star as an orbit, skip gravity

						if (p1.ownOrbit != null && p1.ownOrbit.parent == s1)
							continue;

						// if the star is under control of planet as orbit, skip
						if (s1.ownOrbit != null && p1.ownOrbit != null && p1.ownOrbit.parent == s1.ownOrbit.parent)
							continue;

						// normalize direction
						Vector2.Subtract(ref s1.position, ref p1.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveStarGravity(s1, p1, d, distSquared);
					}
				}
			}

			//// MSTAR-PLANET ////
			for (int i = 0; i < multiStars.objects.Count; i++) {
				Body s1 = multiStars.objects[i];

				if (!s1.isActive) continue;
				for (int j = 0; j < allPlanets.Count; j++) {
					Body p1 = allPlanets[j];
					if (!p1.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref p1.position, ref s1.position, out distSquared);

					if (distSquared < gravityRadiusSquared) {
						if (Orbits.CheckForOrbit(s1, p1, distSquared)) {
							Orbits.TryToMoveIntoOrbit(s1, p1);
						}
					}
				}
			}
			//// PLANET-ASTEROID ////
			for (int i = 0; i < allPlanets.Count; i++) {
				Body p1 = allPlanets[i];
				if (!p1.isActive) continue;

				for (int j = 0; j < allAsteroids.Count; j++) {
					Body a1 = allAsteroids[j];
					if (!a1.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref a1.position, ref p1.position, out distSquared);

					if (distSquared < (p1.radius + a1.radius) * (p1.radius + a1.radius)) {
						// ASTEROID COLLISION //////////////////////////////////////////////////
						// Player destory checks
						Vector2.Subtract(ref p1.position, ref a1.position, out d);

						float force1, force2;

						ResolveMomentumCollision(p1, a1, d, distSquared, out force1, out force2);

						bool p1WasActive = p1.isActive;
						bool a1WasActive = a1.isActive;
						CollisionEvent(p1, a1, force1);
						p1.Collision(a1, force2);
						a1.Collision(p1, force1);

						if (p1WasActive && !p1.isActive && a1 == Player.Control)
							WorldObjectives.PlanetDestroyedByPlayerCollision(p1 as Planet);

						if (a1WasActive && !a1.isActive && p1 == Player.Control)
							WorldObjectives.AsteroidDestroyedByPlayerCollision(a1 as Asteroid);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						if (Orbits.CheckForOrbit(p1, a1, distSquared)) {
							Orbits.TryToMoveIntoOrbit(p1, a1);
						}

						Vector2.Subtract(ref p1.position, ref a1.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveGravity(p1, a1, d, distSquared);
					}
				}
			}

			/// STAR-ASTEROID ////
			for (int i = 0; i < allStars.Count; i++) {
				Body s1 = allStars[i];
				if (!s1.isActive) continue;

				for (int j = 0; j < allAsteroids.Count; j++) {
					Body a1 = allAsteroids[j];
					if (!a1.isActive) continue;

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref a1.position, ref s1.position, out distSquared);

					if (distSquared < (s1.radius + a1.radius) * (s1.radius + a1.radius)) {
						// ASTEROID COLLISION //////////////////////////////////////////////////
						// Player destory checks
						Vector2.Subtract(ref s1.position, ref a1.position, out d);

						float force1, force2;

						ResolveMomentumCollision(s1, a1, d, distSquared, out force1, out force2);

						bool s1WasActive = s1.isActive;
						bool a1WasActive = a1.isActive;
						CollisionEvent(s1, a1, force1);
						s1.Collision(a1, force2);
						a1.Collision(s1, force1);

						if (s1WasActive && !s1.isActive && Player.isControl(a1))
							WorldObjectives.StarDestroyedByPlayerCollision(s1 as Star);

						if (a1WasActive && !a1.isActive && (Player.isControl(s1) || s1.ownOrbit != null && Player.isControl(s1.ownOrbit.parent)))
							WorldObjectives.AsteroidDestroyedByPlayerCollision(a1 as Asteroid);

					} else if (distSquared < gravityRadiusSquared) {
						Vector2.Subtract(ref s1.position, ref a1.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveStarGravity(s1, a1, d, distSquared);
					}
				}
			}



			//// SnP TEST ////
			var l2 = AsteroidCollider.FindCollisions();
			for (int i = 0; i < l2.Count; i++) {
				Body b1 = (Body)(l2[i].e1.parent);
				Body b2 = (Body)(l2[i].e2.parent);

				Vector2 d;
				float distSquared;
				Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

				if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
					Vector2.Subtract(ref b1.position, ref b2.position, out d);

					float force1, force2;
					ResolveMomentumCollision(b1, b2, d, distSquared, out force1, out force2);

					CollisionEvent(b1, b2, force1);
					b1.Collision(b2, force2);
					b2.Collision(b1, force1);

				} else {
					// Check for gravity
					Vector2.Subtract(ref b1.position, ref b2.position, out d);
					Funk.SafeNormalize(ref d);

					ResolveGravity(b1, b2, d, distSquared);
				}
			}

			/// BH'S ////

			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allStars.Count; j++) {
					Body b1 = blackHoles.objects[i];
					Vector2 d;
					float distSquared;
					Body b2 = allStars[j];
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b2.position, ref b1.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveStarGravity(b2, b1, d, distSquared);
					}
				}

				for (int j = 0; j < allPlanets.Count; j++) {
					Body b1 = blackHoles.objects[i];
					Vector2 d;
					float distSquared;
					Body b2 = allPlanets[j];
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b1.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveGravity(b1, b2, d, distSquared);
					}
				}

				for (int j = 0; j < allAsteroids.Count; j++) {
					Body b1 = blackHoles.objects[i];
					Vector2 d;
					float distSquared;
					Body b2 = allAsteroids[j];
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						b1.Collision(b2, 0);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b1.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveGravity(b1, b2, d, distSquared);
					}
				}
			}

			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = i + 1; j < blackHoles.objects.Count; j++) {
					Body b1 = blackHoles.objects[i];
					Vector2 d;
					float distSquared;
					Body b2 = blackHoles.objects[j];
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);

					if (distSquared < (b1.radius + b2.radius) * (b1.radius + b2.radius)) {
						// On overlap, the heavier hole receives the Collision call. With equal
						// masses, b2 handles it.
						if (b1.mass > b2.mass)
							b1.Collision(b2, 0);
						else
							b2.Collision(b1, 0);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b1.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveGravity(b1, b2, d, distSquared);
					}
				}
			}

			// BH - SHIP
			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < allShips.Count; j++) {
					BlackHole blackHole = blackHoles.objects[i] as BlackHole;
					Ship b2 = allShips[j];

					Vector2 d;
					float distSquared;
					Vector2.DistanceSquared(ref blackHole.position, ref b2.position, out distSquared);

					if (distSquared < (blackHole.radius + b2.radius) * (blackHole.radius + b2.radius)) {
						blackHole.AbsorbShip(b2 as Ship);
					} else if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref blackHole.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);

						ResolveShipGravity(blackHole, b2 as Ship, d, distSquared);
					}
				}
			}

			for (int i = 0; i < blackHoles.objects.Count; i++) {
				for (int j = 0; j < multiStars.objects.Count; j++) {
					Body b1 = blackHoles.objects[i];
					Vector2 d;
					float distSquared;
					Body b2 = multiStars.objects[j];
					Vector2.DistanceSquared(ref b1.position, ref b2.position, out distSquared);


					if (distSquared < gravityRadiusSquared) {
						// Check for gravity
						Vector2.Subtract(ref b1.position, ref b2.position, out d);
						Funk.SafeNormalize(ref d);
					}
				}
			}
		}

		/// <summary>
		/// Resolves an overlap as a 1D elastic collision along the line of centres, with tangential
		/// velocity unchanged. A star that is in an orbit uses its parent's mass, and its velocity
		/// change goes to the parent. Example with equal masses: b1 at 10 toward a resting b2 along
		/// the normal ends at 0, and b2 ends at 10, so each force is
		/// 10·m·localCollisionDamageFactor.
		/// </summary>
		public void ResolveMomentumCollision(Body b1, Body b2, Vector2 D, float distSquared, out float force1, out float force2) {
			float distance = (float)Math.Sqrt(distSquared);
			float mass1 = b1.mass * b1.collisionMassFactor;
			float mass2 = b2.mass * b2.collisionMassFactor;

			if (b1.bodyType == BodyType.Star && b1.ownOrbit != null)
				mass1 = b1.ownOrbit.parent.mass;

			if (b2.bodyType == BodyType.Star && b2.ownOrbit != null)
				mass2 = b2.ownOrbit.parent.mass;

			// The overlap plus 1 is split by mass, so the lighter body moves further. For example,
			// masses 3 and 1 with an overlap of 9 give 10 units: b1 moves 10·1/4 = 2.5 and b2
			// moves 7.5.
			float displacementLength = b1.radius + b2.radius - distance + 1;
			float awayFromCollisionRatio1 = mass1 / (mass1 + mass2);
			float awayFromCollisionRatio2 = mass2 / (mass1 + mass2);

			// Displace bodies
			if (distance == 0) distance = 1;

			// Callers pass D = b1 − b2, so after dividing D is the unit normal from b2 toward b1.
			// b1 is pushed along it and b2 against it.
			D.X /= distance;
			D.Y /= distance;

			b1.position.X = b1.position.X + D.X * awayFromCollisionRatio2 * displacementLength;
			b1.position.Y = b1.position.Y + D.Y * awayFromCollisionRatio2 * displacementLength;
			b2.position.X = b2.position.X - D.X * awayFromCollisionRatio1 * displacementLength;
			b2.position.Y = b2.position.Y - D.Y * awayFromCollisionRatio1 * displacementLength;

			float angle = (float)Math.Atan2(D.Y, D.X);

			// right side angle moving
			float vel1 = b1.velocity.Length();
			float vel2 = b2.velocity.Length();

			double dir1 = Math.Atan2(b1.velocity.Y, b1.velocity.X);
			double dir2 = Math.Atan2(b2.velocity.Y, b2.velocity.X);

			// u = Ucos(A - angle)
			double v1u = vel1 * Math.Cos(dir1 - angle);
			// u = Usin(A - angle)
			double v1t = vel1 * Math.Sin(dir1 - angle);

			double v2u = vel2 * Math.Cos(dir2 - angle);
			double v2t = vel2 * Math.Sin(dir2 - angle);

			// u' = ((m1-m2)u + (m2+m2)u2)/(m1+m2)
			double v1u2 = ((mass1 - mass2) * v1u + (mass2 + mass2) * v2u) / (mass1 + mass2);
			// v' = v
			double v1t2 = v1t;
			// u' = ((m1+m1)u + (m2-m1)u2)/(m1+m2)
			double v2u2 = ((mass1 + mass1) * v1u + (mass2 - mass1) * v2u) / (mass1 + mass2);
			// v' = v
			double v2t2 = v2t;

			// xFinal = cos(angle)*u' + cos(angle+PI/2)*v'
			double v1f = Math.Cos(angle) * v1u2 + Math.Cos(angle + Math.PI / 2) * v1t2;
			// yFinal = sin(angle)*u' + sin(angle+PI/2)*v'
			double v1f2 = Math.Sin(angle) * v1u2 + Math.Sin(angle + Math.PI / 2) * v1t2;

			double v2f = Math.Cos(angle) * v2u2 + Math.Cos(angle + Math.PI / 2) * v2t2;
			double v2f2 = Math.Sin(angle) * v2u2 + Math.Sin(angle + Math.PI / 2) * v2t2;

			// The change in b1's velocity. Its length times mass1 becomes force2, which is the
			// force handed to b2's Collision.
			double v1ff = v1f - b1.velocity.X;
			double v1f2f = v1f2 - b1.velocity.Y;

			force2 = (float)Math.Sqrt(v1ff * v1ff + v1f2f * v1f2f) * mass1 * localCollisionDamageFactor;

			double v2ff = v2f - b2.velocity.X;
			double v2f2f = v2f2 - b2.velocity.Y;

			force1 = (float)Math.Sqrt(v2ff * v2ff + v2f2f * v2f2f) * mass2 * localCollisionDamageFactor;

			// For an orbiting star, only the velocity change is added to the orbit parent. The
			// star's own velocity stays driven by its orbit.
			if (b1.ownOrbit != null && b1.bodyType == BodyType.Star) {
				b1.ownOrbit.parent.velocity += new Vector2((float)v1ff, (float)v1f2f);
			} else {
				b1.velocity = new Vector2((float)v1f, (float)v1f2);
			}

			if (b2.ownOrbit != null && b2.bodyType == BodyType.Star) {
				b2.ownOrbit.parent.velocity += new Vector2((float)v2ff, (float)v2f2f);
			} else {
				b2.velocity = new Vector2((float)v2f, (float)v2f2);
			}
		}

		/// <summary>
		/// Mutual pull scaled as 80/distSquared × localGravFactor × the other body's mass. D is the
		/// unit vector from b2 to b1, so b1 moves against it and b2 along it. For example,
		/// distSquared 10000 with factor 1 gives x = 0.008, and a b2 of mass 500 changes b1's
		/// velocity by 4.
		/// </summary>
		public void ResolveGravity(Body b1, Body b2, Vector2 D, float distSquared) {
			float x = 80 / distSquared * localGravFactor;

			float val = x * b2.mass;
			b1.velocity.X -= D.X * val;
			b1.velocity.Y -= D.Y * val;

			val = x * b1.mass;
			b2.velocity.X += D.X * val;
			b2.velocity.Y += D.Y * val;
		}

		/// <summary>
		/// Same as ResolveGravity, except that an orbiting body's share goes to its orbit parent,
		/// scaled by body mass ÷ parent mass. For example, a star of mass 100 around a parent of
		/// 400 passes on 0.25 of its pull. The first argument is redirected whenever it has an
		/// orbit, while the second is redirected only if it is a Star.
		/// </summary>
		public void ResolveStarGravity(Body star, Body maybeStar, Vector2 D, float distSquared) {
			float x = 80 / distSquared * localGravFactor;

			float val = x * maybeStar.mass;
			if (star.ownOrbit != null) {
				var orbitMassRatio = star.mass / star.ownOrbit.parent.mass;
				star.ownOrbit.parent.velocity.X -= D.X * val * orbitMassRatio;
				star.ownOrbit.parent.velocity.Y -= D.Y * val * orbitMassRatio;
			} else {
				star.velocity.X -= D.X * val;
				star.velocity.Y -= D.Y * val;
			}

			val = x * star.mass;
			if (maybeStar.bodyType == BodyType.Star && maybeStar.ownOrbit != null) {
				var orbitMassRatio = maybeStar.mass / maybeStar.ownOrbit.parent.mass;
				maybeStar.ownOrbit.parent.velocity.X += D.X * val * orbitMassRatio;
				maybeStar.ownOrbit.parent.velocity.Y += D.Y * val * orbitMassRatio;
			} else {
				maybeStar.velocity.X += D.X * val;
				maybeStar.velocity.Y += D.Y * val;
			}
		}

		/// <summary>
		/// One-way pull. Only the affected body moves, along +D, so D must point from it toward the
		/// inducer.
		/// </summary>
		public void ResolveSingleGravity(Body gravityInducer, Body affectedByTheGravity, Vector2 D, float distSquared) {
			// if distSquared == 0 : NaN
			float x = 80 * (gravityInducer.mass / distSquared) * localGravFactor;

			float e = x;

			affectedByTheGravity.velocity.X += D.X * e;
			affectedByTheGravity.velocity.Y += D.Y * e;
		}

		/// <summary>
		/// One-way pull on a ship toward body along +D, with strength 80 × body.mass ÷ distSquared
		/// × localGravFactor.
		/// </summary>
		public void ResolveShipGravity(Body body, Ship ship, Vector2 D, float distSquared) {
			float e = 80 * (body.mass / distSquared) * localGravFactor;

			ship.velocity.X += D.X * e;
			ship.velocity.Y += D.Y * e;
		}

		///// SHIP STUFF /////////////
		public void ResolveShipSearchNearbyBodies() {
			if (ForceShipBodyCollisionMax) {
				for (int i = 0; i < allShips.Count; i++) {
					allShips[i].UpdateNearbyBodies();
				}
				return;
			}
			int endValue = nearbyBodyCurrent + nearbyBodyPerFrame;
			bool hasReset = false;
			if (endValue >= allShips.Count) {
				endValue = allShips.Count;
				hasReset = true;
			}

			for (; nearbyBodyCurrent < endValue; nearbyBodyCurrent++) {
				allShips[nearbyBodyCurrent].UpdateNearbyBodies();
			}

			if (hasReset) nearbyBodyCurrent = 0;
		}
		/// <summary>
		/// Checks every step-th ship starting at startValue; step 2 splits the work between
		/// alternating calls.
		/// </summary>
		public void ResolveShipCheckNearbyBodies(int startValue, int step) {
			for (int i = startValue; i < allShips.Count; i+=step) {
				allShips[i].CheckNearbyBodies();
			}
		}

		/// <summary>
		/// Drives ship targeting in two parts. First, every active life is paired with each nomad
		/// ship within 3650 of its body. Second, a resumable scan over pairs of active life lets
		/// hostile ships and turrets test each other; it handles at most 4 qualifying pairs per
		/// call. Distances stay squared, with 3650² = 13,322,500.
		/// </summary>
		public void ResolveShipRanges() {
			Ship fighter1, fighter2;
			Turret turret;
			Life l1, l2;
			Vector2 D; D.X = 0; D.Y = 0;
			float distSquared = 0f;
			int endValue = nomadToLifeCurrent + 1;
			bool hasReset = false;

			// The cursor is set to 0 and endValue to the full count, so each call walks the whole
			// activeLife list.
			nomadToLifeCurrent = 0;
			endValue = activeLife.Count;
			if (endValue >= activeLife.Count) {
				endValue = activeLife.Count;
				hasReset = true;
			}
			for (; nomadToLifeCurrent < endValue; nomadToLifeCurrent++) {
				l1 = activeLife[nomadToLifeCurrent];
				
				for (int j = 0; j < nomadShips.Count; j++) {
					fighter1 = nomadShips[j];

					Vector2.DistanceSquared(ref fighter1.position, ref l1.body.position, out distSquared);
					if (distSquared > (3650 * 3650)) continue;
					
					for (int h = 0; h < l1.ships.Count; h++) {
						fighter2 = l1.ships[h];

						Vector2.DistanceSquared(ref fighter1.position, ref fighter2.position, out distSquared);
						// Both directions are checked with the same squared distance, so either
						// ship can engage the other.
						fighter1.CheckAttack(fighter2, distSquared);
						fighter2.CheckAttack(fighter1, distSquared);
					}

					for (int h = 0; h < l1.turrets.Count; h++) {
						turret = l1.turrets[h];
						var relPos = turret.RelativePosition;
						Vector2.Subtract(ref fighter1.position, ref relPos, out D);
						// Turrets measure from RelativePosition and are given both the squared
						// distance and the bearing to the target from atan2.
						turret.CheckAttack(fighter1, D.X * D.X + D.Y * D.Y, (float)Math.Atan2((float)D.Y, (float)D.X));
					}
				}
			}
			if (hasReset) nomadToLifeCurrent = 0;

			bool hasBreak = false;
			int count = 0;

			// These guards handle a shrunken list. A cursor past Count restarts the scan, and a j
			// past Count restarts the row at i + 1.
			if (lifeToLife_i > activeLife.Count) lifeToLife_i = 0;
			if (lifeToLife_j > activeLife.Count) lifeToLife_j = lifeToLife_i + 1;

			for (; lifeToLife_i < activeLife.Count; lifeToLife_i++) {
				l1 = activeLife[lifeToLife_i];

				for (; lifeToLife_j < activeLife.Count; lifeToLife_j++) {
					l2 = activeLife[lifeToLife_j];

					Vector2.DistanceSquared(ref l2.body.position, ref l1.body.position, out distSquared);
					// Far or friendly pairs are skipped without adding to count, so only pairs
					// that are fully processed use up the per-call budget.
					if (distSquared > (3650 * 3650)) continue;

					if (l1.FriendlyBody(l2.body)) continue;

					for (int h = 0; h < l1.ships.Count; h++) {
						for (int i = 0; i < l2.ships.Count; i++) {

							fighter1 = l1.ships[h];
							fighter2 = l2.ships[i];
							D.X = fighter1.position.X - fighter2.position.X;
							D.Y = fighter1.position.Y - fighter2.position.Y;
							distSquared = D.X * D.X + D.Y * D.Y;
							fighter1.CheckAttack(fighter2, distSquared);
							fighter2.CheckAttack(fighter1, distSquared);
						}
					}

					for (int i = 0; i < l1.turrets.Count; i++) {
						turret = l1.turrets[i];
						var relPos = turret.RelativePosition;
						for (int h = 0; h < l2.ships.Count; h++) {
							fighter2 = l2.ships[h];
							Vector2.Subtract(ref fighter2.position, ref relPos, out D);
							turret.CheckAttack(fighter2, D.X * D.X + D.Y * D.Y, (float)Math.Atan2((float)D.Y, (float)D.X));
						}
					}

					for (int i = 0; i < l2.turrets.Count; i++) {
						turret = l2.turrets[i];
						var relPos = turret.RelativePosition;
						for (int h = 0; h < l1.ships.Count; h++) {
							fighter1 = l1.ships[h];
							Vector2.Subtract(ref fighter1.position, ref relPos, out D);
							turret.CheckAttack(fighter1, D.X * D.X + D.Y * D.Y, (float)Math.Atan2((float)D.Y, (float)D.X));
						}
					}

					// When count exceeds lifeToLifeFrame, on the 4th processed pair, j is advanced
					// past the pair just handled so the next call resumes after it.
					count++;
					if (count > lifeToLifeFrame) {
						lifeToLife_j++;
						hasBreak = true;
						break;
					}
				}

				if (hasBreak) { break; }
				// After a row finishes, j is set to i + 2. The loop then increments i, so j
				// becomes the new i + 1.
				lifeToLife_j = lifeToLife_i + 2;
			}
			// A full pass with no break wraps the scan back to the first pair.
			if (!hasBreak) {
				lifeToLife_i = 0;
				lifeToLife_j = 1;
			}
		}

		/// <summary>
		/// Pushes and damages every object in objectList within explosionRadius except the creator.
		/// The strength is ExplosionTail(1 − dist²/r²). For example, with r = 100 and a body 50
		/// away, 1 − 2500/10000 = 0.75, which gives about 0.871 of maxForce and maxDamage, directed
		/// away from the centre.
		/// </summary>
		public void Explosion<T>(List<T> objectList, GameObject explosionCreator, Vector2 explosionPosition, float explosionRadius, float maxForce, float maxDamage) where T : GameObject {

			GameObject teamBody;
			Vector2 d;
			float dist;

			float expRadSquared = explosionRadius * explosionRadius;

			for (int j = 0; j < objectList.Count; j++) {
				teamBody = objectList[j];
				if (teamBody == explosionCreator) continue;

				Vector2.Subtract(ref teamBody.position, ref explosionPosition, out d);
				dist = (d.X * d.X + d.Y * d.Y);

				if (dist < expRadSquared) {
					float force = ExplosionTail(1 - (dist / expRadSquared));
					Funk.SafeNormalize(ref d);
					teamBody.velocity += d * maxForce * (force);
					teamBody.Damage(explosionCreator, maxDamage * (force), (float)Math.Atan2((double)d.Y, (double)d.X));
				}
			}
		}

		/// <summary>
		/// Quadratic falloff curve. An input of 1 (the centre) gives about 0.986, 0.75 gives about
		/// 0.871, and 0 (the edge) gives 0.0078.
		/// </summary>
		private float ExplosionTail(float force) {
			float ret =
				-0.693f * (force * force) +
				1.6708f * force +
				0.007804f;

			return ret;
		}

		/// <summary>
		/// Notifies missions of the collision, then starts a controller rumble if the player is
		/// involved, then plays a collision cue. type1 and type2 are the two body types ordered by
		/// enum value. The player counts as involved when it controls a body directly or is the
		/// orbit parent of a star in the collision.
		/// </summary>
		public void CollisionEvent(Body b1, Body b2, float force) {
			God.Missions.BodyCollisionEvent(b1, b2);

			BodyType type1 = (b1.bodyType < b2.bodyType ? b1.bodyType : b2.bodyType);
			BodyType type2 = (b1.bodyType < b2.bodyType ? b2.bodyType : b1.bodyType);

			// collision bounce rumble effect
			if (Player.isControl(b1) || Player.isControl(b2) || ((b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent)) || (b2.bodyType == BodyType.Star && b2.ownOrbit != null && Player.isControl(b2.ownOrbit.parent)))) {

				var factor = CollisionFactor(type1, type2, force);

				// The controlling player's index selects which Rumbler entry to shake.
				int player = (int)epsilon.ControllingPlayer.Value;
				BodyType major;
				BodyType minor;
				// major is the player's side of the collision and minor is the other body. The
				// pair then picks the StartTimedRumble arguments: the first is 0.1 or 0.2, and the
				// next two are scaled by factor.
				if (Player.isControl(b1) || (b1.bodyType == BodyType.Star && b1.ownOrbit != null && Player.isControl(b1.ownOrbit.parent))) {
					minor = b2.bodyType;
					major = b1.bodyType;
				} else {
					minor = b1.bodyType;
					major = b2.bodyType;
				}

				switch (major) {
					case BodyType.Asteroid:
						if (minor == BodyType.Asteroid) {
							// For example, a player asteroid hitting another asteroid gets (0.1,
							// 0.2·factor, 0.4·factor), while hitting anything else gets (0.2,
							// 0.6·factor, factor).
							Rumbler.Player[player].StartTimedRumble(0.1f, factor * 0.2f, factor * 0.4f);
						} else {
							Rumbler.Player[player].StartTimedRumble(0.2f, factor * 0.6f, factor * 1.0f);
						}
						break;

					case BodyType.Planet:
						switch (minor) {
							case BodyType.Asteroid:
								Rumbler.Player[player].StartTimedRumble(0.1f, factor * 0.4f, factor * 0.4f);
								break;

							case BodyType.Planet:
								Rumbler.Player[player].StartTimedRumble(0.2f, factor * 0.8f, factor * 0.8f);
								break;

							case BodyType.Star:
							case BodyType.MultiStar:
								Rumbler.Player[player].StartTimedRumble(0.2f, factor * 0.8f, factor * 0.8f);
								break;
						}
						break;

					case BodyType.Star:
					case BodyType.MultiStar:
						switch (minor) {
							case BodyType.Asteroid:
								Rumbler.Player[player].StartTimedRumble(0.1f, factor * 0.3f, factor * 0.3f);
								break;

							case BodyType.Planet:
								Rumbler.Player[player].StartTimedRumble(0.2f, factor * 0.5f, factor * 0.5f);
								break;

							case BodyType.Star:
							case BodyType.MultiStar:
								Rumbler.Player[player].StartTimedRumble(0.2f, factor * 1.0f, factor * 1.0f);
								break;
						}
						break;
				}
			}

			string returnFx = null;

			// The cue name comes from the ordered type pair.
			if (type1 == type2) {
				switch (type1) {
					case BodyType.Asteroid: returnFx = ("collision_asteroid_asteroid"); break;
					case BodyType.Planet: returnFx = ("collision_planet_planet"); break;
					case BodyType.Star: returnFx = ("collision_star_star"); break;
				}
			} else if (type1 == BodyType.Asteroid) {
				if (type2 == BodyType.Planet)
					returnFx = ("collision_planet_asteroid");
				else
					returnFx = ("collision_star_asteroid");
				return;
			} else {
				returnFx = ("collision_star_planet");
			}

			// If the cue hits its play limit, the exception is swallowed. The sound is dropped,
			// but the physics pass continues.
			try {
				CueWrapper wrappy = Audio.GetCueWrapper(returnFx);
				wrappy.SetLocalVariableRPC("CollisionForceFactor", CollisionFactor(type1, type2, force));
				// The cue is positioned at b1's emitter and panned using the camera's half-width.
				wrappy.Play(false, true, Audio.Listener, b1.emitter, Camera.CameraHalfWidth(), CueWrapper.MaxPan);
			} catch (InstancePlayLimitException) {
				// rare performance bug, forcing it to not crash
			}
		}

		/// <summary>
		/// Maps a collision force to the 0.1–1 range, with a divisor per pair type. For example,
		/// asteroid-asteroid at 250 gives 0.5; planet-planet at 20000 gives 1.1, clamped to 1;
		/// star-star at 0 gives 0.2. Same-type pairs other than Asteroid, Planet and Star reach the
		/// throw.
		/// </summary>
		public float CollisionFactor(BodyType type1, BodyType type2, float force) {
			if (type1 == type2) {
				switch (type1) {
					case BodyType.Asteroid: return MathHelper.Clamp(force / 500f, 0.1f, 1);
					case BodyType.Planet: return MathHelper.Clamp(force / 20000f + 0.1f, 0.1f, 1);
					case BodyType.Star: return MathHelper.Clamp(force / 1000000f + 0.2f, 0.1f, 1);
				}
			} else {
				// The lower enum value is treated as major. Any mixed pair that includes an
				// asteroid divides by 1000, and other mixed pairs divide by 50000 and add 0.2.
				BodyType major = (type1 < type2 ? type1 : type2);
				BodyType minor = (type1 < type2 ? type2 : type1);

				if (major == BodyType.Asteroid) {
					if (minor == BodyType.Planet)
						return MathHelper.Clamp(force / 1000f, 0.1f, 1);
					return MathHelper.Clamp(force / 1000f, 0.1f, 1);
				}
				return MathHelper.Clamp(force / 50000f + 0.2f, 0.1f, 1);
			}
			throw new Exception("wheret CollisionFactor");
		}

		/// <summary>
		/// Removes objects that are within buffer of point but not on screen. Each type gets its
		/// own on-screen margin. A multistar with no moon orbits is removed even when it is on
		/// screen or far away. Ships are removed regardless of owner. Actual removal waits for the
		/// next flush.
		/// </summary>
		public void DespawnAllAroundPoint(Vector2 point, float buffer) {
			for (int i = allAsteroids.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allAsteroids[i].position, allAsteroids[i].radius * 2)) continue;

				if (Vector2.DistanceSquared(allAsteroids[i].position, point) < buffer * buffer) RemoveObject(allAsteroids[i]);
			}

			for (int i = allPlanets.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allPlanets[i].position, allPlanets[i].systemRadius * 1.2f)) continue;

				if (Vector2.DistanceSquared(allPlanets[i].position, point) < buffer * buffer) RemoveObject(allPlanets[i]);
			}

			for (int i = allStars.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allStars[i].position, allStars[i].systemRadius * 1.2f)) continue;

				if (Vector2.DistanceSquared(allStars[i].position, point) < buffer * buffer) RemoveObject(allStars[i]);
			}

			for (int i = multiStars.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) && (multiStars.objects[i] as MultiStar).moonOrbits.Count != 0) continue;

				if (Vector2.DistanceSquared(multiStars.objects[i].position, point) < buffer * buffer || (multiStars.objects[i] as MultiStar).moonOrbits.Count == 0) RemoveObject(multiStars.objects[i]);
			}

			for (int i = blackHoles.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(blackHoles.objects[i].position, blackHoles.objects[i].radius * 3f)) continue;

				if (Vector2.DistanceSquared(blackHoles.objects[i].position, point) < buffer * buffer) RemoveObject(blackHoles.objects[i]);
			}

			for (int i = allShips.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allShips[i].position, allShips[i].radius * 2)) continue;

				if (Vector2.DistanceSquared(allShips[i].position, point) < buffer * buffer) RemoveObject(allShips[i]);
			}
		}

		/// <summary>
		/// Removes everything that is off screen, with buffer as the on-screen margin. Player
		/// bodies and anything whose orbit tree tops out at the player's body are kept. Multistars
		/// are kept only if they are on screen with moons or are player-controlled. Only nomad
		/// ships are removed.
		/// </summary>
		public void DespawnAllOffscreen(float buffer) {
			for (int i = allAsteroids.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allAsteroids[i].position, buffer) || DespawnProtected(allAsteroids[i])) {
					continue;
				}

				RemoveObject(allAsteroids[i]);
			}

			for (int i = allPlanets.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allPlanets[i].position, buffer) || DespawnProtected(allPlanets[i])) {
					continue;
				}

				RemoveObject(allPlanets[i]);
			}

			for (int i = allStars.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allStars[i].position, buffer) || DespawnProtected(allStars[i])) {
					continue;
				}

				RemoveObject(allStars[i]);
			}

			for (int i = multiStars.objects.Count - 1; i >= 0; i--) {
				if ((Camera.OnScreen(multiStars.objects[i].position, multiStars.objects[i].systemRadius * 1.2f) && (multiStars.objects[i] as MultiStar).moonOrbits.Count != 0) || Player.isControl(multiStars.objects[i])) {
					continue;
				}

				RemoveObject(multiStars.objects[i]);
			}

			for (int i = blackHoles.objects.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(blackHoles.objects[i].position, buffer) || DespawnProtected(blackHoles.objects[i])) {
					continue;
				}

				RemoveObject(blackHoles.objects[i]);
			}

			for (int i = allShips.Count - 1; i >= 0; i--) {
				if (Camera.OnScreen(allShips[i].position, buffer) || !allShips[i].isNomad) {
					continue;
				}

				RemoveObject(allShips[i]);
			}
		}

		private bool DespawnProtected(Body body) {
			// With no controlled body there is nothing to protect.
			if (Player.Control == null) return false;

			return Player.isControl(body) || (body.ownOrbit != null && Orbits.TopOfOrbitTree(body.ownOrbit) == Player.Control);
		}

		/// <summary>
		/// Background fades are forwarded to both the quadrant background and the nebula so they
		/// change together.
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

		/// <summary>
		/// All drawing goes through the depth manager, using the full camera matrix and the half
		/// camera matrix.
		/// </summary>
		public virtual void Draw(SpriteBatch spriteBatch) {
			Graphics.Draw(spriteBatch, Camera.GetCameraMatrix(), Camera.GetHalfCameraMatrix());
		}

		/// <summary>
		/// Samples an RPCCurve with three points every 25 units from 0 to 2975 and draws the
		/// samples as pink debug lines. x is scaled by 0.8 and y by −15.
		/// </summary>
		private void TestCurve() {
			RPCCurve c = new RPCCurve();
			c.AddPoint(0, 0, 0);
			c.AddPoint(1250, -40, 2);
			c.AddPoint(2750, -70, 0);

			for (int i = 0; i < 3000; i += 25) {
				Vector2 v1 = new Vector2(i * 0.8f, c.GetY(i) * -15);
				Vector2 v2 = new Vector2((i + 25) * 0.8f, c.GetY(i + 25) * -15);

				DebugShapeRenderer.AddLine(v1, v2, Color.Pink);
			}
		}
	}
}
