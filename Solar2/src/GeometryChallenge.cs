/*
 * Runs a timed survival challenge in which missiles, planets and stars are launched from the edges
 * of the camera view on a fixed timeline. The constructor builds that timeline once as a Script of
 * waits and events measured in beats. InitChallenge starts it along with the music and a camera
 * lock, and Update advances it every frame. Every launch goes through SpawnMissile or SpawnBody,
 * which turn an edge position from 0 to 4 into a point and a direction on the view border. Update
 * also keeps the player inside the view, ticks the run time and can end the run through ShowOver,
 * while ResetChallenge aborts the script and returns all state to idle.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	/// <summary>
	/// Challenge mission. Survive a missile show played to the beat of a song.
	/// </summary>
	public class GeometryChallenge : ChallengeMission, IDrawableObject
	{
		#region Definitions

		//Musical beat in seconds
		public const float beat = 375 / 1000f;

		//time at start to wait before the show begins
		public const float intro = 1500 / 1000f;

		// Time to change rhythm
		public const float changeUp = 24; 

		#endregion

		#region Private Fields

		/// <summary>
		/// Eight lights in four pairs: the constructor gives both lights of a pair the same base
		/// angle, and Draw renders them around activeLightsBody.
		/// </summary>
		List<ConcertLight> concertLights = new List<ConcertLight>(8);

		// Determines the beat the player should be moving along
		Timer beatTimer = new Timer(intro); // after intro

		// Determines the beat the player should be moving along
		Timer beatTimer2 = new Timer(intro); // after intro

		// Timer for the light show
		Timer showTimer = new Timer(1.0f);

		/// <summary>
		/// Script for controlling the chaotic and random missiles and bodies as drawn from a beat
		/// </summary>
		Script showScript;

		// Total game time to complete challenge
		float time = 0;

		// User interface popup for holding timer
		RightPopup popup = null;

		// Starting position
		Vector2 startPos = Vector2.Zero;

		// Lock player into initial position
		bool beginPositionLock = false;

		// Flag for show lights
		bool showLights = true;

		// Active ConcertLight bodies
		Body activeLightsBody = null;

		// Rake spray options
		readonly float[] spray_rake = { -0.5f, 0, 0.5f };

		// Med Rake spray options
		readonly float[] spray_mediumrake = { -0.6f, -0.3f, 0, 0.3f, 0.6f };

		// Half Rake spray options
		readonly float[] spray_halfrake = { 0.0f, -0.2f, -0.4f, -0.6f, -0.8f, -1.0f };

		// Heavy Rake spray options
		readonly float[] spray_heavyrake = { -0.8f, -0.6f, -0.4f, -0.2f, 0, 0.2f, 0.4f, 0.6f, 0.8f };

		// Fine spray options
		readonly float[] spray_finerake = { -0.008f, -0.002666f, 0.002666f, 0.008f };

		// Outward spray options
		readonly float[] spray_outwards = { -0.8f, -0.75f, -0.7f, -0.65f, -0.6f, -0.55f, 0.5f, 0.5f, 0.55f, 0.6f, 0.65f, 0.7f, 0.75f, 0.8f };

		// Heavy Right Rake spray options
		readonly float[] spray_rightrake = { 0.0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f };

		// Heavy Left Rake spray options
		readonly float[] spray_leftrake = { -0.8f, -0.7f, -0.6f, -0.5f, -0.4f, -0.3f, -0.2f, -0.1f, 0.0f };

		#endregion

		#region Constructors / Methods

		public GeometryChallenge(World world)
			: base(world, "c_geometry", "s_geometry", 30, 60, 90, false, true)
		{
			for (int i = 0; i < 8; i++)
			{
				// mainIndex = floor(i / 2) gives 0,0,1,1,2,2,3,3, so the angle is mainIndex
				// quarter-turns plus π/4, giving π/4, 3π/4, 5π/4 and 7π/4, each used by two
				// lights.
				int mainIndex = (int)Math.Floor(i / 2f);
				float random = (mainIndex / 4f) * ((float)Math.PI * 2) + ((float)Math.PI / 4);

				concertLights.Add(new ConcertLight(random));
			}

			// The show is an ordered list of Wait and Event steps, and the time between events
			// comes only from the Wait calls, so moving or removing a Wait shifts every later
			// section; for example Wait(beat * 16) is 16 × 0.375 = 6 seconds.
			showScript = new Script(true);

			#region Missile Dance

			// Intro
			showScript.Wait(intro);

			// Delayed start
			showScript.Event(() => 
			{
				// Turning on beginPositionLock here rather than at start lets the player move
				// freely during the 1.5 s intro; from now on Update clamps the player to the view
				// and emits beat pulses. The two beat timers start one beat and three beats away.
				beginPositionLock = true;
				beatTimer.Reset(beat);
				beatTimer2.Reset(beat * 3);
				// 20 missiles along the left edge: cubicEaseIn maps i/20 (0 to 0.95) to roughly 0
				// to 0.857, so the spawn points crowd near location 3, the bottom-left corner, and
				// thin out toward the top.
				for (int i = 0; i < 20; i++)
				{
					// speed ramp up
					float f = Ease.cubicEaseIn(i / 20.0f, 0, 1, 1);
					SpawnMissile(3 + f, 0);
				}
			});
			showScript.Wait(beat * 16);

			// increasing toroidal spiral
			showScript.Event(() => 
			{
				// 30 missiles along the top edge starting at location 0, bunched toward that start
				// by the same ease-in.
				for (int i = 0; i < 30; i++)
				{
					// speed ramp up
					float f = Ease.cubicEaseIn(i / 30.0f, 0, 1, 1);
					SpawnMissile(0 + f, 0);
				}
			});
			showScript.Wait(beat * 16);

			// Wedge dance
			showScript.Event(() => 
			{
				// Two mirrored lines of 20, one along the top edge and one along the bottom edge,
				// where location 2 runs from right to left; sine easing bunches points at both
				// ends. The two medium rakes fire from the right and left edges at 1.4 and 3.4.
				for (int i = 0; i < 20; i++)
				{
					// added scale
					float f = Ease.sineEaseInOut(i / 20.0f, 0, 1, 1);
					SpawnMissile(0 + f, 0);
					SpawnMissile(2 + f, 0);
				}
				SpawnMissileSpray(1.4f, spray_mediumrake);
				SpawnMissileSpray(3.4f, spray_mediumrake);
			});
			showScript.Wait(beat * 16);

			// box wedge
			showScript.Event(() => 
			{
				// One missile per edge for each of 20 steps, so all four sides fill in at the same
				// eased offsets.
				for (int i = 0; i < 20; i++)
				{
					// added scale
					float f = Ease.quartEaseInOut(i / 20.0f, 0, 1, 1);
					SpawnMissile(0 + f, 0);
					SpawnMissile(1 + f, 0);
					SpawnMissile(2 + f, 0);
					SpawnMissile(3 + f, 0);
				}
			});
			showScript.Wait(beat * 16);

			// Double Spray X crossfade
			showScript.Event(() => 
			{
				// A run of paired sprays, one pair every 2 beats (0.75 s); for example 0.5 is the
				// middle of the top edge and 2.5 the middle of the bottom edge.
				SpawnMissileSpray(0.5f, spray_rake);
				SpawnMissileSpray(2.5f, spray_rake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(0 + intro, spray_rake);
				SpawnMissileSpray(3.5f, spray_rake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(3.8f, spray_rake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(3.8f, spray_mediumrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(3.8f, spray_rake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(2.3f, spray_mediumrake);
				SpawnMissileSpray(0.6f, spray_mediumrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(1.6f, spray_rake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(0.6f, spray_mediumrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(3.8f, spray_mediumrake);
			});
			showScript.Wait(beat * 16);

			// 5 spray X crossfade
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.1f, spray_halfrake);
				SpawnMissileSpray(3.1f, spray_halfrake);
			});
			showScript.Wait(beat * 16);

			// 7 spray | double X burst
			showScript.Event(() => 
			{
				SpawnMissileSpray(0.5f, spray_heavyrake);
				SpawnMissileSpray(0 + intro, spray_mediumrake);
				SpawnMissileSpray(2.5f, spray_heavyrake);
				SpawnMissileSpray(3.5f, spray_mediumrake);
			});
			showScript.Wait(beat * 16);

			// 7 spray X dance
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.25f, spray_heavyrake);
				SpawnMissileSpray(1.75f, spray_heavyrake);
				SpawnMissileSpray(3.25f, spray_heavyrake);
				SpawnMissileSpray(3.75f, spray_heavyrake);
			});
			showScript.Wait(beat * 8);

			// spawn planet
			showScript.Event(() => 
			{
				// Speed is the distance (half-width plus 60) divided by about 3.82 seconds, so the
				// planet crosses that distance in roughly ten beats.
				float offscreenDistance = world.Camera.CameraHalfWidth() + 60;
				SpawnBody(3.5f, 0.0f, offscreenDistance / 3.8249998f, BodyType.Planet, 40);
			});
			showScript.Wait(beat * 8);

			// deflect
			showScript.Event(() => 
			{
				SpawnMissileSpray(0.5f, spray_mediumrake);
				SpawnMissileSpray(0 + intro, spray_finerake);
				SpawnMissileSpray(2.5f, spray_mediumrake);
			});
			showScript.Wait(beat * 16);

			// box
			showScript.Event(() => 
			{
				float offscreenDistance = world.Camera.CameraHalfHeight() + 60;
				// Two planets near each end of the top edge (0.3, 0.7) and of the bottom edge
				// (2.3, 2.7), tilted by ±0.15 (±13.5 degrees) so each pair angles apart; speed is
				// (half-height + 60) / 3.75 per second.
				SpawnBody(0.3f, -0.15f, offscreenDistance / (beat * 10), BodyType.Planet, 60);
				SpawnBody(0.7f, 0.15f, offscreenDistance / (beat * 10), BodyType.Planet, 60);
				SpawnBody(2.3f, -0.15f, offscreenDistance / (beat * 10), BodyType.Planet, 60);
				SpawnBody(2.7f, 0.15f, offscreenDistance / (beat * 10), BodyType.Planet, 60);
				SpawnMissileSpray(0.5f, spray_outwards);
				SpawnMissileSpray(0.5f, spray_rake);
				SpawnMissileSpray(0 + intro, spray_finerake);
				SpawnMissileSpray(0 + intro, spray_rake);
				SpawnMissileSpray(2.5f, spray_outwards);
				SpawnMissileSpray(2.5f, spray_rake);
				SpawnMissileSpray(3.5f, spray_finerake);
				SpawnMissileSpray(3.5f, spray_rake);
			});
			showScript.Wait(beat * 16);

			// death lasers
			showScript.Event(() => 
			{
				// Two heavy rakes from nearly the same top-edge point, 0.48 and 0.52, giving 18
				// missiles in nine close pairs.
				SpawnMissileSpray(0.48f, spray_heavyrake);
				SpawnMissileSpray(0.52f, spray_heavyrake);
			});
			showScript.Wait(beat * 12);
			showScript.Event(() => 
			{
				SpawnMissileSpray(0.2f, spray_leftrake);
				SpawnMissileSpray(2.8f, spray_rightrake);
				SpawnMissileSpray(3.4f, spray_rightrake);
				SpawnMissileSpray(3.6f, spray_leftrake);
			});
			showScript.Wait(beat * 4);

			// spawn star
			showScript.Event(() => 
			{
				// A planet of mass 78 is pushed 400 units behind the middle of the left edge
				// (3.5), so it starts off-screen and moves in at (half-width + 400) / 4.5 per
				// second. It becomes activeLightsBody, which Draw uses as the anchor for the
				// concert lights.
				float offscreenDistance = world.Camera.CameraHalfWidth() + 400;
				activeLightsBody = SpawnBody(3.5f, 0.0f, offscreenDistance / 4.5f, BodyType.Planet, 100 - 22, 400);

				for (int i = 0; i < concertLights.Count; i++)
				{
					concertLights[i].SetRotation(beat / 4, true);
					concertLights[i].SetColor(beat / 10);
					concertLights[i].SetScale(intro);
				}
				// showTimer now fires every 0.75 beat (about 0.28 s) for the UpdateEvent that
				// follows.
				showTimer.Reset(beat * 0.75f);
			});
			showScript.Wait(beat * 4);

			// light dance
			showScript.UpdateEvent(16 * beat, (float elapsed, float total) =>
			{
				// factor runs from 0 to 1 over the 6-second event, so one source slides along the
				// top edge from left to right while the other slides back along the bottom edge
				// from 3 to 2, mirroring it; at total = 3 s, factor = 0.5 and the sources are at
				// 0.5 and 2.5.
				float factor = total / (16 * beat);
				// Missiles spawn only when showTimer fires, not on every frame.
				if (showTimer.Update(elapsed))
				{
					// send missile at ship (far)
					SpawnMissile(factor, 0);

					// send missile at ship (far)
					SpawnMissile(2 + (1 - factor), 0);
				}
			});
			showScript.Wait(0.75f);
			showScript.Event(() => 
			{
				SpawnMissileSpray(beat * 2.64f, spray_rightrake);
				SpawnMissileSpray(0.95f, spray_rightrake);
				SpawnMissileSpray(2.01f, spray_leftrake);
				SpawnMissileSpray(2.05f, spray_leftrake);
			});
			showScript.Wait(0.75f);
			showScript.Event(() => 
			{
				SpawnMissileSpray(1.4f, spray_finerake);
				SpawnMissileSpray(1.6f, spray_finerake);
			});
			showScript.Wait(0.75f);
			showScript.Event(() => 
			{
				SpawnMissileSpray(intro, spray_heavyrake);
			});
			showScript.Wait(0.75f);
			showScript.Event(() => 
			{
				// The previous body is removed only while it is still active, before a new one
				// replaces it as activeLightsBody.
				if (activeLightsBody != null && activeLightsBody.isActive)
				{
					world.RemoveObject(activeLightsBody);
				}
				float offscreenDistance = world.Camera.CameraHalfWidth() + 400;
				activeLightsBody = SpawnBody(0 + intro, 0.0f, offscreenDistance / 4.5f, BodyType.Planet, 100 - 22, 400);

				// Stepping by 2 changes only the even-indexed light of each pair.
				for (int i = 0; i < concertLights.Count; i+=2)
				{
					concertLights[i].SetRotation(0 + intro, false);
					concertLights[i].SetColor(Color.Red);
					concertLights[i].SetScale(intro);
				}
				showTimer.Reset(beat * 0.75f);
			});
			showScript.Wait(beat * 4);

			// spray star xfade light dance
			showScript.UpdateEvent(16 * beat, (float elapsed, float total) =>
			{
				// Reversed sweep: one source moves from location 1 to 0 along the top edge and the
				// other from 2 to 3 along the bottom edge.
				float factor = total / (16 * beat);
				if (showTimer.Update(elapsed))
				{
					// send missile at ship (far)
					SpawnMissile(1 - factor, 0);

					// send missile at ship (far)
					SpawnMissile(2 + factor, 0);
				}
			});
			showScript.Wait(beat * 4);
			showScript.Event(() =>
			{
				SpawnMissileSpray(0.5f, spray_outwards);
				SpawnMissileSpray(intro, spray_outwards);
				SpawnMissileSpray(2.5f, spray_outwards);
				SpawnMissileSpray(3.5f, spray_outwards);

				SpawnMissileSpray(3.35f, spray_finerake);
				SpawnMissileSpray(3.65f, spray_finerake);
			});
			showScript.Wait(12 * beat);

			// rake out star
			showScript.Event(() =>
			{
				// 80 missiles evenly spaced along the left edge, since linear easing leaves i/80
				// unchanged.
				for (int i = 0; i < 80; i++)
				{
					// speed ramp up
					float f = Ease.linear(i / 80.0f, 0, 1, 1);
					SpawnMissile(3 + f, 0);
				}
			});
			showScript.Wait(2 * beat);

			#endregion

			#region Star Intro

			showScript.Event(() =>
			{
				// Two stars of mass 1900 on the right edge at 1.35 and 1.65, pushed 150 units
				// off-screen, with speed (half-width + 150) / 0.75, covering that distance in two
				// beats.
				float offscreenDistance = world.Camera.CameraHalfWidth() + 150;
				SpawnBody(1.35f, 0.0f, offscreenDistance / (2 * 375.0f / 1000f), BodyType.Star, 1900, 150);
				SpawnBody(1.65f, 0.0f, offscreenDistance / (2 * 375.0f / 1000f), BodyType.Star, 1900, 150);
			});
			showScript.Wait(10 * beat);
			showScript.Event(() =>
			{
				float offscreenDistance = world.Camera.CameraHalfHeight() + 150;
				// A third star from the middle of the bottom edge, far slower: a similar distance
				// spread over 30 beats (11.25 s).
				SpawnBody(2.5f, 0.0f, offscreenDistance / (30 * 375.0f / 1000f), BodyType.Star, 1900, 150);
			});
			
			showScript.Wait(10 * beat);
			showScript.Event(() =>
			{
				// This event and the next three line whole edges with 110, 70, 70 and 110 evenly
				// spaced missiles, 12 beats (4.5 s) apart.
				for (int i = 0; i < 110f; i++)
				{
					// speed ramp up
					float f = Ease.linear(i / 110f, 0, 1, 1);
					SpawnMissile(2 + f, 0);
				}
			});
			showScript.Wait(12 * beat);
			showScript.Event(() =>
			{
				for (int i = 0; i < 70f; i++)
				{
					// speed ramp up
					float f = Ease.linear(i / 70f, 0, 1, 1);
					SpawnMissile(3 + f, 0);
				}
			});
			showScript.Wait(12 * beat);
			showScript.Event(() =>
			{
				for (int i = 0; i < 70f; i++)
				{
					// speed ramp up
					float f = Ease.linear(i / 70f, 0, 1, 1);
					SpawnMissile(1 + f, 0);
				}
			});
			showScript.Wait(12 * beat);
			showScript.Event(() =>
			{
				for (int i = 0; i < 110; i++)
				{
					// speed ramp up
					float f = Ease.linear(i / 110f, 0, 1, 1);
					SpawnMissile(0 + f, 0);
				}
			});
			showScript.Wait(4 * beat);

			#endregion

			#region Finale

			// Finale: one heavy rake every 2 beats from a shifting edge point, eleven in all,
			// followed by 50 beats (18.75 s) before the closing event.
			showScript.Event(() =>
			{
				SpawnMissileSpray(0.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(1.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(2.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(3.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(2.8f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(0.6f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(intro, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(2.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(3.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(0.6f, spray_heavyrake);
			});
			showScript.Wait(beat * 2);
			showScript.Event(() =>
			{
				SpawnMissileSpray(1.2f, spray_heavyrake);
			});
			showScript.Wait(beat * 50);

			#endregion

			showScript.Event(() =>
			{
				// Reaching the end of the script ends the run, unless it has already finished.
				if (!challengeFinished)
					ShowOver();
			});
			// EndBuild closes the step list; the script is only started later, from InitChallenge.
			showScript.EndBuild();

			Reset();
		}

		//Spawns missiles in a pattern
		void SpawnMissileSpray(float location, float[] pattern)
		{
			// Each value in pattern becomes one missile from the same edge point, so a spray fires
			// as many missiles as the array has entries.
			for(int i = 0; i < pattern.Length; i++)
				SpawnMissile(location, pattern[i]);
		}

		//Spawns missile
		void SpawnMissile(float location, float firingDirection)
		{
			// Every shown call uses this two-argument form, so each scripted missile gets a fuel
			// time of float.MaxValue.
			SpawnMissile(location, firingDirection, float.MaxValue);
		}

		void SpawnMissile(float location, float firingDirection, float fuelTime)
		{
			// Clamping keeps the deviation within 90 degrees either side of the edge normal: angle
			// = normal angle + firingDirection × π/2, so 0.5 tilts by 45 degrees and values beyond
			// ±1 are cut to ±90.
			firingDirection = MathHelper.Clamp(firingDirection, -1.0f, 1.0f);

			Vector2 v = LocationToVector(location);
			Vector2 normal = LocationToNormal(location);
			// The spawn point is moved one unit along the normal, off the border line.
			v += normal;
			float angle = normal.VectorToAngle() + firingDirection * (float)(Math.PI / 2);

			// sv, the point BeyondScreen gives 300 units out along the firing angle, is where the
			// Striker is created; the Striker is passed to the missile and destroyed once the
			// missile exists.
			Vector2 sv = world.Camera.BeyondScreen(v, angle, 300);

			Striker s = Striker.NewStriker(world.strikers, sv);
			// The missile starts 5 units from v, opposite the firing direction, and gets angle + π
			// as its direction argument.
			Missile m = Missile.NewMissile(world.missiles, v + Funk.Polar(angle + (float)Math.PI, 5), angle + (float)Math.PI, 5, null, s);
			m.SetFuelTime(fuelTime);
			m.SetSurpressExplosion();
			s.Destroy(false);
		}

		// Spawn body with the default push off amount
		Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass)
		{
			// -1 selects the per-type push-off distance: 20 for asteroids and planets, 50 for
			// stars.
			return SpawnBody(location, firingDirection, speed, type, mass, -1);
		}

		Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass, float pushOffAmount)
		{
			firingDirection = MathHelper.Clamp(firingDirection, -1.0f, 1.0f);

			Vector2 v = LocationToVector(location);
			Vector2 normal = LocationToNormal(location);
			v += normal;
			float angle = normal.VectorToAngle() + firingDirection * (float)(Math.PI / 2);

			Body body = null;
			// Each case places the body pushOffAmount units behind the edge point, opposite the
			// firing direction, and sets its velocity to speed along the firing angle; a BodyType
			// without a case returns null.
			switch (type)
			{
				case BodyType.Asteroid:
					body = Asteroid.NewAsteroid(world.asteroids, v + Funk.Polar(angle + (float)Math.PI, pushOffAmount == -1 ? 20 : pushOffAmount), AsteroidType.Normal);
					body.velocity = Funk.Polar(angle, speed);
					break;

				case BodyType.Planet:
					body = Planet.NewPlanet(world.planets, v + Funk.Polar(angle + (float)Math.PI, pushOffAmount == -1 ? 20 : pushOffAmount), mass);
					body.velocity = Funk.Polar(angle, speed);
					break;

				case BodyType.Star:
					body = Star.NewStar(world.stars, v + Funk.Polar(angle + (float)Math.PI, pushOffAmount == -1 ? 50 : pushOffAmount), mass);
					body.velocity = Funk.Polar(angle, speed);
					break;
			}

			return body;
		}

		Vector2 LocationToVector(float location)
		{
			// The four unit ranges walk the view border: [0,1) is the top edge left to right,
			// [1,2) the right edge top to bottom, [2,3) the bottom edge right to left, [3,4] the
			// left edge bottom to top. The fraction interpolates along the edge, so 2.25 is a
			// quarter of the way from right to left along the bottom.
			if(location >= 0 && location < 1)
				return new Vector2(MathHelper.Lerp(world.Camera.CameraLeft(), world.Camera.CameraRight(), location), world.Camera.CameraTop());
			else if(location >= 1 && location < 2)
				return new Vector2(world.Camera.CameraRight(), MathHelper.Lerp(world.Camera.CameraTop(), world.Camera.CameraBottom(), location - 1));
			else if(location >= 2 && location < 3)
				return new Vector2(MathHelper.Lerp(world.Camera.CameraRight(), world.Camera.CameraLeft(), location - 2), world.Camera.CameraBottom());
			else if(location >= 3 && location <= 4)
				return new Vector2(world.Camera.CameraLeft(), MathHelper.Lerp(world.Camera.CameraBottom(), world.Camera.CameraTop(), location - 3));

			// Values below 0, above 4, or NaN fail every test and throw; 4 itself is accepted and
			// maps to the top-left corner, the same point as 0.
			throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
		}

		Vector2 LocationToNormal(float location)
		{
			// Uses the same ranges as LocationToVector, so a boundary value such as 1 belongs to
			// the next edge and gets the right edge's normal.
			if (location >= 0 && location < 1)
				return new Vector2(0, 1);
			else if (location >= 1 && location < 2)
				return new Vector2(-1, 0);
			else if (location >= 2 && location < 3)
				return new Vector2(0, -1);
			else if (location >= 3 && location <= 4)
				return new Vector2(1, 0);

			throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
		}

		public override void Update(float elapsed)
		{
			// The script is advanced before the beat and bounds checks, so an event fired this
			// frame, such as turning on beginPositionLock, takes effect in the same frame.
			showScript.Update(elapsed);
			for (int i = 0; i < concertLights.Count; i++)
				concertLights[i].Update(elapsed);

			Body playerBody = world.Player.Control;
			// A particle pulse is emitted at the player when either beat timer fires, but only
			// once the show has begun; beatTimer.Update is evaluated before beginPositionLock, so
			// the timer keeps counting during the intro.
			if (playerBody != null && beatTimer.Update(elapsed) && beginPositionLock)
			{
				world.Particles.StarAbsorbParticles.NewSimpleParticle(
					world.Graphics.GetAnim("gameplay", 67),
					null, playerBody.position, Vector2.Zero,
					0,
					(beat / 2),
					Color.White,
					0.8f,
					0,
					0.2f,
					0.7f,
					SpriteEffects.None);
				beatTimer.Reset(intro);
			}

			if (playerBody != null && beatTimer2.Update(elapsed) && beginPositionLock)
			{
				world.Particles.StarAbsorbParticles.NewSimpleParticle(
					world.Graphics.GetAnim("gameplay", 67),
					null, playerBody.position, Vector2.Zero,
					0,
					(beat / 2),
					Color.White,
					0.7f,
					0,
					0.2f,
					0.5f,
					SpriteEffects.None);
				beatTimer2.Reset(intro);
			}

			// player bounds
			if (playerBody != null && beginPositionLock)
			{
				// The player is held at least 50 units inside each camera edge: the position is
				// snapped back, and only a velocity component that points further outward is
				// reversed, so the bounce keeps its speed.
				const float cameraBound = 50;
				if(playerBody.position.X < world.Camera.CameraLeft() + cameraBound)
				{
					playerBody.position.X = world.Camera.CameraLeft() + cameraBound;
					if (playerBody.velocity.X < 0)
						playerBody.velocity.X = -playerBody.velocity.X;
				}
				if(playerBody.position.X > world.Camera.CameraRight() - cameraBound)
				{
					playerBody.position.X = world.Camera.CameraRight() - cameraBound;
					if (playerBody.velocity.X > 0)
						playerBody.velocity.X = -playerBody.velocity.X;
				}
				if (playerBody.position.Y < world.Camera.CameraTop() + cameraBound)
				{
					playerBody.position.Y = world.Camera.CameraTop() + cameraBound;
					if (playerBody.velocity.Y < 0)
						playerBody.velocity.Y = -playerBody.velocity.Y;
				}
				if (playerBody.position.Y > world.Camera.CameraBottom() - cameraBound)
				{
					playerBody.position.Y = world.Camera.CameraBottom() - cameraBound;
					if (playerBody.velocity.Y > 0)
						playerBody.velocity.Y = -playerBody.velocity.Y;
				}
			}

			// Time accrues only until the run is finished; it is formatted in whole milliseconds,
			// so 12.3456 s becomes 12345.
			if (!challengeFinished)
			{
				time += elapsed;
				if (popup != null)
				{
					popup.UnderBox.ClearText();
					FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);
				}

				// force update of ships when asteroids removed from pool and end challenge
				for (int i = 0; i < world.allShips.Count; i++)
				{
					world.allShips[i].UpdateNearbyBodies();
				}

				// After 130 seconds of play the run ends even if the script has not reached its
				// final event.
				if (time > 130)
				{
					// timeout
					ShowOver();
				}
			}
		}

		void ShowOver()
		{
			// popup is assigned only here, so Update's per-frame refresh does nothing during play;
			// the recorded result is the elapsed time in whole milliseconds.
			popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_time") + ":", null, 0);
			popup.UnderBox.ClearText();
			FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);

			MissionDone(3.0f, (int)(time * 1000));
			world.Music.PlayAmbient();
		}

		protected override Body InitPlayerSystem()
		{
			// startPos is stored so InitChallenge can lock the camera on it; the player's body is
			// a light asteroid (mass 5) at a random offset from the safe position.
			startPos = api.SafePlayerPosition() + Funk.RandVector(8000);
			Asteroid ast = Asteroid.NewAsteroid(world.asteroids, startPos, AsteroidType.Normal);
			ast.mass = 5;

			return ast;
		}

		protected override void InitPhysicsOptions()
		{			
			// Player speed and gravity are overridden with factors 2.2 and 0.4 for this challenge.
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
			GameStats.Adjust_Grav_Factor.SetOverride(true, 0.4f);
		}

		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8.0f);
			world.DespawnAllOffscreen(400);
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
			// The script, the music track and the camera lock start together here, so the
			// beat-based event timing begins with the track.
			showScript.Start();
			world.Music.PlayTrack("music_geom", false);
			world.Player.SetCameraLock(true, startPos, 0.65f);
			// ForceShipBodyCollisionMax is switched off again in ResetChallenge.
			world.ForceShipBodyCollisionMax = true;
		}

		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);
			MissionFailControlChanged(reason);
			// If the player is destroyed before the run has finished and the mission is still
			// active, ShowOver still records the time survived.
			if (reason == MissionFailReason.PlayerDestroyed)
			{
				if (!challengeFinished)
				{
					if (api.HasActiveMission)
					{
						ShowOver();
					}
				}
			}
		}

		protected override void ResetChallenge()
		{
			// The script is aborted only if it is running.
			if (showScript.IsRunning)
				showScript.Abort();

			beatTimer.Reset();
			beatTimer2.Reset();
			showTimer.Reset();

			world.ForceShipBodyCollisionMax = false;

			time = 0;
			for (int i = 0; i < concertLights.Count; i++)
			{
				// Each light gets its idle values back, and timers set to float.MaxValue stay
				// quiet until the scripted events configure the lights again.
				concertLights[i].rotationRange.AbsoluteValue = 0.5f;
				concertLights[i].scale.AbsoluteValue = 0;
				concertLights[i].beat.AbsoluteValue = 0;
				concertLights[i].beatTimer.Reset(float.MaxValue);
				concertLights[i].colorTimer.Reset(float.MaxValue);
				concertLights[i].rotationTimer.Reset(float.MaxValue);
				concertLights[i].scaleTimer.Reset(float.MaxValue);
			}

			// Clearing beginPositionLock stops both the edge clamping and the beat pulses in
			// Update.
			beginPositionLock = false;
			activeLightsBody = null;
			world.Music.PlayAmbient();
			if (popup != null)
			{
				popup.BeginFadeOut();
				popup = null;
			}

			world.Player.SetCameraLock(false, Vector2.Zero, 1.0f);
		}

		public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
		{
			// Lights are drawn only while the show runs and an active body exists to anchor them.
			if (!showScript.IsRunning)
				return;

			if (showLights)
			{
				if (activeLightsBody != null && activeLightsBody.isActive)
				{
					for (int i = 0; i < concertLights.Count; i++)
						concertLights[i].Draw(spriteBatch, spriteSheet, activeLightsBody);
				}
			}
		}

		#endregion
	}
}
