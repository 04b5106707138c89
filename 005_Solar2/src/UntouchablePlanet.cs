/*
 * Runs a distance mission. After the opening input message calls back SpawnPosition, a target
 * point is set 41800 away, and the player must reach within 300 of it without colliding with
 * anything. SpawnPosition sets up the target monitor, indicators, bounding area, progress popup
 * and mission timer. Update refreshes the popup percentage and fails the mission on a collision
 * recorded by BodyCollisionEvent, and MadeItToPosition wins it. Reset removes the area and fades
 * out the popup.
 */
using System;
using Power;
using Microsoft.Xna.Framework;
using GlitchEngine;

namespace Solar2
{
    public class UntouchablePlanet : Mission
    {
        /// <summary>
        /// missionBegun gates Update and BodyCollisionEvent until SpawnPosition runs. planetHit
        /// carries a collision from BodyCollisionEvent into the next Update.
        /// </summary>
        bool missionBegun, planetHit;
        const float distance = 41500;
        Vector2 gamePosition = Vector2.Zero;
        BoundingArea area;
        RightPopup popup;

        public UntouchablePlanet(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_untouchablePlanet", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (missionBegun)
            {
                float value = Vector2.Distance(gamePosition, world.Player.Control.position);
                // Percent of the 41500 span already covered, measured to the edge of the 300 goal
                // circle. A distance of 41800 gives 0, 21050 gives 50, and 300 gives 100. Anything
                // outside that range is clamped.
                int scale = 100 - (int)Math.Round(((value - 300) / distance) * 100);
                if (scale < 0) scale = 0;
                if (scale > 100) scale = 100;
                // The popup's StringBuilder is emptied and refilled in place on every frame.
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat<int>("{0}%", scale);
                if (world.Player.Control.bodyType == BodyType.Planet)
                {
                    Planet planet = world.Player.Control as Planet;
                    if (planet.life.HasEvolvedLife)
                    {
                        // Reset to 10 on every frame while the controlled planet has evolved life.
                        planet.life.asteroidAttackCooldown = 10; // dont send asteroids
                    }
                }
            }
            if (planetHit)
            {
                api.EndMission(false);
                api.AddTimedMessageToQueue((int)Chats.System, (int)TimedMessageIDs.MissionFail, Strung.Get("mission_untouchableplanet_fail"), 8, null);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue((int)Chats.System, 1, Strung.Get("mission_untouchableplanet_message1"), true, SpawnPosition);
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_untouchableplanet_message2"), false, null);
        }

        void SpawnPosition(int msgID)
        {
            missionBegun = true;

            // The angle lies within ±π/4 of the x axis, and the coin may turn it by π, so the
            // target ends up roughly to one side of the player or the other.
            float angle = Funk.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);
            angle = Funk.Coin() ? angle : angle + MathHelper.Pi;
            // Adding 300 puts the edge of the 300 goal circle exactly 41500 away, so the popup
            // starts at 0%.
            gamePosition = api.SafePlayerPosition() + Funk.Polar(angle, distance + 300);

            api.MonitorPositionDistance(0, MadeItToPosition, gamePosition, 300);
            api.AddSimpleDistanceIndicator(gamePosition, Color.White, 0.8f, distance);

            area = world.BoundingAreas.AddBoundingArea(gamePosition, Color.White, 300);

            popup = world.RightInterface.AddBasicPopup((int)PopupIconIndicies.Distance, Strung.Get("missions_distancetravelled"), null,0);

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.Append("0%");

            world.WorldObjectives.BeginMissionTimer();
        }

        void MadeItToPosition(int eventID)
        {
            float time = world.WorldObjectives.EndMissionTimer();
            // The timer is ended either way, but ImLateCheck receives the time only when
            // WasDefaultGodMode holds.
            if (api.WasDefaultGodMode())
            {
                world.WorldObjectives.ImLateCheck(time);
            }
            api.EndMission(true);
            api.AddTimedMessageToQueue((int)Chats.System, 8, Strung.Get("mission_untouchableplanet_success"), 8, null);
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
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue((int)Chats.System, (int)TimedMessageIDs.MissionFail, Strung.Get("mission_untouchableplanet_fail"), 8, null);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            missionBegun = false;
            if (area != null)
            {
                area.Remove();
                area = null;
            }
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }
            planetHit = false;
        }

        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            // Collisions before SpawnPosition runs are ignored. Any collision involving the
            // controlled body sets planetHit, whatever the other body is.
            if (!missionBegun) return;
            if (world.Player.Control == body1 || world.Player.Control == body2)
            {
                planetHit = true;
            }
        }
    }
}
