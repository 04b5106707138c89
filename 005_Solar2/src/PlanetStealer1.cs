/*
 * Runs a mission in which the player must take a shielded moon away from a newly spawned star and
 * carry it to a distant marked point. Begin queues an input message, and only its callback
 * SpawnGuard creates the star and the moon and registers the monitors. When the moon leaves the
 * star's orbit, SwipeCardRemovedFromGuard spawns a hostile fleet, picks the destination and sets
 * moveLocationStarted. From then on Update tracks whether the player holds the moon, and
 * LocationReached grants success only if the moon is still held on arrival. Reset removes the
 * monitors, indicators, areas and fleet and clears the flags and references so the mission can
 * start over.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class PlanetStealer1 : Mission
    {
        #region Variable Declarations
        /// <summary>
        /// The moon the player must carry. It is null until SpawnGuard runs and again after Reset.
        /// </summary>
        private Body swipeCard;
        /// <summary>
        /// The star the moon orbits when spawned. Its removal from orbit is monitored, and
        /// SwipeCardRemovedFromGuard measures its direction from the player.
        /// </summary>
        private Body guard;
        /// <summary>
        /// The destination, chosen only when the moon leaves the guard. It is read by the distance
        /// indicator in SwipeCardPickedUp and removed again in SwipeCardLost.
        /// </summary>
        private Vector2 moveLocation;
        /// <summary>
        /// Used both to place the destination beyond the screen and as the range of its distance
        /// indicator, so the two stay in step.
        /// </summary>
        private const float moveDistance = 10000f;
        private BoundingArea area;
        private BoundingArea planetArea;

        /// <summary>
        /// Set only by SwipeCardRemovedFromGuard. It keeps Update from polling for pickups while
        /// the moon still orbits the guard and before moveLocation has a value.
        /// </summary>
        private bool moveLocationStarted;
        /// <summary>
        /// Last observed holding state. Update acts only when HasMoon differs from it, so each
        /// pickup or loss fires its handler once rather than every frame.
        /// </summary>
        private bool hasInOrbit;
        /// <summary>
        /// Becomes true only when the fleet is wiped out in default god mode. LocationReached reads
        /// it for the extra objective.
        /// </summary>
        private bool allXenosShipsKilled;
        #endregion

        #region Initialization
        public PlanetStealer1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_planetStealer1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        #endregion

        #region Update
        public override void Update(float elapsed)
        {
            // Control can be null; the same check appears in MissionFail. HasMoon is therefore
            // only asked while the player controls a body.
            if (moveLocationStarted && world.Player.Control != null)
            {
                // Edge detection. For example, the moon enters orbit, so hasInOrbit becomes true
                // and SwipeCardPickedUp runs once. While it stays in orbit neither branch matches.
                // When it leaves, SwipeCardLost runs once.
                if (!hasInOrbit && world.Player.Control.HasMoon(swipeCard))
                {
                    hasInOrbit = true;
                    SwipeCardPickedUp(0);
                }
                else if (hasInOrbit && !world.Player.Control.HasMoon(swipeCard))
                {
                    hasInOrbit = false;
                    SwipeCardLost(0);
                }
            }
        }
        #endregion

        #region Begin, Mission Fail, Reset
        public override void Begin()
        {
            api.ClearAllMessages();
            // SpawnGuard is the callback of this input message, so nothing is spawned until the
            // message is answered. Every later handler depends on the bodies it creates.
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_planetstealer1_msg1_1"), true, SpawnGuard);
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_planetstealer1_msg1_2"));
        }
        private void SpawnGuard(int eventID)
        {
            // Picks a point 3000 units past the camera edge in a random direction. The lines below
            // clear bodies within 2000 of it and quarantine the same radius before the star is
            // placed there.
            Vector2 spot = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000f);

            world.DespawnAllAroundPoint(spot, 2000f);

            api.AddQuarantine(QuarantineType.Nothing, spot, 2000f);

            // Create the guarding star first.
            float radius;
            // The star's radius comes back through the out parameter and is handed by ref to
            // createCustomPlanet, so the star must exist first.
            guard = world.God.Create.createCustomStar(spot, 1, Create.RandSmallStarMass, out radius);

            // Create the swipe card moon.
            Create.CustomMassValue = 70f;
            swipeCard = world.God.Create.createCustomPlanet(guard, ref radius, Create.CustomMass, Create.EmptyLife, 0);
            swipeCard.shield.StartShield(50f, 50f);

            // Add mission stuff
            api.AddMissionObject(guard);
            api.AddMissionObject(swipeCard);
            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);
            // Destroying the moon fails the mission at any stage. Pulling the moon out of the
            // guard's orbit starts the carry stage.
            api.MonitorDestruction(0, SwipeCardDestroyed, swipeCard);
            api.MonitorNotInOrbit(0, SwipeCardRemovedFromGuard, guard, swipeCard);
            // Green ring around the moon with custom line styling. It is kept in planetArea so
            // Reset can remove it.
            planetArea = world.BoundingAreas.AddBoundingArea(swipeCard, new Color(0, 255, 0), 50f);
	        planetArea.LineWidth = 12f;
	        planetArea.BetweenLines = 14f;
	        planetArea.VerticalScale = 0.35f;
	        planetArea.SecondRingBuffer = 4f;

            // Adjust Killin' Rules
            api.SetPlayerShipsIgnoreSystem(guard);
        }
        /// <summary>
        /// Fires once the moon is no longer in the guard's orbit. It starts the carry stage and
        /// lifts the player-ship exemption set in SpawnGuard.
        /// </summary>
        private void SwipeCardRemovedFromGuard(int eventID)
        {
            Vector2 direction = guard.position - api.SafePlayerPosition();
            Vector2 spot = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.VectorToAngle(direction), 1000f);

            // XenosFleetDestroyed is the fleet's completion callback and is the only place
            // allXenosShipsKilled can be set.
            api.SpawnXenosFleet(10, XenosFleetDestroyed, 50, 20, 20);

            // The destination is fixed before moveLocationStarted is set. That way Update never
            // reaches SwipeCardPickedUp while moveLocation is unset.
            moveLocation = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), moveDistance);
            moveLocationStarted = true;
            // Arrival within 300 units calls LocationReached. The white bounding area below uses
            // the same 300 radius, so the drawn circle matches the trigger.
            api.MonitorPositionDistance(0, LocationReached, moveLocation, 300f);
            area = world.BoundingAreas.AddBoundingArea(moveLocation, Color.White, 300f);

            // Adjust Killin' Rules
            api.ClearPlayerShipsIgnore();
        }
        /// <summary>
        /// Moves the player's guidance from the moon to the destination while the moon is held.
        /// SwipeCardLost does the reverse.
        /// </summary>
        private void SwipeCardPickedUp(int eventID)
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_planetstealer1_msg2_1"));
            api.RemoveSimpleIndicator(swipeCard);
            api.AddSimpleDistanceIndicator(moveLocation, Color.White, 0.7f, moveDistance);
        }
        private void LocationReached(int eventID)
        {
            // Arriving is not enough on its own: the moon must still be active and in the player's
            // orbit. Otherwise the mission fails with the lost-contact message.
            if (swipeCard.isActive && world.Player.Control.HasMoon(swipeCard))
            {
		        // The objective needs both the whole fleet destroyed under default god mode and
		        // default god mode still being in effect at arrival.
		        if (allXenosShipsKilled && api.WasDefaultGodMode())
		        {
		            world.WorldObjectives.TryTripObjective("o_iGotThis");
		        }

                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_planetstealer1_success"), 8f);
            }
            else
            {
                api.EndMission(false);
                api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_planetstealer1_fail_lostcom"), 8f);
            }
        }
        /// <summary>
        /// Undoes SwipeCardPickedUp: it drops the destination marker, points the indicator back at
        /// the moon and warns the player.
        /// </summary>
        private void SwipeCardLost(int eventID)
        {
            api.RemoveSimpleIndicator(moveLocation);
            api.AddSimpleIndicator(swipeCard, Color.White, 0.6f);
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 5, Strung.Get("mission_planetstealer1_fail_lost"));
        }
        private void XenosFleetDestroyed(int eventID)
        {
            // Outside default god mode the fleet's destruction is neither recorded nor announced.
            if (api.WasDefaultGodMode())
            {
                allXenosShipsKilled = true;

                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_planetstealer1_msg3_1"));
            }
        }
        /// <summary>
        /// Called by the destruction monitor set in SpawnGuard.
        /// </summary>
        private void SwipeCardDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_planetstealer1_fail_swipe"), 8f);
        }
        public override void MissionFail(MissionFailReason reason)
        {
            // Abort and ManualRespawn fail outright. A control change fails only when the new body
            // is not of the required type, and a null Control is ignored. Death calls EndMission
            // with an extra true argument. Any other reason does nothing.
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
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_planetstealer1_fail_dead"), 8f);
                    break;
            }
        }
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllBoundingAreas();
            api.ClearXenosFleet();
            swipeCard = null;
            guard = null;
            allXenosShipsKilled = false;
            // area is created only in the carry stage and planetArea only in SpawnGuard. The null
            // checks cover a Reset that happens before either exists.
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
            // Lifts the guard-system exemption in case the mission is reset before the moon ever
            // leaves the guard.
            api.ClearPlayerShipsIgnore();
        }
        #endregion

        #region Event Handling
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
        #endregion
    }
}
