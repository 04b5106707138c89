/*
 * Runs a timed barrage around the screen. The constructor builds a Script of waits and events that
 * fire missiles, planets and stars in from the camera's edges, and InitChallenge starts it. Each
 * spawn names a point with a perimeter coordinate from 0 to 4, which LocationToVector and
 * LocationToNormal turn into an edge point and a normal. A firing direction from -1 to 1 tilts the
 * shot off that normal. Update advances the script, pulses beat particles on the player, holds the
 * player inside the camera once the lock begins, and counts the time that ShowOver scores.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;
using SpriteSheetRuntime;

namespace Solar2
{
	public class GeometryChallenge : ChallengeMission, IDrawableObject
	{
		/// <summary>
		/// Times are in elapsed units, which the display treats as seconds: intro is four beats (4
		/// × 0.375 = 1.5), and most script waits are multiples of intro.
		/// </summary>
		public const float beat = 0.375f;
		public const float intro = 1.5f;
		public const float changeUp = 24f;

		/// <summary>
		/// Built once in the constructor, started in InitChallenge and aborted in ResetChallenge;
		/// Update feeds it elapsed time every frame.
		/// </summary>
		Script showScript;

		/// <summary>
		/// Run time, counted only while the challenge is unfinished; it is shown and scored in
		/// milliseconds (time × 1000).
		/// </summary>
		float time;
		RightPopup popup;

		/// <summary>
		/// Set by the first script event; until then the beat particles and the edge clamp in
		/// Update stay off.
		/// </summary>
		bool beginPositionLock;
		/// <summary>
		/// Planet that the concert lights are drawn around; Draw skips the lights while it is null
		/// or inactive.
		/// </summary>
		Body activeLightsBody;

		/// <summary>
		/// Both start at intro; the first script event restarts them at one and three beats, so
		/// their pulses land 0.75 apart, and Update resets each to intro after it fires.
		/// </summary>
		Timer beatTimer = new Timer(intro), beatTimer2 = new Timer(intro);
		/// <summary>
		/// Eight lights in four pairs, with each pair sharing one angle.
		/// </summary>
		List<ConcertLight> concertLights = new List<ConcertLight>(8);
		/// <summary>
		/// Paces the missiles of the two sweeping UpdateEvents; it is reset to 0.75 beat (0.28125)
		/// just before each sweep.
		/// </summary>
		Timer showTimer = new Timer(1.0f);
		Vector2 startPos = Vector2.Zero;

		bool showLights = true;

		#region Spray Patterns

		/// <summary>
		/// Each pattern lists the firing directions for one volley from a single edge point. 0
		/// fires along the edge normal, -1 and 1 run parallel to the edge, and SpawnMissile clamps
		/// anything beyond that. Rake, for example, gives three missiles: straight in, and 45° to
		/// either side (0.5 × 90°).
		/// </summary>
		float[] spray_rake = new float[]
			{
				-0.5f,
				 0.0f,
				 0.5f
			};
		float[] spray_mediumrake = new float[]
			{
				-0.6f,
				-0.3f,
				 0.0f,
				 0.3f,
				 0.6f
			};
		/// <summary>
		/// Fans to the negative side only, from straight in to fully along the edge.
		/// </summary>
		float[] spray_halfrake = new float[]
			{
				 0.0f,
				-0.2f,
				-0.4f,
				-0.6f,
				-0.8f,
				-1.0f
			};
		float[] spray_heavyrake = new float[]
			{
				-0.8f,
				-0.6f,
				-0.4f,
				-0.2f,
				 0.0f,
				 0.2f,
				 0.4f,
				 0.6f,
				 0.8f
			};
		/// <summary>
		/// Offsets under 0.01 (under a degree), so the four missiles leave almost side by side as a
		/// tight stream.
		/// </summary>
		float[] spray_finerake = new float[]
			{
				-0.008f,
				-0.002666f,
				 0.002666f,
				 0.008f
			};
		/// <summary>
		/// Leaves out the middle: both halves start at about ±0.5, so no missile in this volley
		/// flies straight in.
		/// </summary>
		float[] spray_outwards = new float[]
			{
				-0.8f,
				-0.75f,
				-0.7f,
				-0.65f,
				-0.6f,
				-0.55f,
				 0.5f,
				 0.5f,
				 0.55f,
				 0.6f,
				 0.65f,
				 0.7f,
				 0.75f,
				 0.8f
			};
		/// <summary>
		/// Mirror image of leftrake: nine directions in 0.1 steps, from straight in to 0.8 toward
		/// one side.
		/// </summary>
		float[] spray_rightrake = new float[]
			{
				0.0f,
				0.1f,  0.2f,  0.3f,  0.4f,  0.5f, 0.6f, 0.7f, 0.8f 
			};
		float[] spray_leftrake = new float[]
			{
				-0.8f,  -0.7f, -0.6f, -0.5f, -0.4f, -0.3f, -0.2f, -0.1f, 0.0f
			};

		#endregion

		public GeometryChallenge(World world)
			: base(world, "c_geometry", "s_geometry", 30, 60, 90, false, true)
		{
			// pair = floor(i / 2) gives 0,0,1,1,2,2,3,3, so the angles are π/4, 3π/4, 5π/4 and
			// 7π/4: two lights on each diagonal.
			for (int i = 0; i < 8; i++)
			{
				int pair = (int)Math.Floor(i / 2.0f);
				float angle = pair / 4.0f * MathHelper.TwoPi + MathHelper.Pi / 4.0f;
				concertLights.Add(new ConcertLight(angle));
			}

			// Waits and Events are appended in the order written, so changing one wait shifts the
			// timing of every event after it.
			showScript = new Script(true);

			showScript.Wait(intro);
			showScript.Event(delegate
			{
				// Turns on the edge clamp and beat particles, and aligns the two beat timers to
				// this moment.
				beginPositionLock = true;
				beatTimer.Reset(beat);
				beatTimer2.Reset(beat * 3);

				for (int i = 0; i < 20; i++)
				{
					// Twenty missiles along the left edge (locations 3 to 4), fired straight in
					// and spaced by a cubic ease of i/20; i stays below 20, so the location stays
					// under 4.
					float fireLocation = Ease.cubicEaseIn((float)i / (float)(20), 0.0f, 1.0f, 1.0f);
					SpawnMissile(3 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				for (int i = 0; i < 30; i++)
				{
					float fireLocation = Ease.cubicEaseIn((float)i / (float)(30), 0.0f, 1.0f, 1.0f);
					SpawnMissile(fireLocation, 0);
				}
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				for (int i = 0; i < 20; i++)
				{
					// Sine-eased volley mirrored on the top (0–1) and bottom (2–3) edges.
					float fireLocation = Ease.sineEaseInOut((float)i / (float)(20), 0.0f, 1.0f, 1.0f);
					SpawnMissile(fireLocation, 0);
					SpawnMissile(2+fireLocation, 0);
				}

				SpawnMissileSpray(1.4f, spray_mediumrake);
				SpawnMissileSpray(3.4f, spray_mediumrake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				for (int i = 0; i < 20; i++)
				{
					// Quart-eased volley repeated on all four edges by offsetting the location by
					// 0, 1, 2 and 3.
					float fireLocation = Ease.quartEaseInOut((float)i / (float)(20), 0.0f, 1.0f, 1.0f);
					SpawnMissile(fireLocation, 0);
					SpawnMissile(1+fireLocation, 0);
					SpawnMissile(2 + fireLocation, 0);
					SpawnMissile(3 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				// Pairs
				SpawnMissileSpray(0.5f, spray_rake);
				SpawnMissileSpray(2.5f, spray_rake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				// Opposite pairs
				SpawnMissileSpray(1.5f, spray_rake);
				SpawnMissileSpray(3.5f, spray_rake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(3.8f, spray_rake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(3.8f, spray_mediumrake);
			});
						
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(3.8f, spray_rake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(2.3f, spray_mediumrake);
				SpawnMissileSpray(0.6f, spray_mediumrake);
			});
					
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_rake);
				SpawnMissileSpray(1.6f, spray_rake);
			});
					
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(0.6f, spray_mediumrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_mediumrake);
				SpawnMissileSpray(3.8f, spray_mediumrake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.1f, spray_halfrake);
				SpawnMissileSpray(3.1f, spray_halfrake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.5f, spray_heavyrake);
				SpawnMissileSpray(1.5f, spray_mediumrake);
				SpawnMissileSpray(2.5f, spray_heavyrake);
				SpawnMissileSpray(3.5f, spray_mediumrake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.25f, spray_heavyrake);
				SpawnMissileSpray(1.75f, spray_heavyrake);
				SpawnMissileSpray(3.25f, spray_heavyrake);
				SpawnMissileSpray(3.75f, spray_heavyrake);

			});

			showScript.Wait(intro * 2);
			showScript.Event(delegate
			{
				// gap is half the camera width plus 60, covered in 3.825 (intro × 2.55); with a
				// half width of 640, the speed is 700 / 3.825 ≈ 183.
				float gap = world.Camera.CameraHalfWidth() + 60.0f;
				SpawnBody(3.5f, 0, gap / ((intro) * 2.55f), BodyType.Planet, 40f);
			});

			showScript.Wait(intro * 2);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.5f, spray_mediumrake);
				SpawnMissileSpray(1.5f, spray_finerake);
				SpawnMissileSpray(2.5f, spray_mediumrake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				float gap = world.Camera.CameraHalfHeight() + 60.0f;
				// Four planets enter from the top and bottom, each tilted 0.15 of a quarter turn
				// (13.5°) off the normal.
				SpawnBody(0.3f, -0.15f, gap / ((intro) * 2.5f), BodyType.Planet, 60f);
				SpawnBody(0.7f, 0.15f, gap / ((intro) * 2.5f), BodyType.Planet, 60f);
				SpawnBody(2.3f, -0.15f, gap / ((intro) * 2.5f), BodyType.Planet, 60f);
				SpawnBody(2.7f, 0.15f, gap / ((intro) * 2.5f), BodyType.Planet, 60f);
				SpawnMissileSpray(0.5f, spray_outwards);
				SpawnMissileSpray(0.5f, spray_rake);
				SpawnMissileSpray(1.5f, spray_finerake);
				SpawnMissileSpray(1.5f, spray_rake);
				SpawnMissileSpray(2.5f, spray_outwards);
				SpawnMissileSpray(2.5f, spray_rake);
				// 0.5 + 2 × intro is 3.5, the middle of the left edge.
				SpawnMissileSpray(0.5f + 2 * intro, spray_finerake);
				SpawnMissileSpray(0.5f + 2 * intro, spray_rake);
			});

			showScript.Wait(intro * 4);
			showScript.Event(delegate
			{
				// Two heavy rakes 0.04 apart near the top middle, which nearly doubles the fan.
				SpawnMissileSpray(0.48f, spray_heavyrake);
				SpawnMissileSpray(0.52f, spray_heavyrake);
			});

			showScript.Wait(intro * 3);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.2f, spray_leftrake);
				SpawnMissileSpray(2.8f, spray_rightrake);
				SpawnMissileSpray(3.4f, spray_rightrake);
				SpawnMissileSpray(3.6f, spray_leftrake);
			});

			showScript.Wait(intro * 1);
			showScript.Event(delegate
			{
				// The 400 push-off starts the planet about 400 beyond the left edge, so gap adds
				// 400 to the half width; at gap / 4.5 the planet nears the screen centre after
				// 4.5.
				float gap = world.Camera.CameraHalfWidth() + 400.0f;
				activeLightsBody = SpawnBody(3.5f, 0, gap / (intro * 3), BodyType.Planet, 78, 400.0f);

				for (int i = 0; i < concertLights.Count; i++)
				{
					// All eight lights are retuned for the new planet; the values are passed to
					// ConcertLight as they stand.
					concertLights[i].SetRotation(0.09375f, true);
					concertLights[i].SetColor(0.0375f);
					concertLights[i].SetScale(1.5f);
				}

				// Primes showTimer so the sweep below spawns a pair each time it fires.
				showTimer.Reset(beat * 0.75f);
			});

			showScript.Wait(intro);
			showScript.UpdateEvent(intro * 4, delegate(float elapsed, float total)
			{
				// amount runs from 0 to 1 over the 6-unit sweep. The top missile at amount and the
				// bottom missile at 3 − amount share an x: at 0.25, the bottom location 2.75 lerps
				// 75% from right to left, a quarter in from the left like the top one. Both sweep
				// left to right.
				float amount = total / (intro * 4);
				if (showTimer.Update(elapsed))
				{
					SpawnMissile(amount, 0);
					SpawnMissile((2) + (1 - amount), 0);
				}
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.99f, spray_rightrake);
				SpawnMissileSpray(0.95f, spray_rightrake);
				SpawnMissileSpray(2.01f, spray_leftrake);
				SpawnMissileSpray(2.05f, spray_leftrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.4f, spray_finerake);
				SpawnMissileSpray(1.6f, spray_finerake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.5f, spray_heavyrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				// Removes the first lights planet if it is still alive, so only the new one
				// carries the lights.
				if (activeLightsBody != null && activeLightsBody.isActive)
					world.RemoveObject(activeLightsBody);

				float gap = world.Camera.CameraHalfWidth() + 400.0f;
				// Same 400 push-off, this time from the middle of the right edge, at gap / 4.5.
				activeLightsBody = SpawnBody(1.5f, 0, gap / (1.5f + 3.0f), BodyType.Planet, 78, 400.0f);

				// A step of 2 recolors one light of each pair and leaves its partner as it was set
				// before.
				for (int i = 0; i < concertLights.Count; i+=2)
				{
					concertLights[i].SetRotation(1.5f, false);
					concertLights[i].SetColor(Color.Red);
					concertLights[i].SetScale(1.5f);
				}

				showTimer.Reset(beat * 0.75f);
			});

			showScript.Wait(intro);
			showScript.UpdateEvent(intro * 4, delegate(float elapsed, float total)
			{
				// Reverse sweep: 1 − amount and 2 + amount both move right to left, still sharing
				// an x.
				float amount = total / (intro * 4);
				if (showTimer.Update(elapsed))
				{
					SpawnMissile((1 - amount), 0);
					SpawnMissile((2) + amount, 0);
				}
			});

			showScript.Wait(intro * 1);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.5f, spray_outwards);
				SpawnMissileSpray(1.5f, spray_outwards);
				SpawnMissileSpray(2.5f, spray_outwards);
				SpawnMissileSpray(3.5f, spray_outwards);
				SpawnMissileSpray(3.35f, spray_finerake);
				SpawnMissileSpray(3.65f, spray_finerake);
			});

			showScript.Wait(intro * 3);
			showScript.Event(delegate
			{
				for (int i = 0; i < 80; i++)
				{
					// 80 missiles spaced evenly along the left edge.
					float fireLocation = Ease.linear((float)i / (float)(80), 0.0f, 1.0f, 1.0f);
					SpawnMissile(3 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				// Two stars from the right edge near its middle at gap / 0.75; the 150 push-off
				// matches the 150 added to gap.
				float gap = world.Camera.CameraHalfWidth() + 150.0f;
				SpawnBody(1.35f, 0, gap / ((intro * 0.5f)), BodyType.Star, 1900f, 150.0f);
				SpawnBody(1.65f, 0, gap / ((intro * 0.5f)), BodyType.Star, 1900f, 150.0f);
			});

			showScript.Wait(intro * 2.5f);
			showScript.Event(delegate
			{
				float gap = world.Camera.CameraHalfHeight() + 150.0f;
				SpawnBody(2.5f, 0, gap / (intro * 7.5f), BodyType.Star, 1900f, 150.0f);
			});

			showScript.Wait(intro * 2.5f);
			showScript.Event(delegate
			{
				// The loop bound (5/2) × 44 is 110; the int counter is compared with the float
				// product.
				for (int i = 0; i < (5f / 2.0f) * 44; i++)
				{
					float fireLocation = Ease.linear((float)i / (float)((5f/2.0f)*44), 0.0f, 1.0f, 1.0f);
					SpawnMissile(2 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 3);
			showScript.Event(delegate
			{
				for (int i = 0; i < 5*14; i++)
				{
					float fireLocation = Ease.linear((float)i / (float)(5*14), 0.0f, 1.0f, 1.0f);
					SpawnMissile(3 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 3);
			showScript.Event(delegate
			{
				for (int i = 0; i < 5 * 14; i++)
				{
					float fireLocation = Ease.linear((float)i / (float)(5 * 14), 0.0f, 1.0f, 1.0f);
					SpawnMissile(1 + fireLocation, 0);
				}
			});

			showScript.Wait(intro * 3);
			showScript.Event(delegate
			{
				for (int i = 0; i < (5f / 2.0f) * 44; i++)
				{
					float fireLocation = Ease.linear((float)i / (float)((5f / 2.0f) * 44), 0.0f, 1.0f, 1.0f);
					SpawnMissile(fireLocation, 0);
				}
			});

			showScript.Wait(intro);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.2f, spray_heavyrake);
			});
						
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_heavyrake);
			});
						
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(2.2f, spray_heavyrake);
			});
					
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(3.2f, spray_heavyrake);
			});
				
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(2.8f, spray_heavyrake);
			});
						
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.6f, spray_heavyrake);
			});
						
			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.5f, spray_heavyrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(2.2f, spray_heavyrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(3.2f, spray_heavyrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(0.6f, spray_heavyrake);
			});

			showScript.Wait(intro * 0.5f);
			showScript.Event(delegate
			{
				SpawnMissileSpray(1.2f, spray_heavyrake);
			});

			// beat × 50 is 18.75; this last event ends the show unless the run is already
			// finished.
			showScript.Wait(beat * 50);
			showScript.Event(delegate
			{
				if (!challengeFinished)
					ShowOver();
			});
			showScript.EndBuild();

			// ResetChallenge dereferences showScript, which is assigned only above, so any reset
			// must come after the build.
			Reset();
		}

		/// <summary>
		/// One missile per pattern entry, all from the same location.
		/// </summary>
		void SpawnMissileSpray(float location, float[] pattern)
		{
			for (int i = 0; i < pattern.Length; i++)
				SpawnMissile(location, pattern[i]);
		}
		/// <summary>
		/// Passes float.MaxValue as the fuel time.
		/// </summary>
		void SpawnMissile(float location, float firingDirection)
		{
			SpawnMissile(location, firingDirection, float.MaxValue);
		}
		/// <summary>
		/// location must lie in [0, 4], or the edge lookups throw; firingDirection is clamped to
		/// [-1, 1]. The point moves one unit along the normal, and the angle is the normal's angle
		/// plus firingDirection × 90°. For example, location 1.5 is the middle of the right edge,
		/// with normal (−1, 0), and a direction of 0.5 turns the shot 45° from it.
		/// </summary>
		void SpawnMissile(float location, float firingDirection, float fuelTime)
		{
			firingDirection = MathHelper.Clamp(firingDirection, -1.0f, 1.0f);

			Vector2 edge = LocationToVector(location);
			Vector2 edgeNormal = LocationToNormal(location);

			edge += edgeNormal;

			float vecAngle = Funk.VectorToAngle(edgeNormal) + firingDirection * (float)MathHelper.PiOver2;

			// The striker is placed 300 beyond the screen from the edge along vecAngle and passed
			// to the missile as its source, then destroyed right after the missile is made.
			Vector2 strikerLocation = world.Camera.BeyondScreen(edge, vecAngle, 300.0f);

			Striker striker = Striker.NewStriker(world.strikers, strikerLocation);

			Missile missile = Missile.NewMissile(world.missiles,
				  edge + Funk.Polar(vecAngle + MathHelper.Pi, 5),
				  vecAngle + MathHelper.Pi, 5.0f, null, striker);
			missile.SetFuelTime(fuelTime);
			missile.SetSurpressExplosion();
			striker.Destroy(false);
		}
		/// <summary>
		/// -1 is the sentinel that selects the default push-off for the type.
		/// </summary>
		Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass)
		{
			return SpawnBody(location, firingDirection, speed, type, mass, -1);
		}
		/// <summary>
		/// Uses the same edge maths as SpawnMissile. The body starts pushOffAmount behind the edge
		/// point, or 20 for asteroids and planets and 50 for stars when given -1. Its velocity is
		/// speed along vecAngle. A BodyType outside the switch yields null.
		/// </summary>
		Body SpawnBody(float location, float firingDirection, float speed, BodyType type, float mass, float pushOffAmount)
		{
			firingDirection = MathHelper.Clamp(firingDirection, -1.0f, 1.0f);

			Vector2 edge = LocationToVector(location);
			Vector2 edgeNormal = LocationToNormal(location);

			edge += edgeNormal;

			float vecAngle = Funk.VectorToAngle(edgeNormal) + firingDirection * (float)MathHelper.PiOver2;

			Body ret = null;
			switch (type)
			{
				case BodyType.Asteroid:
					ret = Asteroid.NewAsteroid(world.asteroids,
						edge + Funk.Polar(vecAngle + MathHelper.Pi,
						pushOffAmount != -1 ? pushOffAmount : 20), AsteroidType.Normal);
					ret.velocity = Funk.Polar(vecAngle, speed);
					break;
				case BodyType.Planet:
					ret = Planet.NewPlanet(world.planets,
					  edge + Funk.Polar(vecAngle + MathHelper.Pi,
					  pushOffAmount != -1 ? pushOffAmount : 20), mass);
					ret.velocity = Funk.Polar(vecAngle, speed);
					break;
				case BodyType.Star:
					ret = Star.NewStar(world.stars,
					  edge + Funk.Polar(vecAngle + MathHelper.Pi,
					  pushOffAmount != -1 ? pushOffAmount : 50), mass);
					ret.velocity = Funk.Polar(vecAngle, speed);
					break;
			}
			return ret;
		}

		/// <summary>
		/// Top edge left to right for 0–1, right edge top to bottom for 1–2, bottom edge right to
		/// left for 2–3, left edge bottom to top for 3–4. For example, 2.25 is on the bottom edge,
		/// a quarter of the way in from the right. Only 4 is inclusive at the top end; anything
		/// else outside the range throws.
		/// </summary>
		Vector2 LocationToVector(float location)
		{
			if (location >= 0.0f && location < 1.0f)
				return new Vector2(MathHelper.Lerp(world.Camera.CameraLeft(), world.Camera.CameraRight(), location),
								   world.Camera.CameraTop());
			if (location >= 1.0f && location < 2.0f)
				return new Vector2(world.Camera.CameraRight(),
								   MathHelper.Lerp(world.Camera.CameraTop(), world.Camera.CameraBottom(), location - 1));
			if (location >= 2.0f && location < 3.0f)
				return new Vector2(MathHelper.Lerp(world.Camera.CameraRight(), world.Camera.CameraLeft(), location - 2),
								   world.Camera.CameraBottom());
			if (location >= 3.0f && location <= 4.0f)
				return new Vector2(world.Camera.CameraLeft(),
								   MathHelper.Lerp(world.Camera.CameraBottom(), world.Camera.CameraTop(), location - 3));
			throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
		}

		/// <summary>
		/// Same ranges as LocationToVector; the left and right normals point toward each other, as
		/// do the top and bottom ones.
		/// </summary>
		Vector2 LocationToNormal(float location)
		{
			if (location >= 0.0f && location < 1.0f)
				return new Vector2(0.0f, 1.0f);
			if (location >= 1.0f && location < 2.0f)
				return new Vector2(-1.0f, 0.0f);
			if (location >= 2.0f && location < 3.0f)
				return new Vector2(0.0f, -1.0f);
			if (location >= 3.0f && location <= 4.0f)
				return new Vector2(1.0f, 0.0f);
			throw new Exception("Location GEmotery challenge out of range, 0-4 expected: " + location);
		}

		public override void Update(float elapsed)
		{
			showScript.Update(elapsed);

			for (int i = 0; i < concertLights.Count; i++)
				concertLights[i].Update(elapsed);

			// The clamp keeps the player 50 inside every camera edge and flips any velocity part
			// that points outward, so the player bounces. For example, 30 in from the left edge
			// moving at x −40, the player is set to 50 in, moving at +40.
			Body playerControl = world.Player.Control;
			if (playerControl != null)
			{
				// The timer is updated before beginPositionLock is checked, so both beat timers
				// keep ticking before the lock starts.
				if (beatTimer.Update(elapsed) && beginPositionLock)
				{
					world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67),
							null, playerControl.position, Vector2.Zero, 0.0f, 6.0f / 32.0f,
							Color.White, 0.8f, 0.0f, 0.2f, 0.7f);
					beatTimer.Reset(intro);
				}
				if (beatTimer2.Update(elapsed) && beginPositionLock)
				{
					world.Particles.StarAbsorbParticles.NewSimpleParticle(world.Graphics.GetAnim("gameplay", 67),
							null, playerControl.position, Vector2.Zero, 0.0f, 6.0f / 32.0f,
							Color.White, 0.7f, 0.0f, 0.2f, 0.5f);
					beatTimer2.Reset(intro);
				}

				if (playerControl != null && beginPositionLock)
				{
					if (playerControl.position.X < world.Camera.CameraLeft() + 50.0f)
					{
						playerControl.position.X = world.Camera.CameraLeft() + 50.0f;
						if (playerControl.velocity.X < 0)
							playerControl.velocity.X = -playerControl.velocity.X;
					}
					if (playerControl.position.X > world.Camera.CameraRight() - 50.0f)
					{
						playerControl.position.X = world.Camera.CameraRight() - 50.0f;
						if (playerControl.velocity.X > 0)
							playerControl.velocity.X = -playerControl.velocity.X;
					}
					if (playerControl.position.Y < world.Camera.CameraTop() + 50.0f)
					{
						playerControl.position.Y = world.Camera.CameraTop() + 50.0f;
						if (playerControl.velocity.Y < 0)
							playerControl.velocity.Y = -playerControl.velocity.Y;
					}
					if (playerControl.position.Y > world.Camera.CameraBottom() - 50.0f)
					{
						playerControl.position.Y = world.Camera.CameraBottom() - 50.0f;
						if (playerControl.velocity.Y > 0)
							playerControl.velocity.Y = -playerControl.velocity.Y;
					}
				}
			}

			if (!challengeFinished)
			{
				// After 130 of run time, the show ends through ShowOver.
				time += elapsed;

				if (popup != null)
				{
					popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
					FormatTimeAppendToStringBuilder((int) (time * 1000), ref popup.UnderBox.TextBuilder);
				}

				for (int i = 0; i < world.allShips.Count; i++)
					world.allShips[i].UpdateNearbyBodies();

				if (time > 130)
					ShowOver();
			}
		}

		/// <summary>
		/// Reached from the final script event, the 130 limit, or the player's death. It shows the
		/// time popup, finishes the mission with the time in milliseconds as the score, and returns
		/// to ambient music.
		/// </summary>
		void ShowOver()
		{
			popup = world.RightInterface.AddBasicPopup(-1, Strung.Get("challenge_units_time") + ":", null, 0);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			FormatTimeAppendToStringBuilder((int)((time) * 1000), ref popup.UnderBox.TextBuilder);

			MissionDone(3.0f, (int)((time) * 1000));

			world.Music.PlayAmbient();
		}
		protected override Body InitPlayerSystem()
		{
			// startPos is kept for the camera lock in InitChallenge; the player starts on an
			// asteroid of mass 5 at a random offset from the safe position.
			startPos = api.SafePlayerPosition();

			startPos += Funk.RandVector(8000.0f);

			Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, startPos, AsteroidType.Normal);
			asteroid.mass = 5;
			return asteroid;
		}
		protected override void InitPhysicsOptions()
		{
			GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
			GameStats.Adjust_Grav_Factor.SetOverride(true, 0.4f);
		}
		/// <summary>
		/// Reads startPos from InitPlayerSystem; if that has not run, the camera locks on
		/// Vector2.Zero. ForceShipBodyCollisionMax stays on until ResetChallenge clears it.
		/// </summary>
		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
			world.DespawnAllOffscreen(400);

			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			showScript.Start();

			world.Music.PlayTrack("music_geom", false);

			world.Player.SetCameraLock(true, startPos, 0.65f);

			world.ForceShipBodyCollisionMax = true;
		}
		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);

			MissionFailControlChanged(reason);

			// When the player dies mid-run with a mission active, the death is scored as a finish
			// through ShowOver instead of only failing.
			if (reason == MissionFailReason.PlayerDestroyed && !challengeFinished && api.HasActiveMission)
				ShowOver();
		}

		/// <summary>
		/// Returns to the state before the show. The script is aborted if running, the timers and
		/// time are reset, and the lights are scaled to 0 with their timers pushed to
		/// float.MaxValue. The lock and collision flag are cleared, the popup fades, and the camera
		/// is unlocked.
		/// </summary>
		protected override void ResetChallenge()
		{
			if (showScript.IsRunning) showScript.Abort();
			beatTimer.Reset();
			beatTimer2.Reset();
			showTimer.Reset();
			world.ForceShipBodyCollisionMax = false;
			time = 0;
			for (int i = 0; i < concertLights.Count; i++)
			{
				concertLights[i].rotationRange.AbsoluteValue = 0.5f;
				concertLights[i].scale.AbsoluteValue = 0.0f;
				concertLights[i].beat.AbsoluteValue = 0.0f;

				concertLights[i].beatTimer.Reset(float.MaxValue);
				concertLights[i].colorTimer.Reset(float.MaxValue);
				concertLights[i].rotationTimer.Reset(float.MaxValue);
				concertLights[i].scaleTimer.Reset(float.MaxValue);
				
			}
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

		public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
		{
			// Nothing is drawn unless the script is running.
			if (!showScript.IsRunning) return;

			if (showLights)
			{
				if (activeLightsBody != null && activeLightsBody.isActive)
				{
					for (int i = 0; i < concertLights.Count; i++)
						concertLights[i].Draw(spriteBatch, spriteSheet, activeLightsBody);
				}
			}
		}
	}
}
