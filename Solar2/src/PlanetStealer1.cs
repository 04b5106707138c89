/*
 * Runs an escort mission. After the player answers the first message, SpawnGuard places a star
 * with a shielded planet, the swipe card, orbiting it. Pulling the card out of the star's orbit
 * calls SwipeCardRemovedFromGuard, which spawns an enemy fleet and a destination far away. From
 * then on, Update watches whether the player's controlled body holds the card and swaps the
 * on-screen guidance each time that changes. Reaching the destination with the card succeeds;
 * arriving without it, or the card being destroyed, fails. Destroying the fleet under default god
 * mode adds a message and enables an objective on success.
 */
using System.Collections.Generic;

using Power;

using PowerRuntime;

using SpriteSheetRuntime;

using Microsoft.Xna.Framework;

namespace Solar2
{
    public class PlanetStealer1 : Mission
    {
        /// <summary>
        /// Destination chosen in SwipeCardRemovedFromGuard; the arrival monitor, the white ring and
        /// the distance indicator all use it.
        /// </summary>
        private Vector2 moveLocation;

        /// <summary>
        /// Distance beyond the screen edge at which the destination is placed, and also the range
        /// given to its distance indicator.
        /// </summary>
        private const float moveDistance = 10000f;

        private Body swipeCard;
        private Body guard;
        private BoundingArea area;
        private BoundingArea planetArea;

        /// <summary>
        /// Set once the card has left the star's orbit; Update ignores everything before that.
        /// </summary>
        private bool moveLocationStarted;
        /// <summary>
        /// Whether the player held the card at the last check, used to detect changes rather than
        /// states.
        /// </summary>
        private bool hasInOrbit;

        /// <summary>
        /// Set only under default god mode, and required for the objective on success.
        /// </summary>
        private bool allXenosShipsKilled;

        public PlanetStealer1(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions = null) :
            base(world, "m_planetStealer1", requiredPlayerBodyType, missionIndicator,
                requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (moveLocationStarted)
            {
                // Each callback runs once per change, not every frame. When the card first leaves
                // the star, hasInOrbit is false, so if the player already holds it, the next
                // Update reports a pickup.
                if (!hasInOrbit && world.Player.Control != null && world.Player.Control.HasMoon(swipeCard))
                {
                    hasInOrbit = true;
                    SwipeCardPickedUp(0);
                }
                else if (hasInOrbit && (world.Player.Control == null || !world.Player.Control.HasMoon(swipeCard)))
                {
                    hasInOrbit = false;
                    SwipeCardLost(0);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            // SpawnGuard is the input message's callback, so the star system is only created once
            // the player responds.
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_planetstealer1_msg1_1"), true,
                SpawnGuard);
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_planetstealer1_msg1_2"), false);
        }

        private void SpawnGuard(int eventID)
        {
            // The star goes 3000 beyond the screen edge, and a 2000 radius around it is cleared
            // and quarantined so the system arrives in empty space.
            Vector2 spawn = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                Funk.RandAngle(), 3000f);
            world.DespawnAllAroundPoint(spawn, 2000f);
            api.AddQuarantine(QuarantineType.Nothing, spawn, 2000f);

            float extra;
            guard = world.God.Create.createCustomStar(spawn, 1, Create.RandSmallStarMass, out extra);
            // CustomMassValue is assigned just before the planet is created with
            // Create.CustomMass. The extra value filled in by the star call is handed to the
            // planet call by reference.
            Create.CustomMassValue = 70;
            swipeCard = world.God.Create.createCustomPlanet(guard, ref extra, Create.CustomMass, Create.EmptyLife, 0);
            swipeCard.shield.StartShield(50f, 50f);
            api.AddMissionObject(guard);
            api.AddMissionObject(swipeCard);

            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);

            // Destruction of the card fails the mission at any stage. Its leaving the star's orbit
            // moves the mission into the escort stage.
            api.MonitorDestruction(0, SwipeCardDestroyed, swipeCard);
            api.MonitorNotInOrbit(0, SwipeCardRemovedFromGuard, guard, swipeCard);

            planetArea = world.BoundingAreas.AddBoundingArea(swipeCard, new Color(0, 255, 0), 50f);
            planetArea.LineWidth = 12f;
            planetArea.BetweenLines = 14f;
            planetArea.VerticalScale = 0.35f;
            planetArea.SecondRingBuffer = 4f;

            // While the card still orbits the star, player ships are set to ignore that system;
            // SwipeCardRemovedFromGuard and Reset clear this.
            api.SetPlayerShipsIgnoreSystem(guard);
        }

        private void SwipeCardRemovedFromGuard(int eventID)
        {
            Vector2 swipeCardSpawn = guard.position - api.SafePlayerPosition();
            Vector2 spawn = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                Funk.VectorToAngle(swipeCardSpawn), 1000f);

            // XenosFleetDestroyed is passed as the fleet's callback.
            api.SpawnXenosFleet(10, XenosFleetDestroyed, 50, 20, 20);
            // The destination lies 10000 beyond the screen in a random direction, and arriving
            // within 300 of it calls LocationReached.
            moveLocation = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                Funk.RandAngle(), moveDistance);
            moveLocationStarted = true;
            api.MonitorPositionDistance(0, LocationReached, moveLocation, 300f);

            area = world.BoundingAreas.AddBoundingArea(moveLocation, Color.White, 300f);

            api.ClearPlayerShipsIgnore();
        }

        private void SwipeCardPickedUp(int eventID)
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_planetstealer1_msg2_1"), false);

            api.RemoveSimpleIndicator(swipeCard);

            // The card's own indicator is swapped for a distance indicator to the destination;
            // SwipeCardLost swaps them back.
            api.AddSimpleDistanceIndicator(moveLocation, Color.White, 0.7f, moveDistance);
        }

        private void LocationReached(int eventID)
        {
            // Arrival alone is not enough: the card must still be active and a moon of the
            // player's body, otherwise the mission fails.
            if (swipeCard.isActive && world.Player.Control.HasMoon(swipeCard))
            {
                // The objective needs both every fleet ship destroyed under default god mode and
                // default god mode still reported at arrival.
                if (allXenosShipsKilled && api.WasDefaultGodMode())
                    world.WorldObjectives.TryTripObjective("o_iGotThis");

                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1,
                    Strung.Get("mission_planetstealer1_success"), 8f);
            }
            else
            {
                api.EndMission(false);
                api.AddTimedMessageToQueue(0, 3,
                    Strung.Get("mission_planetstealer1_fail_lostcom"), 8f);
            }
        }

        private void SwipeCardLost(int eventID)
        {
            api.RemoveSimpleIndicator(moveLocation);

            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);

            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 5, Strung.Get("mission_planetstealer1_fail_lost"), false);
        }

        private void XenosFleetDestroyed(int eventID)
        {
            // Fleet destruction only counts toward the objective, and only shows its message,
            // under default god mode.
            if (api.WasDefaultGodMode())
            {
                allXenosShipsKilled = true;
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 1,
                    Strung.Get("mission_planetstealer1_msg3_1"), false);
            }
        }

        private void SwipeCardDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 5,
                Strung.Get("mission_planetstealer1_fail_swipe"), 8f);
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
                    api.AddTimedMessageToQueue(0, 2,
                        Strung.Get("mission_planetstealer1_fail_dead"), 8f);
                    break;
            }
        }

        public override void Reset()
        {
            // The api calls drop monitors, indicators, mission objects, rings and the fleet. The
            // own references and flags are then cleared so Update stays idle until the next run.
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllBoundingAreas();
            api.ClearXenosFleet();

            swipeCard = null;
            guard = null;

            allXenosShipsKilled = false;

            if (area != null)
            {
                area.Remove();
                area = null;
            }

            if (planetArea != null)
            {
                planetArea.Remove();
                planetArea = null;
            }

            hasInOrbit = false;
            moveLocationStarted = false;

            api.ClearPlayerShipsIgnore();
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (moveLocationStarted && world.Player.isControl(parent) && moon == swipeCard)
            {
            }
        }

        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (moveLocationStarted && world.Player.isControl(parent) && moon == swipeCard)
            {
            }
        }
    }
}
