/*
 * Runs a one-message side mission. UpdateSideMission starts it as soon as no message is active.
 * Begin clears leftover messages, mission objects and monitors, then queues one input message with
 * FinalSuccessMessage as its callback. MissionFail ends the mission when the player switches to a
 * body that is not a black hole.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroBlackHole : SideMission
    {
        public IntroBlackHole(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introBlackHole", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            if (!api.HasActiveMessage())
                api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();

            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introblackhole_message1"), true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                // The black hole type is checked directly instead of through PlayerIsRequiredType.
                // A null Control does not end the mission.
                if (world.Player.Control != null && !world.Player.isType(BodyType.BlackHole)) // wrong body selected
                    api.EndMission(true);
            }
            else if (reason == 0)
                api.EndMission(true);
        }

    }
}
