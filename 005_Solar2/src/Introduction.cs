/*
 * Drives the opening tutorial in stages. Begin resets the absorb flag, clears prior state and
 * queues four input messages. The second message's callback, ShowInterface, opens the left
 * interface. The last message's callback, WaitForAbsorb, arms waitingForAbsorb and shows a static
 * prompt. AbsorbAsteroidCompleted acts only while armed and hands over to ShowArrows, which ends
 * the mission and queues either the demo or the full-version follow-up messages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
    public class Introduction : SideMission
    {
        /// <summary>
        /// Set only by WaitForAbsorb and cleared by Begin and AbsorbAsteroidCompleted. Asteroid
        /// absorbs that happen before the prompt appears are ignored.
        /// </summary>
        bool waitingForAbsorb;

        public Introduction(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_introduction", requiredPlayerBodyType, requiredMissions)
        {
        }

        public override void UpdateSideMission(float elapsed)
        {
            if (!api.HasActiveMessage())
                api.BeginMission(this);
        }

        public override void Begin()
        {
            // Cleared on every start so that a flag still armed from an earlier run cannot finish
            // a restarted tutorial early.
            waitingForAbsorb = false;

            api.ClearAllMessages();
            api.ClearAllMissionObjects();
            api.ClearAllMonitors();

            string introB = Strung.Get("mission_intro_message2t");
            string introD = Strung.Get("mission_intro_message4t");
            string introE = Strung.Get("mission_intro_message5t");

            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_intro_message1"), true);
            api.AddInputMessageToQueue(0, 4, introB, true, ShowInterface);
            api.AddInputMessageToQueue(0, 2, introD, true);
            // This is the only message here queued with false as its fourth argument. Its callback
            // is what arms the absorb wait.
            api.AddInputMessageToQueue(0, 2, introE, false, WaitForAbsorb);
        }

        void WaitForAbsorb(int eventID)
        {
            waitingForAbsorb = true;
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_intro_message3"), true, null);
        }

        public void AbsorbAsteroidCompleted(int eventID)
        {
            // Calls made while not armed do nothing, including any further calls after the flag
            // has already been consumed once.
            if (!waitingForAbsorb)
                return;

            waitingForAbsorb = false;
            ShowArrows(0);
        }

        void ShowInterface(int msgID)
        {
            // Toggle is only called while the interface is hidden, so an interface that is already
            // visible is left as is.
            if (!world.LeftInterface.InterfaceVisible)
                world.LeftInterface.Toggle();
        }

        void ShowArrows(int msgID)
        {
            if (!world.LeftInterface.InterfaceVisible)
                world.LeftInterface.Toggle();

            // The mission is ended before the closing messages are queued. Main.IsFullVersion
            // picks between two demo messages and three full-version ones.
            api.EndMission(true);

            bool demoMode = !Main.IsFullVersion;

            if (demoMode)
            {
                api.AddInputMessageToQueue(0, 6, Strung.Get("mission_intro_demo1"), true);
                api.AddInputMessageToQueue(0, 6, Strung.Get("mission_intro_demo2"), true);
            }
            else
            {
                string introC = Strung.Get("mission_intro_message7t");

                api.AddInputMessageToQueue(0, 1, Strung.Get("mission_intro_message6"), true);
                api.AddInputMessageToQueue(0, 3, introC, true);
                api.AddInputMessageToQueue(0, 2, Strung.Get("mission_intro_message8"), true);
            }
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
