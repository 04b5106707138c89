/*
 * Runs the life that can grow on a body. Life first evolves on a timer, then levels up from
 * experience, builds ships and turrets through a timed queue, and reacts to combat events. Each
 * frame, Update turns life on or off from the lifeActive flag, advances either the evolution timer
 * or the head of the build queue, and eases the overlay graphics that Draw renders. The event
 * handlers add experience, queue replacement units and recompute the phase from the experience
 * level. Slot counts include queued items, so repeated Fill calls never queue more than the free
 * slots. SetLife and GetLife copy the state to and from a LifeValues struct.
 */
using Power;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
	/// <summary>
	/// One instance belongs to one body. While isLife is true, it is registered in
	/// world.activeLife: LifeBegin adds it and LifeEnd removes it. Most methods assume world is
	/// non-null, while SetLife, LifeBegin and LifeEnd check it.
	/// </summary>
	public class Life
	{
		protected World		world;

		/// <summary>
		/// LifeBegin reads (body as Planet).specials, so it needs body to be a Planet. SpawnTurret
		/// also passes body as Planet to the turret factory.
		/// </summary>
		public Body			body;  // we don't know if body = a planet, we go by the presence of life to see
		public bool			isLife = false;
		/// <summary>
		/// After CalculatePhase, a positive phase equals xp.Level + 1, and -1 means no life.
		/// GetAnimIndexOnPhase throws above 5, so the experience levels must keep phase at 5 or
		/// below.
		/// </summary>
		public int			phase = -1; // 0 - is evolving, 1 and up - is see UpgradeLevels.XP
		/// <summary>
		/// LifeBegin starts this at -4 and Update counts it up; evolution ends when it reaches
		/// totalEvolutionTime. MinorDamage can push it back down, but never below -4.
		/// </summary>
		public float		evolutionTime = 0;  // how long does it take to evolve
		public float		totalEvolutionTime = 25f;
		/// <summary>
		/// A FIFO queue in which only the head item makes progress. Queued ship and turret items
		/// count toward TotalShips and TotalTurrets, so they reserve slots before they spawn.
		/// </summary>
		public Queue<LifeBuildItem> queue = new Queue<LifeBuildItem>(10); // what we prepare to build
		/// <summary>
		/// Time spent on the head item. It is reset to 0 whenever that item is dequeued or life
		/// begins or ends.
		/// </summary>
		public float        queueTime = 0f;
		public UpgradeStat  xp = new UpgradeStat(true, GameStats.Life_XPLevels); // life experience

		public DynamicGraphic phaseGraphic;
		public DynamicGraphic barGraphic;
		public DynamicGraphic innerBarGraphic;
		public DynamicGraphic[] lifeSymbols;
		/// <summary>
		/// Update sets the target Value of these three eased floats every frame, then steps them
		/// and applies them to the graphics' alpha.
		/// </summary>
		public DynamicEasedFloat symbolAlpha = new DynamicEasedFloat(40f);
		public DynamicEasedFloat phaseAlpha = new DynamicEasedFloat(30f);
		public DynamicEasedFloat barAlpha = new DynamicEasedFloat(20f);

		public List<Ship>	 ships = new List<Ship>(6);
		public List<Turret>	turrets = new List<Turret>(4);
		/// <summary>
		/// Counts down by elapsed seconds during the evolved phase. While it is positive,
		/// AttackingAsteroids is true even with the shield up. OwnPlanetHitEvent caps it at 20,
		/// except that values of 100000 or more, such as the 200000 set by
		/// SetHatesAsteroidsForever, are left alone.
		/// </summary>
		public float		asteroidAttackCooldown = 0f;

		/// <summary>
		/// Scales both evolution progress and build-queue progress. UpdateSpecial resets it to 1.
		/// </summary>
		private float		speedFactor = 1; // how fast they build based on composition
		public int			kills = 0;

		/// <summary>
		/// Holds top-of-orbit-tree bodies. IsIgnoringBody maps any orbiting body to its tree top
		/// before looking it up here.
		/// </summary>
		public List<Body>	ignoreSystems = new List<Body>(); // for this system, do not attack or aid this body, this reflects to its children.

		public Vector2 Position { get { return body.position; } }
		public bool IsActive { get { return body.isActive; } }

		/// <summary>
		/// Phase 0 counts as life but not as evolved, so other systems' TagTargetForOtherSystemLife
		/// skips evolving planets.
		/// </summary>
		public bool HasEvolvedLife { get { return isLife && phase > 0; } }

		/// <summary>
		/// The base count comes from a per-level table indexed by xp.Level, plus a rounded global
		/// adjustment. For example, a table value of 3 and a factor of 1.4 give 4 slots. The table
		/// must cover every experience level.
		/// </summary>
		public int			ShipSlots { get { return GameStats.Life_ShipSlotsOnLevel[xp.Level] + (int)Math.Round (GameStats.Adjust_ExtraShips_Factor.Value); } }
		public int			TurretSlots { get { return GameStats.Life_TurretSlotsOnLevel[xp.Level] + (int)Math.Round (GameStats.Adjust_ExtraTurrets_Factor.Value); } }

		/// <summary>
		/// The shield is off for the whole evolving phase (Update sets it so), so evolving life is
		/// always attacking asteroids by this measure. This property reads body.shield without a
		/// null check.
		/// </summary>
		public bool AttackingAsteroids { get { return !body.shield.ShieldActive || asteroidAttackCooldown > 0f; } }

		/// <summary>
		/// The three symbols start at random angles with different spin speeds. The phase and bar
		/// graphics start with animation index -1 and zero alpha until life evolves.
		/// </summary>
		public Life(World world, Body body)
		{
			this.world = world;
			this.body = body;

			lifeSymbols = new DynamicGraphic[3];
			lifeSymbols[0] = new DynamicGraphic (59, Funk.RandAngle (), Color.White);
			lifeSymbols[1] = new DynamicGraphic (60, Funk.RandAngle (), Color.White);
			lifeSymbols[2] = new DynamicGraphic (61, Funk.RandAngle (), Color.White);
			lifeSymbols [0].rotationSpeed = 1000f;
			lifeSymbols [1].rotationSpeed = -400f;
			lifeSymbols [2].rotationSpeed = 100f;

			phase = 0;
			phaseGraphic = new DynamicGraphic (-1, 0, Color.White);
			phaseGraphic.rotationSpeed = 0.3f * MathHelper.Pi;
			phaseAlpha.AbsoluteValue = 0f;
			barGraphic = new DynamicGraphic (-1, 0, Color.White);
			innerBarGraphic = new DynamicGraphic (-1, 0, Color.White);
			innerBarGraphic.SetAlpha (0f);
			innerBarGraphic.rotationSpeed = -0.1f * MathHelper.TwoPi;
			barAlpha.AbsoluteValue = 0f;
		}

		/// <summary>
		/// Restores saved state. LifeBegin runs first because it registers the life and zeroes xp
		/// and kills. The queue it fills is then cleared before the saved phase, timer and xp are
		/// written. Saved units spawn directly and without audio, in the order strikers, capitals,
		/// heavies, auras, then turrets. With 4 ship slots and 3 strikers plus 2 capitals saved,
		/// only 3 strikers and 1 capital appear.
		/// </summary>
		public void SetLife (ref LifeValues lifeValues)
		{
			if (lifeValues.phase >= 0 && !isLife)
				LifeBegin ();

			// Clearing here leaves FreeShipSlots equal to the slots minus spawned ships while the
			// saved units are spawned.
			queue.Clear ();
			phase = lifeValues.phase;
			evolutionTime = lifeValues.evolutionTime;
			// xp is restored before spawning, so ShipSlots and TurretSlots already use the saved
			// level.
			xp.SetExperience (lifeValues.xp);

			if (world != null) 
			{
				int newTurrets = lifeValues.turrets;
				int newStrikers = lifeValues.strikers;
				int newCapitals = lifeValues.capitals;
				int newHeavys = lifeValues.heavys;
				int newAuras = lifeValues.auras;

				// Each loop rechecks the free slots, so a full fleet stops the remaining saved
				// units of every later type.
				for (int i = 0; i < newStrikers && FreeShipSlots() > 0; i++)
					SpawnStriker (false);

				for (int i = 0; i < newCapitals && FreeShipSlots() > 0; i++)
					SpawnCapital (false);

				for (int i = 0; i < newHeavys && FreeShipSlots() > 0; i++)
					SpawnHeavy (false);

				for (int i = 0; i < newAuras && FreeShipSlots() > 0; i++)
					SpawnAura (false);

				for (int i = 0; i < newTurrets && FreeTurretSlots() > 0; i++)
					SpawnTurret (false);

			}

			// Corrects a saved positive phase to xp.Level + 1. A saved -1 then triggers LifeEnd,
			// undoing the LifeBegin above.
			CalculatePhase ();
			if (phase < 0 && isLife)
				LifeEnd ();
			// Any slots left free after the saved units are queued as new strikers and turrets,
			// built once Update reaches the evolved branch.
			if (world != null && isLife)
			{
				FillShipSlots();
				FillTurretSlots();
			}
			// Set last because LifeBegin zeroes kills.
			kills = lifeValues.kills;
		}

		/// <summary>
		/// Counts only active ships and active basic turrets. Queued items and missile turrets are
		/// not stored, so a save and restore drops them.
		/// </summary>
		public void GetLife(ref LifeValues lifeValues)
		{
			lifeValues.phase = phase;
			lifeValues.evolutionTime = evolutionTime;
			lifeValues.xp = xp.Experience;
			lifeValues.strikers = AmountInShips(ShipType.Striker);
			lifeValues.capitals = AmountInShips(ShipType.Capital);
			lifeValues.heavys = AmountInShips(ShipType.Heavy);
			lifeValues.auras = AmountInShips(ShipType.Aura);
			lifeValues.turrets = AmountInTurrets(TurretType.Basic);
			lifeValues.kills = kills;
		}

		/// <summary>
		/// speedFactor is reset here, after the units' compositions are updated.
		/// </summary>
		public void UpdateSpecial(SpecialAsteroidContainer special)
		{
			for (int i = 0; i < turrets.Count; ++i)
			{
				turrets [i].UpdateComposition (special);
			}

			for (int i = 0; i < ships.Count; ++i)
			{
				ships [i].UpdateComposition (special);
			}

			speedFactor = 1f;
		}

		/// <summary>
		/// Call once per frame. lifeActive drives LifeBegin and LifeEnd, so life toggles on the
		/// first frame the flag changes. The graphics and alpha easing at the end run even when
		/// there is no life.
		/// </summary>
		public void Update(float elapsed, bool lifeActive)
		{
			// AI logic here
			if (lifeActive) 
			{
				if (!isLife)
					LifeBegin ();
			} else {
				if (isLife)
					LifeEnd ();
			}

			if (lifeActive && isLife) 
			{
				if (phase == 0) 
				{	// EVOLVING
					barAlpha.Value = 0;
					phaseAlpha.Value = 0;

					if (body.shield != null)
						body.shield.ShieldActive = false; 
					
					// Progress doubles when the body has its own orbit. From the starting -4 to 25
					// takes 29 seconds, or 14.5 seconds in orbit, with speedFactor 1.
					evolutionTime += elapsed * speedFactor * (body.ownOrbit != null ? 2 : 1);
					float ratio = evolutionTime / totalEvolutionTime;
					if (ratio >= 1f)
					{
						// Phase stays 1 here. CalculatePhase is only called by the event handlers
						// and SetLife, so a higher level shows up after the next event.
						phase = 1; // evolution end, kaboom
						if (body.shield != null)
							body.shield.SetShield (5f);
					}
					else 
					{
						if (ratio > 0) 
						{
							symbolAlpha.Value = 1f;
							for (int i = 0; i < lifeSymbols.Length; ++i) {
								// quadEaseIn receives ratio as the time over a duration of 1,
								// easing from 0 to a full step of rotationSpeed * 0.2 * elapsed.
								// While ratio is still negative, as it is just after LifeBegin,
								// the symbols stay hidden and do not turn.
								float newRotation = Ease.quadEaseIn (ratio, 0, lifeSymbols [i].rotationSpeed * 0.2f * elapsed, 1.0f);
								lifeSymbols [i].rotation += newRotation;
							}
						} else {
							symbolAlpha.Value = 0;
						}
					}
				} else 
				{	// GOT LIFE
					symbolAlpha.Value = 0;
					phaseAlpha.Value = 1;
					// Pinning the timer keeps evolution finished even though this value is still
					// read elsewhere.
					evolutionTime = totalEvolutionTime;  // we no longer need to evolve, but we keep going
					innerBarGraphic.rotation += innerBarGraphic.rotationSpeed * elapsed;
					if (queue.Count > 0) 
					{
						barAlpha.Value = 1f;
						queueTime += elapsed * speedFactor;
						float ratio = 1f;
						// If the factor is zero, ratio stays 1 and the head item finishes on its
						// first frame, avoiding a division by zero. For example, an item time of 3
						// with factor 2 takes 6 seconds at speedFactor 1.
						if (GameStats.Adjust_LifeCreationTime_Factor.Value != 0)
							ratio = queueTime / (queue.Peek().time * GameStats.Adjust_LifeCreationTime_Factor.Value);
						// Maps build progress onto one of nine bar frames, and shows the head
						// item's icon in the inner bar.
						barGraphic.SetAnim (GetBarGraphicOnRatio (ratio));
						innerBarGraphic.SetAnim (queue.Peek().animIndex);

						// QueueEnd runs before Dequeue because it reads the head item's type. If a
						// spawn is refused because slots are full or the world creator declines,
						// the item is still removed.
						if (ratio >= 1f) 
						{
							// create ship, activate turret or create missile turret
							QueueEnd (queue.Peek().type);
							queue.Dequeue ();
							queueTime = 0f;
						}
					} else {
						barAlpha.Value = 0f;
					}

					if (body.shield != null) 
					{
						body.shield.ShieldActive = true;
						// The maximum shield grows with level: level 0 gives 20, and level 3 gives
						// 65.
						float shieldStrength = xp.Level * 15 + 20;
						body.shield.SetMaxShield (shieldStrength);
					}
						
					// The cooldown is clamped at 0, so AttackingAsteroids then depends only on the
					// shield.
					asteroidAttackCooldown -= elapsed;
					if (asteroidAttackCooldown < 0)
						asteroidAttackCooldown = 0;
				}
			}

			// This throws for any phase above 5, even while life is inactive.
			phaseGraphic.SetAnim (GetAnimIndexOnPhase ());
			phaseGraphic.rotation += phaseGraphic.rotationSpeed * elapsed;
			symbolAlpha.Update (elapsed);
			barAlpha.Update (elapsed);
			phaseAlpha.Update (elapsed);

			barGraphic.SetAlpha (barAlpha.Value * 0.7f);
			innerBarGraphic.SetAlpha (barAlpha.Value * 1f);
			phaseGraphic.SetAlpha (phaseAlpha.Value * 0.7f);
			for (int i = 0; i < lifeSymbols.Length; ++i)
				lifeSymbols [i].SetAlpha (symbolAlpha.Value);
		}

		public void UpdateTurrets(float elapsed)
		{
			for (int i = 0; i < turrets.Count; ++i)
			{
				turrets [i].Update (elapsed);
			}
		}

		/// <summary>
		/// While evolving, each unit of damage costs 4 seconds of progress, floored at -4. For
		/// example, 10 minus 2 * 4 gives 2. Any other phase, including -1, calls LifeEnd.
		/// </summary>
		public void MinorDamage(float amount, float rotation)
		{
			if (phase == 0) {
				evolutionTime -= amount * 4f;
				if (evolutionTime < -4f)
					evolutionTime = -4f;
			}
			else
				LifeEnd ();
		}

		/// <summary>
		/// Resets everything for a fresh evolution. The striker and turret items queued here only
		/// start building once the phase leaves 0, because Update processes the queue only in the
		/// evolved branch.
		/// </summary>
		public void LifeBegin()
		{
			isLife = true;
			if (world != null)
				world.activeLife.Add (this);
			
			// Starting below zero keeps the symbols hidden, since ratio must be positive before
			// they fade in.
			evolutionTime = -4;
			// Requires body to be a Planet.
			UpdateSpecial ((body as Planet).specials);
			phase = 0;
			asteroidAttackCooldown = 0;
			queueTime = 0;
			ClearShipIgnores ();
			phaseAlpha.Value = 0;
			xp.SetExperience (0);
			if (world != null)
			{
				FillShipSlots ();
				FillTurretSlots ();
			}
			kills = 0;
		}

		/// <summary>
		/// Tears down life. Turrets are removed from the world. Ships are not destroyed: each
		/// becomes a nomad at its current position before the list is cleared.
		/// </summary>
		public void LifeEnd()
		{
			isLife = false;
			if (world != null)
				world.activeLife.Remove (this);

			// The burst scales with phase, so this check must read phase before it is set to -1
			// below.
			if (world != null && phase > 0) 
			{
				world.Particles.CreateCircularSparks (body.position, body.velocity, 20 * phase, 0, 300, 1.0f);
				world.Particles.CreateCircularShipPlume (body.position, body.velocity, Color.White, 40 * phase, 0, 100 + 40 * phase, 1.0f);
			}

			phase = -1;
			queue.Clear ();
			queueTime = 0;
			symbolAlpha.Value = 0;
			barAlpha.Value = 0;
			phaseAlpha.Value = 0;

			if (body.shield != null)
			{
				body.shield.ShieldActive = false;
				body.shield.SetShield (0f);
			}

			// The turrets are removed from the world here, before the list is cleared.
			for (int i = 0; i < turrets.Count; ++i) {
				world.RemoveObject (turrets [i]);
			}
			turrets.Clear ();
			for (int i = ships.Count - 1; i >= 0; i--) {
				ships[i].SetNomad (ships[i].position);
			}
			ships.Clear ();
			ClearShipIgnores ();
		}

		public void OwnShipDestroyedEvent(GameObject cause)
		{
			// issue replacement ship after death
			int freeShipSlots = FreeShipSlots ();
			// A null cause queues nothing, but the phase is still recomputed and free slots are
			// still topped up with strikers. At most one replacement of a chosen type is queued,
			// using the free slot count taken before.
			if (cause != null)
			{
				if (cause.objectType == ObjectType.Ship)
				{
					if (freeShipSlots > 0)
					{
						if (Funk.Chance(60)) // a bit higher probability of capital than striker
							AddToQueue(5f, LifeBuildType.Capital);
						else
							AddToQueue(3f, LifeBuildType.Striker);
					}
					SendIdleShipsToTarget(cause, 100f);
					TagTargetForOtherSystemLife ( cause, 30f);
				}
				else if (cause.objectType == ObjectType.Turret)
				{
					if (freeShipSlots > 0)
					{
						if (Funk.Chance(80))
							AddToQueue (5f, LifeBuildType.Heavy);
						else {
							if (Funk.Chance (30))
								AddToQueue (5f, LifeBuildType.Capital);
							else
								AddToQueue (3f, LifeBuildType.Striker);
						}
					}
					SendIdleShipsToTarget(cause, 100f);
					TagTargetForOtherSystemLife(cause, 50f);
				}
				else if (cause.objectType == ObjectType.Body) 
				{
					Body causeBody = cause as Body;
					if (freeShipSlots > 0) {
						if (causeBody.bodyType == BodyType.Asteroid) {
							if (Funk.Chance (20))
								AddToQueue (5f, LifeBuildType.Capital);
							else
								AddToQueue (3f, LifeBuildType.Striker);
						} else if (causeBody.bodyType == BodyType.Planet || causeBody.bodyType == BodyType.Star) {
							if (!FriendlyBody (causeBody) && cause != causeBody)
								AddToQueue (5f, LifeBuildType.Heavy);
							else
								AddToQueue (3f, LifeBuildType.Striker);
						}
					}
				}
			}
			// calculate phase
			CalculatePhase ();
			// Any slots still free after the chosen replacement are filled with strikers. Queued
			// items count as taken, so this never overfills.
			FillShipSlots ();
		}

		/// <summary>
		/// Only enemy ships give experience (1 per kill), but kills counts every object passed in.
		/// </summary>
		public void EnemyShipDestroyedEvent(GameObject killed)
		{
			if (killed.objectType == ObjectType.Ship) {
				xp.AddExperience (1f);
				TagTargetForOtherSystemLife (killed, 20f);
			}

			// kills feeds the player objective when this body's orbit parent is
			// world.Player.Control.
			kills += 1;
			if (body.ownOrbit != null && body.ownOrbit.parent == world.Player.Control)
			{
				world.WorldObjectives.PlayerLifeDestroyedShip (kills);
			}

			// Turrets are topped up before ships, so their build items sit ahead of new strikers
			// in the queue.
			CalculatePhase ();
			FillTurretSlots ();
			FillShipSlots ();
		}

		/// <summary>
		/// Ignored until life has evolved. Hits from ships and asteroids give 0.05 experience per
		/// unit of damage, so a hit of 20 gives 1 point.
		/// </summary>
		public void OwnPlanetHitEvent(GameObject cause, float amount)
		{
			if (phase < 1)
				return;

			if (cause != null)
			{
				if (cause.objectType == ObjectType.Ship) {
					xp.AddExperience (0.05f * amount);
					SendIdleShipsToTarget (cause, 100f);
				} else if (cause.objectType == ObjectType.Body) {

					// Within this branch, body is the hitting asteroid, not the field.
					Body body = cause as Body;
					if (body.bodyType == BodyType.Asteroid) {
						xp.AddExperience (0.05f * amount);
						// Each asteroid hit adds 3 seconds of asteroid aggression.
						asteroidAttackCooldown += 3f;
						// Caps the cooldown at 20 but leaves the 200000 "forever" value from
						// SetHatesAsteroidsForever untouched.
						if (asteroidAttackCooldown > 20 && asteroidAttackCooldown < 100000f)
							asteroidAttackCooldown = 20;
					}
				}

			}

			CalculatePhase ();
			FillTurretSlots ();
			FillShipSlots ();
		}

		public void EnemyPlanetHitEvent(GameObject hurtPlanet, float amount)
		{

		}

		public void TurretDestroyedEvent()
		{

		}
			
		/// <summary>
		/// Only active ships in state 0 are considered, each rolling the percentage separately.
		/// </summary>
		public void SendIdleShipsToTarget(GameObject target, float percentageChanceOfSend)
		{
			for (int i = 0; i < ships.Count; ++i) 
			{
				// State 0 is treated as idle and state 1 as attacking a target.
				if (ships [i].isActive && ships [i].states.ActiveState == 0) 
				{
					if (Funk.Chance (percentageChanceOfSend)) 
					{
						// Strikers, capitals and auras attack a non-friendly ship by switching to
						// state 1. Heavies, friendly ships and non-ship targets just move to the
						// target's relative position.
						if (target != null && target.isActive && target.objectType == ObjectType.Ship &&
								(ships [i].shipType == ShipType.Striker || ships [i].shipType == ShipType.Capital || ships [i].shipType == ShipType.Aura)) 
						{
							if (!ships [i].FriendlyShip ((Ship)target)) 
							{
								ships [i].target = target;
								ships [i].states.ChangeToState (1);
							} 
							else 
							{
								ships [i].targetPosition = target.RelativePosition;
							}
						} 
						else 
						{
							ships [i].targetPosition = target.RelativePosition;
						}
					}
				}
			}
		}

		/// <summary>
		/// Spreads a target to the evolved planets orbiting directly around this body's tree top,
		/// skipping this body. A body with no orbit of its own spreads nothing.
		/// </summary>
		public void TagTargetForOtherSystemLife(GameObject target, float percentageChanceOfSend)
		{
			// loop over the moons of the top of the system and send their idle ships after the target.
			if ( body.ownOrbit != null) 
			{
				// get the top of the tree, hyerarchy -> moon is child to planet gets shipsToAttackPlanets sent their way
				// Planet -> moon -> bluemoon (I know the latter is a play on words because that's supposed to be a rare occurrence)
				// Planet -> bluemoon
				Body bodyParent = world.Orbits.TopOfOrbitTree (body.ownOrbit);

				// Only direct moon orbits of the top body are scanned, and non-planet moons are
				// skipped.
				for (int i = 0; i < bodyParent.moonOrbits.Count; ++i) 
				{
					if (bodyParent.moonOrbits [i].moon.bodyType != BodyType.Planet)
						continue;
					Planet planet = bodyParent.moonOrbits [i].moon as Planet;
					if (!planet.life.HasEvolvedLife || planet == this.body)
						continue;
					planet.life.SendIdleShipsToTarget (target, percentageChanceOfSend);
				}
			}
		}

		/// <summary>
		/// The value stays above the 100000 threshold that OwnPlanetHitEvent never clamps, so only
		/// decay at one unit per second reduces it.
		/// </summary>
		public void SetHatesAsteroidsForever()
		{
			asteroidAttackCooldown = 200000;
		}

		/// <summary>
		/// Duplicates are skipped, so each system appears at most once.
		/// </summary>
		public void SetIgnoresSystem(Body body)
		{
			if (!ignoreSystems.Contains (body)) {
				ignoreSystems.Add (body);
			}
		}

		public void ClearShipIgnores()
		{
			ignoreSystems.Clear ();
		}

		/// <summary>
		/// A body in an orbit is matched through its tree top, so ignoring one system covers all of
		/// that system's bodies.
		/// </summary>
		public bool IsIgnoringBody(Body body)
		{
			if (ignoreSystems.Count == 0)
				return false;
			// A body with no orbit is matched by itself.
			if (body.ownOrbit == null) {
				return ignoreSystems.Contains (body); // if not in an orbit => we are attacking our planet, so we will need to check the body itself.
			} else {
				return ignoreSystems.Contains (world.Orbits.TopOfOrbitTree (body.ownOrbit));
			}
		}

		/// <summary>
		/// Tops up only with strikers. For example, with 5 slots, 2 ships and 1 queued capital,
		/// TotalShips is 3 and 2 strikers are queued.
		/// </summary>
		public void FillShipSlots()
		{
			int freeShipSlots = FreeShipSlots();
		
			if (freeShipSlots <= 0)
				return; // full
			
			for (int i = 0; i < freeShipSlots; ++i) 
			{
				AddToQueue(3f, LifeBuildType.Striker);
			}
		}

		/// <summary>
		/// Turret items take 4 seconds each before the creation-time factor.
		/// </summary>
		public void FillTurretSlots()
		{
			int freeTurretSlots = FreeTurretSlots ();

			if (freeTurretSlots <= 0)
				return; // full

			for (int i = 0; i < freeTurretSlots; ++i) 
			{
				AddToQueue(4f, LifeBuildType.Turret);
			}
		}
		
		public int FreeShipSlots()
		{
			return ShipSlots - TotalShips();
		}

		public int FreeTurretSlots()
		{
			return TurretSlots - TotalTurrets();
		}

		/// <summary>
		/// animIndex is the sprite passed to innerBarGraphic.SetAnim while the item builds. A type
		/// without a case, such as MissileTurret, keeps -1.
		/// </summary>
		public void AddToQueue(float time, LifeBuildType type)
		{
			int animIndex = -1;
			switch (type) {
			case LifeBuildType.Striker:
				animIndex = 48;
				break;
			case LifeBuildType.Capital:
				animIndex = 46;
				break;
			case LifeBuildType.Turret:
				animIndex = 49;
				break;
			case LifeBuildType.Heavy:
				animIndex = 47;
				break;
			case LifeBuildType.Aura:
				animIndex = 45;
				break;
			}
			queue.Enqueue (new LifeBuildItem (time, type, animIndex));
		}

		/// <summary>
		/// Types without a case, such as MissileTurret, spawn nothing.
		/// </summary>
		public void QueueEnd(LifeBuildType type)
		{
			switch (type) {
			case LifeBuildType.Striker :
				SpawnStriker (true);
				break;
			case LifeBuildType.Capital :
				SpawnCapital (true);
				break;
			case LifeBuildType.Heavy :
				SpawnHeavy (true);
				break;
			case LifeBuildType.Aura :
				SpawnAura (true);
				break;
			case LifeBuildType.Turret :
				SpawnTurret (true);
				break;
			}
		}

		public int TotalAmount(ShipType shipType, LifeBuildType buildType)
		{
			return AmountInShips (shipType) + AmountInQueue (buildType);
		}

		public int TotalAmount(TurretType turretType, LifeBuildType buildType)
		{
			return AmountInTurrets (turretType) + AmountInQueue (buildType);
		}

		/// <summary>
		/// ships.Count includes inactive ships, unlike AmountInShips, which counts only active
		/// ones.
		/// </summary>
		public int TotalShips()
		{
			return ships.Count + AmountInQueue (LifeBuildType.Striker) + AmountInQueue (LifeBuildType.Heavy) +
							AmountInQueue (LifeBuildType.Capital) + AmountInQueue (LifeBuildType.Aura);
		}

		/// <summary>
		/// Active basic turrets plus queued turrets, and active missile turrets plus queued missile
		/// turrets.
		/// </summary>
		public int TotalTurrets()
		{
			return TotalAmount (TurretType.Basic, LifeBuildType.Turret) + TotalAmount (TurretType.Missile, LifeBuildType.MissileTurret);
		}

		/// <summary>
		/// Enumerating the queue leaves it unchanged; the cost is linear in the queue length.
		/// </summary>
		public int AmountInQueue(LifeBuildType buildType)
		{
			int ret = 0;
			foreach (LifeBuildItem item in queue) 
			{
				if (item.type == buildType)
					ret += 1;
			}
			return ret;
		}

		/// <summary>
		/// Inactive ships left in the list are not counted.
		/// </summary>
		public int AmountInShips(ShipType shipType)
		{
			int ret = 0;
			for (int i = 0; i < ships.Count; ++i) 
			{
				if (ships [i].isActive && ships [i].shipType == shipType)
					ret += 1;
			}
			return ret;
		}

		public int AmountInTurrets(TurretType turretType)
		{
			int ret = 0;
			for (int i = 0; i < turrets.Count; ++i) 
			{
				if (turrets [i].isActive && turrets [i].turretType == turretType)
					ret += 1;
			}
			return ret;
		}

		/// <summary>
		/// The four Spawn methods for ships share this shape. The limit is checked against spawned
		/// ships only, not the queue, and world.God.Create can refuse the spawn. The new ship takes
		/// the body's velocity and 100 thrust.
		/// </summary>
		public void SpawnStriker(bool useAudio)
		{
			// Each guard failure returns without spawning; QueueEnd still dequeues its item.
			if (ships.Count >= ShipSlots || !world.God.Create.CanCreateShip<Striker>(world.strikers))
				return;

			Striker newStriker = Striker.NewStriker (world.strikers, Vector2.Zero, this);

			Vector2 pos;
			float angle;
			ShipSpawnPoint(out pos, out angle, newStriker.radius);
			newStriker.position = pos;
			newStriker.velocity = body.velocity;
			newStriker.thrust = 100f;
			// The ship faces opposite to the offset from the body given by ShipSpawnPoint.
			newStriker.rotation = angle + MathHelper.Pi;

			ships.Add (newStriker);
			if (useAudio)
				world.Audio.PlayBasicCue ("spawned_striker", body.emitter, world.Camera);
		}

		public void SpawnCapital(bool useAudio)
		{
			if (ships.Count >= ShipSlots || !world.God.Create.CanCreateShip<Capital>(world.capitals))
				return;
			
			Capital newCapital = Capital.NewCapital (world.capitals, Vector2.Zero, this);

			Vector2 pos;
			float angle;
			ShipSpawnPoint(out pos, out angle, newCapital.radius);
			newCapital.position = pos;
			newCapital.velocity = body.velocity;
			newCapital.thrust = 100f;
			newCapital.rotation = angle + MathHelper.Pi;

			ships.Add (newCapital);
			if (useAudio)
				world.Audio.PlayBasicCue ("spawned_capital", body.emitter, world.Camera);
		}

		public void SpawnHeavy(bool useAudio)
		{
			if (ships.Count >= ShipSlots || !world.God.Create.CanCreateShip<Heavy>(world.heavys))
				return;
			
			Heavy newHeavy = Heavy.NewHeavy (world.heavys, Vector2.Zero, this);

			Vector2 pos;
			float angle;
			ShipSpawnPoint(out pos, out angle, newHeavy.radius);
			newHeavy.position = pos;
			newHeavy.velocity = body.velocity;
			newHeavy.thrust = 100f;
			newHeavy.rotation = angle + MathHelper.Pi;

			ships.Add (newHeavy);
			if (useAudio)
				world.Audio.PlayBasicCue ("spawned_heavy", body.emitter, world.Camera);
		}

		public void SpawnAura(bool useAudio)
		{
			if (ships.Count >= ShipSlots || !world.God.Create.CanCreateShip<Aura>(world.auras))
				return;
			
			Aura newAura = Aura.NewAura (world.auras, Vector2.Zero, this);

			Vector2 pos;
			float angle;
			ShipSpawnPoint(out pos, out angle, newAura.radius);
			newAura.position = pos;
			newAura.velocity = body.velocity;
			newAura.thrust = 100f;
			newAura.rotation = angle + MathHelper.Pi;

			ships.Add (newAura);
			if (useAudio)
				world.Audio.PlayBasicCue ("spawned_aura", body.emitter, world.Camera);
		}

		/// <summary>
		/// Best-candidate sampling: each random angle is scored by its smallest angular gap to any
		/// existing turret, and the largest gap wins. With 2 basic turrets, 10 candidates are
		/// tried.
		/// </summary>
		public void SpawnTurret(bool useAudio)
		{
			if (turrets.Count >= TurretSlots)
				return;
			float bestAngle = Funk.RandAngle();
			float bestDist = float.MinValue;

			// try several random angles and keep the one farthest from the other turrets
			int tries = (AmountInTurrets(TurretType.Basic) * 3 + 4);
			// Both basic and missile turrets count as neighbours when scoring a candidate.
			for (int i = 0; i < tries; ++i) 
			{
				float candidate = Funk.RandAngle ();

				// With no turrets, every candidate scores MaxValue. The first one beats the
				// starting MinValue and later ones never exceed it, so it is kept.
				float smallestDiff = float.MaxValue;
				for (int j = 0; j < turrets.Count; ++j) 
				{
					Turret turret = turrets [j];
					float rotation = Funk.AbsAngleDiff (turret.rotation, candidate);
					if (rotation < smallestDiff)
						smallestDiff = rotation;
				}
				if (smallestDiff > (float)bestDist) {
					bestAngle = candidate;
					bestDist = smallestDiff;
				}
			}
			// bestAngle always comes from a scored candidate, because the first candidate beats
			// bestDist.
			Turret newTurret = Turret.NewTurret (world.turrets, (body as Planet), bestAngle);
			turrets.Add (newTurret);
			if (useAudio)
				world.Audio.PlayBasicCue ("spawned_turret", body.emitter, world.Camera);
		}


		/// <summary>
		/// Places a new ship at 1.5 times the sum of the two radii from the body's centre. For
		/// example, a body radius of 40 and a ship radius of 10 give 75.
		/// </summary>
		public void ShipSpawnPoint(out Vector2 pos, out float angle, float shipRadius)
		{
			angle = 0;
			// When moving faster than 100, ships appear on the trailing side, opposite the
			// velocity direction. Otherwise the angle is random.
			if (body.velocity.Length () > 100f)
				angle = Funk.VectorToAngle (body.velocity) + MathHelper.Pi;
			else
				angle = Funk.RandAngle ();
			Vector2 tmp = Funk.Polar (angle, (body.radius + shipRadius) * 1.5f);

			pos = body.position + tmp;
		}

		/// <summary>
		/// Only a positive phase is updated, so evolving or dead life stays as it is. Level 0 gives
		/// phase 1 and level 4 gives phase 5.
		/// </summary>
		public void CalculatePhase()
		{
			if (phase > 0)
				phase = xp.Level + 1;
		}
			

		/// <summary>
		/// Two bodies are friendly when they share a top of orbit tree, or when one is the other's
		/// tree top.
		/// </summary>
		public bool FriendlyBody(Body other)
		{
			if (body.ownOrbit == null && other.ownOrbit != null) 
			{
				return body == world.Orbits.TopOfOrbitTree (other.ownOrbit);
			} 
			else if (body.ownOrbit != null && other.ownOrbit == null) 
			{
				return world.Orbits.TopOfOrbitTree (body.ownOrbit) == other;
			}
			else if (body.ownOrbit != null && other.ownOrbit != null) 
			{
				return world.Orbits.TopOfOrbitTree (body.ownOrbit) == world.Orbits.TopOfOrbitTree (other.ownOrbit);
			}
			// If neither body has an orbit, the result is false, even when other is this body.
			return false;
		}

		/// <summary>
		/// Phases -1 and 0 show no phase graphic.
		/// </summary>
		public int GetAnimIndexOnPhase()
		{
			switch (phase) {
			case -1:
				return -1;
			case 0:
				return -1;
			case 1:
				return 62;
			case 2:
				return 63;
			case 3:
				return 64;
			case 4:
				return 65;
			case 5:
				return 66;
			// This is reached by any phase outside -1 to 5.
			default:
				throw new Exception ("Phase not recognised: " + phase.ToString ());
			}			
		}

		/// <summary>
		/// Maps a progress ratio onto nine bar frames.
		/// </summary>
		public int GetBarGraphicOnRatio(float ratio)
		{
			// Math.Round rounds halves to even, so 0.3125 * 8 = 2.5 gives frame 2 and 0.3 gives
			// 2.4, also frame 2. The value is clamped to 0–8, so overshoot past 1 shows the full
			// bar.
			int num = (int)Math.Round (ratio * 8);
			if (num < 0)
				num = 0;
			if (num > 8)
				num = 8;
			switch (num) {
			case 0 :
				return 50;
			case 1 :
				return 51;
			case 2 :
				return 52;
			case 3 :
				return 53;
			case 4 :
				return 54;
			case 5 :
				return 55;
			case 6 :
				return 56;
			case 7 :
				return 57;
			case 8 :
				return 58;
			default :
				throw new Exception ("Wrong value in GetBarGraphicOnRatio");
			}
		}

		/// <summary>
		/// Drawn in this order: symbols, inner bar, outer bar, then the phase ring.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			for (int i = 0; i < lifeSymbols.Length; ++i) {
				lifeSymbols [i].Draw (spriteBatch, spritesheet, localPosition, localScale);
			}
			innerBarGraphic.Draw (spriteBatch, spritesheet, localPosition, localScale);
			barGraphic.Draw (spriteBatch, spritesheet, localPosition, localScale);
			phaseGraphic.Draw (spriteBatch, spritesheet, localPosition, localScale);
		}

		/// <summary>
		/// Turrets are drawn separately from Draw.
		/// </summary>
		public void DrawTurrets(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
		{
			for (int i = 0; i < turrets.Count; ++i) 
			{
				turrets [i].Draw (spriteBatch, spritesheet, localPosition, localScale);
			}
		}
	}
}
