/*
 * A side mission that starts itself and plays a short message sequence. Each UpdateSideMission
 * call begins it once no message is showing and the player controls a body. Begin clears the queue
 * and adds three input messages. The third message's callback, WhichBody, goes straight to
 * FinalSuccessMessage for a star or multi-star. For any other body it first queues a fourth
 * message whose callback is FinalSuccessMessage.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class FinalBossMessage : SideMission
    {
        public FinalBossMessage(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_finalBossMessage", requiredPlayerBodyType, requiredMissions) { }

        public override void UpdateSideMission(float elapsed)
        {
            // Both conditions are rechecked every call, so the mission waits while another message
            // is active or the player has no body.
            if (!api.HasActiveMessage() && world.Player.Control != null) api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(MQ.Left, 2, Strung.Get("mission_finalbossmessage_message1"), true, null);
            api.AddInputMessageToQueue(MQ.Left, 1, Strung.Get("mission_finalbossmessage_message2"), true, null);
            api.AddInputMessageToQueue(MQ.Left, 8, Strung.Get("mission_finalbossmessage_message3"), true, WhichBody);
        }

        private void WhichBody(int eventID)
        {
            if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar)) {
                // Zero is passed as the event id because this call does not come from a message.
                FinalSuccessMessage(0);
            } else {
                api.AddInputMessageToQueue(MQ.Left, 2, Strung.Get("mission_finalbossmessage_message4"), false, FinalSuccessMessage);
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.Abort) {
                // Only an abort is handled, and it ends the mission as a success; other fail
                // reasons leave it running.
                api.EndMission(true);
            }
        }
    }
}
