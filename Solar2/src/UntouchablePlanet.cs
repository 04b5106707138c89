/*
 * A mission to reach a distant point without touching any body. Begin queues an input message
 * whose callback, SpawnPosition, places the target and sets up a distance monitor, indicator,
 * bounding area, progress popup and mission timer. Each Update refreshes the popup percentage and
 * keeps evolved-life planets' asteroidAttackCooldown at 10. It fails the mission once
 * BodyCollisionEvent has flagged a collision involving the player's body. Arriving within 300 of
 * the target calls MadeItToPosition, which stops the timer and ends in success. Reset tears down
 * the monitors, indicators, area and popup.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
using System.Collections.Generic;

namespace Solar2
{
    public class UntouchablePlanet : Mission
    {
        /// <summary>
        /// Set by SpawnPosition; until then Update does nothing and collisions are ignored.
        /// </summary>
        private bool missionBegun = false;
        private BoundingArea area = null;
        private RightPopup popup = null;
        private Vector2 gamePosition = Vector2.Zero;
        private bool planetHit = false;

        /// <summary>
        /// The target is placed at distance + 300, so the 300-radius goal circle's edge is exactly
        /// this far from the start.
        /// </summary>
        private const float distance = 41500f;

        public UntouchablePlanet(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
            : base(world, "m_untouchablePlanet", requiredPlayerBodyType, missionIndicator, requiredMissions) {
        }

        public override void Update(float elapsed)
        {
            if (missionBegun)
            {
                float _playerDis = Vector2.Distance(gamePosition, world.Player.Control.position);
                // Progress is the share of distance already covered. At the start, 41800 away:
                // (41800-300)/41500*100 = 100, so 0%. At 20900 away: 49.64 rounds to 50, so 50%.
                // Inside the goal circle the raw value exceeds 100 and is clamped below.
                int _number = 100 - (int)Math.Round(((_playerDis - (300f)) / distance) * 100);
                if (_number < 0) _number = 0;
                if (_number > 100) _number = 100;
                popup.UnderBox.TextBuilder.Clear();
                popup.UnderBox.TextBuilder.ConcatFormat("{0}%", _number);

                if (world.Player.Control.bodyType == BodyType.Planet) {
                    Planet _planet = world.Player.Control as Planet;
                    // This is reassigned every frame while the mission runs, so the cooldown stays
                    // at 10 for any evolved-life planet the player controls.
                    if (_planet.life.HasEvolvedLife)
                        _planet.life.asteroidAttackCooldown = 10f;
                }
            }

            // A flagged collision ends the mission as failed on the next Update.
            if (planetHit)
            {
                api.EndMission(false);
                api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_untouchableplanet_fail"), HUD.MessageTimeTiny, null);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(MQ.Left, 1, Strung.Get("mission_untouchableplanet_message1"), true, SpawnPosition);
            api.AddStaticMessageToQueue(MQ.Left, MI.Get, Strung.Get("mission_untouchableplanet_message2"), false, null);
        }

        private void SpawnPosition(int msgID)
        {
            missionBegun = true;
            // The angle lies within a quarter-pi of 0, or of pi after the coin flip, so the target
            // is never placed in the two other quarter sectors.
            float _angle = Funk.RandFloat(-(float)(Math.PI / 4), (float)(Math.PI / 4));
            _angle = (Funk.Coin()) ? _angle : _angle + (float)Math.PI;
            gamePosition = api.SafePlayerPosition() + Funk.Polar(_angle, distance + 300f);

            // MadeItToPosition fires when the player comes within 300 of the target, the same
            // radius as the bounding area.
            api.MonitorPositionDistance(MI.Monitor, MadeItToPosition, gamePosition, 300f);
            api.AddSimpleDistanceIndicator(gamePosition, Color.White, 0.8f, distance);
            area = world.BoundingAreas.AddBoundingArea(gamePosition, Color.White, 300f);
            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("missions_distancetravelled"), null, 0f);
            popup.UnderBox.TextBuilder.Clear();
            popup.UnderBox.TextBuilder.Append("0%");
            // The timer runs from target placement, not from Begin, so time spent reading the
            // first message is not counted.
            world.WorldObjectives.BeginMissionTimer();
        }

        private void MadeItToPosition(int eventID)
        {
            float _time = world.WorldObjectives.EndMissionTimer();
            // ImLateCheck only sees the time when the run was in default god mode.
            if (api.WasDefaultGodMode())
                world.WorldObjectives.ImLateCheck(_time);

            api.EndMission(true);
            api.AddTimedMessageToQueue(MQ.Left, 8, Strung.Get("mission_untouchableplanet_success"), HUD.MessageTimeTiny, null);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_untouchableplanet_fail"), HUD.MessageTimeTiny, null);
                    break;
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();

            missionBegun = false;
            // The area and popup exist only if SpawnPosition ran, so each is null-checked before
            // removal.
            if (area != null) {
                area.Remove();
                area = null;
            }
            if (popup != null) {
                popup.BeginFadeOut();
                popup = null;
            }
            planetHit = false;
        }

        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            // Collisions before the target is placed never fail the mission.
            if (!missionBegun)
                return;

            // Any collision where either body is the player's body counts, whatever it hit.
            if (world.Player.Control == body1 || world.Player.Control == body2) {
                planetHit = true;
            }
        }
    }
}
