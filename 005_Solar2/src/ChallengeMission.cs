/*
 * Abstract base for scored challenge missions. Begin turns on the physics override, runs the
 * InitPhysicsOptions hook, hands player control to the body from InitPlayerSystem and then calls
 * InitChallenge. A run ends through one of two MissionDone overloads. Both clear player control
 * and set challengeFinished. After the cooldown, both end the mission and open the challenge
 * selection in the pause menu; only the score overload updates the stored best. Reset clears the
 * mission API state, turns the override off and calls ResetChallenge.
 */
using System;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Solar2.Interfaces;

using Power;
using Power.Graphics;
using Power.Strings;

namespace Solar2 {
	public abstract class ChallengeMission : Mission {
		/// <summary>
		/// Key used with StatsData to read and write the best score for this challenge.
		/// </summary>
		public string stat;
		public int easyValue, mediumValue, hardValue;
		public bool lowerIsBetter;
		public bool isTime;

		/// <summary>
		/// Lets the fail helpers ignore events once a result is set, so MissionDone runs once per
		/// attempt; cleared only in Reset.
		/// </summary>
		protected bool challengeFinished;

		/// <summary>
		/// Holds the score between MissionDone and the delayed callback that records it.
		/// </summary>
		protected int localScore;

		protected abstract Body InitPlayerSystem();
		protected abstract void InitChallenge();
		
		protected abstract void ResetChallenge();
		
		public ChallengeMission(World world, string identifier, string statIdentifier, int easyValue, int mediumValue, int hardValue,
			bool lowerIsBetter, bool isTime) : base(world, identifier, BodyType.None, 0, null) {
			this.stat = statIdentifier;
			
			this.easyValue = easyValue;
			this.mediumValue = mediumValue;
			this.hardValue = hardValue;
			
			this.lowerIsBetter = lowerIsBetter;
			
			this.isTime = isTime;
			// Time thresholds are given in seconds and scaled to milliseconds, e.g. 90 becomes
			// 90000.
			if (isTime) {
				this.easyValue *= 1000;
				this.mediumValue *= 1000;
				this.hardValue *= 1000;
			}
		}
		
		public override void  Update(float elapsed)
		{
			//no region to update
		}
		
		/// <summary>
		/// Sealed so the order is fixed: the physics options are set before the player system and
		/// the challenge are built.
		/// </summary>
		public sealed override void Begin()
		{
			GameStats.SetDefaultOverridePhysics(true);
			
			InitPhysicsOptions();
			
			world.Player.SetControlChallenge(this.InitPlayerSystem());
			
			this.InitChallenge();
		}
		
		protected virtual void InitPhysicsOptions() {
			//leave nothing by default
		}
		
		/// <summary>
		/// Picks a point beyond the screen in a random direction from the safe player position. It
		/// then clears objects within 2000 of that point and quarantines the same radius before
		/// returning it.
		/// </summary>
		protected Vector2 RandomSpawnPoint(float buffer) {
			Vector2 pos = this.world.Camera.BeyondScreen(this.api.SafePlayerPosition(), Funk.RandAngle(), buffer);
			this.world.DespawnAllAroundPoint(pos, 2000);
			this.api.AddQuarantine(QuarantineType.Nothing, pos, 2000);
			
			return pos;
		}
		
		/// <summary>
		/// Only Abort and ManualRespawn are handled here; other reasons are left to the helper
		/// methods below.
		/// </summary>
		public override void MissionFail(MissionFailReason reason)
		{
			if (this.api.HasActiveMission) {
				switch (reason) {
				case MissionFailReason.Abort:
					//aborted from pause
					this.api.EndMission(false, true);
					this.api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_abort"), 8);
					break;
				case MissionFailReason.ManualRespawn:
					this.api.EndMission(false, false);
					this.api.AddTimedMessageToQueue(0, -1, Strung.Get("challenges_respawn"), 8);
					break;
				}
			}
		}
		
		/// <summary>
		/// Subclasses call these helpers from their own fail handling; each shows its message and
		/// uses its own cooldown (2, 3 or 4).
		/// </summary>
		protected void MissionFailPlayerDestroyed(MissionFailReason reason)
		{
			if (reason == MissionFailReason.PlayerDestroyed && !this.challengeFinished && this.api.HasActiveMission) {
				this.MissionDone(2, Strung.Get("challenges_destroyed"));				
			}
		}
		
		protected void MissionFailControlChanged(MissionFailReason reason) {
			if (reason == MissionFailReason.PlayerControlChange && !this.challengeFinished && this.api.HasActiveMission) {
        		this.MissionDone(3, Strung.Get("challenges_controlchange"));
			}
		}
		
		protected void MissionFailCircleLeft() {
			if (!this.challengeFinished && this.api.HasActiveMission) {
				this.MissionDone(4, Strung.Get("challenge_cantleavecircle"));
			}
		}
		
		//success
		protected void MissionDone(float cooldownTime, int score)
		{
			//finish mission
			this.world.Player.SetControlChallenge(null);
			
			// Set before any delay, so a later destruction or control change in the cooldown
			// window cannot trigger a fail.
			this.challengeFinished = true;
			
			this.localScore = score;
			
			//show time, skip if time is 0
			if (cooldownTime > 0) {
				// The callback's int argument is ignored; with a cooldown of 0 it is called at
				// once with 0.
				this.api.AddTimedEvent(new MissionAPI.TimedEvent(this.PauseAndShowChallengeSelectionScreenWithScore), 0, cooldownTime);
			}
			else {
				this.PauseAndShowChallengeSelectionScreenWithScore(0);
			}
			
		}
		
		//fail
		protected void MissionDone(float cooldownTime, string failMessage)
		{
			//finish mission
			this.world.Player.SetControlChallenge(null);
			
			this.challengeFinished = true;
			
			this.api.ClearAllMessages();
			// The message is queued for 2 longer than the cooldown.
			this.api.AddTimedMessageToQueue(0, -1, failMessage, cooldownTime + 2);
			
			//show time, skip if time is 0
			if (cooldownTime > 0) {
				this.api.AddTimedEvent(new MissionAPI.TimedEvent(this.PauseAndShowChallengeSelectionScreen), 0, cooldownTime);
			}
			else {
				this.PauseAndShowChallengeSelectionScreen(0);
			}
		}
		
		/// <summary>
		/// Success path: records the stat first, then passes the score and the record flag to
		/// ChallengesAllScreen before pausing.
		/// </summary>
		void PauseAndShowChallengeSelectionScreenWithScore(int msgID)
		{
			api.EndMission(true, true);
			
			bool record = this.UpdateIntegerStat(this.localScore);
			
			ChallengesAllScreen.SetPreviousMission(this.identifier, this, this.localScore, record);
			this.localScore = 0;
			
			PauseMenuScreen screen = world.epsilon.BeginPause();
			screen.ChallengesSelectedForChallenge();
		}
		
		/// <summary>
		/// Fail path: no stat update and no score is passed on.
		/// </summary>
		void PauseAndShowChallengeSelectionScreen(int msgID)
		{
			api.EndMission(false, true);
			
			ChallengesAllScreen.SetPreviousMission(this.identifier, this);
			
			PauseMenuScreen screen = world.epsilon.BeginPause();
			screen.ChallengesSelectedForChallenge();
		}
		
		/// <summary>
		/// Sealed so every challenge clears all API state and the physics override before its own
		/// ResetChallenge.
		/// </summary>
		public sealed override void Reset()
		{
			//clear world things
			api.ClearAllMessages();
			api.ClearAllBoundingAreas();
			api.ClearAllMissionObjects();
			api.ClearAllMonitors();
			api.ClearAllQuarantine();
			api.ClearAllSimpleIndicators();
			api.ClearXenosFleet();
			api.ClearAllTimedEvents();
			
			GameStats.SetDefaultOverridePhysics(false);
			
			this.challengeFinished = false;
			
			this.ResetChallenge();
		}
		
		/// <summary>
		/// A tie never counts as a record. With lowerIsBetter, a stored 45000 and a new 42000 saves
		/// 42000 and returns true; a new 45000 returns false.
		/// </summary>
		protected bool UpdateIntegerStat(int newValue)
		{
			bool newRecord = false;
			if (this.lowerIsBetter) {
				if (newValue < StatsData.GetInteger(this.stat)) {
					StatsData.SetInteger(this.stat, newValue);
					newRecord = true;
				}
			}
			else {
				if (newValue > StatsData.GetInteger(this.stat)) {
					StatsData.SetInteger(this.stat, newValue);
					newRecord = true;
				}
			}
			return newRecord;
		}
		
		
		/**
			TIME TICK
		*/
		public static string FormatTime(int timeInMilliseconds) {
			// Only the minutes component is shown, so hours are dropped: 83456 ms gives "1:23.4",
			// and 3700000 ms (1h 1m 40s) gives "1:40.0".
			TimeSpan timeSpan = TimeSpan.FromMilliseconds(timeInMilliseconds);
			// Seconds are split into tens and units digits so 7 seconds prints as "07".
			int seconds10s = (int)Math.Floor(timeSpan.Seconds / 10f);
			int seconds1s = timeSpan.Seconds - seconds10s * 10;
			return string.Format("{0}:{1}{2}.{3}", timeSpan.Minutes, seconds10s, seconds1s, (int)Math.Floor(timeSpan.Milliseconds / 100f));
		}
		
		/// <summary>
		/// Appends the same m:ss.t text as FormatTime into an existing builder.
		/// </summary>
		public static void FormatTimeAppendToStringBuilder(int timeInMilliseconds, ref StringBuilder stringBuilder)
		{
			TimeSpan timeSpan = TimeSpan.FromMilliseconds(timeInMilliseconds);
			
			//minute
			stringBuilder.Append(timeSpan.Minutes);
			stringBuilder.Append(":");
			
			//10s of second
			if (timeSpan.Seconds < 10)
				stringBuilder.Append("0");
			stringBuilder.Append(timeSpan.Seconds);
			stringBuilder.Append(".");
			
			//ms
			stringBuilder.Append((int)Math.Floor(timeSpan.Milliseconds / 100f));
		}
	}
}
