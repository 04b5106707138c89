/*
 * Builds a star with three monitored planets near the player. The mission succeeds either when all
 * three planets are destroyed or when the player leaves before destroying any. Begin links each
 * planet's destruction event ID to its index in planets. PlanetDestroyed uses that index to null
 * the slot and check whether any planet remains. Update only watches for the leave-early case,
 * while MissionFail and Reset handle failure and teardown.
 */
using System.Collections.Generic;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Solar2
{
    public class DuelPlanet2 : Mission
    {
        Body body;
        /// <summary>
        /// Becomes true on the first planet loss and stays true until Reset. It turns off the
        /// leave-early success in Update and stops the first-loss message from repeating.
        /// </summary>
        bool wasPlanetDestroyed;
        /// <summary>
        /// Holds the three planets in creation order. Destroyed planets become null instead of
        /// being removed, so indices keep matching event IDs.
        /// </summary>
        List<Body> planets = new List<Body>(7);

        public DuelPlanet2(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelPlanet2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            // Success with the save message needs three things: no planet destroyed yet, the star
            // still active, and the star failing the OnScreen test with 5500f.
            if (!wasPlanetDestroyed && body.isActive && !world.Camera.OnScreen(body.position, 5500f))
            {
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, "mission_duelplanet2_save".Get(), 8f);
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, "mission_duelplanet2_message1".Get());
            Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000f);
            world.DespawnAllAroundPoint(position, 2000f);
            api.AddQuarantine(QuarantineType.Nothing, position, 2000f);

            float orbitBaseSpeed;
            // orbitBaseSpeed comes out of the star creation and is passed by ref to each planet,
            // so createCustomPlanet can change it between the three planets.
            body = world.God.Create.createCustomStar(position, 1, Create.RandLargeStarMass, out orbitBaseSpeed);
            for (int i = 0; i < 3; i++)
            {
                Body planet = world.God.Create.createCustomPlanet(body, ref orbitBaseSpeed, Create.RandLargePlanetMass,
                    Create.MediumLife, world.random.Next(0, 2));
                planets.Add(planet);
                // Event ID i is this planet's index in planets, which PlanetDestroyed relies on to
                // find the slot to clear.
                api.MonitorDestruction(i, PlanetDestroyed, planet);
                api.AddSimpleIndicator(planet, Color.White);
                api.AddMissionObject(planet);
            }
            world.God.Create.createRandomStarShields(body);
            api.AddMissionObject(body);
        }

        void PlanetDestroyed(int eventID)
        {
            if (!wasPlanetDestroyed)
            {
                api.ClearAllMessages();
                api.AddTimedMessageToQueue(0, 2, "mission_duelplanet2_msgdestroy".Get(), 8f);
            }

            // The cue plays from the destroyed planet's emitter, so it must run before that slot
            // is nulled on the next line.
            world.AudioXACT.PlayBasicCue("mission_kittyplanetdestroyed", planets[eventID].emitter, world.Camera);
            planets[eventID] = null;
            wasPlanetDestroyed = true;
            // Victory needs every slot to be null. For example, after planets 0 and 2 die the list
            // is [null, p1, null]: the loop finds p1 and victory stays false, and the third loss
            // empties the list.
            bool victory = true;
            for (int i = 0; i < planets.Count; i++)
            {
				if (planets[i] != null)
				{
					victory = false;
					break;
				}
            }
            if (victory)
            {
                // The objective is only tried when the default god mode was in use.
                if (api.WasDefaultGodMode())
                {
                    world.WorldObjectives.TryTripObjective("o_kitties");
                }
                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 2, "mission_duelplanet2_success".Get(), 16f);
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
                    api.AddTimedMessageToQueue(0, 4, "mission_duelplanet2_fail".Get(), 8f);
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
            wasPlanetDestroyed = false;
            // Begin appends to this list, so without clearing it, stale entries would sit at
            // indices 0 to 2 and break the mapping from event ID to index.
            planets.Clear();
        }
    }
}
