/*
 * Derives from Mission rather than SideMission, so there is no UpdateSideMission start trigger,
 * and it passes -1 as its indicator. Begin clears messages and queues one input message ending in
 * FinalSuccessMessage. Being destroyed, respawning manually, or the zero-valued fail reason each
 * end it with true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroRespawn : Mission
    {
        public IntroRespawn(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introRespawn", requiredPlayerBodyType, -1, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();

            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introrespawn_message1"), true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerDestroyed)
                api.EndMission(true);
            else if (reason == MissionFailReason.ManualRespawn)
            {
                api.EndMission(true);
            }
            else if (reason == 0)
                api.EndMission(true);
        }
    }
}
