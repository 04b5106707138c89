/*
 * Spawns a planet 2500 beyond the screen edge in a random direction, clears and quarantines a 500
 * radius around it, and marks it with an indicator and a green bounding area. Once the player gets
 * it into orbit (PlanetCollected), a 4 s start delay runs. After that, asteroids spawn every 0.2 s
 * aimed at the planet while a 60 s countdown is shown in a popup. The mission succeeds when the
 * countdown passes zero and fails if the planet is destroyed. Reset restores every field so the
 * mission can run again.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
	#region Mission
	public class LifeProtector1 : Mission
	{
		#region Members
		/// <summary>
		/// Delay between the planet being captured and the asteroids starting.
		/// </summary>
		Timer startTimer = new Timer (4f, 1);
		Timer spawnTimer = new Timer (0.2f);
		Body body;
		bool planetFound;
		bool begun;
		const float totalTime = 60f;
		/// <summary>
		/// Counts down only after begun is set, and is restored by Reset.
		/// </summary>
		float timeLeft = totalTime;
		
		RightPopup popup;
		BoundingArea planetArea;
		#endregion
		
		#region Initialization
		public LifeProtector1 (World world, BodyType requiredPlayerBodyType, int missionIndicator, 
			string[] requiredMissions) : base (world, "m_lifeProtector1",
			requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
			
		}
		#endregion
		
		public override void Update (float elapsed)
		{
			// planetFound is set only by the PlanetCollected orbit callback.
			if (planetFound && !begun) {
				if (startTimer.Update (elapsed)) {
					begun = true;
				}
			}
			
			if (begun) {
				if (spawnTimer.Update (elapsed)) {
					// Spawn asteroids coming at the body
					float direction;
					// Above a speed of 100, asteroids spawn within ±pi/8 (22.5 degrees) of the
					// player's heading, so they come from ahead; otherwise the direction is
					// random.
					if (world.Player.Control != null && world.Player.Control.velocity.Length () > 100f) {
						direction = Funk.VectorToAngle (world.Player.Control.velocity) + Funk.RandFloat (-(float)Math.PI * 0.125f, 
						                                                                                 (float)Math.PI * 0.125f);
					} else {
						direction = Funk.RandAngle ();
					}
					Vector2 spawnPosition = world.Camera.BeyondScreen (api.SafePlayerPosition (), direction, 100f);
					Asteroid a = Asteroid.NewAsteroid (world.asteroids, spawnPosition, AsteroidType.Normal);
					a.mass = 2f;
					// Aimed at the planet's position, not the player's, then normalized so
					// RandSpread receives a unit direction along with a speed between 300 and 700.
					Vector2 velocity = body.position - spawnPosition;
					Funk.SafeNormalize (ref velocity);
					a.velocity = Funk.RandSpread (velocity, Funk.RandFloat (300f, 700f), 300f);
					
					if (world.Player.Control != null) {
						for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++) {
							// The bodyType check comes before the as Planet cast, so p is not null
							// when p.life is read.
							if (world.Player.Control.moonOrbits [i].moon.bodyType != BodyType.Planet) {
								continue;
							}
							Planet p = world.Player.Control.moonOrbits [i].moon as Planet;
							if (p.life.HasEvolvedLife) {
								// Set on every spawn tick, so with the 0.2 s interval this value
								// keeps being refreshed for every orbiting planet with evolved
								// life.
								p.life.asteroidAttackCooldown = 10f;
							}
						}
					}
				}
				
				timeLeft -= elapsed;
				// Rounding followed by the clamp keeps the display from going negative on the last
				// frames. For example, 59.6 shows 60 and -0.7 rounds to -1, which is clamped to 0.
				int secondCounter = (int)Math.Round (timeLeft);
				if (secondCounter < 0) {
					secondCounter = 0;
				}
				// Clears the popup's text and writes the new count in place.
				popup.UnderBox.TextBuilder.Remove (0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat <int> ("{0}", secondCounter);
			
				// Success is only checked once begun is set, so the countdown cannot finish before
				// the asteroids start.
				if (timeLeft < 0f) {
					api.EndMission (true);
					api.AddTimedMessageToQueue (0, 8, Strung.Get ("mission_lifeprotector1_success"), 8f);
				}
			}
		}
		
		#region Event methods
		public override void Begin ()
		{
			api.ClearAllMessages ();
			api.AddInputMessageToQueue (0, 6, Strung.Get ("mission_lifeprotector1_msg1_1"));
			
			api.AddStaticMessageToQueue (0, 1, Strung.Get ("mission_lifeprotector1_msg1_2"));
			
			Vector2 spawnPosition = world.Camera.BeyondScreen (api.SafePlayerPosition (), 
			                                                   Funk.RandAngle (), 2500f);
			// Removes existing objects within 500 of the spawn point and quarantines the same
			// radius before the planet is created there.
			world.DespawnAllAroundPoint (spawnPosition, 500f);
			api.AddQuarantine (QuarantineType.Nothing, spawnPosition, 500f);
			
			body = Planet.NewPlanet (world.planets, spawnPosition, 30f);
			api.AddSimpleIndicator (body, Color.White, 0.6f);
			api.AddMissionObject (body);
			// PlanetCollected is the step that moves the mission on; PlanetDestroyed fails it at
			// any stage.
			api.MonitorInOrbit (0, PlanetCollected, world.Player.Control, body);
			api.MonitorDestruction (0, PlanetDestroyed, body);
			
			planetArea = world.BoundingAreas.AddBoundingArea (body, new Color (0, 255, 0), 50f);
			planetArea.LineWidth = 12f;
			planetArea.BetweenLines = 14f;
			planetArea.VerticalScale = 0.35f;
			planetArea.SecondRingBuffer = 4f;
		}
		
		void PlanetCollected (int eventID)
		{
			api.ClearAllMessages ();
			api.AddStaticMessageToQueue (0, 1, Strung.Get ("mission_lifeprotector1_msg2_1"));
			planetFound = true;
			api.ClearAllSimpleIndicators ();
			popup = world.RightInterface.AddBasicPopup (59, Strung.Get ("missions_timeremaining"));
			popup.UnderBox.TextBuilder.Remove (0, popup.UnderBox.TextBuilder.Length);
			// Uses truncation rather than rounding, which shows 60 here because timeLeft is still
			// exactly totalTime.
			popup.UnderBox.TextBuilder.ConcatFormat <int> ("{0}", (int)timeLeft);
		}
		
		void PlanetDestroyed (int eventID)
		{
			api.EndMission (false);
			api.AddTimedMessageToQueue (0, 6, Strung.Get ("mission_lifeprotector1_deadplanet"), 8f);
		}
		#endregion
		
		public override void MissionFail (MissionFailReason reason)
		{
			switch (reason) {
			case MissionFailReason.Abort :
			case MissionFailReason.ManualRespawn:
				api.EndMission (false);
				break;
			case MissionFailReason.PlayerControlChange:
				if (world.Player.Control != null) {
					if (!PlayerIsRequiredType ()) {
						api.EndMission (false);
					}
				}
				break;
			case MissionFailReason.PlayerDestroyed:
				api.EndMission (false, true);
				api.AddTimedMessageToQueue (0, 5, Strung.Get ("mission_lifeprotector1_fail"), 8f);
				break;
			}
		}
		
		public override void Reset ()
		{
			api.ClearAllMonitors ();
			api.ClearAllSimpleIndicators ();
			startTimer.Reset ();
			spawnTimer.Reset ();
			
			if (popup != null) {
				popup.BeginFadeOut ();
				popup = null;
			}
			if (planetArea != null) {
				planetArea.Remove ();
				planetArea = null;
			}
			
			begun = false;
			planetFound = false;
			body = null;
			timeLeft = totalTime;
		}
	}
	#endregion
}
