/*
 * Runs a survival challenge in which the player must stay within a 1000-unit circle around their
 * starting point while asteroids are thrown at them. InitChallenge records the start, draws the
 * boundary and schedules StartChallenge one second later. From then on, Update spawns asteroids on
 * a rotating ring, tracks the time and fails the mission once the player leaves the circle.
 * ResetChallenge removes the popup and the boundary and stops spawning.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
	/// <summary>
	/// Challenge mission. Stay inside the starting circle for as long as possible while asteroids are hurled towards you.
	/// </summary>
	public class StayYoungChallenge : ChallengeMission
	{
		#region Private Fields

		const int aroundCircle = 40;
		/// <summary>
		/// areaRadius also scales time for the display and the score, so 12.5 s becomes 12500.
		/// </summary>
		const float areaRadius = 1000;

		// Begun
		bool begun = false;

		// Spawn timer
		Timer spawnTimer = new Timer(0.1f);

		// Spawn angle
		float currentAngle = 0;

		// Start position
		Vector2 startPosition = Vector2.Zero;

		// Area
		BoundingArea area = null;

		// Game time
		float time = 0;

		RightPopup popup = null;

		#endregion

		#region Constructors / Methods

		public StayYoungChallenge(World world)
			: base(world, "c_stayYoung", "s_stayYoung", 15, 25, 40, false, true)
		{
		}

		public override void Update(float elapsed)
		{
			if (challengeFinished) return;

			// Spawning starts only after StartChallenge, and the delay until the next spawn is
			// recomputed from the elapsed time at each spawn.
			if (begun && spawnTimer.Update(elapsed))
			{
				if (!world.stars.objects.IsPoolEmpty())
				{
					// Each asteroid starts 1400 units from the camera centre at currentAngle,
					// which advances by π/20 per spawn, so 40 spawns go once around the ring; its
					// velocity points at the player with some spread.
					Vector2 position = world.Camera.CameraCenter() + Funk.Polar(currentAngle, 1400);
					Asteroid a = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
					
					Vector2 n = Vector2.Subtract(api.SafePlayerPosition(), position);
					Funk.SafeNormalize(ref n);
					a.velocity = Funk.RandSpread(n, Funk.FactorLogFunction(time, 200, 600, 140f), 0);
					spawnTimer.Reset(Funk.FactorInverseFunction(time, 0.1f, -0.1f, 120f));
					currentAngle += (float)Math.PI/20;
				}
			}

			// if out of area
			if (begun)
			{
				// popup is non-null here because StartChallenge sets it together with begun.
				time += elapsed;
				popup.UnderBox.ClearText();
				FormatTimeAppendToStringBuilder((int)(time * areaRadius), ref popup.UnderBox.TextBuilder);

				float distance = Vector2.Distance(startPosition, world.Player.Control.position);
				// The player counts as out only when the whole body is past the boundary: a body
				// of radius 30 fails beyond a centre distance of 1030.
				if (distance - world.Player.Control.radius > areaRadius)
				{
					// challenge fail
					MissionFailCircleLeft();
				}
			}
		}

		protected override Body InitPlayerSystem()
		{
			Vector2 pos = RandomSpawnPoint(5000);

			Asteroid ast = Asteroid.NewAsteroid(world.asteroids, pos, AsteroidType.Normal);

			return ast;
		}

		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8.0f);
			world.DespawnAllOffscreen(400);
			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);
			// StartChallenge runs after 1 second, so spawning and timing start one second after
			// setup.
			api.AddTimedEvent(new MissionAPI.TimedEvent(StartChallenge), 0, 1.0f);

			startPosition = world.Player.Control.position; // store the start position
			area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);

			world.Music.PlayAmbient();
			world.Music.PlayTrack("music_constel", true);
		}

		protected void StartChallenge(int msgID)
		{
			begun = true;
			popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0);
			popup.UnderBox.ClearText();
			FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);
			MissionFailPlayerDestroyed(reason);
			// A control change before the run is finished ends the challenge as done, with the
			// time survived as the score.
			if (reason == MissionFailReason.PlayerControlChange)
			{
				if (!challengeFinished)
				{
					MissionDone(2.0f, (int)(time * areaRadius));
				}
			}
		}

		protected override void ResetChallenge()
		{
			spawnTimer.Reset();
			if (popup != null) 
			{
				popup.BeginFadeOut();
				popup = null;
			}
			if (area != null) 
			{
				area.Remove();
				area = null;
			}
			// Clearing begun stops spawning, timing and the boundary check in Update.
			begun = false;
			time = 0;
		}

		#endregion
	}
}
