/*
 * Runs a mission won once the player's body holds three stolen planets in orbit at the same time.
 * Planets that were stolen and already held when the mission began do not count. Begin records
 * those planets in exemptPlanets and opens a counter popup. OrbitInitiatedEvent rings each newly
 * captured stolen planet, and OrbitTerminatedEvent lifts the exemption from a planet once it
 * leaves orbit, so it counts if recaptured. Update recounts every frame, rewrites the popup, ends
 * the mission at the target, and prunes exempt entries and rings whose bodies are no longer
 * active.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class PlanetStealer2 : Mission
    {
        #region Variable Declarations
        /// <summary>
        /// Created in Begin. Update writes to it whenever the player controls a body, so Begin has
        /// to run before Update.
        /// </summary>
        private RightPopup popup;
        private const int total = 3;

        /// <summary>
        /// Stolen planets already in orbit at Begin. They are skipped in the count until they leave
        /// orbit or become inactive.
        /// </summary>
        private List<Body> exemptPlanets = new List<Body>(10);
        /// <summary>
        /// Green ring for each stolen planet captured during the mission. Having an entry here also
        /// makes a planet count in Update.
        /// </summary>
        private Dictionary<Body, BoundingArea> boundingAreas = new Dictionary<Body, BoundingArea>(7);
        /// <summary>
        /// Scratch list for dictionary keys to delete. A Dictionary cannot be modified while it is
        /// being enumerated, so keys are collected first.
        /// </summary>
        private List<Body> tempList = new List<Body>(4);
        #endregion

        #region Initialization
        public PlanetStealer2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_planetStealer2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        #endregion

        #region Update
        public override void Update(float elapsed)
        {
            if (world.Player.Control != null)
            {
                int count = 0;

                for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                {
                    if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        // Exemption is checked before the stolen test. For example, a player who
                        // starts with 2 stolen planets and then steals 3 more reaches 3/3, not
                        // 5/3.
                        if (exemptPlanets.Contains(world.Player.Control.moonOrbits[i].moon)) continue;
                        // The cast is safe only because bodyType was checked as Planet just above.
                        if ((world.Player.Control.moonOrbits[i].moon as Planet).HasBeenStolen || boundingAreas.ContainsKey(world.Player.Control.moonOrbits[i].moon))
                        {
                            count += 1;
                        }
                    }
                }

                // The builder is emptied and refilled each frame so the popup shows the current
                // count, for example "2/3".
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", count, total);

                // Uses >= rather than ==, so overshooting the target in one frame still wins.
                if (count >= total)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_planetstealer2_success"), 8f);
                }
            }

            // Iterates backwards so that RemoveAt does not shift entries that have not been
            // visited yet.
            for (int i = exemptPlanets.Count - 1; i >= 0; i -= 1)
            {
                if (!exemptPlanets[i].isActive)
                {
                    exemptPlanets.RemoveAt(i);
                }
            }

            tempList.Clear();
            foreach (KeyValuePair<Body, BoundingArea> pair in boundingAreas)
            {
                if (!pair.Key.isActive)
                {
                    tempList.Add(pair.Key);
                }
            }
            for (int i = 0; i < tempList.Count; i += 1)
            {
                // The ring is removed from display before its map entry is dropped. Reversing the
                // order would lose the reference needed to remove it.
                boundingAreas[tempList[i]].Remove();
                boundingAreas.Remove(tempList[i]);
            }
        }
        #endregion

        #region Begin, Mission Fail, Reset
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_planetstealer2_msg1_1"), true);
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_planetstealer2_msg1_2"));
            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_planetstealer2_popup"));
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            // The popup starts at "0/3" before any recount.
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);

            // Snapshot of stolen planets already held. Anything captured later is left out, so it
            // can count.
            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i += 1)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    if (p.HasBeenStolen)
                    {
                        exemptPlanets.Add(p);
                    }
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
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_planetstealer2_fail_dead"), 8f);
                    break;
            }
        }
        public override void Reset()
        {
            // popup is null when Reset runs without Begin, or after an earlier Reset.
            if (popup != null)
            {
                popup.BeginFadeOut();
            }
            popup = null;
            // Each ring is removed from display before the map is cleared; clearing alone would
            // leave them drawn.
            foreach (KeyValuePair<Body, BoundingArea> pair in boundingAreas)
            {
                pair.Value.Remove();
            }
            boundingAreas.Clear();
            exemptPlanets.Clear();
            tempList.Clear();
        }
        #endregion

        #region Event Handling
        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (parent == world.Player.Control && moon.bodyType == BodyType.Planet)
            {
                Planet p = moon as Planet;
                // The ContainsKey guard gives one ring per planet. Dictionary.Add would throw on a
                // repeated key if a planet re-entered orbit while still mapped.
                if (p.HasBeenStolen && !boundingAreas.ContainsKey(moon))
                {
                    BoundingArea ba = world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0), 50f);
                    ba.LineWidth = 12f;
                    ba.BetweenLines = 14f;
                    ba.VerticalScale = 0.35f;
                    ba.SecondRingBuffer = 4f;
                    boundingAreas.Add(moon, ba);
                }
            }
        }
        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            // Once an exempt planet leaves orbit it becomes an ordinary stolen planet. Recapturing
            // it then rings it and counts it.
            if (exemptPlanets.Contains(moon))
            {
                exemptPlanets.Remove(moon);
            }
        }
        #endregion
    }
}
