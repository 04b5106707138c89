/*
 * Runs a three-stage mission tracked by state: at 0 the player flies to a command post ringed with
 * asteroids and a dark matter asteroid; reaching it spawns a distant star with six planets and
 * sets state 1, during which Update keeps firing asteroids at the star. Destroying the star sets
 * state 2 and re-marks the command post, and returning within 300 units of it succeeds. Player
 * death fails the mission, and Reset clears all registrations, including the bounding area.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class Kamikaze2 : Mission
	{
		public Body darkMatterAsteroid = null;

		private Vector2 commandPost;
		private Body body = null; // Star
		private Timer troopTimer = new Timer(0.05f);
		/// <summary>
		/// 0 before the post is reached, 1 while the star stands, 2 on the way back; only 1 drives
		/// Update.
		/// </summary>
		private int state = 0;
		
		public Kamikaze2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_kamikaze2", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 4, Strung.Get("mission_kamikaze2_msg1_1"), true, null);
			api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg1_2"), false, null);

			commandPost = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2000);
			world.DespawnAllAroundPoint(commandPost, 1200);
			api.AddQuarantine(QuarantineType.Nothing, commandPost, 1200);
			// The 300-unit bounding area matches the reach distance monitored below.
			api.AddBoundingArea(commandPost, Color.White, 300);
			api.AddSimpleIndicator(commandPost, Color.White, 0.6f);
			api.MonitorPositionDistance(0, CommandPostFirstReached, commandPost, 300);

			// Make the CommandPost have a dark matter asteroid...
			darkMatterAsteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(100), AsteroidType.DarkMatter);
			api.AddMissionObject(darkMatterAsteroid);

			for (int i = 0; i < 15; i++)
			{
				var normAsteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(300), AsteroidType.Normal);
				normAsteroid.velocity = Funk.RandVector(0, 10);
				api.AddMissionObject(normAsteroid);
			}

			state = 0;
		}

		private void CommandPostFirstReached(int eventID)
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg2_1"), true, null);
			api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg2_2"), false, null);

			Vector2 beyondScreen = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000);
			world.DespawnAllAroundPoint(beyondScreen, 2000);
			api.AddQuarantine(QuarantineType.Nothing, beyondScreen, 3000);

			float hackRadius;
			// hackRadius comes back from the star and is advanced through the six planet calls by
			// ref.
			body = world.God.Create.createCustomStar(beyondScreen, 1, Create.RandLargeStarMass, out hackRadius);
			for (int i = 0; i < 6; i++)
			{
				// Next(0, 2) yields 0 or 1, since the upper bound is exclusive.
				Planet planet = world.God.Create.createCustomPlanet(body, ref hackRadius, Create.RandLargePlanetMass, Create.LargeLife,
					world.random.Next(0, 2));
				if (planet.life.isLife) planet.life.SetHatesAsteroidsForever();
			}

			api.ClearAllSimpleIndicators();
			// Indicators were just cleared, so the dark matter asteroid is marked again only if it
			// still exists.
			if (darkMatterAsteroid.isActive) api.AddSimpleIndicator(darkMatterAsteroid, Color.White, 0.6f);

			api.AddMissionObject(body);
			api.AddSimpleDistanceIndicator(body, Color.White, 0.7f, 5000);
			api.MonitorDestruction(0, EnemyDestroyed, body);

			state = 1;
		}

		public override void Update(float elapsed)
		{
			if (state == 1)
			{
				if (troopTimer.Update(elapsed))
				{
					Vector2 spawnPoint;
					// Up to eleven random points 1200 to 2000 units from the star are tried,
					// stopping at the first off-screen one; trys then holds the number of
					// on-screen misses.
					int trys = 0;
					do
					{
						spawnPoint = body.position + Funk.RandVector(1200, 2000);

						if (!world.Camera.OnScreen(spawnPoint, 50)) break;
					} while (trys++ < 10);

					// Spawns only when an off-screen point was found within the first ten tries;
					// otherwise this tick produces no asteroid.
					if (trys < 10)
					{
						var newAsteroid = Asteroid.NewAsteroid(world.asteroids, spawnPoint, AsteroidType.Normal);

						var vel = body.position - spawnPoint;
						Funk.SafeNormalize(ref vel);
						// Aimed at the star with a speed between 200 and 500, spread by 300
						// through Funk.RandSpread.
						newAsteroid.velocity = Funk.RandSpread(vel, Funk.RandFloat(200, 500), 300);
					}
				}
			}
		}

		private void EnemyDestroyed(int eventID)
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg3_1"), false, null);

			api.AddSimpleIndicator(commandPost, Color.White, 0.7f);
			// The command post indicator was cleared when the star appeared, so it is added back
			// for the return trip.
			api.MonitorPositionDistance(0, CommandPostSecondReached, commandPost, 300);
		
			state = 2;
		}

		private void CommandPostSecondReached(int eventID)
		{
			api.EndMission(true);
			api.AddTimedMessageToQueue(0, 1,
				Strung.Get("mission_kamikaze2_success"), 8, null);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort: api.EndMission(false); break;

				case MissionFailReason.ManualRespawn: api.EndMission(false); break;

				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
					break;

				case MissionFailReason.PlayerDestroyed:
					api.EndMission(false, true);

					api.AddTimedMessageToQueue(0, 3,
						Strung.Get("mission_kamikaze2_dead"), 8, null);
					break;

			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();
			api.ClearAllBoundingAreas();
			body = null;
			darkMatterAsteroid = null;
			state = 0;
		}
	}
}
