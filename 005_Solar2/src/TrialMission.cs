/*
 * Queues a series of timed messages as a side mission. It only advances when the game is not the
 * full version and no message is showing. The script is built and started in the constructor and
 * gets its time from UpdateSideMission. Begin and MissionFail throw, so this mission is never
 * begun or failed through them. TriedToLevelUpStar queues a separate message when called.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using Power;
using Power.Graph;
using SpriteSheetRuntime;

namespace Solar2
{
    public class TrialMission : SideMission
    {
        Script trialScript;

        public TrialMission(World world, BodyType requiredPlayerBodyType, string[] requiredMissions)
            : base(world, "m_trialMission", requiredPlayerBodyType, requiredMissions)
        {
            trialScript = new Script(true);
            // Counted time puts the messages at 60, 180, 420, 660, 780 and 810 seconds; frames
            // skipped in UpdateSideMission are not counted.
            trialScript.Wait(60f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 5, "mission_trial_message1".Get(), 16f);
            });
            trialScript.Wait(120f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 1, "mission_trial_message2".Get(), 16f);
            });
            trialScript.Wait(240f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 4, "mission_trial_message3".Get(), 16f);
            });
            trialScript.Wait(240f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 8, "mission_trial_message4".Get(), 16f);
            });
            trialScript.Wait(120f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 5, "mission_trial_message5".Get(), 16f);
            });
            trialScript.Wait(30f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, 6, "mission_trial_message6".Get(), 32f);
            });
            trialScript.EndBuild();
            trialScript.Start();
        }

        public override void UpdateSideMission(float elapsed)
        {
            // Time passed while any message is active never reaches the script, so its clock
            // pauses until the message is gone.
            if (!Main.IsFullVersion && !api.HasActiveMessage())
            {
                trialScript.Update(elapsed);
            }
        }

        public override void Begin()
        {
            throw new NotImplementedException("Trial mission cannot be begun");
        }

        public override void MissionFail(MissionFailReason reason)
        {
            throw new NotImplementedException("Trial mission cannot be begun/failed");
        }

        bool triedToLevelUpAlready;
        public void TriedToLevelUpStar()
        {
            // The condition reduces to "no active message, or not yet tried". The first attempt
            // always queues the message, and later attempts only do so when no message is showing.
            if (!api.HasActiveMessage() || (api.HasActiveMessage() && !triedToLevelUpAlready))
            {
                api.AddTimedMessageToQueue(0, 4, "mission_trial_triedlevelup".Get(), 16f);
                // Stays true for the rest of this instance's life.
                triedToLevelUpAlready = true;
            }
        }
    }
}
