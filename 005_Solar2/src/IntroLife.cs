/*
 * Side mission that starts only when no message is active and the player controls a planet with
 * life. Begin replaces queued messages with two input messages, and only the second carries
 * FinalSuccessMessage. Switching to a body of the wrong type, or a fail reason equal to the enum's
 * zero value, ends it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class IntroLife : SideMission
    {
        public IntroLife(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introLife", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            // The && chain evaluates isType(BodyType.Planet) first. The cast to Planet and the
            // read of life are only reached when that check passes.
            if (!api.HasActiveMessage() && world.Player.isType(BodyType.Planet) && (world.Player.Control as Planet).life.isLife)
                api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 3, Strung.Get("mission_introlife_message1"), true);
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_introlife_message2"), true, FinalSuccessMessage);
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
    }
}
