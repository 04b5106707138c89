/*
 * Runs a collect-three-stolen-planets mission. Each frame, Update counts planets orbiting the
 * player's body that are stolen or carry this mission's green ring, shows the count out of 3, and
 * succeeds at 3. Begin exempts planets that are already stolen and in orbit, so they do not count.
 * A planet loses its exemption when it leaves orbit or becomes inactive. OrbitInitiatedEvent gives
 * each stolen planet that enters orbit a ring, and Update drops rings whose bodies have become
 * inactive.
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
    public class PlanetStealer2 : Mission
    {
        /// <summary>
        /// Number of counted planets needed for success.
        /// </summary>
        private const int total = 3;

        private RightPopup popup;

        /// <summary>
        /// Stolen planets already in orbit at Begin; they are skipped by the count until they leave
        /// orbit.
        /// </summary>
        private List<Body> exemptPlanets;
        /// <summary>
        /// Keyed by planet, which also stops a second ring being added to the same planet.
        /// </summary>
        private Dictionary<Body, BoundingArea> boundingAreas;

        /// <summary>
        /// Reused buffer for bodies whose rings must go, because the dictionary cannot be changed
        /// while it is being enumerated.
        /// </summary>
        private List<Body> tempList;

        public PlanetStealer2(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions) :
            base(world, "m_planetStealer2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            exemptPlanets = new List<Body>(10);
            boundingAreas = new Dictionary<Body, BoundingArea>(7);

            tempList = new List<Body>(4);
        }

        public override void Update(float elapsed)
        {
            if (world.Player.Control != null)
            {
                int count = 0;
                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        if (exemptPlanets.Contains(world.Player.Control.moonOrbits[i].moon))
                            continue;
                        // Example: three stolen planets in orbit, one of them exempt since Begin,
                        // gives a count of 2 and the popup shows 2/3.
                        if ((world.Player.Control.moonOrbits[i].moon as Planet).HasBeenStolen ||
                            boundingAreas.ContainsKey(world.Player.Control.moonOrbits[i].moon))
                            count++;
                    }
                }

                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", count, total);

                if (count >= total)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_planetstealer2_success"),
                        8f);
                }
            }

            // Iterating from the end keeps RemoveAt from skipping the element that shifts into the
            // freed slot.
            for (int i = exemptPlanets.Count - 1; i >= 0; i--)
            {
                if (!exemptPlanets[i].isActive)
                    exemptPlanets.RemoveAt(i);
            }

            tempList.Clear();
            foreach (KeyValuePair<Body, BoundingArea> b in boundingAreas)
            {
                // This body is inactive
                if (!b.Key.isActive)
                    tempList.Add(b.Key);
            }
            // Removal happens after the foreach has finished, since removing from a Dictionary
            // during enumeration throws.
            for (int i = 0; i < tempList.Count; i++)
            {
                boundingAreas[tempList[i]].Remove();
                boundingAreas.Remove(tempList[i]);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_planetstealer2_msg1_1"), true);
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_planetstealer2_msg1_2"), false);

            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_planetstealer2_popup"),
                null, 0f);

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);

            // Only planets both stolen and orbiting at this moment become exempt. For example,
            // starting with two such planets still needs three more gathered afterwards.
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (p.HasBeenStolen)
                        exemptPlanets.Add(p);
                }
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
                    api.AddTimedMessageToQueue(0, 6,
                        Strung.Get("mission_planetstealer2_fail_dead"), 8f);
                    break;
            }
        }

        public override void Reset()
        {
            if (popup != null)
                popup.BeginFadeOut();
            popup = null;

            foreach (KeyValuePair<Body, BoundingArea> ba in boundingAreas)
                ba.Value.Remove();
            boundingAreas.Clear();
            exemptPlanets.Clear();
            tempList.Clear();
        }

        /// <summary>
        /// Only stolen planets entering the player's own orbit get a ring, and that ring makes them
        /// count in Update.
        /// </summary>
        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (parent == world.Player.Control && moon.bodyType == BodyType.Planet &&
                (moon as Planet).HasBeenStolen && !boundingAreas.ContainsKey(moon))
            {
                BoundingArea ba = world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0), 50f);
                ba.LineWidth = 12f;
                ba.BetweenLines = 14f;
                ba.VerticalScale = 0.35f;
                ba.SecondRingBuffer = 4f;
                boundingAreas.Add(moon, ba);
            }
        }

        /// <summary>
        /// After an exempt planet leaves orbit it is no longer exempt, so bringing it back makes it
        /// count like any other stolen planet.
        /// </summary>
        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            if (exemptPlanets.Contains(moon))
                exemptPlanets.Remove(moon);
        }
    }
}
