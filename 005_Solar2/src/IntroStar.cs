/*
 * Side mission that starts once no message is showing. It clears old messages, mission objects and
 * monitors, then queues three input messages. FinalSuccessMessage is attached only to the third.
 * MissionFail ends the mission on a wrong body choice or on a zero-valued fail reason.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroStar : SideMission
    {
        public IntroStar(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introStar", requiredPlayerBodyType, requiredMissions)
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

            // All three texts are looked up first and then queued in the order introA, introB,
            // introC.
            string introA = Strung.Get("mission_introstar_message1t");
            string introB = Strung.Get("mission_introstar_message2t");
            string introC = Strung.Get("mission_introstar_message3t");

            api.AddInputMessageToQueue(0, 2, introA, true);
            api.AddInputMessageToQueue(0, 1, introB, true);
            api.AddInputMessageToQueue(0, 4, introC, true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                // A null Control is ignored. The mission only ends once a body of another type is
                // actually selected.
                if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                    api.EndMission(true);
            }
            else if (reason == 0)
                api.EndMission(true);
        }
    }
}
