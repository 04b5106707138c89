/*
 * Runs a timed race: after it starts, a scripted timeline moves an eased track centre and width,
 * while a timer keeps placing pairs of small stars on the two track edges that the player's star
 * must stay between. Every track object spawns beyond the screen on the -X side with its own speed
 * plus the player's X velocity, so it sweeps past the player. Nothing spawns until InitChallenge
 * calls StartRace, which arms the edge timer, anchors the track and starts the script. The
 * script's last event scores the run by the mass lost, and ResetChallenge stops the script and
 * fades the popup.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
	public class GetawayChallenge : ChallengeMission {
		/// <summary>
		/// Fires the edge-star spawns. It is held at float.MaxValue until StartRace resets it to
		/// 0.25, so no track stars appear before the race begins.
		/// </summary>
		Timer starTrackTimer;
		/// <summary>
		/// Edge stars still alive. An entry is dropped once it goes inactive, and it is also
		/// removed from the world once it passes the camera's right edge.
		/// </summary>
		List<Body> trackStars;
		/// <summary>
		/// Anchor for the track. Only its Y is read, as the base that trackY offsets.
		/// </summary>
		Vector2 trackStartPosition;

		/// <summary>
		/// Full distance between the two edges; SpawnPosition uses half of it on each side.
		/// </summary>
		EasedFloat trackWidth;
		EasedFloat trackY;

		/// <summary>
		/// Seconds the player may spend with every edge star on one side before failing. It is also
		/// passed to both EasedFloat constructors.
		/// </summary>
		const float aboveOrBelowAmount = 2f;

		const float trackStarSpeed = 1600f;
		/// <summary>
		/// Player's starting mass. The damage shown and scored is startMass minus the current mass.
		/// </summary>
		const int startMass = 2800;

		/// <summary>
		/// Grows while all edge stars are on one side of the player and drops back to zero as soon
		/// as they straddle it.
		/// </summary>
		float aboveOrBelowTimer;
		RightPopup hitsPopup;
		Script raceScript;
		
		public GetawayChallenge(World world) : base(world, "c_getawayAgain", "s_getawayAgain", 1500, 500, 150, true, false) {
			starTrackTimer = new Timer(float.MaxValue);
			trackStars = new List<Body>(40);

			trackWidth = new EasedFloat(aboveOrBelowAmount, Ease.quadEaseInOut);
			trackY = new EasedFloat(aboveOrBelowAmount, Ease.quadEaseInOut);

			// Events and waits are queued in order and only run after Start. The waits add up to
			// 127 seconds before EndRace fires.
			raceScript = new Power.Script(true);

			// Start Track
			raceScript.Event(new ScriptEvent(() =>{
				// Sets trackWidth's AbsoluteValue to 3000, then its Value to 800 with a
				// four-second transition; trackY gets AbsoluteValue 0.
				trackWidth.TransitionTime = 4f;
				trackWidth.AbsoluteValue = 3000f;
				trackWidth.Value = 800f;

				trackY.AbsoluteValue = 0f;
			}));
			raceScript.Wait(4f);

			// Up
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 8f;
				trackY.Value = 1000f;
			}));
			raceScript.Wait(8f);

			// Down
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 12f;
				trackY.Value = -1000f;
			}));
			raceScript.Wait(12f);

			// Up and squish
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 8f;
				trackY.Value = -500f;

				trackWidth.TransitionTime = 8f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait(8f);

			// Down and widen
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 2f;
				trackY.Value = -300f;

				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 800f;
			}));
			raceScript.Wait(4f);


			// Big stars
			raceScript.Event(new ScriptEvent(() => {
				// relativeToTrack is a fraction of the half-width, so -0.5..0.5 keeps these stars
				// in the inner half of the track.
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 500, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 700, Create.RandRedStarMass());
			}));
			raceScript.Wait(4f);


			// Asteroids clump
			raceScript.Event(new ScriptEvent(() => {
				for (int i = 0; i < 20; i++) {
					// Each clump drops 20 asteroids into one half of the track (0 to 0.7 here),
					// and the three clumps alternate halves.
					SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800);
				}
			}));

			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(-0.7f, 0f), 800);
				}
			}));

			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800);
				}
			}));

			raceScript.Wait(2f);


			// Track re-collapse
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 4f;
				trackY.Value = 0f;

				trackWidth.TransitionTime = 4f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait(4f);

			// Second asteroid clump
			raceScript.Event(new ScriptEvent(() =>{
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(-0.4f, 0.4f), 600);
				}
			}));

			raceScript.Wait(2f);

			// Third asteroid clump (then raise and widen the track).
			raceScript.Event(new ScriptEvent(() =>{
				for (int i = 0; i < 40; i++) {
					// The coin flip splits 40 asteroids between the outer bands on each side,
					// leaving -0.4..0.4 open.
					SpawnObstacleAsteroid(!Funk.Coin() ? Funk.RandFloat(0.4f, 0.8f) : Funk.RandFloat(-0.8f, -0.4f), 600);
				}

				trackY.TransitionTime = 4f;
				trackY.Value = 500f;

				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));

			raceScript.Wait(6f);

			// Center star.
			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());
			}));
			
			raceScript.Wait(2f);

			// Boarder stars.
			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(-0.4f, 800f, Create.RandRedStarMass());
				SpawnObstacleStar(0.4f, 800f, Create.RandRedStarMass());
			}));

			raceScript.Wait(2f);

			// Star with fish swarm.
			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());

				for (int i = 0; i < 40; i++) {
					SpawnObstacleAsteroid(!Funk.Coin() ? Funk.RandFloat(0.3f, 0.8f) : Funk.RandFloat(-0.8f, -0.3f), 800f);
				}
			}));

			raceScript.Wait(6f);
			
			// Collapse Track
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 600f;
			}));
			raceScript.Wait(2f);

			// Rise Track
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 2f;
				trackY.Value = 500f;
			}));
			raceScript.Wait(2f);

			// Lower Track
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			}));
			raceScript.Wait(6f);

			// Raised Track
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 6f;
				trackY.Value = 500f;
			}));
			raceScript.Wait(6f);

			// Lowered Track
			raceScript.Event(new ScriptEvent(() => {
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			}));
			raceScript.Wait(6f);

			// Narrow Track
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait(6f);

			// Extremely widen track
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));
			raceScript.Wait(1f);

			// Extremely narrow track
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait(1f);

			// Extremely widen track (again)
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));
			raceScript.Wait(1f);

			// Extremely center track
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 800f;
			}));

			raceScript.Wait(2f);

			// A shotgun of stars
			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
			}));
			raceScript.Wait(2f);

			raceScript.Event(new ScriptEvent(() => {
				// The last pair sits at 0.8 on both sides, close to each edge.
				SpawnObstacleStar(0.8f, 700f, Create.RandRedStarMass());
				SpawnObstacleStar(-0.8f, 700f, Create.RandRedStarMass());
			}));

			raceScript.Wait(2f);

			// Big widen for finish!
			raceScript.Event(new ScriptEvent(() => {
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 3000f;
			}));
			raceScript.Wait(6f);

			// FINISH!!!
			raceScript.Event(new ScriptEvent(EndRace));

			raceScript.EndBuild();
		}

		public override void Update(float elapsed) {
			//no controls? Return.
			if (world.Player.Control == null || challengeFinished) {
				return;
			}

			// Track stars.
			if (starTrackTimer.Update(elapsed)) {
				Star left = Star.NewStar(world.stars, SpawnPosition(1f), Create.RandSmallStarMass());
				Star right = Star.NewStar(world.stars, SpawnPosition(-1f), Create.RandSmallStarMass());

				left.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, 20f);
				right.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, -20f);

				trackStars.Add(left);
				trackStars.Add(right);
			}

			// Walks backward so RemoveAt does not skip entries. Inactive stars are only forgotten;
			// stars more than 200 units right of the camera are also removed from the world.
			for (int i = trackStars.Count - 1; i >= 0; i--) {
				if (!trackStars[i].isActive) {
					trackStars.RemoveAt(i);
				}
				else if (trackStars[i].position.X > world.Camera.CameraRight() + 200f) {
					world.RemoveObject(trackStars[i]);
					trackStars.RemoveAt(i);
				}
			}

			// The P1 must stay between the track stars.
			if (trackStars.Count >= 6) {
				// ab stays true only if no edge star is below the player's Y, and bl only if none
				// is above; a star exactly level clears neither. Example: player Y 100 and stars
				// at 120, 150 and 200 leave ab true.
				bool ab = true;
				bool bl = true;

				for (int i = trackStars.Count - 1; i >= 0; i--) {
					if (trackStars[i].position.Y < world.Player.Control.position.Y) {
						ab = false;
					}
					else if (trackStars[i].position.Y > world.Player.Control.position.Y) {
						bl = false;
					}
				}

				// ERROR: all of the track stars are above or below the P1
				if (ab || bl) {
					// After aboveOrBelowAmount (2) seconds outside the track, the mission ends as
					// a failure and an 8-second message is queued.
					aboveOrBelowTimer += elapsed;
					if (aboveOrBelowTimer >= aboveOrBelowAmount) {
						api.EndMission(false, true);
						api.AddTimedMessageToQueue(0, -1, Strung.Get("mission_stripperstar_fail_hole"), 8f);
					}
				}

				else {
					aboveOrBelowTimer = 0f;
				}
			}

			// The eases and the script advance only when the early return is not taken.
			trackWidth.Update(elapsed);
			trackY.Update(elapsed);

			raceScript.Update(elapsed);

			if (hitsPopup != null) {
				// Rewrites the popup each frame with the rounded mass lost. For example, mass
				// 2650.4 shows 2800 - 2650.4 = 149.6, which rounds to 150.
				hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
				hitsPopup.UnderBox.TextBuilder.Append((int)Math.Round(startMass - world.Player.Control.mass));
			}
			
		}

		protected override Body InitPlayerSystem() {
			Vector2 pos = RandomSpawnPoint(8000);
			Body p = Star.NewStar(world.stars, pos, startMass);
			return p;
		}
		protected override void InitPhysicsOptions() {
			// Halves collision damage and scales player speed by 1.2 for this challenge.
			GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0.5f);
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 1.2f);
		}

		protected override void InitChallenge() {
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f);

			// Keeps the edge timer from firing until StartRace re-arms it. trackStartPosition is
			// overwritten there as well.
			starTrackTimer.Reset(float.MaxValue);
			trackStartPosition = Vector2.Zero;
			world.DespawnAllOffscreen(400);

			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			world.ForceRun60Physics = true;
			StartRace(0);

			world.Music.PlayTrack("music_constel", true);
		}
		/// <summary>
		/// Anchors the track at the safe player position plus its velocity, sets a 0.25 period on
		/// the edge timer, starts the timeline and adds a damage popup that starts at 0.
		/// </summary>
		void StartRace(int eventID) {
			trackStartPosition = api.SafePlayerPosition() + world.Player.Control.velocity;
			starTrackTimer.Reset(0.25f);

			raceScript.Start();

			hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_damage") + ":");
			hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
			hitsPopup.UnderBox.TextBuilder.Append(0);
		}
		void EndRace() {
			// Reports the rounded mass lost, computed the same way as the popup, as the result.
			MissionDone(0f, (int)Math.Round(startMass - world.Player.Control.mass));
		}
		/// <summary>
		/// Y is the anchor plus the eased centre offset plus relativeToTrack times half the eased
		/// width. For example, anchor 0, trackY 500, width 1000 and relativeToTrack -0.4 give 500 -
		/// 200 = 300. X is where BeyondScreen places a point from the player at angle Pi.
		/// </summary>
		Vector2 SpawnPosition(float relativeToTrack) {
			//remember, trackStartPosition.x is only the racetrack's beginning. You want the
			//track to move with the player's velocity, and not travel beyond the screen.

			float x = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi).X;

			float y = trackStartPosition.Y + trackY.Value + trackWidth.Value * 0.5f * relativeToTrack;

			return new Vector2(x, y);
		}
		void SpawnObstacleStar(float relativeToTrack, float speed, float mass) {
			Star star = Star.NewStar(world.stars, SpawnPosition(relativeToTrack), mass);
			star.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
		}
		void SpawnObstacleAsteroid(float relativeToTrack, float speed) {
			// Adds a random 0..500 shift toward -X, so a clump of 20 asteroids arrives spread out
			// instead of in one line.
			Asteroid a = Asteroid.NewAsteroid(world.asteroids,
				SpawnPosition(relativeToTrack) + new Vector2(Funk.RandFloat(-500, 0), 0f),
				AsteroidType.Normal);

			a.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
		}

		public override void MissionFail(MissionFailReason reason) {
			// Runs the base handling first, then the shared checks for a control change and a
			// destroyed player.
			base.MissionFail(reason);
			MissionFailControlChanged(reason);
			MissionFailPlayerDestroyed(reason);
		}

		protected override void ResetChallenge() {
			// Undoes the ForceRun60Physics set in InitChallenge.
			world.ForceRun60Physics = false;

			// Only forgets the edge stars; this step does not remove them from the world.
			trackStars.Clear();

			// The IsRunning guard means a reset outside the race skips the abort.
			if (raceScript.IsRunning) {
				raceScript.Abort();
			}

			// Fades the popup and nulls it, so Update stops writing to it.
			if (hitsPopup != null) {
				hitsPopup.BeginFadeOut();
				hitsPopup = null;
			}
		}
	}
}
