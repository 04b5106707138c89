/*
 * Runs a chase mission in which the player must stay inside a moving track whose edges are lines
 * of small stars flowing past, while obstacle stars and asteroid salvos are launched along it. The
 * constructor builds the whole race as a Script timeline of events and waits. Begin queues a
 * message whose input callback, StartRace, fixes the track's baseline, starts the edge-star timer
 * and runs the script. Each Update spawns and prunes edge stars, ends the mission if the player
 * stays outside them, eases the track's width and offset, and advances the script. SpawnPosition
 * turns a track-relative value into a world position for every spawn.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Power;

namespace Solar2
{
	#region Mission
	public class Getaway : Mission
	{
		#region Members
		/// <summary>
		/// Fires once per spawn of an edge-star pair; its Single.MaxValue interval keeps it from
		/// firing in practice until StartRace resets it to 0.25 s.
		/// </summary>
		Timer starTrackTimer;
		/// <summary>
		/// Edge stars spawned by this mission, kept for off-screen cleanup and the offroad check in
		/// Update.
		/// </summary>
		List <Body> trackStars;
		/// <summary>
		/// Only its Y is read, as the baseline that trackY offsets from.
		/// </summary>
		Vector2 trackStartPosition;
		/// <summary>
		/// Full distance between the two edge lines; SpawnPosition uses half of it on each side of
		/// the centre.
		/// </summary>
		EasedFloat trackWidth;
		EasedFloat trackY;
		
		Script raceScript;
		/// <summary>
		/// Seconds the player has spent continuously outside all edge stars, reset as soon as they
		/// are back between them.
		/// </summary>
		float aboveOrBelowTimer;
		
		const float aboveOrBelowAmount = 2f;
		/// <summary>
		/// Base X speed of edge stars, added on top of the player's own X velocity so the stars
		/// always move past them.
		/// </summary>
		const float trackStarSpeed = 1600f;
		#endregion
		
		#region Initialization
		public Getaway (World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
		: base (world, "m_getaway", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
			starTrackTimer = new Timer (Single.MaxValue);
			trackStars = new List <Body> (40);
			trackWidth = new EasedFloat (2f, Ease.quadEaseInOut);
			trackY = new EasedFloat (2f, Ease.quadEaseInOut);
			
			raceScript = new Script (true);
			
			// Each Wait is usually equal to the TransitionTime set in the event before it, so one
			// track move finishes before the next starts. The Wait durations in this constructor
			// add up to 127 seconds before EndRace.
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 4f;
				trackWidth.AbsoluteValue = 3000f;
				trackWidth.Value = 800f;
				trackY.AbsoluteValue = 0f;
			}));
			raceScript.Wait (4f);
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 8f;
				trackY.Value = 1000f;
			}));
			raceScript.Wait (8f);
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 12f;
				trackY.Value = -1000f;
			}));
			raceScript.Wait (12f);
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 8f;
				trackY.Value = -500f;
				trackWidth.TransitionTime = 8f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait (8f);
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 2f;
				trackY.Value = -300f;
				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 800f;
			}));
			// The wait is 4 s here although the transitions are 2 s, which leaves a pause before
			// the obstacles start.
			raceScript.Wait (4f);
			// Here comes the obstacles
			
			// First part
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.5f, 0.5f), 500f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.5f, 0.5f), 600f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.5f, 0.5f), 600f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f); 
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.5f, 0.5f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (4f);
			
			// Here it gets very messy. Asteroid salvo until they contract
			raceScript.Event (new ScriptEvent (delegate {
				// A salvo of 20 asteroids confined to the 0 to 0.7 side of the track; the next two
				// salvos alternate sides.
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid (Funk.RandFloat (0f, 0.7f), 800f);
				}
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid (Funk.RandFloat (-0.7f, 0f), 800f);
				}
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid (Funk.RandFloat (0f, 0.7f), 800f);
				}
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 4f;
				trackY.Value = 0f;
				trackWidth.TransitionTime = 4f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait (4f);
			
			raceScript.Event (new ScriptEvent (delegate {
				for (int i = 0; i < 20; i++) {
					SpawnObstacleAsteroid (Funk.RandFloat (-0.4f, 0.4f), 600f);
				}
			}));	
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				for (int i = 0; i < 40; i++) {
					// Coin picks a side for each asteroid at 0.4 to 0.8 of the half-width, leaving
					// the middle band from -0.4 to 0.4 clear as the path through.
					SpawnObstacleAsteroid (Funk.Coin () ? Funk.RandFloat (0.4f, 0.8f) : Funk.RandFloat (-0.8f, -0.4f), 600f);
				}
				// Set in the same event as the salvo, so the track shifts while those asteroids
				// are still flying.
				trackY.TransitionTime = 4f;
				trackY.Value = 500f;
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));
			raceScript.Wait (6f);
			
			// And now this stuff...
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (0f, 800f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (-0.4f, 800f, Create.RandRedStarMass ());
				SpawnObstacleStar (0.4f, 800f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (0f, 800f, Create.RandRedStarMass ());
				for (int i = 0; i < 40; i++) {
					SpawnObstacleAsteroid (Funk.Coin () ? Funk.RandFloat (0.3f, 0.8f) : Funk.RandFloat (-0.8f, -0.3f), 800f);
				}	
			}));
			raceScript.Wait (6f);
				
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 2f;
				trackWidth.Value = 600f;
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 2f;
				trackY.Value = 500f;
			}));
			raceScript.Wait (2f);
				
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			}));
			raceScript.Wait (6f);
				
				
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 6f;
				trackY.Value = 500f;
			}));
			raceScript.Wait (6f);
				
			raceScript.Event (new ScriptEvent (delegate {
				trackY.TransitionTime = 6f;
				trackY.Value = -500f;
			}));
			raceScript.Wait (6f);
				
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait (6f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));
			raceScript.Wait (1f);
				
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 400f;
			}));
			raceScript.Wait (1f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 1000f;
			}));
			raceScript.Wait (1f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 1f;
				trackWidth.Value = 800f;
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (Funk.RandFloat (-0.8f, 0.8f), 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				SpawnObstacleStar (0.8f, 700f, Create.RandRedStarMass ());
				SpawnObstacleStar (-0.8f, 700f, Create.RandRedStarMass ());
			}));
			raceScript.Wait (2f);
			
			raceScript.Event (new ScriptEvent (delegate {
				trackWidth.TransitionTime = 6f;
				trackWidth.Value = 3000f;
			}));
			raceScript.Wait (6f);
			
			// Final step: reaching here ends the mission through EndRace.
			raceScript.Event (new ScriptEvent (EndRace));
			
			// EndBuild closes the timeline; StartRace only starts it, and Reset aborts it if it is
			// still running.
			raceScript.EndBuild ();
			
		}
		#endregion
		
		public override void Update (float elapsed)
		{
			// With no controlled body the whole update is skipped, so the timer, the offroad check
			// and the script all pause.
			if (world.Player.Control == null) {
				return;
			}
			
			if (starTrackTimer.Update (elapsed)) {
				// Relative values 1 and -1 place the pair on the two edges of the track.
				Star top = Star.NewStar (world.stars, SpawnPosition (1f), Create.RandSmallStarMass ());
				Star bottom = Star.NewStar (world.stars, SpawnPosition (-1f), Create.RandSmallStarMass ());
				
				// The ±20 Y drift matches each star's side. For example, with trackY 0 and width
				// 800, the top star spawns 400 above the baseline and drifts further outward.
				top.velocity = new Vector2 (trackStarSpeed + world.Player.Control.velocity.X, 20f);
				bottom.velocity = new Vector2 (trackStarSpeed + world.Player.Control.velocity.X, -20f);
				
				trackStars.Add (top);
				trackStars.Add (bottom);
			}
			
			// Remove inactive track stars
			for (int i = trackStars.Count - 1; i >= 0; i--) {
				if (!trackStars [i].isActive) {
					trackStars.RemoveAt (i);
				} else if (trackStars [i].position.X > world.Camera.CameraRight () + 200f) {
					world.RemoveObject (trackStars [i]);
					trackStars.RemoveAt (i);
				}
			}
			
			// Check if the player is above or below track star frequency
			if (trackStars.Count >= 6) {
				// above stays true only if no star has a Y below the player's Y, and below only if
				// none has a Y above it. Either one being true means the player is outside both
				// edge lines. Stars at exactly the player's Y clear neither flag.
				bool above = true;
				bool below = true;
				for (int i = trackStars.Count - 1; i >= 0; i--) {
					if (trackStars [i].position.Y < world.Player.Control.position.Y) {
						above = false;
					} else if (trackStars [i].position.Y > world.Player.Control.position.Y) {
						below = false;
					}
				}
				
				if (above || below) {
					aboveOrBelowTimer += elapsed;
					// With aboveOrBelowAmount at 2, the player can leave the track for up to 2
					// continuous seconds before this ends the mission.
					if (aboveOrBelowTimer >= aboveOrBelowAmount) {
						if (api.WasDefaultGodMode ()) {
							world.WorldObjectives.TryTripObjective ("o_lost");
						}
						
						api.EndMission (true);
						api.AddTimedMessageToQueue (0, 2, Strung.Get ("mission_getaway_offroad"), 8f);
					}
				} else {
					aboveOrBelowTimer = 0f;
				}
			}
			
			// Update track stuff
			trackWidth.Update (elapsed);
			trackY.Update (elapsed);
			
			// Update script
			raceScript.Update (elapsed);
		}
		
		#region Event methods
		public override void Begin ()
		{
			api.ClearAllMessages ();
			api.AddInputMessageToQueue (0, 7, Strung.Get ("mission_getaway_message1"), true, StartRace);
			starTrackTimer.Reset (Single.MaxValue);
			trackStartPosition = Vector2.Zero;
			world.ForceRun60Physics = true;
		}
		
		void StartRace (int eventID)
		{
			// Only the Y of this sum is used later. For example, position (0,100) plus velocity
			// (300,-50) gives a baseline Y of 50.
			trackStartPosition = api.SafePlayerPosition () + world.Player.Control.velocity;
			// Edge stars now spawn every 0.25 s.
			starTrackTimer.Reset (0.25f);
			raceScript.Start ();
			
			world.AudioXACT.PlayBasicCue ("mission_alarm");
		}
		
		void EndRace ()
		{
			api.EndMission (true);
			api.AddTimedMessageToQueue (0, 8, Strung.Get ("mission_getaway_success"), 8f);
		}
		
		#endregion
		
		#region Methods
		/// <summary>
		/// The X comes from a point 200 beyond the screen edge at angle pi from the player. The Y
		/// is the baseline plus trackY plus relativeToTrack times half the width. For example, with
		/// baseline 0, trackY 1000, width 800 and relative 1, Y is 1400; with relative -1 it is
		/// 600.
		/// </summary>
		Vector2 SpawnPosition (float relativeToTrack)
		{
			Vector2 p = world.Camera.BeyondScreen (api.SafePlayerPosition (), (float)Math.PI, 200f);
			return new Vector2 (p.X, trackStartPosition.Y + trackY.Value + trackWidth.Value * 0.5f * relativeToTrack);
		}
		
		void SpawnObstacleStar (float relativeToTrack, float speed, float mass)
		{
			Star s = Star.NewStar (world.stars, SpawnPosition (relativeToTrack), mass);
			// Obstacles move in X only, at the given speed plus the player's X velocity.
			s.velocity = new Vector2 (speed + world.Player.Control.velocity.X, 0f);
		}
		
		void SpawnObstacleAsteroid (float relativeToTrack, float speed)
		{
			Asteroid a = Asteroid.NewAsteroid (world.asteroids, SpawnPosition (relativeToTrack)
			                                   + new Vector2 (Funk.RandFloat (-500f, 0f), 0f), AsteroidType.Normal);
			a.velocity = new Vector2 (speed + world.Player.Control.velocity.X, 0f);
		}
		
		public override void MissionFail (MissionFailReason reason)
		{
			switch (reason) {
			case MissionFailReason.Abort :
			case MissionFailReason.ManualRespawn:
				api.EndMission (false);
				break;
			// Ends the mission only when the player takes control of a body of the wrong type;
			// losing control altogether does not end it here.
			case MissionFailReason.PlayerControlChange:
				if (world.Player.Control != null) {
					if (!PlayerIsRequiredType ()) {
						api.EndMission (false);
					}
				}
				break;
			case MissionFailReason.PlayerDestroyed:
				api.EndMission (false, true);
				api.AddTimedMessageToQueue (0, 5, Strung.Get ("mission_getaway_fail"), 8f);
				break;
			}
		}
		
		public override void Reset ()
		{
			api.ClearAllMonitors ();
			api.ClearAllSimpleIndicators ();
			api.ClearAllMissionObjects ();
			// Undoes the physics setting made in Begin.
			world.ForceRun60Physics = false;
			trackStars.Clear ();
			
			if (raceScript.IsRunning) {
				raceScript.Abort ();
			}
		}
		#endregion
	}
	#endregion
}
