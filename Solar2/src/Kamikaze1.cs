/*
 * Asks the player to ram a planet given life and a shield: BodyDestroyed spawns the planet far
 * beyond the screen and is reused both at Begin and whenever the planet is destroyed some other
 * way, giving a replacement. Update adds six asteroid moons to the planet when its timer fires,
 * and BodyCollisionEvent detects the player's body touching the planet, explodes it and ends in
 * success. playerBody tracks the player's current body across control changes.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
	// Explode a planet
	public class Kamikaze1 : Mission
	{
		private Timer hackCreateAsteroidsTimer = new Timer(2, 1);

		private Body body = null; // Planet
		private Body playerBody = null;

		public Kamikaze1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
			: base(world, "m_kamikaze1", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}
		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddInputMessageToQueue(0, 7, Strung.Get("mission_kamikaze1_msg1_1"), true, null);
			api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_kamikaze1_msg1_2"), false, null);

			// Called directly with -1 so the first planet spawns without the replacement message
			// that event 0 shows.
			BodyDestroyed(-1);

			playerBody = world.Player.Control;
		}

		public override void Update(float elapsed)
		{
			if (hackCreateAsteroidsTimer.Update(elapsed))
			{
				if (body.isActive)
				{
					float planetRadiusAddition = body.radius;
					// The ref radius starts at the planet's radius and is passed through all six
					// calls.
					for (int i = 0; i < 6; i++) world.God.Create.createAsteroidMoon(body as Planet, ref planetRadiusAddition);
				}
			}
		}

		private void BodyDestroyed(int eventID)
		{
			if (eventID == 0)
			{
				api.ClearAllMessages();
				api.AddStaticMessageToQueue(0, 0, Strung.Get("mission_kamikaze1_msg2_1"), false, null);
			}

			Vector2 beyondScreen = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2500);
			world.DespawnAllAroundPoint(beyondScreen, 2000);
			api.AddQuarantine(QuarantineType.Nothing, beyondScreen, 2000);

			body = Planet.NewPlanet(world.planets, beyondScreen, (float)Create.RandLargePlanetMass());
			body.velocity = Funk.RandVector(0, 20);
			var planet = body as Planet;

			hackCreateAsteroidsTimer.Reset();

			Create.MaxedLife(ref Create.TempLifeValues);
			Create.TempLifeValues.strikers = 0;
			Create.TempLifeValues.capitals = 5;
			Create.TempLifeValues.heavys = 1;
			planet.life.SetLife(ref Create.TempLifeValues);
			planet.life.SetHatesAsteroidsForever();
			// Example: a level 2 planet gives 2 * 15 + 20 = 50, so the shield starts between 0 and
			// 50 with a maximum of 50.
			float hackShield = planet.life.xp.Level * 15 + 20;
			planet.shield.SetShield(Funk.RandFloat(0, hackShield));
			planet.shield.SetMaxShield(hackShield);

			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);
			api.MonitorDestruction(0, BodyDestroyed, body);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort: api.EndMission(false); break;

				case MissionFailReason.ManualRespawn: api.EndMission(false); break;

				case MissionFailReason.PlayerControlChange:
					// Keeps the collision check pointed at whatever body the player now controls.
					if (world.Player.Control != null) playerBody = world.Player.Control;
					if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
					break;

				case MissionFailReason.PlayerDestroyed:
					// Death does not fail this mission; only a message is shown.
					api.ClearAllMessages();
					api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze1_dead"),
						false, null);
					break;

			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();
			api.ClearAllQuarantine();
			body = null;
			playerBody = null;
		}

		public override void BodyCollisionEvent(Body body1, Body body2)
		{
			// The pair may arrive in either order.
			if ((body1 == playerBody && body2 == body) || (body1 == body && body2 == playerBody))
			{
				// Monitors are cleared first so removing the planet cannot reach BodyDestroyed and
				// spawn a replacement.
				api.ClearAllMonitors();
				world.RemoveObject(body);
				(body as Planet).Explode();

				api.EndMission(true);

				api.AddTimedMessageToQueue(0, 1,
					Strung.Get("mission_kamikaze1_success"), 8, null);
			}
		}
	}
}
