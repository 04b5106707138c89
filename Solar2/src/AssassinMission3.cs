/*
 * Spawns one Striker 500 units beyond the screen edge from the camera center, marks it with an
 * indicator and monitors its destruction as the sole success path. A player death is recorded in
 * hasDied instead of ending the mission, which only affects achievement credit. Reset removes the
 * target's object and indicator entries and clears monitors.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class AssassinMission3 : Mission
	{
		private Ship targetShip = null; // Striker
		private bool hasDied = false;

		public AssassinMission3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_assassin3", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_assassin3_message1"), false, null);

			Vector2 beyondScreen = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(), 500);
			// Clears anything within 300 of the spawn point before the Striker is placed there.
			world.DespawnAllAroundPoint(beyondScreen, 300);
			targetShip = Striker.NewStriker(world.strikers, beyondScreen);

			api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
			api.AddMissionObject(targetShip);
			api.MonitorDestruction(0, ShipDestroyed, targetShip);

			hasDied = false;
		}

		public void ShipDestroyed(int eventID)
		{
			// Credit for the achievement requires both no recorded death and WasDefaultGodMode.
			if (!hasDied && api.WasDefaultGodMode()) world.WorldObjectives.MissionCompletedForAchieve(Identifier);
			api.EndMission(true);

			api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_assassin3_success"), 8, null);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort: api.EndMission(false); break;

				case MissionFailReason.ManualRespawn: api.EndMission(false); break;

				case MissionFailReason.PlayerControlChange:
					// A null Control leaves the mission running.
					if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
					break;

				case MissionFailReason.PlayerDestroyed:
					// Only this flag changes; the Striker can still be destroyed for success.
					hasDied = true;

					api.ClearAllMessages();
					api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin3_dead"), false, null);
					break;

			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.RemoveMissionObject(targetShip);
			api.RemoveSimpleIndicator(targetShip);
			targetShip = null;

			hasDied = false;
		}
	}
}
