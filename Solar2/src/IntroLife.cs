/*
 * A tutorial side mission that waits until the player is a planet that has life and no message is
 * active, then shows two messages. The second message's callback ends the mission successfully.
 * The mission also ends with success on an abort, or when control passes to a body that no longer
 * meets the required type.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;
using Power;
using PowerRuntime;

namespace Solar2
{
    public class IntroLife : SideMission
    {
        public IntroLife(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introLife", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            // Because of the &&, the Planet cast runs only after isType has confirmed the player
            // is a planet.
            if (api.HasActiveMessage() == false)
                if((world.Player.isType(BodyType.Planet)) && ((world.Player.Control as Planet).life.isLife))
                    api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, MissionMessagePriority.Important, Strung.Get("mission_introlife_message1"), true, null);
            api.AddInputMessageToQueue(0, MissionMessagePriority.High, Strung.Get("mission_introlife_message2"), true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange)
            {
                // A null control is ignored. Only a switch to a real body of the wrong type ends
                // the mission, and EndMission still receives true.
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
    }
}
