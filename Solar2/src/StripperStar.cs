/*
 * Runs a feed-the-black-hole mission. Begin places a heavy black hole far away and tags every
 * planet orbiting the player's body. OrbitInitiatedEvent tags planets that join that orbit later.
 * Each tagged planet the mission's black hole swallows counts once toward 6, shown in the popup,
 * and the sixth succeeds. The black hole's destruction fails the mission, as does the black hole
 * swallowing the player's own body when that body is a planet.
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
    public class StripperStar : Mission
    {
        /// <summary>
        /// Number of tagged planets the black hole must absorb.
        /// </summary>
        private const int total = 6;

        private RightPopup popup;

        private Body body;

        /// <summary>
        /// Counted only in BlackHoleSucked; reset to 0 by Reset.
        /// </summary>
        private int absorbCount;

        /// <summary>
        /// Planets stay tagged after leaving the player's orbit, so one flung at the black hole
        /// still counts; an entry is removed only when that planet is absorbed.
        /// </summary>
        private List<Body> taggedPlanets;

        public StripperStar(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions) :
            base(world, "m_stripperStar", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            popup = null;

            body = null;

            taggedPlanets = new List<Body>(20);
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4,
                Strung.Get("mission_stripperstar_message1"), false);
            Vector2 spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                Funk.RandAngle(), 5000f);

            // The black hole is placed 5000 beyond the screen edge with mass 100000, and its
            // distance indicator uses the same 5000.
            body = BlackHole.NewBlackHole(world.blackHoles, spawnPosition, 100000f);
            api.AddMissionObject(body);
            api.AddSimpleDistanceIndicator(body, Color.White, 0.7f, 5000f);

            api.MonitorDestruction(0, BlackHoleDown, body);

            for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
            {
                if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet)
                {
                    Planet p = world.Player.Control.moonOrbits[i].moon as Planet;
                    taggedPlanets.Add(p);
                }
            }

            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("mission_stripperstar_popup"),
                null);

            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", 0, total);
        }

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
                        api.EndMission(false);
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
                popup.BeginFadeOut();
            popup = null;
            absorbCount = 0;
        }

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            if (world.Player.isControl(parent) && moon.bodyType == BodyType.Planet &&
                !taggedPlanets.Contains(moon))
            {
                taggedPlanets.Add(moon);
            }
        }

        public override void BlackHoleSucked(BlackHole blackHole, GameObject sucked)
        {
            // Removing the planet from the list means it can count only once. For example, after
            // five absorptions the next tagged planet shows 6/6 and ends the mission with success.
            if (blackHole == body && sucked.objectType == ObjectType.Body && (sucked as Body).bodyType == BodyType.Planet &&
                taggedPlanets.Contains(sucked as Body))
            {
                taggedPlanets.Remove(sucked as Body);
                absorbCount++;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}/{1}", absorbCount, total);

                if (absorbCount >= total)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_stripperstar_success"), 8f);
                }
            }
            else if (blackHole == body && sucked.objectType == ObjectType.Body && (sucked as Body).bodyType == BodyType.Planet &&
                sucked == world.Player.Control as Body)
            {
                api.EndMission(false, true);
                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_stripperstar_fail_suck"), 8f);
            }
        }
    }
}
