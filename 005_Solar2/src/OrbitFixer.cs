/*
 * Spawns a star with six small planets, each forced to a positive orbit PerpSpeed. The mission
 * succeeds once the player has brought every one of them to zero or negative PerpSpeed, and no
 * planet orbiting the star may still have positive PerpSpeed. The destruction of any monitored
 * body fails the mission. Update recounts the star's planet moons each frame, while Begin builds
 * and registers the system. The player dying only sets hasDied. Together with hadLife, which
 * records whether the player's planet ever evolved life, hasDied decides whether the extra
 * objective trips on success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Solar2
{
    public class OrbitFixer : Mission
    {
        /// <summary>
        /// The central star. Update scans its moonOrbits list, so the check covers every planet
        /// orbiting the star, not only the six in thePlanets.
        /// </summary>
        Body body;
        /// <summary>
        /// Set by a PlayerDestroyed fail instead of ending the mission. It only blocks the
        /// objective.
        /// </summary>
        bool hasDied;
        bool hadLife;
        List<Body> thePlanets = new List<Body>(10);

        public OrbitFixer(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions)
            : base(world, "m_orbitFixer", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                bool allOrbitsForward = true;
                // Starts at the tracked count and drops by one for each tracked planet found with
                // PerpSpeed at or below zero. With six tracked planets of which five are flipped,
                // it ends at 1 and the mission goes on.
                int redOrbitsLeft = thePlanets.Count;
                for (int i = 0; i < body.moonOrbits.Count; i++)
                {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        Planet planet = body.moonOrbits[i].moon as Planet;
                        // Any planet around the star with positive PerpSpeed blocks success,
                        // tracked or not. The loop stops early because success is already ruled
                        // out for this frame.
                        if (planet.ownOrbit.PerpSpeed > 0f)
                        {
                            allOrbitsForward = false;
                            break;
                        }
                        else
                        {
                            if (thePlanets.Contains(planet))
                            {
                                redOrbitsLeft--;
                            }
                        }
                    }
                }
                // Both tests are needed. redOrbitsLeft at 0 proves each tracked planet was
                // flipped, and allOrbitsForward shows that no planet orbiting the star still has
                // positive PerpSpeed.
                if (redOrbitsLeft == 0 && allOrbitsForward != false)
                {
                    if (!hasDied && !hadLife && api.WasDefaultGodMode())
                    {
                        world.WorldObjectives.TryTripObjective("o_gentle");
                    }
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 8, "mission_orbitfixer_success".Get(), 8f);
                }
                else
                {
                    // Life is only sampled while the mission has not yet succeeded. Once hadLife
                    // is true it stays true until Reset.
                    if (!hadLife && world.Player.isType(BodyType.Planet))
                    {
                        if ((world.Player.Control as Planet).life.HasEvolvedLife)
                        {
                            hadLife = true;
                        }
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 6, "mission_orbitfixer_message1".Get());
            Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500f);
            world.DespawnAllAroundPoint(position, 2500f);
            api.AddQuarantine(QuarantineType.Nothing, position, 2500f);

            float orbitBaseSpeed;
            body = world.God.Create.createCustomStar(position, 1, Create.RandLargeStarMass, out orbitBaseSpeed);
            for (int i = 0; i < 6; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref orbitBaseSpeed, Create.RandSmallPlanetMass,
                    Create.SmallLife, world.random.Next(0, 2));
                // Every tracked planet starts with positive PerpSpeed, so each one begins counted
                // against success.
                if (planet.ownOrbit.PerpSpeed < 0f)
                {
                    planet.ownOrbit.PerpSpeed = -planet.ownOrbit.PerpSpeed;
                }
                // Mass under 40 is raised to 40. UpdateComposition follows the direct mass write
                // so the planet's composition is recomputed for the new value.
                if (planet.mass < 40f)
                {
                    planet.mass = 40f;
                    planet.UpdateComposition();
                }
                thePlanets.Add(planet);
                // All monitors share event ID 0, and SomethingDestroyed ignores the ID because
                // losing any planet or the star fails alike.
                api.MonitorDestruction(0, SomethingDestroyed, planet);
                api.AddMissionObject(planet);
            }
            world.God.Create.createRandomStarShields(body);
            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White);
            api.MonitorDestruction(0, SomethingDestroyed, body);
            api.SetPlayerShipsIgnoreSystem(body);
            hasDied = false;
        }

        void SomethingDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 6, "mission_orbitfixer_fail".Get(), 8f);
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
                    else if (world.Player.Control != null)
                    {
                        // Reapplied after a change to an allowed body, so the ignore setting is
                        // set again while the player controls the new body.
                        api.SetPlayerShipsIgnoreSystem(body);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Dying does not end this mission; it only rules out the objective.
                    hasDied = true;
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            thePlanets.Clear();
            hasDied = false;
            hadLife = false;
            // Also undoes the ignore setting applied in Begin and MissionFail.
            api.ClearPlayerShipsIgnore();
        }
    }
}
