/*
 * A side mission for non-full builds that is never begun or failed. Both of those methods throw.
 * Its constructor builds a script that alternates waits with timed messages, and UpdateSideMission
 * advances that script only in non-full builds while no message is active. TriedToLevelUpStar is a
 * separate hook that queues a level-up notice.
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
    public class TrialMission : SideMission
    {
        Script trialScript;
        /// <summary>
        /// Set after the first level-up notice and never cleared within this class.
        /// </summary>
        bool triedToLevelUpAlready = false;

        public TrialMission(World world, BodyType requiredPlayerBodyType, string[] requiredMissions = null) : base(world, "m_trialMission", requiredPlayerBodyType, requiredMissions)
        {
            trialScript = new Script(true);
            // If the waits run one after another, the six messages fall at 60, 180, 420, 660, 780
            // and 810. The last one is shown for 32 rather than 16.
            trialScript.Wait(60.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.Higher, Strung.Get("mission_trial_message1"), 16.0f, null);
            });
            trialScript.Wait(120.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.Mission, Strung.Get("mission_trial_message2"), 16.0f, null);
            });
            trialScript.Wait(240.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.High, Strung.Get("mission_trial_message3"), 16.0f, null);
            });
            trialScript.Wait(240.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.Forced, Strung.Get("mission_trial_message4"), 16.0f, null);
            });
            trialScript.Wait(120.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.Higher, Strung.Get("mission_trial_message5"), 16.0f, null);
            });
            trialScript.Wait(30.0f);
            trialScript.Event(delegate()
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.Highest, Strung.Get("mission_trial_message6"), 32.0f, null);
            });
            // EndBuild closes the sequence before Start, and all of this happens once, in the
            // constructor.
            trialScript.EndBuild();
            trialScript.Start();
        }

        public override void UpdateSideMission(float elapsed)
        {
            // The script is not advanced while a message is active, so time spent on screen
            // messages does not count toward the waits.
            if ((Main.IsFullVersion == false) && (api.HasActiveMessage() == false))
            {
                trialScript.Update(elapsed);
            }
        }

        /// <summary>
        /// Begin and MissionFail both throw, so this mission must not be started through the
        /// mission API or sent fail reasons.
        /// </summary>
        public override void Begin()
        {
            throw new NotImplementedException("Trial mission cannot be begun");
        }

        public override void MissionFail(MissionFailReason reason)
        {
            throw new NotImplementedException("Trial mission cannot be begun/failed");
        }

        public void TriedToLevelUpStar()
        {
            // The condition reduces to "no active message, or not notified yet". The first call
            // always queues the notice. Later calls queue it only when no message is active.
            if ((api.HasActiveMessage() == false) || ((api.HasActiveMessage() == true) && (triedToLevelUpAlready == false)))
            {
                api.AddTimedMessageToQueue(0, MissionMessagePriority.High, Strung.Get("mission_trial_triedlevelup"), 16.0f, null);
                triedToLevelUpAlready = true;
            }
        }
    }
}
