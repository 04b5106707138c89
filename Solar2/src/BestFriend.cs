/*
 * Builds a mission around one asteroid: Begin spawns it with mass 15 far beyond the screen in a
 * quarantined area, marks it and shows a mass/20 popup that Update refreshes each frame.
 * FriendLeveledUp ends in success when the event concerns this asteroid, while its destruction or
 * the player's death ends in failure. Reset clears every monitor, indicator, mission object and
 * quarantine and fades the popup.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class BestFriend : Mission
	{
		public Body body = null;

		private RightPopup popup;

		public BestFriend(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
			: base(world, "m_bestFriend", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		#region Events

		public void FriendLeveledUp(Asteroid asteroid)
		{
			// Events for other asteroids are ignored; only the mission's own body counts.
			if (asteroid == body)
			{
				api.EndMission(true);
				api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_bestfriend_success"),
					8, null);
			}
		}

		#endregion

		public override void Update(float elapsed)
		{
			if (body != null && body.isActive)
			{
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				// Floor truncates the mass, so a mass of 17.8 shows as 17/20.
				popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", (int)Math.Floor(body.mass), 20);
			}
		}
		public override void Begin()
		{
			api.ClearAllMessages();

			api.AddInputMessageToQueue(0, 8, Strung.Get("mission_bestfriend_message1"), true, null);
			api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_bestfriend_message2"), false, null);

			Vector2 beyondScreen = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000);
			world.DespawnAllAroundPoint(beyondScreen, 2000);
			// Keeps solar systems out of the 2000-unit area where the asteroid starts.
			api.AddQuarantine(QuarantineType.NoSolarSystems, beyondScreen, 2000);

			body = Asteroid.NewAsteroid(world.asteroids, beyondScreen, AsteroidType.Normal);
			// Starting mass 15 against the displayed target of 20.
			body.mass = 15;
			api.AddMissionObject(body);
			api.AddSimpleIndicator(body, Color.White, 0.6f);
			api.MonitorDestruction(0, AsteroidDead, body);

			popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_bestfriend_popup"), null);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", (int)body.mass, 20);
		}

		private void AsteroidDead(int eventID)
		{
			api.EndMission(false);
			api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_fail2"), 8, null);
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
					// Player death fails the mission immediately.
					api.EndMission(false, true);

					api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_bestfriend_dead"),
						8, null);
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

			// Guards against Reset running when Begin never created a popup.
			if (popup != null)
			{
				popup.BeginFadeOut();
				popup = null;
			}
		}
	}
}
