/*
 * Side mission that starts whenever no message is active. Begin wipes prior messages, mission
 * objects and monitors, then queues two input messages, and the second has FinalSuccessMessage as
 * its callback. MissionFail ends it when the player picks a body that fails PlayerIsRequiredType,
 * or when the reason has the enum's zero value.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroPlanet : SideMission
    {
        public IntroPlanet(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introPlanet", requiredPlayerBodyType, requiredMissions)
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

            string introB = Strung.Get("mission_introplanet_message2t");

            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introplanet_message1"), true);
            api.AddInputMessageToQueue(0, 4, introB, true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                // A null Control is skipped. Losing the body without selecting another therefore
                // leaves the mission running.
                if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                    api.EndMission(true);
            }
            else if (reason == 0)
                api.EndMission(true);
        }

    }
}
