/*
 * Runs a one-on-one fight: InitChallenge spawns an enemy star 1700 units to one side of the player
 * and rings each star with eight small ice planets. Every planet gets collision callbacks against
 * both stars. A planet hitting the enemy adds a point, one hitting the player takes one away, and
 * the popup is recoloured by the sign of the score. The run ends when the stars touch, the enemy
 * star is gone, either star has no orbiting planets left (scored by points), or the player strays
 * beyond areaRadius.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
	public class SnowballFight : ChallengeMission {
		/// <summary>
		/// Set only at the end of InitChallenge, so Update never reads body before it exists.
		/// </summary>
		bool begun;

		/// <summary>
		/// Largest allowed gap between the enemy's centre and the near edge of the player star.
		/// </summary>
		const float areaRadius = 3000f;
		const int achieveNum = 4;

		RightPopup popup;
		Body body;
		/// <summary>
		/// Net score; it can go negative.
		/// </summary>
		int points;
		
		public SnowballFight(World world) : base(world, "c_snowFight", "s_snowFight", 2, achieveNum, 6) { }

		public override void Update(float elapsed) {
			if (challengeFinished) { return; }
			if (begun) {

				//Enemy star destroyed
				if (!body.isActive) {
					MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
				}
			
				//A star has no planets left.
				else if (body.moonOrbits.Count == 0 || world.Player.Control.moonOrbits.Count == 0) {
					MissionDone(2f, points);
				}

				else {
					//Out of field
					float distance = Vector2.Distance(body.position, world.Player.Control.position);
					// Subtracting the player's radius measures from its edge. For example,
					// distance 3200 with radius 150 gives 3050, which is over 3000 and ends the
					// run.
					float reach = distance - world.Player.Control.radius;

					//too far away
					if (reach > areaRadius) {
						MissionDone(3f, Strung.Get("challenge_snowfight_run"));
					}
				}
			}
		}

		/// <summary>
		/// Builds a planet in a random pale blue-white and a deeper blue; the remaining arguments
		/// pass random values through.
		/// </summary>
		Planet IcePlanet(PooledDepthContainer<Planet> container, Vector2 spawnPosition, float mass) {
			return Planet.NewPlanet(container, spawnPosition, mass,
				new Color(Funk.R.Next(240, 250), Funk.R.Next(230, 250), 255),
				new Color(Funk.R.Next(100, 140), Funk.R.Next(100, 140), Funk.R.Next(210, 255)),
				Funk.R.Next(0, 6), Funk.RandChoice(11, 7, 9, 0), Funk.RandAngle());
		}
		protected override Body InitPlayerSystem() {
			Vector2 pos = RandomSpawnPoint(8000);
			Body p = Star.NewStar(world.stars, pos, 2450);
			return p;
		}
		protected override void InitPhysicsOptions() {
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2f);
			GameStats.Adjust_Grav_Factor.SetOverride(true, 0.3f);
		}
		protected override void InitChallenge() {
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 24f);
			world.DespawnAllOffscreen(400);

			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			body = Star.NewStar(world.stars, api.SafePlayerPosition() + new Vector2(Funk.Coin() ? -1700 : 1700, 0), 2450);
			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);
			// Touching stars end the run through StarsCollide.
			api.MonitorCollision(0, StarsCollide, world.Player.Control, body);

			// Lays the planets out in rings: each sits 50 plus its radius beyond the previous
			// ring, then dist moves past its far side. For example, star radius 100 and planet
			// radius 10 put the first planet at 200, and the next is measured from 210.
			float dist = body.radius + 40f;
			for (int i = 0; i < 8; i++) {
				float angle = Funk.RandAngle();

				// Spawn position
				Vector2 spawnPos = Funk.Polar(angle, dist + 50f) + body.position;
				Planet planet = IcePlanet(world.planets, spawnPos, 20f);

				// Override position
				dist += 50f;

				dist += planet.radius;
				planet.position = Funk.Polar(angle, dist) + body.position;
				dist += planet.radius;

				world.Orbits.InitiateOrbit(body, planet, Create.OrbitSpeed(), angle);
				// Each planet is watched against both stars, including the one it orbits.
				api.MonitorCollision(0, PlanetHitsEnemy, body, planet);
				api.MonitorCollision(0, PlanetHitsPlayer, world.Player.Control, planet);
			}

			// Same ring layout around the player's star.
			dist = world.Player.Control.radius + 40f;
			for (int i = 0; i < 8; i++) {
				float angle = Funk.RandAngle();

				// Spawn position
				Vector2 spawnPos = Funk.Polar(angle, dist + 50f) + world.Player.Control.position;
				Planet planet = IcePlanet(world.planets, spawnPos, 20f);

				// Override position
				dist += 50f;

				dist += planet.radius;
				planet.position = Funk.Polar(angle, dist) + world.Player.Control.position;
				dist += planet.radius;

				world.Orbits.InitiateOrbit(world.Player.Control, planet, Create.OrbitSpeed(), angle);
				api.MonitorCollision(0, PlanetHitsEnemy, body, planet);
				api.MonitorCollision(0, PlanetHitsPlayer, world.Player.Control, planet);
			}

			world.Music.PlayTrack("music_discoveries", true);

			popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_points"));
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);
			popup.UnderBox.Color = Color.White;
			begun = true;
		}
		void PlanetHitsEnemy(int msgID) {
			if (challengeFinished) { return; }
			points++;

			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);

			// Red below zero, green above, white at zero.
			if (points < 0) { popup.UnderBox.Color = Color.Red; }
			else if (points > 0) { popup.UnderBox.Color = new Color(0, 255, 0); }
			else { popup.UnderBox.Color = Color.White;}
		}
		void PlanetHitsPlayer(int msgID) {
			if (challengeFinished) { return; }
			points--;

			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);

			if (points < 0) { popup.UnderBox.Color = Color.Red; }
			else if (points > 0) { popup.UnderBox.Color = new Color(0, 255, 0); }
			else { popup.UnderBox.Color = Color.White;}
		}
		void StarsCollide(int msgID) {
			if (challengeFinished) { return; }
			// Stars touching ends the run with the same message as destroying the enemy.
			MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
		}

		public override void MissionFail(MissionFailReason reason) {
			base.MissionFail(reason);
			MissionFailPlayerDestroyed(reason);
			MissionFailControlChanged(reason);
		}
		protected override void ResetChallenge() {
			if (popup != null) {
				popup.BeginFadeOut();
				popup = null;
			}
			// Clearing begun and points lets a retried run start from zero.
			body = null;

			begun = false;
			points = 0;
		}
	}
}
