/*
 * The first tutorial side mission. It starts when no message is active, clears leftover state and
 * queues four input-specific messages. The second message opens the left interface. The last one
 * arms a wait for the player to absorb an asteroid. When AbsorbAsteroidCompleted arrives while
 * that wait is armed, ShowArrows ends the mission successfully and queues follow-up messages,
 * which differ between the demo and the full version. An abort, or control passing to a body of
 * another type, also ends the mission with true.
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
    public class Introduction : SideMission
    {
        /// <summary>
        /// Set only by WaitForAbsorb and cleared when the absorb is handled or when Begin runs, so
        /// absorb notifications are ignored until the final intro message has armed it.
        /// </summary>
        bool waitingForAbsorb = false;

        public Introduction(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_introduction", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            if (api.HasActiveMessage() == false)
                api.BeginMission(this);
        }

        public override void Begin()
        {
            // Resetting the flag here means a restarted mission cannot complete from an absorb
            // that was armed in an earlier run.
            waitingForAbsorb = false;
            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();
            String interfaceMessage = "";
            String absorbMessage = "";
            String completeMessage = "";
            // Touch and the default keyboard branch use the interface and completion strings as
            // stored. Joystick fills them from the joystick and gamepad bindings, and the absorb
            // hint names keys or buttons for every input except touch.
            switch(world.epsilon.Main.CurrentInput)
            {
                case InputActive.Touch:
                {
                    interfaceMessage = Strung.Get("mission_intro_message2t");
                    absorbMessage = Strung.Get("mission_intro_message4t");
                    completeMessage = Strung.Get("mission_intro_message5t");
                    break;
                }
                case InputActive.Joystick:
                {
                    interfaceMessage = Main.ControlMap.FormatJoystickString(Strung.Get("mission_intro_message2x"), 1, "Joystick_Joystick=");
                    absorbMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_intro_message4x"), 1, 1, "GamePad_InterfaceUp=", "GamePad_InterfaceDown=", "GamePad_ToggleInterface=");
                    completeMessage = Strung.Get("mission_intro_message5x");
                    break;
                }
                default:
                {
                    interfaceMessage = Strung.Get("mission_intro_message2");
                    absorbMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_intro_message4"), 2, 1, "Keys_ToggleInterface=");
                    completeMessage = Strung.Get("mission_intro_message5");
                    break;
                }
            }
            api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_intro_message1"), true, null);
            // ShowInterface is this message's callback, so the left interface is opened around the
            // point where the interface is explained.
            api.AddInputMessageToQueue(0, MissionMessagePriority.High, interfaceMessage, true, ShowInterface);
            api.AddInputMessageToQueue(0, MissionMessagePriority.Default, absorbMessage, true, null);
            // This is the only message here that passes false as the fourth argument. Its
            // callback, WaitForAbsorb, is what arms the absorb check.
            api.AddInputMessageToQueue(0, MissionMessagePriority.Default, completeMessage, false, WaitForAbsorb);
        }

        void WaitForAbsorb(int eventID)
        {
            waitingForAbsorb = true;
            // Queued as a static message rather than an input message, alongside setting the flag
            // that AbsorbAsteroidCompleted checks.
            api.AddStaticMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_intro_message3"), true, null);
        }

        /// <summary>
        /// A public hook with an unused event ID. It returns at once unless the wait is armed, and
        /// it clears the flag before continuing, so a second absorb does nothing.
        /// </summary>
        public void AbsorbAsteroidCompleted(int eventID)
        {
            if (waitingForAbsorb == false)
                return;

            waitingForAbsorb = false;
            ShowArrows(0);
        }

        void ShowInterface(int msgID)
        {
            // Toggle flips visibility, so the check keeps an interface that is already open from
            // being closed.
            if (world.LeftInterface.InterfaceVisible != true)
                world.LeftInterface.Toggle();
        }

        void ShowArrows(int msgID)
        {
            if (world.LeftInterface.InterfaceVisible != true)
                world.LeftInterface.Toggle();

            // The mission is ended before the follow-up messages are queued.
            api.EndMission(true);

            // Demo builds, where IsFullVersion is false, get the two demo messages in place of the
            // three full-version messages below.
            bool isDemoBuild = (Main.IsFullVersion == false);
            if (isDemoBuild)
            {
                api.AddInputMessageToQueue(0, MissionMessagePriority.Highest, Strung.Get("mission_intro_demo1"), true, null);
                api.AddInputMessageToQueue(0, MissionMessagePriority.Highest, Strung.Get("mission_intro_demo2"), true, null);
            }
            else
            {
                String abortMessage = "";
                // Only the abort hint varies with input. Gamepad and keyboard text is filled with
                // the bound mission-abort control.
                switch (world.epsilon.Main.CurrentInput)
                {
                    case InputActive.Touch:
                        {
                            abortMessage = Strung.Get("mission_intro_message7t");
                            break;
                        }
                    case InputActive.Joystick:
                        {
                            abortMessage = Main.ControlMap.FormatGamepadString(Strung.Get("mission_intro_message7x"), 2, 1, "GamePad_MissionAbort=");
                            break;
                        }
                    default:
                        {
                            abortMessage = Main.ControlMap.FormatKeyString(Strung.Get("mission_intro_message7"), 2, 1, "Keys_MissionAbort=");
                            break;
                        }
                }
                api.AddInputMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_intro_message6"), true, null);
                api.AddInputMessageToQueue(0, MissionMessagePriority.Important, abortMessage, true, null);
                api.AddInputMessageToQueue(0, MissionMessagePriority.Default, Strung.Get("mission_intro_message8"), true, null);
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // A control change ends the mission only for a non-null body that fails
            // PlayerIsRequiredType. Reasons other than this and Abort are ignored.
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
