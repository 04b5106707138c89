/*
 * A side mission that starts as soon as no message is active. It clears messages, mission objects
 * and monitors, then queues level-up hints whose wording and key or button names depend on the
 * current input device. Keyboard players get four messages, with the success callback on the
 * fourth. Touch and joystick players get three, with the callback on the third. An abort, or
 * control passing to a body of another type, also ends the mission with true.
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
    public class IntroStar : SideMission
    {
        public IntroStar(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introStar", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            if (api.HasActiveMessage() == false)
                api.BeginMission(this);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();
            String actionMessage = "";
            String leveledUpMessage = "";
            String levelUpMessage = "";
            String extraMessage = null;
            // Touch strings are used as stored. Joystick and the default branch, which covers
            // keyboard and any other input, fill each string with the bound gamepad buttons or
            // keys for the absorb and interface actions they mention.
            switch (world.epsilon.Main.CurrentInput)
            {
                case InputActive.Touch:
                    {
                        actionMessage = Strung.Get("mission_introstar_message1t");
                        leveledUpMessage = Strung.Get("mission_introstar_message2t");
                        levelUpMessage = Strung.Get("mission_introstar_message3t");
                        break;
                    }
                case InputActive.Joystick:
                    {
                        actionMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_introstar_message1x"), 2, 1, "GamePad_SmallestAbsorb=");
                        leveledUpMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_introstar_message2x"), 2, 1, "GamePad_AllAsteroidAbsorb=");
                        // This level-up hint names three controls: interface up, interface down
                        // and selected absorb.
                        levelUpMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_introstar_message3x"), 1, 1, "GamePad_InterfaceUp=", "GamePad_InterfaceDown=", "GamePad_SelectedAbsorb=");
                        break;
                    }
                default:
                    {
                        actionMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_introstar_message1"), 2, 1, "Keys_SmallestAbsorb=");
                        leveledUpMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_introstar_message2"), 2, 1, "Keys_AllAsteroidAbsorb=");
                        levelUpMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_introstar_message3"), 1, 1, "Keys_InterfaceUp=", "Keys_InterfaceDown=", "Keys_SelectedAbsorb=");
                        // Only the default branch sets extraMessage. Touch and joystick leave it
                        // null, and the check below relies on that null to pick the shorter
                        // message sequence.
                        extraMessage = Strung.Get("mission_introstar_message4");
                        break;
                    }
            }
            api.AddInputMessageToQueue(0, MissionMessagePriority.Default, actionMessage, true, null);
            api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, leveledUpMessage, true, null);
            // When a fourth message exists, the level-up hint drops to Default priority and the
            // extra message carries FinalSuccessMessage. Otherwise the level-up hint itself is
            // raised to High and ends the mission.
            if (extraMessage != null)
            {
                api.AddInputMessageToQueue(0, MissionMessagePriority.Default, levelUpMessage, true, null);
                api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, extraMessage, true, FinalSuccessMessage);
            }
            else
            {
                api.AddInputMessageToQueue(0, MissionMessagePriority.High, levelUpMessage, true, FinalSuccessMessage);
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // A control change to a null body is ignored. Only a real body that fails
            // PlayerIsRequiredType ends the mission. Reasons other than this and Abort leave it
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
