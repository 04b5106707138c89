/*
 * Runs a boss fight in which a central BossMultiStar anchor holds seven shielded stars and two
 * black holes at fixed offsets, scaled by 30, around a point spawned 4000 units beyond the screen.
 * Begin builds the formation and registers every star for destruction monitoring. StarDestroyed
 * counts the missing stars, posts progress messages and ends the mission as a win at seven. Each
 * frame, Update pins the anchor and black holes, adjusts star shields and drives one
 * BossFiringMechanism per star; a mechanism spawns a moon, spins up its orbit and releases it once
 * the moon heads toward the player. Draw links the surviving stars with faint lines in index
 * order.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;

using SpriteSheetRuntime;

namespace Solar2
{
	public class FinalBoss : Mission, IDrawableObject {

		BossMultiStar boss;
		/// <summary>
		/// Scales the relative offsets below; for example, star 0 at (-40, -9) lands at
		/// bossPosition + (-1200, -270).
		/// </summary>
		const float sizeFactor = 30;

		Vector2 bossPosition = Vector2.Zero;
		Body[] bossStars = new Body[7];
		BlackHole[] blackHoles = new BlackHole[2];
		/// <summary>
		/// Index order runs around the ring, and Draw links each star to the previous surviving
		/// index, so reordering these entries changes the drawn outline.
		/// </summary>
		Vector2[] relativeStarPositions = new Vector2[7] {
			new Vector2(-40f, -9f),
			new Vector2(-18f, -30f),
			new Vector2(18f, -30f),
			new Vector2(40f, -9f),
			new Vector2(32f, 18),
			new Vector2(0f, 30f),
			new Vector2(-32, 18) };
		Vector2[] relativeBlackHolePositions = new Vector2[2] {
			new Vector2(-16, -6),
			new Vector2(16, -6) };

		/// <summary>
		/// Shares its index with bossStars, so mechanism i always fires moons from star i.
		/// </summary>
		BossFiringMechanism[] firingMechanisms = new BossFiringMechanism[7];

		// this spawns in first, and once it disappears, the mission is deemed a failure.
		bool wasOnScreen = false;

		Timer planetSpawnTimer = new Timer(20);
		/// <summary>
		/// Captured in Begin from the player's dark matter state; it raises star and black hole
		/// masses and adds specials to stars and their spawned moons.
		/// </summary>
		bool darkMatterBoss = false;
		bool darkChampionActive = false; // still in god mode, still as dark matter.

		public FinalBoss(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_finalBoss", requiredPlayerBodyType, missionIndicator, requiredMissions) {

			// Built once and reused, because Begin reactivates it and DestroyAll removes it.
			boss = new BossMultiStar(world, world.Graphics);

			// Every mechanism releases moons at an orbit speed of 800, gaining 500 per second
			// while it spins up.
			for (int i = 0; i < bossStars.Length; i++)
				firingMechanisms[i] = new BossFiringMechanism(SpawnPlanetToFire, 800, 500);
		}

		/// <summary>
		/// Places a moon 50 units beyond the parent's systemRadius at a random angle, orbits it
		/// from that same angle, rearranges the parent's orbit tree and returns the orbit for the
		/// mechanism to spin up.
		/// </summary>
		private Orbit SpawnPlanetToFire(Body parent) {
			float sr = parent.systemRadius;
			float theta = Funk.RandAngle();

			Vector2 planetPosition = Funk.Polar(theta, sr + 50) + parent.position;

			Planet moon = Planet.NewPlanet(world.planets, planetPosition,
				(float)Create.RandPlanetMass());
			
			if(darkMatterBoss)
				moon.AddSpecials(2, 0);

			Orbit o = world.Orbits.InitiateOrbit(parent, moon,
				Create.OrbitSpeed(), theta);
			world.Orbits.ArrangeOrbitTree(parent, out sr);

			moon.easedScale.AbsoluteValue = 0.0001f;
			moon.easedScale.Value = moon.scale;

			moon.scale = 0.0001f;

			return o;
		}

		public override void Update(float elapsed) {
			if (boss.isActive) {
				boss.Update(elapsed);
				// Moves the anchor a sixth of the remaining gap each frame and clears its
				// velocity, so gravity cannot drag it off; an offset of 60 closes by 10.
				Vector2 pull = bossPosition - boss.position;
				boss.position += pull / 6;
				boss.velocity = Vector2.Zero;
			}

			for (int i = 0; i < blackHoles.Length; i++) {
				if (blackHoles[i] == null)
					continue;

				// A black hole that is no longer active is nulled, so later frames and DestroyAll
				// skip it.
				if (!blackHoles[i].isActive) {
					blackHoles[i] = null;
					continue;
				}
                blackHoles[i].position = bossPosition + relativeBlackHolePositions[i] * sizeFactor;
                blackHoles[i].velocity = Vector2.Zero;
			}

			for (int i = 0; i < bossStars.Length; i++) {
				if (bossStars[i] != null) {
					// When a shield falls below zero it is switched off; otherwise its maximum is
					// set to the current value every frame, so the maximum follows each loss.
					if(bossStars[i].shield.ShieldValue < 0 && bossStars[i].shield.ShieldActive) {
						bossStars[i].shield.ShieldActive = false;
					}
					else if(bossStars[i].shield.HasShield) {
						bossStars[i].shield.SetMaxShield(bossStars[i].shield.ShieldValue);
					}
				}

				// Stars that start with planets begin firing only once their moonOrbits are empty;
				// dead stars stop their mechanism; the others aim at the player only while the
				// player controls a body.
				if (!firingMechanisms[i].IsActive &&
					bossStars[i] != null &&
					bossStars[i].isActive &&
					bossStars[i].moonOrbits.Count == 0)
					firingMechanisms[i].Activate(bossStars[i]);
				else if (bossStars[i] == null || !bossStars[i].isActive)
					firingMechanisms[i].Deactivate();
				else if (world.Player.Control != null)
					firingMechanisms[i].Update(elapsed, world.Player.Control.position);
			}
			
			// The dark champion chance is lost for good if default god mode ends or the player
			// stops being dark matter.
			if (darkChampionActive && (!GameStats.IsDefaultGod() || !world.Player.isDarkMatter())) {
				darkChampionActive = false;				
			}

			// mission fail if the boss goes off-radar.
			if (!wasOnScreen) {
				// The boss point must first come within a 300 margin of the camera; after that,
				// drifting beyond an 8000 margin fails the mission.
				if (world.Camera.OnScreen(bossPosition, 300))
					wasOnScreen = true;
			}
			else {
				if (!world.Camera.OnScreen(bossPosition, 8000)) {
					api.EndMission(false);
					api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_finalboss_fail2"), 8);
					world.Music.PlayAmbient();
				}
			}
		}

		public override void Begin() {
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_finalboss_msg1_1"), 16);

			world.Music.PlayAmbient();
			world.Music.PlayTrack("music_boss", false);

			// The point is placed 4000 beyond the screen from the player in a random direction,
			// and the clearing and quarantine below are both centred on it.
			bossPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
			world.DespawnAllAroundPoint(bossPosition, 3000);
			api.AddQuarantine(QuarantineType.Nothing, bossPosition, 3000);
			boss.ActivateBoss(bossPosition);

			darkMatterBoss = world.Player.isDarkMatter();
			darkChampionActive = darkMatterBoss;

			float temp;
			for (int i = 0; i < bossStars.Length; i++) {
				// createCustomStar is passed Create.CustomMass, and this line sets its value to
				// 3500 for a dark matter boss or 1950 otherwise.
				Create.CustomMassValue = darkMatterBoss ? 3500 : 1950;
				// temp receives an out value here and is then passed by ref to both
				// createCustomPlanet calls for the same star.
				bossStars[i] = world.God.Create.createCustomStar(bossPosition + relativeStarPositions[i] * sizeFactor, 1, Create.CustomMass, out temp);
				bossStars[i].shield.ShieldActive = true;
				bossStars[i].shield.SetMaxShield(160);
				bossStars[i].shield.SetShield(160);

				if (darkMatterBoss) ((Star)bossStars[i]).AddSpecials(21, 0);

				// Stars 1, 2, 4 and 6 each get two planets with a random last argument of 0 or 1;
				// stars 0, 3 and 5 start firing at once.
				if (i == 1 || i == 2 || i == 4 || i == 6) {
					world.God.Create.createCustomPlanet(bossStars[i], ref temp, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
					world.God.Create.createCustomPlanet(bossStars[i], ref temp, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
				}
				else {
					firingMechanisms[i].Activate(bossStars[i]);
				}

				// An orbit of speed 0 around the anchor, taken at the star's current angle, keeps
				// the star fixed in the formation.
				world.Orbits.InitiateOrbit(boss, bossStars[i], 0, Funk.VectorToAngle(bossStars[i].position - bossPosition));

				api.AddMissionObject((GameObject)bossStars[i]);
				api.MonitorDestruction(0, this.StarDestroyed, bossStars[i]);
			}
			// Black hole mass is 39000 against a dark matter player and 32000 otherwise.
			for (int i = 0; i < 2; i++) {
				float tarMass = darkMatterBoss ? 39000 : 32000;
				blackHoles[i] = BlackHole.NewBlackHole(world.blackHoles, bossPosition + relativeBlackHolePositions[i] * sizeFactor, tarMass);
				api.AddMissionObject(blackHoles[i]);
			}

			api.AddSimpleDistanceIndicator(bossPosition, Color.White, 0.7f, 6000);
			api.AddMissionObject(boss);
		}

		/// <summary>
		/// Nulls every slot that is empty or inactive and counts them; lastStar ends as the
		/// highest-index survivor. For example, the third destruction gives a count of 3 and queues
		/// msg2_3.
		/// </summary>
		private void StarDestroyed(int eventID) {
			int count = 0;
			Body lastStar = null;
			for (int i = 0; i < bossStars.Length; i++) {
				if (bossStars[i] == null || !bossStars[i].isActive) {
					bossStars[i] = null;
					count++;
				}
				if (bossStars[i] != null) {
					lastStar = bossStars[i];
				}
			}

			// A count below 7 clears earlier messages before the new one; at 7, the existing
			// messages are left in place.
			if (count < 7) {
				api.ClearAllMessages();
			}

			switch (count) {
				case 1:
					api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_finalboss_msg2_1"), 16);
					break;
				case 2:
					api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_finalboss_msg2_2"), 16);
					break;
				case 3:
					api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_finalboss_msg2_3"), 16);
					break;
				case 4:
					api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_finalboss_msg2_4"), 16);
					break;
				case 5:
					api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_finalboss_msg2_5"), 16);
					break;
				case 6:
					api.ClearAllSimpleIndicators();
					// With one star left, the indicator points at it.
					api.AddSimpleIndicator(lastStar, Color.White, 0.6f);
					api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_finalboss_msg2_6"), 8);
					break;
				case 7:
					// The objective is tried only if the player kept dark matter and default god
					// mode for the whole fight.
					if(darkChampionActive) {
						world.WorldObjectives.TryTripObjective("o_darkChampion");
					}
					api.EndMission(true);
					world.God.BeginEndgame(GameStage.Final);
					break;
			}
		}

		public override void MissionFail(MissionFailReason reason) {
			switch (reason) {
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					api.EndMission(false);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_finalboss_abort"), 8);
					world.Music.PlayAmbient();
					break;
				case MissionFailReason.PlayerControlChange:
					// A control change fails the mission only when the player controls a body that
					// is not the required type.
					if (world.Player.Control != null
									&& !PlayerIsRequiredType()) {
						api.EndMission(false);
						world.Music.PlayAmbient();
						api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_finalboss_cheat"), 8);
					}
					break;
				case MissionFailReason.PlayerDestroyed:
					// Only player death passes a second true argument to EndMission.
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_finalboss_fail"), 8);
					world.Music.PlayAmbient();
					break;
			}
		}

		/// <summary>
		/// Clears the api's monitors, indicators, mission objects and quarantine before DestroyAll,
		/// then resets the flags so the next Begin captures them again.
		/// </summary>
		public override void Reset() {
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();

			wasOnScreen = false;

			DestroyAll();

			planetSpawnTimer.Reset();
			darkMatterBoss = false;
			darkChampionActive = false;
		}

		/// <summary>
		/// Removes the black holes, explodes stars that are still active, stops every firing
		/// mechanism on an occupied slot and removes the anchor.
		/// </summary>
		private void DestroyAll() {
			for (int i = 0; i < blackHoles.Length; i++) {
				if (blackHoles[i] == null)
					continue;
				world.RemoveObject(blackHoles[i]);
				blackHoles[i] = null;
			}
			for (int i = 0; i < bossStars.Length; i++) {
				if (bossStars[i] == null)
					continue;
				if (bossStars[i].isActive)
					((Star)bossStars[i]).Explode();
				firingMechanisms[i].Deactivate();
				bossStars[i] = null;
			}
			boss.Remove();
		}

		/// <summary>
		/// Draws one line from each surviving star to the previous surviving index; with all seven
		/// alive this draws seven lines and closes the ring.
		/// </summary>
		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet) {
			if (!boss.isActive) return;
			for (int i = 0; i < bossStars.Length; i++) {
				if (bossStars[i] == null)
					continue;
				Body prev = FindPrevious(i);
				if (prev == null || prev == bossStars[i]) continue;
				DrawLine(spriteBatch, spriteSheet,
					bossStars[i].position,prev.position);
			}
		}

		/// <summary>
		/// Steps backward with wraparound; for starIndex 0 it checks 6, then 5, and so on, and it
		/// returns null once it reaches starIndex again.
		/// </summary>
		private Body FindPrevious(int starIndex) {
			int index = starIndex;
			while (true) {
				index--;
				if (index < 0)
					index = bossStars.Length - 1;
				if (index == starIndex)
					break;
				if (bossStars[index] != null)
					return bossStars[index];
			}
			return null;
		}

		private void DrawLine(SpriteBatch spriteBatch, SpriteSheet spriteSheet,
			Vector2 pos1, Vector2 pos2) {

			// Anim 43 is stretched along X to the gap length and scaled to 0.4 on Y; for example,
			// a 300-unit gap over a 60-pixel frame gives a scale of 5.
			Anim a = spriteSheet.GetAnim(43);
			Rectangle r = a.GetRectangle();

			Vector2 difference = (pos1 - pos2);

			float length = difference.Length();
			float rotation = (float)Math.Atan2(difference.Y, difference.X);
			float scale = length / r.Width;

			// The origin sits at the frame's left middle, so the line starts at pos2 and rotates
			// toward pos1.
			Vector2 rotatePoint = new Vector2(0, r.Height / 2);

			spriteBatch.Draw(spriteSheet.Texture, pos2, r, Color.White * 0.25f, rotation, rotatePoint, new Vector2(scale, 0.4f), SpriteEffects.None, 1f);
		}
	}

	/// <summary>
	/// Cycles through Cooldown, SpoolingUp and FiringWhenReady: it spawns a moon on the parent,
	/// speeds up its orbit, releases it when it is aimed, then cools down again.
	/// </summary>
	public class BossFiringMechanism {

		enum State { SpoolingUp, FiringWhenReady, Cooldown }

		Body parent;
		bool isActive = false;
		public bool IsActive { get { return isActive; } }
		Orbit currentOrbit;

		Timer cooldownTimer = new Timer(2);
		State state = State.Cooldown;

		SpawnBodyInFiringMechanism spawnFunction;
		float firingSpeed;
		float speedIncreasePerSecond;

		public BossFiringMechanism(SpawnBodyInFiringMechanism spawnFunction, float firingSpeed, float speedIncreasePerSecond) {
			this.spawnFunction = spawnFunction;
			this.firingSpeed = firingSpeed;
			this.speedIncreasePerSecond = speedIncreasePerSecond;
		}

		/// <summary>
		/// Always starts in Cooldown with a reset timer, so the first moon waits one full cooldown.
		/// </summary>
		public void Activate(Body parent) {
			isActive = true;
			this.parent = parent;
			state = State.Cooldown;
			cooldownTimer.Reset();
		}

		public void Deactivate() {
			isActive = false;
			parent = null;
			currentOrbit = null;
		}

		public void Update(float elapsed, Vector2 target) {
			// Deactivates itself once its parent is gone or inactive.
			if (parent == null || !parent.isActive)
				isActive = false;

			if (!isActive)
				return;

			switch (state) {
				case State.SpoolingUp:
					// unlikely, but possible if the orbiting body got destroyed.
					if (currentOrbit == null || (currentOrbit != null && currentOrbit.moon == null)) {
						state = State.Cooldown;
						cooldownTimer.Reset();
					}
					else {
						// Speeds up in the orbit's current direction until the speed reaches
						// firingSpeed; at 500 per second, going from 100 to 800 takes 1.4 seconds.
						if (Math.Abs(currentOrbit.PerpSpeed) < firingSpeed) {
							if (currentOrbit.PerpSpeed < 0)
								currentOrbit.PerpSpeed -= elapsed * speedIncreasePerSecond;
							else
								currentOrbit.PerpSpeed += elapsed * speedIncreasePerSecond;
						}
						else {
							state = State.FiringWhenReady;
						}
					}
					break;
				case State.FiringWhenReady:
					if (currentOrbit == null || (currentOrbit != null && currentOrbit.moon == null)) {
						state = State.Cooldown;
						cooldownTimer.Reset();
					}
					else {
						// keep getting faster regardless of direction, to make sure it actually fires.
						if (Math.Abs(currentOrbit.PerpSpeed) < firingSpeed) {
							if (currentOrbit.PerpSpeed < 0)
								currentOrbit.PerpSpeed -= elapsed * speedIncreasePerSecond;
							else
								currentOrbit.PerpSpeed += elapsed * speedIncreasePerSecond;
						}

						Vector2 difference = target - currentOrbit.moon.position;
						// Releases the moon when its velocity is within pi/20 of the direction to
						// the target; the timer was reset at spawn and is not updated outside
						// Cooldown, so a full cooldown follows.
						if (Funk.AbsAngleDiff(
							Funk.VectorToAngle(difference),
							Funk.VectorToAngle(currentOrbit.moon.velocity)) < MathHelper.Pi / 20) {
							currentOrbit.Terminate();
							state = State.Cooldown;
						}
					}
					break;
				case State.Cooldown:
					if (cooldownTimer.Update(elapsed)) {
						currentOrbit = spawnFunction(parent);
						// If no orbit is returned, the state stays Cooldown and the timer is not
						// reset.
						if (currentOrbit != null) {
							cooldownTimer.Reset();
							state = State.SpoolingUp;
						}
					}
					break;
			}
		}
	}
}
