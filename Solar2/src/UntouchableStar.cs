/*
 * Runs a travel-without-contact mission. It needs at least 4 planets in orbit before it starts;
 * then, once the player answers a message, SpawnPosition sets a target about 18300 away. While the
 * run is on, Update shows progress, fails if the planets drop below 4, and fails on the next frame
 * after BodyCollisionEvent sees any collision involving the player's body or its planet or star
 * moons. Reaching within 300 of the target succeeds, with a bonus if the player held at least 10
 * planets throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Power;

using PowerRuntime;

using SpriteSheetRuntime;

using Microsoft.Xna.Framework;

namespace Solar2
{
    public class UntouchableStar : Mission
    {
        /// <summary>
        /// Distance over which progress runs from 0 to 100 percent; the target is placed 300
        /// further so the arrival radius is excluded.
        /// </summary>
        private const float distance = 18000f;

        /// <summary>
        /// Set by CreateMessages, so the 4-planet check in Update leads to the start messages only
        /// once.
        /// </summary>
        private bool readyToStart;
        /// <summary>
        /// Set when the target is created; the collision check, progress display and planet checks
        /// run only after this.
        /// </summary>
        private bool missionBegun;
        /// <summary>
        /// Written by BodyCollisionEvent and acted on in Update.
        /// </summary>
        private bool somethingHit;

        private BoundingArea area;

        private RightPopup popup;
        private Vector2 gamePosition;

        /// <summary>
        /// True only if exactly 10 planets were in orbit at the start and the count has not dropped
        /// below 10 since.
        /// </summary>
        private bool startedWith10;

        public UntouchableStar(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions) :
            base(world, "m_untouchableStar", requiredPlayerBodyType, missionIndicator,
                requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (!readyToStart)
            {
                if (world.Player.Control.PlanetsInOrbit() >= 4)
                {
                    CreateMessages();
                }
            }

            if (missionBegun)
            {
                // The local distance hides the constant, which is why the class name qualifies it
                // on the next line.
                float distance = Vector2.Distance(gamePosition, world.Player.Control.position);
                // Example: at the start the player is 18300 away, giving 100 - 100 = 0 percent; at
                // 9300 away it is 100 - 50 = 50 percent; at 300 away it is 100 percent.
                int percent = 100 - (int)Math.Round((distance - 300f) / UntouchableStar.distance * 100f);

                if (percent < 0)
                    percent = 0;
                if (percent > 100)
                    percent = 100;

                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}%", percent);

                int planetsInOrbit = world.Player.Control.PlanetsInOrbit();

                // Falling below 4 planets ends the mission, but the rest of this block still runs
                // this frame.
                if (planetsInOrbit < 4)
                {
                    api.EndMission(false);
                    api.AddTimedMessageToQueue(0, 3,
                        Strung.Get("mission_untouchablestar_lostplanet"), 8f);
                }
                if (planetsInOrbit < 10)
                    startedWith10 = false;

                // Each frame, evolved-life planets in orbit get their attack cooldown reset to 10,
                // so it cannot run out during the trip.
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                        continue;
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (planet.life.HasEvolvedLife)
                        planet.life.asteroidAttackCooldown = 10f;
                }
            }

            // The collision is handled here, not in the collision callback, and only while a
            // mission is current. The message depends on whether 6 or more planets were still
            // held.
            if (api.CurrentMission != null && somethingHit)
            {
                api.EndMission(false);

                if (world.Player.Control.PlanetsInOrbit() >= 6)
                    api.AddTimedMessageToQueue(0, 6,
                        Strung.Get("mission_untouchablestar_failmany"), 8f);
                else
                    api.AddTimedMessageToQueue(0, 5,
                        Strung.Get("mission_untouchablestar_fail"), 8f);
            }
        }

        public override void Begin()
        {
            if (world.Player.Control.PlanetsInOrbit() >= 4)
            {
                CreateMessages();
            }
            else
            {
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg1_1"), false);
            }
        }

        private void CreateMessages()
        {
            readyToStart = true;

            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_1"), true,
                SpawnPosition);
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_untouchablestar_msg2_2"), false);
        }

        private void SpawnPosition(int msgID)
        {
            missionBegun = true;

            // The angle lies within 45 degrees of the positive x axis, and the coin flip may turn
            // it by Pi, so the target sits within 45 degrees of either direction along the x axis
            // from the player.
            float angle = Funk.RandFloat(-MathHelper.PiOver4, MathHelper.PiOver4);
            angle = (Funk.Coin()) ? angle : angle + MathHelper.Pi;
            gamePosition = api.SafePlayerPosition() + Funk.Polar(angle,
                UntouchableStar.distance + 300f);
            api.MonitorPositionDistance(0, MadeItToPosition, gamePosition, 300f);
            api.AddSimpleDistanceIndicator(gamePosition, Color.White, 0.7f,
                UntouchableStar.distance);

            area = world.BoundingAreas.AddBoundingArea(gamePosition, Color.White, 300f);

            popup = world.RightInterface.AddBasicPopup(58,
                Strung.Get("missions_distancetravelled"), null);

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.Append("0%");

            // The check is exact equality, so starting with 11 planets does not qualify.
            startedWith10 = (world.Player.Control.PlanetsInOrbit() == 10);
        }

        private void MadeItToPosition(int eventID)
        {
            if (startedWith10)
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_untouchablestar_success10"), 8f);

                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                        continue;
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    // Each planet still orbiting gets AddSpecials(1, 0) as the bonus for keeping
                    // 10.
                    planet.AddSpecials(1, 0);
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
            switch (reason)
            {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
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

        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            if (!missionBegun)
                return;

            // Only collisions with the player's body or its planet or star moons count; other moon
            // types are ignored.
            bool wasHit = false;
            if (world.Player.Control == body1 || world.Player.Control == body2)
            {
                wasHit = true;
            }

            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (planet == body1 || planet == body2)
                    {
                        wasHit = true;
                        break;
                    }
                }
                else if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    Star star = world.Player.Control.moonOrbits[i].moon as Star;
                    if (star == body1 || star == body2)
                    {
                        wasHit = true;
                        break;
                    }
                }
            }

            if (wasHit)
            {
                somethingHit = true;
            }
        }
    }
}
