/*
 * Waits on a timer, then launches up to four infinite-fuel missiles from beyond both sides of the
 * screen. The mission succeeds once every launched missile is destroyed. Each missile's
 * destruction monitor uses its list index as its id, so MissileDestroyedMonitor can null that
 * slot, recount the non-null entries and update a remaining/total popup. Reset clears monitors,
 * objects, the list, the timer and the popup so the mission can run again.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class MissileAvoider1 : Mission
    {
        RightPopup popup;

        const int missileAmount = 4;

        /// <summary>
        /// Slots are nulled rather than removed when a missile is destroyed, keeping list indices
        /// equal to monitor ids.
        /// </summary>
        List<Ship> missiles = new List<Ship>(missileAmount);
        Timer timer = new Timer(8, 1);

        public MissileAvoider1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_missileAvoider1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (timer.Update(elapsed))
                SpawnMissiles();
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 8, Strung.Get("mission_missileavoider1_message1"), false, null);
        }

        void SpawnMissiles()
        {
            // Two spawn areas lie 200 beyond the screen at angles 0 and Pi from the player, and
            // each is despawned within 300 first.
            Vector2 basePoint = world.Camera.BeyondScreen(api.SafePlayerPosition(), 0, 200);
            Vector2 basePoint2 = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 200);

            world.DespawnAllAroundPoint(basePoint, 300);
            world.DespawnAllAroundPoint(basePoint2, 300);

            missiles.Clear();

            for (int i = 0; i < missileAmount; i++)
            {
                // Stops as soon as no more missiles can be created, so fewer than four may exist.
                if (!world.God.Create.CanCreateShip<Missile>(world.missiles))
                    break;

                // Even i uses the first base point with heading 0, odd i the second base point
                // with Pi. Each point is jittered by up to 300 vertically and 100 horizontally.
                Vector2 spawnPoint = i % 2 == 0 ? basePoint : basePoint2;

                spawnPoint.Y += Funk.RandFloat(-300, 300);
                spawnPoint.X += Funk.RandFloat(-100, 100);

                Missile m = Missile.NewMissile(world.missiles, spawnPoint, i % 2 == 0 ? 0 : MathHelper.Pi, 2, world.Player.Control,
                    world.Player.Control);
                m.SetInfiniteFuel();
                missiles.Add(m);

                // The list was cleared above, so IndexOf returns i here. For example, the third
                // missile gets id 2.
                api.MonitorDestruction(missiles.IndexOf(m), MissileDestroyedMonitor, m);

                api.AddMissionObject(m);
            }

            // If not a single missile could be created, the mission fails at once.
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
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_missileavoider1_fail"), 8, null);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            missiles.Clear();
            timer.Reset();

            if (popup != null)
                popup.BeginFadeOut();

            popup = null;
        }

        public void MissileDestroyedMonitor(int id)
        {
            // Example: with four missiles and ids 0 and 2 already nulled, destroying id 3 leaves a
            // count of 1 and the popup reads 1/4.
            missiles[id] = null;

            int total = TotalActiveMissiles();

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", total, missileAmount);

            if (total == 0)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_missileavoider1_success"), 8, null);
            }
        }

        int TotalActiveMissiles()
        {
            int count = 0;

            for (int i = 0; i < missiles.Count; i++)
                if (missiles[i] != null)
                    count++;

            return count;
        }
    }
}
