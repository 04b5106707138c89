/*
 * A side mission that triggers when the player is a multi-star, or when its current body holds at
 * least five moon orbits, and no message is active. It queues two messages and ends successfully
 * from the second one's callback. It also ends with true on an abort, or when control passes to a
 * body of another type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;
using Power;
using PowerRuntime;

namespace Solar2
{
    public class IntroSaved : SideMission
    {
        public IntroSaved(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introSaved", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            // The null check guards the moonOrbits read. For example, a body with 4 orbits keeps
            // waiting, while one with 5 begins the mission.
            if (api.HasActiveMessage() == false)
                if((world.Player.isType(BodyType.MultiStar)) || ((world.Player.Control != null) && (world.Player.Control.moonOrbits.Count >= 5)))
                    api.BeginMission(this);
        }

        /// <summary>
        /// Unlike the other intro missions, Begin does not clear the message queue first.
        /// </summary>
        public override void Begin()
        {
            api.AddInputMessageToQueue(0, MissionMessagePriority.High, Strung.Get("mission_introsaved_message1"), true, null);
            api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_introsaved_message2"), true, MessageFinished);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                if ((world.Player.Control != null) && (PlayerIsRequiredType() == false))
                {
                    api.EndMission(true);
                }
            }
            else if (reason == MissionFailReason.Abort)
            {
                api.EndMission(true);
            }
        }

        /// <summary>
        /// Has the same effect as FinalSuccessMessage in Mission: it ends the mission with success.
        /// </summary>
        void MessageFinished(int eventID)
        {
            api.EndMission(true);
        }
    }
}
