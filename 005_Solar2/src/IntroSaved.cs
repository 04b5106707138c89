/*
 * Side mission that starts when no message is active and the player either is a multi-star or
 * controls a body with at least five moon orbits. Begin queues two input messages without clearing
 * the queue first. The last message's callback, MessageFinished, ends the mission with true rather
 * than using FinalSuccessMessage.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroSaved : SideMission
    {
        public IntroSaved(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introSaved", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            if (!api.HasActiveMessage())
            {
                // Control is null-checked before moonOrbits is read. For example, a body with 4
                // moon orbits does not trigger the mission, but one with 5 does.
                if (world.Player.isType(BodyType.MultiStar) || (world.Player.Control != null && world.Player.Control.moonOrbits.Count >= 5))
                    api.BeginMission(this);
            }
        }

        public override void Begin()
        {
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_introsaved_message1"), true);
            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_introsaved_message2"), true, MessageFinished);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                    api.EndMission(true);
            }
            else if (reason == 0)
                api.EndMission(true);
        }

        /// <summary>
        /// Callback of the second message; the eventID it receives is ignored.
        /// </summary>
        void MessageFinished(int eventID)
        {
            api.EndMission(true);
        }

    }
}
