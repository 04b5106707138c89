/*
 * Runs a mission in which the player must travel a long way to a marked point while keeping at
 * least four planets in orbit and avoiding any collision that involves their body or an orbiting
 * planet or star. Once the player holds four planets, Begin or Update queues an input message
 * whose callback SpawnPosition picks the destination and starts the run. Update then shows
 * progress as a percentage, fails below four planets, and holds every evolved orbiting planet's
 * asteroid attack cooldown at 10. BodyCollisionEvent only sets somethingHit; Update turns it into
 * failure. Reaching the point succeeds, with a bonus to each planet if exactly ten were held from
 * start to finish.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class UntouchableStar : Mission
    {
        #region Variable Declarations
        /// <summary>
        /// Set by CreateMessages. It stops Update from re-queuing the start messages every frame
        /// once four planets are held.
        /// </summary>
        private bool readyToStart = false;
        /// <summary>
        /// Set in SpawnPosition. It gates the progress display, the planet checks and collision
        /// handling, so nothing fails before the run starts.
        /// </summary>
        private bool missionBegun = false;
        /// <summary>
        /// Raised by BodyCollisionEvent and acted on in Update, which ends the mission.
        /// </summary>
        private bool somethingHit = false;
        private BoundingArea area;
        private RightPopup popup;
        /// <summary>
        /// Nominal trip length. The destination is placed distance plus 300 units away, so the edge
        /// of its 300-unit trigger is exactly this far from the start.
        /// </summary>
        private const float distance = 18000f;
        /// <summary>
        /// True only if exactly ten planets orbited at the start and the count has never dropped
        /// below ten since then.
        /// </summary>
        private bool startedWith10 = false;
        private Vector2 gamePosition = Vector2.Zero;
        #endregion

        #region Initialization
        public UntouchableStar(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_untouchableStar", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        #endregion

        #region Update
        public override void Update(float elapsed)
        {
            // Covers a player who had fewer than four planets at Begin and gathered them
            // afterwards.
            if (!readyToStart && world.Player.Control.PlanetsInOrbit() >= 4)
            {
                CreateMessages();
            }

            if (missionBegun)
            {
                float distanceTraveled = Vector2.Distance(gamePosition, world.Player.Control.position);
                // The value is the remaining distance turned into percent done. For example, at
                // the start the player is about 18300 away, so (18300-300)/18000*100 = 100 and the
                // display shows 0%. At 9300 away it shows 50%. Inside the trigger the raw value
                // goes over 100, and moving away from the target makes it negative, hence the
                // clamps.
                int traveled = 100 - (int)Math.Round((distanceTraveled - 300f) / distance * 100f);
                if (traveled < 0)
                {
                    traveled = 0;
                }
                if (traveled > 100)
                {
                    traveled = 100;
                }
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}%", traveled);

                int count = world.Player.Control.PlanetsInOrbit();
                // Fewer than four planets ends the run at once. The rest of this pass still runs.
                if (count < 4)
                {
                    api.EndMission(false);
                    api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_untouchablestar_lostplanet"), 8f);
                }

                // Once cleared here the flag stays false, because only SpawnPosition sets it true.
                if (count < 10)
                {
                    startedWith10 = false;
                }

                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet) continue;
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    // The cooldown is overwritten every frame of the run, so it is held at 10 for
                    // evolved planets.
                    if (p.life.HasEvolvedLife)
                    {
                        p.life.asteroidAttackCooldown = 10f;
                    }
                }
            }

            // Acts only while a mission is current. The failure message depends on whether six or
            // more planets are still in orbit.
            if (api.CurrentMission != null && somethingHit)
            {
                api.EndMission(false);
                if (world.Player.Control.PlanetsInOrbit() >= 6)
                {
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_untouchablestar_failmany"), 8f);
                }
                else
                {
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchablestar_fail"), 8f);
                }
            }
        }
        #endregion

        #region Begin, Mission Fail, Reset
        public override void Begin()
        {
            // If the player already holds four planets, the waiting message is skipped and the
            // start prompt is queued straight away.
            if (world.Player.Control.PlanetsInOrbit() >= 4)
            {
                CreateMessages();
            }
            else
            {
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg1_1"));
            }
        }
        /// <summary>
        /// Queues the start prompt. Its callback SpawnPosition begins the run only after the player
        /// answers it.
        /// </summary>
        private void CreateMessages()
        {
            readyToStart = true;
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_1"), true, SpawnPosition);
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_2"));
        }
        private void SpawnPosition(int msgID)
        {
            missionBegun = true;

            // Get a position to fly to, random x big distance
            float x = Funk.RandFloat(-MathHelper.Pi * 0.25f, MathHelper.Pi * 0.25f);
            x = Funk.Coin() ? x : x + MathHelper.Pi;
            gamePosition = api.SafePlayerPosition() + Funk.Polar(x, distance + 300f);

            // Trigger, indicator and ring all use the 300 radius, so they agree.
            api.MonitorPositionDistance(0, MadeItToPosition, gamePosition, 300f);
            api.AddSimpleDistanceIndicator(gamePosition, Color.White, 0.7f, distance);
            area = world.BoundingAreas.AddBoundingArea(gamePosition, Color.White, 300f);

            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("missions_distancetravelled"));
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.Append("0%");

            // Needs exactly ten planets; eleven or more does not qualify.
            startedWith10 = world.Player.Control.PlanetsInOrbit() == 10;
        }
        private void MadeItToPosition(int eventID)
        {
            // The bonus path gives every orbiting planet AddSpecials(1) after ending the mission
            // successfully.
            if (startedWith10)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_untouchablestar_success10"), 8f);
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet) continue;
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    p.AddSpecials(1);
                }
            }
            else
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_untouchablestar_success"), 8f);
            }
        }
        public override void MissionFail(MissionFailReason reason)
        {
            // Abort and ManualRespawn fail outright. A control change fails only when the new body
            // is not of the required type. Death fails with the extra true argument. Other reasons
            // do nothing.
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
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_untouchablestar_fail"), 8f);
                    break;
            }
        }
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            missionBegun = false;
            readyToStart = false;
            // area and popup exist only after SpawnPosition, so both are null-checked.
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
            startedWith10 = false;
            somethingHit = false;
        }
        #endregion

        #region Event Handling
        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            if (!missionBegun) return;
            bool playerInvolved = false;
            // The player counts as involved if either body is the controlled body, or an orbiting
            // planet or star. Other moon types are ignored, and the loop stops at the first match.
            if (world.Player.Control == body1 || world.Player.Control == body2)
            {
                playerInvolved = true;
            }
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (p == body1 || p == body2)
                    {
                        playerInvolved = true;
                        break;
                    }
                }
                else if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    Star s = world.Player.Control.moonOrbits[i].moon as Star;
                    if (s == body1 || s == body2)
                    {
                        playerInvolved = true;
                        break;
                    }
                }
            }
            if (playerInvolved)
            {
                somethingHit = true;
            }
        }
        #endregion
    }
}
