/*
 * Side mission that starts itself once no message is active, shows a single input message, and
 * ends as a success on abort or when the player takes control of a non-black-hole body.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class IntroBlackHole : SideMission
	{
		public IntroBlackHole(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null)
			: base(world, "m_introBlackHole", requiredPlayerBodyType, requiredMissions)
		{
		}

		public override void UpdateSideMission(float elapsed)
		{
			// Polled on each side-mission update, so it waits until the message queue is idle.
			if (!api.HasActiveMessage()) api.BeginMission(this);
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.ClearAllMissionObjects();
			api.ClearAllMonitors();
			api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introblackhole_message1"), true,
				new MissionAPI.MessageEvent(FinalSuccessMessage));
		}

		public override void MissionFail(MissionFailReason reason)
		{
			if (reason == MissionFailReason.PlayerControlChange)
			{
				if (world.Player.Control != null && !world.Player.isType(BodyType.BlackHole))
				{
					api.EndMission(true);
				}
			}
			else if (reason == MissionFailReason.Abort)
			{
				api.EndMission(true);
			}
		}
	}
}
