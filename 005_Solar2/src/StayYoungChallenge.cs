/*
 * Survival run. After a timed start, asteroids spawn on a ring of radius 1400 around the camera
 * centre, each a 1/40 turn further round, aimed at the player. Their spread and spawn delay are
 * computed from elapsed time. Leaving the 1000-unit circle round the start point fails the run; a
 * control change that comes before the finish scores it instead.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;

namespace Solar2
{
	public class StayYoungChallenge : ChallengeMission
	{
		bool begun = false;
		float currentAngle = 0f;
		const int aroundCircle = 40;
		Timer spawnTimer = new Timer(0.1f);
		BoundingArea area;
		const float areaRadius = 1000;
		float time = 0;
		RightPopup popup;
		Vector2 startPosition = Vector2.Zero;

		public StayYoungChallenge(World world)
			:base(world, "c_stayYoung", "s_stayYoung", 15, 25, 40, false, true)
		{
			
		}
		
		public override void Update(float elapsed)
		{
			if (challengeFinished) return;
			// Spawning needs begun, the timer to fire, and a non-empty star pool.
			if (begun && spawnTimer.Update(elapsed) && !world.stars.objects.IsPoolEmpty())
			{
				Vector2 position = world.Camera.CameraCenter() + Funk.Polar(currentAngle, 1400);
				var asteroid = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
				Vector2 dir = Vector2.Subtract(api.SafePlayerPosition(), position);
				Funk.SafeNormalize(ref dir);

				// The spread argument and the next delay both come from time, so the pace of
				// spawning changes as the run goes on.
				asteroid.velocity = Funk.RandSpread(dir, Funk.FactorLogFunction(time, 200, 600, 140), 0);
				
				spawnTimer.Reset(Funk.FactorInverseFunction(time, 0.1f, -0.1f, 120));
				currentAngle += MathHelper.TwoPi / aroundCircle;
			}

			if (begun)
			{
				time += elapsed;
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				FormatTimeAppendToStringBuilder((int)((time) * 1000), ref popup.UnderBox.TextBuilder);

				float dist = Vector2.Distance(startPosition, world.Player.Control.position);

				// Fails once the edge of the player's body, not its centre, passes 1000 from
				// startPosition.
				if (dist - world.Player.Control.radius > areaRadius)
					MissionFailCircleLeft();
			}
		}

		protected override Body InitPlayerSystem()
		{
			Vector2 position = RandomSpawnPoint(5000);

			Asteroid starter = Asteroid.NewAsteroid(world.asteroids, position, AsteroidType.Normal);
			return starter;
		}
		protected override void InitChallenge()
		{
			api.ClearAllMessages();
			api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8, null);
			world.DespawnAllOffscreen(400);

			api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

			api.AddTimedEvent(new MissionAPI.TimedEvent(StartChallenge), 0, 1);

			startPosition = world.Player.Control.position;

			area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, areaRadius);

			world.Music.PlayTrack("music_constel", true);
		}
		protected void StartChallenge(int msgID)
		{
			begun = true;

			popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);

		}
		public override void MissionFail(MissionFailReason reason)
		{
			base.MissionFail(reason);

			MissionFailPlayerDestroyed(reason);

			// time × areaRadius is time × 1000, the same millisecond figure the popup shows.
			if (reason == MissionFailReason.PlayerControlChange && !challengeFinished)
				MissionDone(2.0f, (int)((time) * areaRadius));
		}

		/// <summary>
		/// Removes the popup and the boundary circle so the next start creates fresh ones.
		/// </summary>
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
			begun = false;
			time = 0;
		}
	}
}
