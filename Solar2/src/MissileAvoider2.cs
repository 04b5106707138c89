/*
 * Runs the same two-sided missile wave as MissileAvoider1 but with forty missiles: each time timer
 * fires, SpawnMissiles places them beside the player, tracks each by list index and shows a
 * remaining/total popup. Destroying a missile nulls its slot and updates the count; zero remaining
 * succeeds, while no missiles created or player death fails.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class MissileAvoider2 : Mission
	{
		private const int missileAmount = 40;
		private RightPopup popup = null;
		/// <summary>
		/// Destroyed missiles leave null slots so that indices keep matching the ids given to
		/// MonitorDestruction.
		/// </summary>
		private List<Ship> missiles = new List<Ship>(missileAmount);
		private Timer timer = new Timer(8, 1);

		public MissileAvoider2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
			: base(world, "m_missileAvoider2", requiredPlayerBodyType, missionIndicator, requiredMissions)
		{
		}

		public override void Update(float elapsed)
		{
			if (timer.Update(elapsed))
			{
				SpawnMissiles();
			}
		}

		public override void Begin()
		{
			api.ClearAllMessages();
			api.AddStaticMessageToQueue(0, 2,
				Strung.Get("mission_missileavoider2_message1"), false, null);
		}

		private void SpawnMissiles()
		{
			// Points 300 beyond the screen at angles 0 and Pi, on opposite sides of the player.
			Vector2 beyondScreenLeft = world.Camera.BeyondScreen(api.SafePlayerPosition(), 0, 300);
			Vector2 beyondScreenRight = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 300);

			world.DespawnAllAroundPoint(beyondScreenLeft, 300);
			world.DespawnAllAroundPoint(beyondScreenRight, 300);

			missiles.Clear();

			for (int i = 0; i < missileAmount; i++)
			{
				// The loop stops at the first refusal from the pool, so fewer than forty may
				// exist.
				if (world.God.Create.CanCreateShip<Missile>(world.missiles) == false)
					break; // Missile pool is full, don't create ANY missiles...

				// Alternating by index, twenty missiles start from each side, even ones heading at
				// angle 0 and odd ones at Pi.
				Vector2 vel = i % 2 == 0 ? 
					beyondScreenLeft :
					beyondScreenRight;
				// Jitter of up to 500 vertically and 200 horizontally spreads the forty missiles
				// over a wide band.
				vel.Y += Funk.RandFloat(-500, 500);
				vel.X += Funk.RandFloat(-200, 200);

				Missile ship = Missile.NewMissile(world.missiles, vel, i % 2 == 0 ? 0 : MathHelper.Pi, 2, world.Player.Control, world.Player.Control);
				ship.SetInfiniteFuel();
				missiles.Add(ship);
				api.MonitorDestruction(missiles.IndexOf(ship), MissileDestroyedMonitor, ship);
				api.AddMissionObject(ship);
			}

			if (missiles.Count == 0)
				api.EndMission(false);
			else
			{
				// Uses the same popup text key as MissileAvoider1.
				popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_missileavoider1_popup"), null);
				popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
				popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", missileAmount, missileAmount);
			}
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

					api.AddTimedMessageToQueue(0, 8,
						Strung.Get("mission_missileavoider2_fail"), 8, null);
					break;
			}
		}

		public override void Reset()
		{
			api.ClearAllMonitors();
			api.ClearAllMissionObjects();
			missiles.Clear();
			timer.Reset();
			if (popup != null) popup.BeginFadeOut();
			popup = null;
		}

		public void MissileDestroyedMonitor(int id)
		{
			// Example: after 39 of 40 are destroyed one slot stays non-null, giving 1/40; the last
			// one gives 0/40 and success.
			missiles[id] = null;

			int total = TotalActiveMissiles();
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", total, missileAmount);

			if (total == 0)
			{
				api.EndMission(true);
				api.AddTimedMessageToQueue(0, 8,
					Strung.Get("mission_missileavoider2_success"), 8, null);
			}
		}

		private int TotalActiveMissiles()
		{
			int active = 0;
			for (int i = 0; i < missiles.Count; i++)
			{
				if (missiles[i] != null) active++;
			}
			return active;
		}
	}
}
