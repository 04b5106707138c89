/*
 * Runs a protect-the-planet mission. Begin places a small planet beyond the screen, and once the
 * player's controlled body holds it in orbit, a 60 second countdown starts after a short delay.
 * During the countdown, Update launches a stream of asteroids from off screen at that planet. The
 * mission succeeds when the countdown passes zero and fails if the planet is destroyed. The flags
 * planetFound and begun gate the phases in order: PlanetCollected sets planetFound, the start
 * timer then sets begun, and only begun enables spawning and counting down. Reset restores every
 * field so a later Begin starts over.
 */
using System;
using System.Collections.Generic;

using Power;

using PowerRuntime;

using SpriteSheetRuntime;

using Microsoft.Xna.Framework;

namespace Solar2
{
    public class LifeProtector1 : Mission
    {
        /// <summary>
        /// Length of the countdown in seconds; timeLeft is set from it at construction and again on
        /// Reset.
        /// </summary>
        private const float totalTime = 60f;

        private Body body;
        /// <summary>
        /// Delay between the planet entering orbit and the start of the attack, built with a 4
        /// second interval and a count of 1.
        /// </summary>
        private Timer startTimer;
        private bool planetFound;
        private bool begun;

        /// <summary>
        /// Each time this 0.2 second timer fires while begun is true, one asteroid is launched.
        /// </summary>
        private Timer spawnTimer;

        private float timeLeft;

        /// <summary>
        /// Created in PlanetCollected, which always runs before begun can become true, so Update
        /// can write into it without a null check.
        /// </summary>
        private RightPopup popup;

        private BoundingArea planetArea;

        public LifeProtector1(World world, BodyType requiredPlayerBodyType, int missionIndicator,
            string[] requiredMissions = null) :
            base(world, "m_lifeProtector1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            body = null;

            startTimer = new Timer(4f, 1);
            planetFound = false;
            begun = false;

            spawnTimer = new Timer(0.2f);

            timeLeft = totalTime;

            popup = null;

            planetArea = null;
        }

        public override void Update(float elapsed)
        {
            // The start delay only advances after the planet is in orbit, and it is no longer
            // updated once the attack has begun.
            if (planetFound && !begun)
            {
                if (startTimer.Update(elapsed))
                {
                    begun = true;
                }
            }

            if (begun)
            {
                if (spawnTimer.Update(elapsed))
                {
                    float angle;
                    // When the player's speed exceeds 100, the launch direction is the velocity's
                    // angle plus a random offset of up to PiOver4 / 2 (22.5 degrees) either side,
                    // so asteroids tend to come from ahead of the player; otherwise any direction
                    // is used.
                    if (world.Player.Control != null &&
                        world.Player.Control.velocity.Length() > 100f)
                        angle = Funk.VectorToAngle(world.Player.Control.velocity) +
                            Funk.RandFloat(-(MathHelper.PiOver4 / 2f), (MathHelper.PiOver4 / 2f));
                    else
                        angle = Funk.RandAngle();

                    Vector2 asteroidStart = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                        angle, 100f);

                    Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, asteroidStart,
                        AsteroidType.Normal);
                    asteroid.mass = 2f;

                    // The direction runs from the spawn point to the protected planet, not to the
                    // player, so the planet is the target.
                    Vector2 velocity = Vector2.Subtract(body.position, asteroidStart);
                    Funk.SafeNormalize(ref velocity);

                    // The unit direction is given a random speed between 300 and 700 and passed
                    // through RandSpread with 300 as its last argument.
                    asteroid.velocity = Funk.RandSpread(velocity, Funk.RandFloat(300f, 700f),
                        300f);

                    // Every launch resets the attack cooldown to 10 on each evolved-life planet
                    // the player orbits. Because this repeats every 0.2 seconds, that cooldown
                    // never runs out while the attack lasts. The loop condition rechecks Control
                    // for null on each pass.
                    for (int i = 0; world.Player.Control != null &&
                        i < world.Player.Control.moonOrbits.Count; i++)
                    {
                        if (world.Player.Control.moonOrbits[i].moon.bodyType != BodyType.Planet)
                            continue;
                        Planet planet = world.Player.Control.moonOrbits[i].moon as Planet;
                        if (planet.life.HasEvolvedLife)
                            planet.life.asteroidAttackCooldown = 10f;
                    }
                }
            }

            if (begun)
            {
                // timeLeft keeps falling after zero, and success fires on the first frame it is
                // below 0.
                timeLeft -= elapsed;

                // Update the seconds left
                int seconds = (int)Math.Round(timeLeft);
                // Once timeLeft is below -0.5 the rounding turns negative; for example, -0.6
                // rounds to -1, which is clamped to 0 for display.
                if (seconds < 0)
                    seconds = 0;

                // Updating the interface
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}", seconds);

                // Check to see if this mission is complete
                if (timeLeft < 0f)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_lifeprotector1_success"),
                        8f);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 6, Strung.Get("mission_lifeprotector1_msg1_1"), true);
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_lifeprotector1_msg1_2"), false);

            // The planet is placed 2500 beyond the screen edge in a random direction. A 500 radius
            // around that point is cleared and quarantined so it appears in empty space.
            Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                Funk.RandAngle(), 2500f);
            world.DespawnAllAroundPoint(spawnPosition, 500f);
            api.AddQuarantine(QuarantineType.Nothing, spawnPosition, 500f);

            body = Planet.NewPlanet(world.planets, spawnPosition, 50f);
            api.AddSimpleIndicator(body, Color.White, 0.6f);
            api.AddMissionObject(body);

            // These two monitors drive the mission: the player's body taking the planet into orbit
            // calls PlanetCollected, and the planet's destruction calls PlanetDestroyed.
            api.MonitorInOrbit(0, PlanetCollected, world.Player.Control, body);
            api.MonitorDestruction(0, PlanetDestroyed, body);

            // Green ring of radius 50 that follows the planet; it is kept in planetArea so Reset
            // can remove it.
            planetArea = world.BoundingAreas.AddBoundingArea(body, new Color(0, 255, 0), 50f);
            planetArea.LineWidth = 12f;
            planetArea.BetweenLines = 14f;
            planetArea.VerticalScale = 0.35f;
            planetArea.SecondRingBuffer = 4f;
        }

        private void PlanetCollected(int eventID)
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_lifeprotector1_msg2_1"), false);

            // Setting planetFound only starts the start timer in Update; the countdown itself
            // waits until begun.
            planetFound = true;

            api.ClearAllSimpleIndicators();

            // The popup first shows the full time truncated to whole seconds, 60, before Update
            // refreshes it each frame.
            popup = world.RightInterface.AddBasicPopup(59,
                Strung.Get("missions_timeremaining"), null);

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}", (int)timeLeft);
        }

        private void PlanetDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 6,
                Strung.Get("mission_lifeprotector1_deadplanet"), 8f);
        }

        /// <summary>
        /// Abort or manual respawn fails outright. A control change fails only when the player now
        /// controls a body of the wrong type. Losing the player's body fails with the extra
        /// EndMission flag and a message.
        /// </summary>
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
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_lifeprotector1_fail"),
                        8f);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();

            startTimer.Reset();
            spawnTimer.Reset();

            // The popup and ring are released and nulled so a later run creates fresh ones.
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            if (planetArea != null)
            {
                planetArea.Remove();
                planetArea = null;
            }

            begun = false;
            planetFound = false;
            body = null;
            timeLeft = totalTime;
        }
    }
}
