/*
 * Runs a timed chase in which the player's star must stay inside a moving corridor of stars while
 * dodging spawned stars and asteroids. The constructor builds a Script once, and StartRace starts
 * it and arms starTrackTimer. Each frame, Update spawns and culls pairs of edge stars, fails the
 * mission if the player stays on one side of every edge star for two seconds, eases trackWidth and
 * trackY, and steps the script. SpawnPosition turns the eased centre and width into spawn points,
 * and the last script event calls EndRace.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;
using static Solar2.GameStats;

namespace Solar2
{
	public class GetawayChallenge : ChallengeMission
	{
		/// <summary>
		/// Used both as the fail threshold in seconds for staying outside the corridor and as the
		/// first argument of both EasedFloat fields.
		/// </summary>
		private const float aboveOrBelowAmount = 2f;
		private const float trackStarSpeed = 1600f;
		/// <summary>
		/// Player star mass at spawn; the damage shown and scored is this minus the current mass.
		/// </summary>
		private const int startMass = 2800;

		/// <summary>
		/// Starts at float.MaxValue so no edge stars spawn until StartRace resets it to 0.25
		/// seconds.
		/// </summary>
		private Timer starTrackTimer = new Timer(float.MaxValue);
		private List<Body> trackStars = new List<Body>(40);

		private EasedFloat trackWidth = new EasedFloat(aboveOrBelowAmount, Ease.quadEaseInOut);
		private EasedFloat trackY = new EasedFloat(aboveOrBelowAmount, Ease.quadEaseInOut);
		private float aboveOrBelowTimer = 0f;
		private Vector2 trackStartPosition;

		private Script raceScript;
		private RightPopup hitsPopup = null;

		public GetawayChallenge(World world)
			: base(
				  world,
				  "c_getawayAgain",
				  "s_getawayAgain",
				  1500,
				  500,
				  150,
				  true,
				  false)
		{
			// The random calls sit inside the lambdas, so positions and masses are drawn when an
			// event runs, not when the script is built. Every Wait after a retargeting event lasts
			// at least that event's TransitionTime, and the waits sum to 127 seconds before
			// EndRace.
			raceScript = new Script(true);
			
			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 4f;
				trackWidth.AbsoluteValue = 3000f;
				trackWidth.Value = 800f;
				trackY.AbsoluteValue = 0f;
			});
			raceScript.Wait(4f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 8f;
				trackY.Value = 1000f;
			});
			raceScript.Wait(8f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 12f;
				trackY.Value = -1000f;
			});
			raceScript.Wait(12f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 8f;
				trackY.Value = -500f;
				trackWidth.TransitionTime = 8f;
				trackWidth.Value = 400f;
			});
			raceScript.Wait(8f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 2f;
				trackY.Value = -300f;
				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 800f;
			});
			raceScript.Wait(4f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 500f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 600f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(Funk.RandFloat(-0.5f, 0.5f), 700f, Create.RandRedStarMass());
			});
			raceScript.Wait(4f);

			raceScript.Event(() =>
			{
				// Each batch of 20 spreads over 0 to 0.7 of the half-width on one side, and the
				// next two batches alternate sides.
				for (int x = 0; x < 20; x++)
				{
					SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800f);
				}
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				for (int x = 0; x < 20; x++)
				{
					SpawnObstacleAsteroid(Funk.RandFloat(-0.7f, 0f), 800f);
				}
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				for (int x = 0; x < 20; x++)
				{
					SpawnObstacleAsteroid(Funk.RandFloat(0f, 0.7f), 800f);
				}
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 4f;
				trackY.Value = 0f;
				trackWidth.TransitionTime = 4f;
				trackWidth.Value = 400f;
			});
			raceScript.Wait(4f);

			raceScript.Event(() =>
			{
				for (int x = 0; x < 20; x++)
				{
					SpawnObstacleAsteroid(Funk.RandFloat(-0.4f, 0.4f), 600f);
				}
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				// The coin flip keeps these 40 asteroids out of the band between -0.4 and 0.4,
				// leaving a central gap.
				for (int x = 0; x < 40; x++)
				{
					SpawnObstacleAsteroid(
						Funk.Coin() ? Funk.RandFloat(-0.8f, -0.4f) : Funk.RandFloat(0.4f, 0.8f), 600f);
				}
				trackY.TransitionTime = 4f;
				trackY.Value = 500f;
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(-0.4f, 800f, Create.RandRedStarMass());
				SpawnObstacleStar(0.4f, 800f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				SpawnObstacleStar(0f, 800f, Create.RandRedStarMass());
				for (int x = 0; x < 40; x++)
				{
					SpawnObstacleAsteroid(
						Funk.Coin() ? Funk.RandFloat(-0.8f, -0.3f) : Funk.RandFloat(0.3f, 0.8f), 800f);
				}
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 600f;
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 2f;
				trackY.Value = 500f;
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 6f;
				trackY.Value = 500f;
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 400f;
			});
			raceScript.Wait(6f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			});
			raceScript.Wait(1f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 400f;
			});
			raceScript.Wait(1f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			});
			raceScript.Wait(1f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 800f;
			});
			raceScript.Wait(2f);

			for (int x = 0; x < 6; x++)
			{
				raceScript.Event(() =>
				{
					SpawnObstacleStar(Funk.RandFloat(-0.8f, 0.8f), 700f, Create.RandRedStarMass());
				});
				raceScript.Wait(2f);
			}

			raceScript.Event(() =>
			{
				SpawnObstacleStar(0.8f, 700f, Create.RandRedStarMass());
				SpawnObstacleStar(-0.8f, 700f, Create.RandRedStarMass());
			});
			raceScript.Wait(2f);

			raceScript.Event(() =>
			{
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 3000f;
			});
			raceScript.Wait(6f);
			raceScript.Event(EndRace);

			raceScript.EndBuild();
		}
		
		public override void Update(float elapsed)
		{
			// Everything below reads the player's controlled body, so the frame is skipped while
			// there is none or after the challenge ends.
			if (world.Player.Control == null || challengeFinished)
				return;

			if (starTrackTimer.Update(elapsed))
			{
				// At ±1 the pair sits on the corridor's two edges; they drift apart at 20 along Y
				// while moving along X at 1600 plus the player's X speed.
				Star right = Star.NewStar(world.stars, SpawnPosition(1f), Create.RandSmallStarMass());
				Star left = Star.NewStar(world.stars, SpawnPosition(-1f), Create.RandSmallStarMass());
				right.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, 20f);
				left.velocity = new Vector2(trackStarSpeed + world.Player.Control.velocity.X, -20f);
				trackStars.Add(right);
				trackStars.Add(left);
			}
			
			// Runs backwards so RemoveAt does not skip entries. Inactive stars are only dropped
			// from the list, while stars more than 200 past the camera's right edge are also
			// removed from the world.
			for (int x = trackStars.Count - 1; x >= 0; x--)
			{
				if (!trackStars[x].isActive)
					trackStars.RemoveAt(x);
				else if (trackStars[x].position.X > world.Camera.CameraRight() + 200f)
				{
					world.RemoveObject(trackStars[x]);
					trackStars.RemoveAt(x);
				}
			}

			// Needs at least six edge stars (three pairs) before judging. above stays true only
			// when no star has a smaller Y than the player, and below only when none has a larger
			// Y; a star at exactly the player's Y clears neither flag.
			if (trackStars.Count >= 6)
			{
				bool above = true;
				bool below = true;
				for (int x = trackStars.Count - 1; x >= 0; x--)
				{
					if (trackStars[x].position.Y < world.Player.Control.position.Y)
						above = false;
					else if (trackStars[x].position.Y > world.Player.Control.position.Y)
						below = false;
				}

				if (above || below)
				{
					// Time builds up only while the player is on one side of every edge star; any
					// frame back inside resets it, so two seconds in a row outside fails the
					// mission.
					aboveOrBelowTimer = aboveOrBelowTimer + elapsed;
					if (aboveOrBelowTimer >= (aboveOrBelowAmount))
					{// MISSION FAILED
						api.EndMission(false, true);
						api.AddTimedMessageToQueue(
							Hazards.Stripper, -1, Strung.Get("mission_stripperstar_fail_hole"), 8f, null);
					}
				}
				else
				{
					aboveOrBelowTimer = 0f;
				}
			}

			trackWidth.Update(elapsed);
			trackY.Update(elapsed);

			raceScript.Update(elapsed);

			if (hitsPopup != null)
			{
				// Rewrites the damage readout each frame; for example, a mass of 2650 shows 150.
				hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
				hitsPopup.UnderBox.TextBuilder.Append(
					(int)Math.Round(startMass - world.Player.Control.mass));
			}
		}

		protected override Body InitPlayerSystem()
		{
			Vector2 position = RandomSpawnPoint(8000f);
			Star playerStar = Star.NewStar(world.stars, position, startMass);
			return playerStar;
		}

		protected override void InitPhysicsOptions()
		{
			Adjust_CollisionDamage_Factor.SetOverride(true, 0.5f);
			Adjust_PlayerSpeed_Factor.SetOverride(true, 1.2f);
		}

		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(Hazards.Stripper, -1, MissionData.GetDescription(Identifier), 8f, null);

			// Disarms edge-star spawning and clears the start point before StartRace sets both
			// from the player.
			this.starTrackTimer.Reset(float.MaxValue);
			trackStartPosition = Vector2.Zero;
			world.DespawnAllOffscreen(400f);
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
			world.ForceRun60Physics = true;
			StartRace(0);

			world.Music.PlayAmbient();
			world.Music.PlayTrack("music_constel", true);
		}

		private void StartRace(int eventID)
		{
			// The corridor centre is anchored at the player's position plus one step of its
			// velocity, and all spawn Y values are measured from this point.
			trackStartPosition = api.SafePlayerPosition() + world.Player.Control.velocity;
			starTrackTimer.Reset(0.25f);

			raceScript.Start();

			hitsPopup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_damage") + ":", null);
			hitsPopup.UnderBox.TextBuilder.Remove(0, hitsPopup.UnderBox.TextBuilder.Length);
			hitsPopup.UnderBox.TextBuilder.Append(0);
		}

		private void EndRace()
		{
			MissionDone(0f, (int)Math.Round(startMass - world.Player.Control.mass));
		}

		private Vector2 SpawnPosition(float relativeToTrack)
		{
			// X lies 200 units beyond the screen in the direction of angle Pi from the player. Y
			// is the corridor centre plus relativeToTrack times half the width: with trackY 1000
			// and width 800, relativeToTrack 0.5 gives start Y + 1200, and ±1 gives the edges at
			// start Y + 600 and + 1400.
			float x = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200f).X;
			return new Vector2(
				x, 
				trackStartPosition.Y + trackY.Value + (trackWidth.Value * 0.5f * relativeToTrack));
		}

		private void SpawnObstacleStar(float relativeToTrack, float speed, float mass)
		{
			Star star = Star.NewStar(world.stars, SpawnPosition(relativeToTrack), mass);
			star.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
		}

		private void SpawnObstacleAsteroid(float relativeToTrack, float speed)
		{
			// The random X offset of up to 500 along negative X staggers each asteroid, so a batch
			// arrives spread out rather than as one column.
			Asteroid asteroid = Asteroid.NewAsteroid(
				world.asteroids, 
				SpawnPosition(relativeToTrack) + new Vector2(Funk.RandFloat(-500f, 0f), 0f),
				AsteroidType.Normal);
			asteroid.velocity = new Vector2(speed + world.Player.Control.velocity.X, 0f);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);
			MissionFailControlChanged(reason);
			MissionFailPlayerDestroyed(reason);
		}

		protected override void ResetChallenge()
		{
			// Undoes the physics forcing and aborts the script so no later event fires into a
			// reset challenge; dropping hitsPopup stops Update from writing to it.
			world.ForceRun60Physics = false;
			trackStars.Clear();
			if (raceScript.IsRunning)
				raceScript.Abort();
			if (hitsPopup != null)
			{
				hitsPopup.BeginFadeOut();
				hitsPopup = null;
			}
		}
	}
}
