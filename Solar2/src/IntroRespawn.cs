/*
 * A respawn tutorial built directly on Mission with a mission indicator of -1. Begin queues one
 * message whose callback ends the mission successfully. Being destroyed, respawning manually or
 * aborting also end it with true.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;
using Power;
using PowerRuntime;

namespace Solar2
{
    public class IntroRespawn : Mission
    {
        public IntroRespawn(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introRespawn", requiredPlayerBodyType, -1, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_introrespawn_message1"), true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // Any other reason, such as a control change, is ignored and the mission keeps
            // running.
            if ((reason == MissionFailReason.PlayerDestroyed) || (reason == MissionFailReason.ManualRespawn))
            {
                api.EndMission(true);
            }
            else if (reason == MissionFailReason.Abort)
            {
                api.EndMission(true);
            }
        }
    }
}
