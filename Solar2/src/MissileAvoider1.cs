/*
 * Runs a wave of missiles aimed from both sides of the screen for the player to survive: after
 * Begin's message, each firing of timer calls SpawnMissiles, which places up to four missiles,
 * monitors each by its list index and shows a remaining/total popup. Each destruction nulls that
 * slot, updates the count and ends in success once none remain. Failing to create any missile, or
 * player death, fails the mission.
 */
using System;
using System.Collections.Generic;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
	public class MissileAvoider1 : Mission
	{
		private const int missileAmount = 4;
		private RightPopup popup = null;
		/// <summary>
		/// Slots are set to null, not removed, when a missile is destroyed, so list indices stay
		/// equal to monitor ids.
		/// </summary>
		private List<Ship> missiles = new List<Ship>(missileAmount);
		private Timer timer = new Timer(8, 1);

		public MissileAvoider1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
			: base(world, "m_missileAvoider1", requiredPlayerBodyType, missionIndicator, requiredMissions)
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
			api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_missileavoider1_message1"), false, null);
		}

		private void SpawnMissiles()
		{
			// Angles 0 and Pi give points 200 beyond the screen on opposite sides of the player.
			Vector2 beyondScreenLeft = world.Camera.BeyondScreen(api.SafePlayerPosition(), 0, 200);
			Vector2 beyondScreenRight = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200);

			world.DespawnAllAroundPoint(beyondScreenLeft, 300);
			world.DespawnAllAroundPoint(beyondScreenRight, 300);

			missiles.Clear();

			for (int i = 0; i < missileAmount; i++)
			{
				// The loop stops at the first refusal from the pool, so missiles already created
				// in this call remain.
				if (world.God.Create.CanCreateShip<Missile>(world.missiles) == false)
					break; // Missile pool is full, don't create ANY missiles...

				// Even indices start on the first side and head at angle 0, odd ones on the other
				// and head at Pi, so four missiles split two and two.
				Vector2 vel = i % 2 == 0 ? 
					beyondScreenLeft :
					beyondScreenRight;
				vel.Y += Funk.RandFloat(-300, 300);
				vel.X += Funk.RandFloat(-100, 100);

				Missile ship = Missile.NewMissile(world.missiles, vel, i % 2 == 0 ? 0 : MathHelper.Pi, 2, world.Player.Control, world.Player.Control);
				ship.SetInfiniteFuel();
				missiles.Add(ship);
				// IndexOf gives the slot the missile was just added to, which
				// MissileDestroyedMonitor receives as its id.
				api.MonitorDestruction(missiles.IndexOf(ship), MissileDestroyedMonitor, ship);
				api.AddMissionObject(ship);
			}

			// Zero missiles means the pool refused at the first check, which fails the mission.
			if (missiles.Count == 0)
				api.EndMission(false);
			else
			{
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

					api.AddTimedMessageToQueue(0, 2,
						Strung.Get("mission_missileavoider1_fail"), 8, null);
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
			// Example: with four missiles, destroying the one at index 2 leaves 3 non-null slots
			// and shows 3/4.
			missiles[id] = null;

			int total = TotalActiveMissiles();
			popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
			popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", total, missileAmount);

			if (total == 0)
			{
				api.EndMission(true);
				api.AddTimedMessageToQueue(0, 1,
					Strung.Get("mission_missileavoider1_success"), 8, null);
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
