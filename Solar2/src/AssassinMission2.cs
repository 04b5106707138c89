/*
 * Spawns one Heavy just beyond the screen edge, marks it and monitors its destruction, which is
 * the only way this mission succeeds. Player death does not end the mission; it sets hasDied,
 * which later withholds achievement credit. Reset removes exactly the object and indicator Begin
 * added.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class AssassinMission2 : Mission
	{
		private Ship targetShip = null; // Heavy
		private bool hasDied = false;

		public AssassinMission2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_assassin2", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_assassin2_message1"), false, null);

			Vector2 beyondScreen = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(), 500);
			world.DespawnAllAroundPoint(beyondScreen, 300);
			targetShip = Heavy.NewHeavy(world.heavys, beyondScreen);

			api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
			api.AddMissionObject(targetShip);
			api.MonitorDestruction(0, MissionSuccessful, targetShip);

			hasDied = false;
		}

		public void MissionSuccessful(int eventID)
		{
			// Achievement credit needs no death since Begin and a default god mode; the mission
			// succeeds regardless.
			if (!hasDied && api.WasDefaultGodMode()) world.WorldObjectives.MissionCompletedForAchieve(Identifier);
			api.EndMission(true);

			api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_assassin2_success"), 8, null);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort: api.EndMission(false); break;

				case MissionFailReason.ManualRespawn: api.EndMission(false); break;

				case MissionFailReason.PlayerControlChange:
					// Fails only when the player controls a body of the wrong type; a null Control
					// is ignored.
					if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
					break;

				case MissionFailReason.PlayerDestroyed:
					// The mission continues after death, so the target can still be destroyed for
					// a plain success.
					hasDied = true;

					api.ClearAllMessages();
					api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin2_dead"), false, null);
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
