/*
 * Runs a 20-second survival challenge: after startTimer fires, Update spawns a large star on each
 * spawnTimer tick, placed just beyond the screen toward where the player is heading and thrown at
 * the player, while a popup counts down the remaining seconds. The mission succeeds once the
 * countdown drops below zero and fails on player death. Reset restores both timers, the countdown
 * and the begun flag and fades the popup.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class StarDodger : Mission
	{
		private Timer startTimer = new Timer(8, 1);
		private bool begun = false;
		private Timer spawnTimer = new Timer(1.5f);

		private float timeLeft = totalTime;
		private RightPopup popup = null;
		
		const float totalTime = 20;

		public StarDodger(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_starDodger", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		public override void Update(float elapsed)
		{
			// Once begun is true, startTimer stops being updated.
			if (!begun && startTimer.Update(elapsed))
			{
				begun = true;
			}

			if (begun && spawnTimer.Update(elapsed))
			{
				if (!world.stars.objects.IsPoolEmpty())
				{
					// When the body moves faster than 100, the angle is its heading plus up to
					// Pi/8 either way, so stars come from ahead; otherwise it is random.
					float angle;

					// world.Player is NEVER null here
					if (world.Player.Control != null && world.Player.Control.velocity.Length() > 100) // Get the angle the player is headed in...
						angle = Funk.VectorToAngle(world.Player.Control.velocity) + Funk.RandFloat(-0.5f * MathHelper.Pi / 4,
							0.5f * MathHelper.Pi / 4);
					else // Not in control, random angle...
						angle = Funk.RandAngle();

					Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), angle, 100);
					Star star = Star.NewStar(world.stars, spawnPosition, Create.RandLargeStarMass());

					Vector2 aim = api.SafePlayerPosition() - spawnPosition;
					Funk.SafeNormalize(ref aim);

					// Speed is between 200 and 400, spread by 200 around the direction to the
					// player.
					star.velocity = Funk.RandSpread(aim, Funk.RandFloat(200, 400), 200);
				}
			}

			if (begun)
			{
				timeLeft -= elapsed;
				// Example: 3.4 seconds left shows 3; a negative remainder such as -0.6 rounds to
				// -1 and is clamped to 0.
				int temp = (int)Math.Round(timeLeft);
				if (temp < 0) temp = 0;

				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat("{0}", temp);

				// Success is checked only after the display update, so the last value shown is 0.
				if (timeLeft < 0)
				{
					api.EndMission(true);
					api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stardodger_success"), 8, null);
				}
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_stardodger_message1"), false, null);

			popup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timeremaining"), null);
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat("{0}", (int)timeLeft);
		}

		public override void MissionFail(MissionFailReason reason)
		{
			switch (reason)
			{
				case MissionFailReason.Abort: api.EndMission(false); break;

				case MissionFailReason.ManualRespawn: api.EndMission(false); break;

				case MissionFailReason.PlayerControlChange:
					if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
					break;

				case MissionFailReason.PlayerDestroyed:
					api.EndMission(false, true);

					api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_stardodger_fail"), 8, null);
					break;
			}
		}

		public override void Reset()
		{
			startTimer.Reset();
			spawnTimer.Reset();
			if (popup != null)
			{
				popup.BeginFadeOut();
				popup = null;
			}
			begun = false;
			timeLeft = totalTime;
		}
	}
}
