/*
 * Sets up a duel between the player's star and an opponent star placed 1700 units to one side,
 * each ringed by eight small ice planets in orbit. Collision monitors keep the score: points go up
 * when any of the 16 planets hits the opponent and down when any hits the player, and a collision
 * between the stars ends the run. Update ends the mission when the opponent is gone, when either
 * star has no moons left, or when the player strays beyond areaRadius.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Power;
using static Solar2.GameStats;

namespace Solar2
{
	public class SnowballFight : ChallengeMission
	{
		private Body body;
		private bool begun = false;
		private RightPopup popup = null;
		private int points = 0;
		private const float areaRadius = 3000f;
		private const int achieveNum = 4;
		
		public SnowballFight(World world)
			: base(
				  world,
				  "c_snowFight",
				  "s_snowFight",
				  2,
				  4,
				  6,
				  false,
				  false)
		{ }

		public override void Update(float elapsed)
		{
			if (challengeFinished)
				return;

			// begun guards body, which is null before InitChallenge and after ResetChallenge.
			// Checks run in order (opponent gone, then either star out of moons, then distance),
			// so there is at most one outcome per frame.
			if (begun)
			{// Begun
				if (!body.isActive)
				{
					MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
				}
				else if (body.moonOrbits.Count == 0 || world.Player.Control.moonOrbits.Count == 0)
				{
					MissionDone(2f, points);
				}
				else if ((Vector2.Distance(body.position, world.Player.Control.position) - world.Player.Control.radius) > areaRadius)
				{
					MissionDone(3f, Strung.Get("challenge_snowfight_run"));
				}
			}
		}

		private Planet IcePlanet(PooledDepthContainer<Planet> container, Vector2 spawnPosition, float mass)
		{
			// A full blue channel in the first colour and a high one in the second give an icy
			// tint; the other arguments are random picks.
			return Planet.NewPlanet(
				container,
				spawnPosition,
				mass,
				new Color(Funk.RandInt(240, 250), Funk.RandInt(230, 250), 255),
				new Color(Funk.RandInt(100, 140), Funk.RandInt(100, 140), Funk.RandInt(210, 255)),
				Funk.RandInt(0, 6),
				Funk.RandChoice(11, 7, 9, 0),
				Funk.RandAngle());
		}
		
		protected override Body InitPlayerSystem()
		{
			Vector2 position = RandomSpawnPoint(8000f);
			Star playerStar = Star.NewStar(world.stars, position, 2450);
			return playerStar;
		}

		protected override void InitPhysicsOptions()
		{
			Adjust_PlayerSpeed_Factor.SetOverride(true, 2f);
			Adjust_Grav_Factor.SetOverride(true, 0.3f);
		}

		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(Hazards.Unknown, -1, MissionData.GetDescription(Identifier), 24f, null);
			world.DespawnAllOffscreen(400f);
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			// Placed 1700 units left or right of the player by coin flip, with the same 2450 mass
			// as the player's star.
			body = Star.NewStar(
				world.stars,
				api.SafePlayerPosition() + new Vector2(Funk.Coin() ? -1700 : 1700, 0f),
				2450);
			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);

			api.MonitorCollision(Hazards.Unknown, StarsCollide, world.Player.Control, body);

			// Each planet is first made at a provisional spot, because its radius is known only
			// after creation, then moved out by 50 plus its radius, and the distance grows by its
			// radius again. With a star radius of 100 and planet radius 10: start 140, first
			// centre 200, next start 210, next centre 270, leaving 50 between planet edges.
			float orbitDistance = body.radius + 40f;
			for (int x = 0; x < 8; x++)
			{
				float angle = Funk.RandAngle();
				Vector2 spawnPosition = Funk.Polar(angle, orbitDistance + 50f) + body.position;
				Planet planet = IcePlanet(world.planets, spawnPosition, 20f);

				orbitDistance += 50f;
				orbitDistance += planet.radius;

				planet.position = Funk.Polar(angle, orbitDistance) + body.position;

				orbitDistance += planet.radius;

				world.Orbits.InitiateOrbit(body, planet, Create.OrbitSpeed(), angle);
				
				// Each planet is watched against both stars, so the player's own planets also
				// score on the opponent and cost points when they hit the player.
				api.MonitorCollision(Hazards.Unknown, PlanetHitsEnemy, body, planet);
				api.MonitorCollision(Hazards.Unknown, PlanetHitsPlayer, world.Player.Control, planet);
			}

			orbitDistance = world.Player.Control.radius + 40f;
			for (int x = 0; x < 8; x++)
			{
				float angle = Funk.RandAngle();
				Vector2 spawnPosition = Funk.Polar(angle, orbitDistance + 50f) + world.Player.Control.position;
				Planet planet = IcePlanet(world.planets, spawnPosition, 20f);

				orbitDistance += 50f;
				orbitDistance += planet.radius;

				planet.position = Funk.Polar(angle, orbitDistance) + world.Player.Control.position;

				orbitDistance += planet.radius;

				world.Orbits.InitiateOrbit(world.Player.Control, planet, Create.OrbitSpeed(), angle);

				api.MonitorCollision(Hazards.Unknown, PlanetHitsEnemy, body, planet);
				api.MonitorCollision(Hazards.Unknown, PlanetHitsPlayer, world.Player.Control, planet);
			}

			world.Music.PlayAmbient();
			world.Music.PlayTrack("music_discoveries", true);

			popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_points"), null);
			popup.UnderBox.ClearText();
			popup.UnderBox.TextBuilder.Append(points);
			popup.UnderBox.TextColor = Color.White;
			// Set last, once body and popup exist, so Update only starts judging from here.
			begun = true;
		}

		private void PlanetHitsEnemy(int msgID)
		{
			if (challengeFinished)
				return;

			points++;
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);
			// Green above zero, red below, white at zero.
			if (points < 0)
				popup.UnderBox.TextColor = Color.Red;
			else if (points > 0)
				popup.UnderBox.TextColor = new Color(0, 255, 0);
			else
				popup.UnderBox.TextColor = Color.White;
		}

		private void PlanetHitsPlayer(int msgID)
		{
			if (challengeFinished)
				return;

			points--;
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.Append(points);
			if (points < 0)
				popup.UnderBox.TextColor = Color.Red;
			else if (points > 0)
				popup.UnderBox.TextColor = new Color(0, 255, 0);
			else
				popup.UnderBox.TextColor = Color.White;
		}

		private void StarsCollide(int msgID)
		{
			if (challengeFinished)
				return;

			MissionDone(3f, Strung.Get("challenge_snowfight_destroy"));
		}

		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);
			MissionFailPlayerDestroyed(reason);
			MissionFailControlChanged(reason);
		}

		protected override void ResetChallenge()
		{
			if (popup != null)
			{
				popup.BeginFadeOut();
				popup = null;
			}

			// Clearing begun makes Update idle until the next InitChallenge.
			body = null;
			begun = false;
			points = 0;
		}
	}
}
