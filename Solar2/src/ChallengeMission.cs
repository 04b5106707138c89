/*
 * Runs the shared life cycle of a scored or timed challenge on top of Mission. Begin switches
 * physics overrides on, lets the subclass set its options, locks the player into a body the
 * subclass builds, and then starts the subclass's challenge. Every ending goes through one of the
 * two MissionDone overloads. Each one releases the lock, sets challengeFinished and, after an
 * optional delay in seconds, ends the mission and opens the challenge list from the pause menu.
 * Only the scored overload also records a new best in the stat store.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
using System.Linq;
using System.Text;

namespace Solar2
{
    public abstract class ChallengeMission : Mission
    {
        protected abstract Body InitPlayerSystem();
        protected abstract void InitChallenge();
        protected abstract void ResetChallenge();

        public string stat = null;
        public int easyValue = 0, mediumValue = 0, hardValue = 0;
        public bool lowerIsBetter = false, isTime = false;

        /// <summary>
        /// When isTime is set, the three thresholds are stored in milliseconds to match the time *
        /// 1000 scores that subclasses pass, so 180 seconds becomes 180000.
        /// </summary>
        public ChallengeMission(World world, string identifier, string statIdentifier, int easyValue, int mediumValue, int hardValue, bool lowerIsBetter, bool isTime)
            : base(world, identifier, BodyType.None, 0, null)
        {
            this.stat = statIdentifier;
            this.easyValue = easyValue;
            this.mediumValue = mediumValue;
            this.hardValue = hardValue;
            this.lowerIsBetter = lowerIsBetter;
            this.isTime = isTime;
            if (isTime)
            {
                this.easyValue *= 1000;
                this.mediumValue *= 1000;
                this.hardValue *= 1000;
            }
        }

        public override void Update(float elapsed)
        {

        }

        /// <summary>
        /// Both MissionDone overloads set challengeFinished and only Reset clears it, so the fail
        /// helpers and subclass checks stop after the first ending. localScore carries the score
        /// across the delay until the timed callback reads it.
        /// </summary>
        protected bool challengeFinished = false;
        protected int localScore = 0;
        
        #region utilities

        /// <summary>
        /// Overrides are switched on before InitPhysicsOptions so that the subclass values take
        /// effect. The player's body is built before InitChallenge because subclasses read
        /// world.Player.Control's position there.
        /// </summary>
        public sealed override void Begin()
        {
            GameStats.SetDefaultOverridePhysics(true);
            this.InitPhysicsOptions();
            //cannot afford to let the player die or change system before the challenge is actually over.
            this.world.Player.SetControlChallenge(this.InitPlayerSystem());
            this.InitChallenge();
        }

        protected virtual void InitPhysicsOptions()
        { }

        protected Vector2 RandomSpawnPoint(float buffer)
        {
            // Picks a point beyond the screen edge, at a random angle from the player's safe
            // position and offset by buffer. It then clears a 2000 radius around that point with a
            // despawn and a Nothing-type quarantine.
            Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), buffer);
            world.DespawnAllAroundPoint(position, 2000);
            api.AddQuarantine(QuarantineType.Nothing, position, 2000);
            return position;
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // Only Abort and ManualRespawn are handled here, and only while a mission is active;
            // each queues an 8 second message. Other reasons are left to the helpers below.
            if (this.api.HasActiveMission)
            {
                switch (reason)
                {
                    case MissionFailReason.Abort:
                        this.api.EndMission(false, true);
                        this.api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_abort"), 8, null);
                        break;
                    case MissionFailReason.ManualRespawn:
                        this.api.EndMission(false, false);
                        this.api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_respawn"), 8, null);
                        break;
                }
            }
        }
        /// <summary>
        /// Checking challengeFinished first makes each helper end the challenge at most once.
        /// Destruction waits 2 seconds, a control change 3 and leaving the circle 4.
        /// </summary>
        protected void MissionFailPlayerDestroyed(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerDestroyed && !this.challengeFinished)
            {
                if (this.api.HasActiveMission)
                    this.MissionDone(2, Strung.Get("challenges_destroyed"));
            }
        }
        protected void MissionFailControlChanged(MissionFailReason reason)
        {
            if (reason == MissionFailReason.PlayerControlChange && !this.challengeFinished)
            {
                if (this.api.HasActiveMission)
                    this.MissionDone(3, Strung.Get("challenges_controlchange"));
            }
        }
        protected void MissionFailCircleLeft()
        {
            if (!this.challengeFinished)
            {
                if (this.api.HasActiveMission)
                    this.MissionDone(4, Strung.Get("challenge_cantleavecircle"));
            }
        }

        /// <summary>
        /// cooldown time is in seconds
        /// </summary>
        /// <param name="cooldownTime"></param>
        protected void MissionDone(float cooldownTime, int score)
        {
            // Releasing the lock first lets the player die or change body during the cooldown. The
            // score is parked in localScore because the timed callback only receives an int id. A
            // cooldown of zero or less runs the callback at once.
            this.world.Player.SetControlChallenge(null);
            this.challengeFinished = true;
            this.localScore = score;
            if (cooldownTime > 0)
                this.api.AddTimedEvent(new MissionAPI.TimedEvent(PauseAndShowChallengeSelectionScreenWithScore), 0, cooldownTime);
            else
                PauseAndShowChallengeSelectionScreenWithScore(0);
        }
        /// <summary>
        /// cooldown time is in seconds
        /// </summary>
        /// <param name="cooldownTime"></param>
        protected void MissionDone(float cooldownTime, string failMessage)
        {
            this.world.Player.SetControlChallenge(null);
            this.challengeFinished = true;
            this.api.ClearAllMessages();
            // The message outlasts the cooldown by two seconds, so a cooldown of 3 keeps it queued
            // for 5.
            this.api.AddTimedMessageToQueue(0, -1, failMessage, cooldownTime + 2, null);
            if (cooldownTime > 0)
                this.api.AddTimedEvent(new MissionAPI.TimedEvent(PauseAndShowChallengeSelectionScreen), 0, cooldownTime);
            else
                PauseAndShowChallengeSelectionScreen(0);
        }
        private void PauseAndShowChallengeSelectionScreenWithScore(int msgID)
        {
            this.api.EndMission(true, true);
            // The result of the stat check tells the challenge screen whether this run set a new
            // best.
            bool newScore = this.UpdateIntegerStat(this.localScore);
            ChallengesAllScreen.SetPreviousMission(identifier, this, this.localScore, newScore);
            this.localScore = 0;
            PauseMenuScreen pescreen = this.world.epsilon.BeginPause();
            pescreen.ChallengesSelectedForChallenge();
        }
        private void PauseAndShowChallengeSelectionScreen(int msgID)
        {
            this.api.EndMission(false, true);
            ChallengesAllScreen.SetPreviousMission(identifier, this);
            PauseMenuScreen pescreen = this.world.epsilon.BeginPause();
            pescreen.ChallengesSelectedForChallenge();
        }

        public sealed override void Reset()
        {
            // Clearing timed events here also drops any MissionDone callback still pending.
            // Restoring the physics default and challengeFinished happens for every challenge
            // before its own ResetChallenge runs.
            this.api.ClearAllMessages();
            this.api.ClearAllBoundingAreas();
            this.api.ClearAllMissionObjects();
            this.api.ClearAllMonitors();
            this.api.ClearAllQuarantine();
            this.api.ClearAllSimpleIndicators();
            this.api.ClearXenosFleet();
            this.api.ClearAllTimedEvents();
            GameStats.SetDefaultOverridePhysics(false);
            this.challengeFinished = false;
            this.ResetChallenge();
        }

        /// <summary>
        /// Writes only on a strict improvement, so a tie returns false. With lowerIsBetter, a
        /// stored 50000 and a new 42000 write and return true.
        /// </summary>
        protected bool UpdateIntegerStat(int newValue)
        {
            bool newScore = false;
            if (this.lowerIsBetter)
            {
                if (newValue < StatsData.GetInteger(this.stat))
                {
                    StatsData.SetInteger(this.stat, newValue);
                    newScore = true;
                }
            }
            else
            {
                if (newValue > StatsData.GetInteger(this.stat))
                {
                    StatsData.SetInteger(this.stat, newValue);
                    newScore = true;
                }
            }
            return newScore;
        }

        public static string FormatTime(int timeInMilliseconds)
        {
            TimeSpan span = TimeSpan.FromMilliseconds(timeInMilliseconds);
            // Splits seconds into tens and units digits. For 75430 ms, 15 / 10 floors to 1, 15 %
            // 10 is 5 and 430 / 100 floors to 4, giving "1:15.4".
            return string.Format("{0}:{1}{2}.{3}", span.Minutes, (int)Math.Floor((double)(span.Seconds / 10f)), (int)Math.Floor((double)(span.Seconds % 10)), (int)Math.Floor((double)(span.Milliseconds / 100f)));
        }
        /// <summary>
        /// Uses the same layout as FormatTime but appends to an existing builder, padding seconds
        /// below 10 with a zero, so 5250 ms appends "0:05.2".
        /// </summary>
        public static void FormatTimeAppendToStringBuilder(int timeInMilliseconds, ref System.Text.StringBuilder stringBuilder)
        {
            TimeSpan span = TimeSpan.FromMilliseconds(timeInMilliseconds);
            stringBuilder.Append(span.Minutes);
            stringBuilder.Append(":");
            if (span.Seconds < 10)
                stringBuilder.Append("0");
            stringBuilder.Append(span.Seconds);
            stringBuilder.Append(".");
            stringBuilder.Append((int)Math.Floor((double)(span.Milliseconds / 100f)));
        }

        #endregion
    }
}
