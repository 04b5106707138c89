/*
 * Runs a mission in which the player must feed six planets that have orbited them into a black
 * hole spawned for the mission. Begin places the black hole 5000 units beyond the view, makes its
 * destruction a failure, tags every planet already in the player's orbit and opens a counter
 * popup. OrbitInitiatedEvent tags planets captured later. BlackHoleSucked counts each tagged
 * planet this black hole swallows, updates the popup and wins at six. It fails the mission if the
 * swallowed object is the player's own controlled body. Reset clears monitors, indicators, tags,
 * the popup and the count.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class StripperStar : Mission
    {
        #region Variable Declarations
        private RightPopup popup;
        private const int total = 6;

        /// <summary>
        /// The mission's black hole. BlackHoleSucked compares against it so that other black holes
        /// are ignored.
        /// </summary>
        private Body body;
        /// <summary>
        /// Planets eligible to count. Nothing in this class untags a planet when it leaves orbit,
        /// so a planet that was once held still counts if swallowed later. Swallowing it and Reset
        /// are the only removals.
        /// </summary>
        private List<Body> taggedPlanets = new List<Body>(20);
        #endregion

        #region Initialization
        public StripperStar(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_stripperStar", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_stripperstar_message1"));

            Vector2 spot = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000f);
            body = BlackHole.NewBlackHole(world.blackHoles, spot, 100000f);

            api.AddMissionObject(body);
            // The indicator's range equals the 5000-unit spawn distance.
            api.AddSimpleDistanceIndicator(body, Color.White, 0.7f, 5000f);
            api.MonitorDestruction(0, BlackHoleDown, body);

            // Planets already orbiting at Begin are eligible right away.
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    taggedPlanets.Add(p);
                }
            }

            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_stripperstar_popup"));
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);
        }
        /// <summary>
        /// Monitor callback for the black hole's destruction, which ends the mission in failure.
        /// </summary>
        private void BlackHoleDown(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 7, Strung.Get("mission_stripperstar_fail_hole"), 16f);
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
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_stripperstar_fail"), 8f);
                    break;
            }
        }
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            body = null;
            taggedPlanets.Clear();
            if (popup != null)
            {
                popup.BeginFadeOut();
            }
            popup = null;
            absorbCount = 0;
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Number of tagged planets swallowed so far. Reset returns it to zero.
        /// </summary>
        private int absorbCount = 0;
        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (world.Player.isControl(parent) && moon.bodyType == BodyType.Planet)
            {
                // The Contains check keeps each planet in the list once, however often it
                // re-enters orbit.
                if (!taggedPlanets.Contains(moon))
                {
		            taggedPlanets.Add(moon);
		        }
	        }
        }
        public override void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
            if (blackHole == body)
            {
                // The planet is untagged as it is counted, so the same body can never count twice.
                // For example, at 5/6 the next tagged planet swallowed makes the popup read 6/6
                // and ends the mission successfully.
                if (sucked.objectType == GameObject.PLANET && taggedPlanets.Contains(sucked as Body))
                {
                    // We got one!
                    taggedPlanets.Remove(sucked as Body);

                    absorbCount += 1;
                    popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                    popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", absorbCount, total);

                    if (absorbCount >= total)
                    {
                        api.EndMission(true);
                        api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_stripperstar_success"), 8f);
                    }
                }
                else if (sucked.objectType == GameObject.PLANET && sucked == world.Player.Control)
                {
                    // Oh my.
                    api.EndMission(false, true);
                    // Losing the player's own body to the black hole fails the mission with the
                    // extra true argument, as a death does in MissionFail.
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stripperstar_fail_suck"), 8f);
                }
            }
        }
        #endregion
    }
}
