/*
 * Same flow as the four-missile variant, scaled to up to forty infinite-fuel missiles from wider
 * spawn areas. A timer triggers one launch from both sides of the screen. Each missile's
 * destruction monitor reports its list index, MissileDestroyedMonitor nulls that slot and
 * refreshes a remaining/total popup, and the mission succeeds when no slot is non-null. Reset
 * clears monitors, objects, the list, the timer and the popup for a retry.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class MissileAvoider2 : Mission
    {
        RightPopup popup;

        const int missileAmount = 40;

        /// <summary>
        /// Destroyed missiles leave null slots, so indices keep matching the ids given to their
        /// monitors.
        /// </summary>
        List<Ship> missiles = new List<Ship>(missileAmount);
        Timer timer = new Timer(8, 1);

        public MissileAvoider2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_missileAvoider2", requiredPlayerBodyType, missionIndicator, requiredMissions)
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
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_missileavoider2_message1"), false, null);
        }

        void SpawnMissiles()
        {
            // Base points lie 300 beyond the screen on opposite sides, at angles 0 and Pi, and the
            // area within 300 of each is despawned.
            Vector2 basePoint = world.Camera.BeyondScreen(api.SafePlayerPosition(), 0, 300); 
            Vector2 basePoint2 = world.Camera.BeyondScreen(api.SafePlayerPosition(), MathHelper.Pi, 300);
            
            world.DespawnAllAroundPoint(basePoint, 300);
            world.DespawnAllAroundPoint(basePoint2, 300);

            missiles.Clear();

            for (int i = 0; i < missileAmount; i++)
            {
                // The loop breaks once no more missiles can be created, so the launched count can
                // be below forty.
                if (!world.God.Create.CanCreateShip<Missile>(world.missiles))
                    break;

                // Even i spawns at the first base point heading 0, odd i at the second heading Pi.
                // Offsets reach up to 500 vertically and 200 horizontally.
                Vector2 spawnPoint = i % 2 == 0 ? basePoint : basePoint2;

                spawnPoint.Y += Funk.RandFloat(-500, 500);
                spawnPoint.X += Funk.RandFloat(-200, 200);

                Missile m = Missile.NewMissile(world.missiles, spawnPoint, i % 2 == 0 ? 0 : MathHelper.Pi, 2, world.Player.Control, world.Player.Control);
                m.SetInfiniteFuel(); 
                missiles.Add(m);

                // After the Clear above, IndexOf(m) equals i. The fortieth missile gets id 39.
                api.MonitorDestruction(missiles.IndexOf(m), MissileDestroyedMonitor, m);

                api.AddMissionObject(m);
            }

            // An empty list means nothing could be spawned, and the mission fails immediately.
            if (missiles.Count == 0)
                api.EndMission(false);
            else
            {
                // Reuses the first variant's popup label text; the counter starts at 40/40.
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
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_missileavoider2_fail"), 8, null);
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
            // For example, the first destruction out of forty leaves 39 non-null slots, and the
            // popup shows 39/40.
            missiles[id] = null;

            int total = TotalActiveMissiles();

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", total, missileAmount);

            if (total == 0)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_missileavoider2_success"), 8, null);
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
