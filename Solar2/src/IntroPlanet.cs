/*
 * A side mission that starts as soon as no message is active. It clears leftover messages, mission
 * objects and monitors, then queues an intro message and a completion message whose text suits the
 * current input device. The completion message's callback, FinalSuccessMessage, ends the mission
 * successfully. An abort, or control passing to a body of another type, also ends it with true.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using SpriteSheetRuntime;
using Power;
using PowerRuntime;

namespace Solar2
{
    public class IntroPlanet : SideMission
    {
        public IntroPlanet(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introPlanet", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            // There is no body-type or progress check here, so the mission begins on the first
            // update that finds the message queue empty.
            if (api.HasActiveMessage() == false)
                api.BeginMission(this);
        }

        public override void Begin()
        {
            // The three clears run before anything is queued, so nothing left over from earlier
            // appears alongside this mission's messages.
            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();
            String completeMessage = "";
            // Touch uses the stored string as it is. Joystick and the default branch, which covers
            // keyboard and any other input, fill the text with the bound controls for the two
            // absorb actions.
            switch (world.epsilon.Main.CurrentInput)
            {
                case InputActive.Touch:
                {
                    completeMessage = Strung.Get("mission_introplanet_message2t");
                    break;
                }
                case InputActive.Joystick:
                {
                    completeMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_introplanet_message2x"), 2, 1, "GamePad_SmallestAbsorb=", "GamePad_AllAsteroidAbsorb=");
                    break;
                }
                default:
                {
                    completeMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_introplanet_message2"), 2, 1, "Keys_SmallestAbsorb=", "Keys_AllAsteroidAbsorb=");
                    break;
                }
            }
            api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_introplanet_message1"), true, null);
            api.AddInputMessageToQueue(0, MissionMessagePriority.High, completeMessage, true, FinalSuccessMessage);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // A control change ends the mission only when the new body is non-null and fails
            // PlayerIsRequiredType. Any reason other than this or Abort leaves the mission
            // running.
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
    }
}
