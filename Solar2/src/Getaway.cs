/*
 * Runs an escape race between two walls of small stars that rush past the player along +X. After
 * the player answers the opening message, StartRace records a start point and starts a prebuilt
 * Script whose timed events ease the track's vertical offset and width and spawn obstacle stars
 * and asteroids. Update spawns a pair of wall stars every 0.25 seconds at the track edges, culls
 * those past the right of the camera, and ends the mission if the player stays outside the walls
 * for 2 seconds. When the script finishes, EndRace reports success. Physics is forced to run at 60
 * while the mission is active.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Power;

namespace Solar2 {
	public class Getaway : Mission {

		Vector2 trackStartPosition;
		/// <summary>
		/// Parked at float.MaxValue, so no walls spawn until StartRace resets it to 0.25.
		/// </summary>
		Timer starTrackTimer = new Timer(float.MaxValue);
		List<Body> trackStars = new List<Body>(40);

		/// <summary>
		/// trackWidth is the gap between the walls and trackY is the centre's offset from
		/// trackStartPosition; the script moves both by setting TransitionTime and Value.
		/// </summary>
		EasedFloat trackWidth = new EasedFloat(2, Ease.quadEaseInOut);
		EasedFloat trackY = new EasedFloat(2, Ease.quadEaseInOut);

		Script raceScript;

		// make sure we're not exploiting which way is good to zip through the X-axis.
		const float aboveOrBelowAmount = 2; // seconds
		/// <summary>
		/// Counts continuous time spent outside the walls and is zeroed whenever the player is back
		/// inside.
		/// </summary>
		float aboveOrBelowTimer = 0;
		/// <summary>
		/// Added to the player's X velocity, so the walls always overtake the player.
		/// </summary>
		const float trackStarSpeed = 1600;

		public Getaway(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_getaway", requiredPlayerBodyType, missionIndicator, requiredMissions) {

			raceScript = new Script(true);
			// AbsoluteValue snaps the current value and Value sets the eased target, so the width
			// jumps to 3000 and then narrows to 800 over 4 seconds.
			raceScript.Event(delegate {
				trackWidth.TransitionTime = 4;
				trackWidth.AbsoluteValue = 3000;
				trackWidth.Value = 800;
				trackY.AbsoluteValue = 0;
				
			});
			raceScript.Wait(4);
			
			raceScript.Event(delegate {
				trackY.TransitionTime = 8;
				trackY.Value = 1000;
			});
			raceScript.Wait(8);

			raceScript.Event(delegate {
				trackY.TransitionTime = 12;
				trackY.Value = -1000;
			});
			raceScript.Wait(12);

			raceScript.Event(delegate {
				trackY.TransitionTime = 8;
				trackY.Value = -500;
				trackWidth.TransitionTime = 8;
				trackWidth.Value = 400;
			});
			raceScript.Wait(8);

			raceScript.Event(delegate {
				trackY.TransitionTime = 2;
				trackY.Value = -300;
				trackWidth.TransitionTime = 2;
				trackWidth.Value = 800;
			});
			raceScript.Wait(4);

			raceScript.Event(delegate {
				// Offsets are fractions of half the width; at a width of 800, 0.5 places the star
				// 200 from the centre.
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 500, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(4);

			// These three asteroid bursts alternate between one half of the track and the other.
			raceScript.Event(delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(0, 0.7f), 800);
				}
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(-0.7f, 0), 800);
				}
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(0, 0.7f), 800);
				}
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				trackY.TransitionTime = 4;
				trackY.Value = 0;
				trackWidth.TransitionTime = 4;
				trackWidth.Value = 400;
			});
			raceScript.Wait(4);

			raceScript.Event(delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid(Funk.RandFloat(-0.4f, 0.4f), 600);
				}
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				for (int i = 0; i < 40; i++) {
					// A coin flip puts each asteroid in an outer band, leaving the middle from
					// -0.4 to 0.4 clear.
					SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.4f) : Funk.RandFloat(0.4f, 0.8f), 600);
				}

				trackY.TransitionTime = 4;
				trackY.Value = 500;
				trackWidth.TransitionTime = 1;
				trackWidth.Value = 1000;
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				SpawnObstacleStar(0, 800, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(-0.4f, 800, Create.RandRedStarMass());
				SpawnObstacleStar(0.4f, 800, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(0, 800, Create.RandRedStarMass());

				for (int i = 0; i < 40; i++) {
					SpawnObstacleAsteroid(Funk.Coin() ? Funk.RandFloat(-0.8f, -0.3f) : Funk.RandFloat(0.3f, 0.8f), 800);
				}
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 2;
				trackWidth.Value = 600;
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				trackY.TransitionTime = 2;
				trackY.Value = 500;
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				// The centre then weaves between +500 and -500 every 6 seconds.
				trackY.TransitionTime = 6;
				trackY.Value = -500;
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				trackY.TransitionTime = 6;
				trackY.Value = 500;
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				trackY.TransitionTime = 6;
				trackY.Value = -500;
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 6;
				trackWidth.Value = 400;
			});
			raceScript.Wait(6);

			raceScript.Event(delegate {
				// The width pulses between 1000 and 400 once a second.
				trackWidth.TransitionTime = 1;
				trackWidth.Value = 1000;
			});
			raceScript.Wait(1);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 1;
				trackWidth.Value = 400;
			});
			raceScript.Wait(1);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 1;
				trackWidth.Value = 1000;
			});
			raceScript.Wait(1);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 1;
				trackWidth.Value = 800;
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				// These two stars sit near both edges, so the middle is the way through.
				SpawnObstacleStar(0.8f, 700, Create.RandRedStarMass());
				SpawnObstacleStar(-0.8f, 700, Create.RandRedStarMass());
			});
			raceScript.Wait(2);

			raceScript.Event(delegate {
				trackWidth.TransitionTime = 6;
				trackWidth.Value = 3000;
			});
			raceScript.Wait(6);
			
			// Runs once the track has widened to 3000 after the last wait.
			raceScript.Event(this.EndRace);

			raceScript.EndBuild();
		}

		public override void Update(float elapsed) {
			// Without a controlled body nothing advances, including the walls, the easing and the
			// script.
			if (world.Player.Control == null)
				return;

			if (starTrackTimer.Update(elapsed)) {
				Star star1 = Star.NewStar(world.stars, SpawnPosition(1), Create.RandSmallStarMass());
				Star star2 = Star.NewStar(world.stars, SpawnPosition(-1), Create.RandSmallStarMass());

				// The opposite ±20 Y velocities make each pair drift apart slightly.
				star1.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, 20);
				star2.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, -20);

				trackStars.Add(star1);
				trackStars.Add(star2);
			}

			// Walks backward so that RemoveAt does not skip entries; it drops stars that have died
			// and removes those more than 200 past the camera's right edge.
			for (int i = trackStars.Count - 1; i >= 0; i--) {
				if (!trackStars[i].isActive)
					trackStars.RemoveAt(i);
				else if (trackStars[i].position.X > world.Camera.CameraRight() + 200) {
					world.RemoveObject(trackStars[i]);
					trackStars.RemoveAt(i);
				}
			}

			// number chosen based on how many are spawned initially.
			if (trackStars.Count >= 6) {
				// checkBelow survives only if no wall star has a smaller Y than the player, and
				// checkAbove only if none has a larger Y; either one means the player is outside
				// the band.
				bool checkBelow = true;
				bool checkAbove = true;
				for (int i = trackStars.Count - 1; i >= 0; i--) {
					if (trackStars[i].position.Y < world.Player.Control.position.Y)
						checkBelow = false;
					else if (trackStars[i].position.Y > world.Player.Control.position.Y)
						checkAbove = false;
				}

				if (checkBelow || checkAbove) {
					aboveOrBelowTimer += elapsed;
					if (aboveOrBelowTimer >= aboveOrBelowAmount) {
						// The objective is tried only if default god mode was on; in any case the
						// mission ends with true and the offroad message.
						if (api.WasDefaultGodMode())
							world.WorldObjectives.TryTripObjective("o_lost");
						api.EndMission(true);
						api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_getaway_offroad"), 8);
					}
				}
				else {
					aboveOrBelowTimer = 0;
				}
			}

			// The easings and the script advance after spawning, so new walls use the previous
			// frame's track values.
			trackWidth.Update(elapsed);
			trackY.Update(elapsed);
			raceScript.Update(elapsed);
		}

		public override void Begin() {
			api.ClearAllMessages();
			// StartRace is called only through this input message, so the race waits for the
			// player.
			api.AddInputMessageToQueue(0, 7, Strung.Get("mission_getaway_message1"), true, this.StartRace);

			starTrackTimer.Reset(float.MaxValue);
			trackStartPosition = Vector2.Zero;

			world.ForceRun60Physics = true;
		}

		private void StartRace(int eventID) {
			// The start point is the player's position plus its velocity vector, and it anchors
			// every later Y.
			trackStartPosition = api.SafePlayerPosition() + world.Player.Control.velocity;
			starTrackTimer.Reset(0.25f);
			raceScript.Start();

			world.Audio.PlayBasicCue("mission_alarm");
		}

		private void EndRace() {
			api.EndMission(true);
			api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_getaway_success"), 8);
		}

		private Vector2 SpawnPosition(float relativeToTrack) {
			// X lies 200 beyond the screen in direction Pi from the player. Y is the start Y plus
			// trackY plus half the width times relativeToTrack; with trackY 1000 and width 800, +1
			// gives start.Y + 1400 and -1 gives start.Y + 600.
			float spawnX = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200).X;

			return new Vector2(spawnX, trackStartPosition.Y + trackY.Value + (trackWidth.Value * 0.5f * relativeToTrack));
		}

		private void SpawnObstacleStar(float relativeToTrack, float speed, float mass) {
			Star star1 = Star.NewStar(world.stars, SpawnPosition(relativeToTrack), mass);
			// Obstacles move only along X, at their speed plus the player's X velocity.
			star1.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0);
		}

		private void SpawnObstacleAsteroid(float relativeToTrack, float speed) {
			Asteroid roid = Asteroid.NewAsteroid(world.asteroids,
				SpawnPosition(relativeToTrack) + new Vector2(Funk.RandFloat(-500, 0), 0), AsteroidType.Normal);
			roid.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0);
		}

		public override void MissionFail(MissionFailReason reason) {
			switch (reason) {
				case MissionFailReason.Abort:
				case MissionFailReason.ManualRespawn:
					api.EndMission(false);
					break;
				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null
						&& !PlayerIsRequiredType())
						api.EndMission(false);
					break;
				case MissionFailReason.PlayerDestroyed:
					// Only player death shows a message.
					api.EndMission(false, true);
					api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_getaway_fail"), 8);
					break;
			}
		}

		/// <summary>
		/// Clears the tracking list without removing those stars from the world, turns off forced
		/// 60 physics and aborts the script if it is still running.
		/// </summary>
		public override void Reset() {
			api.ClearAllMonitors();
			api.ClearAllSimpleIndicators();
			api.ClearAllMissionObjects();

			world.ForceRun60Physics = false;

			trackStars.Clear();

			if (raceScript.IsRunning)
				raceScript.Abort();
		}
	}
}
