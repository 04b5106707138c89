/*
 * Runs a mission in which the player must strip every moon from the planets of a freshly built
 * star system without hitting or losing any of them. Begin clears a 3000-unit area 4000 units
 * beyond the screen, quarantines it and builds a star with up to eight evolving-life planets. It
 * also registers monitors that fail the mission on collision, destruction or a planet leaving
 * orbit. Update polls the star each frame and succeeds once no planet orbiting it has any moons.
 * Reset clears everything Begin registered and nulls the star, which stops the polling.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class Pruning1 : Mission {
        public Pruning1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null) : base(world, "m_pruning1", requiredPlayerBodyType, missionIndicator, requiredMissions) {}

        public override void Update(float elapsed) {
            // body is null before Begin and after Reset, so the check only runs while the mission
            // is set up.
            if (body != null) {
                bool flag = true;
                for (int i = 0; i < body.moonOrbits.Count; i++) {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet) {
                        Planet planet = body.moonOrbits[i].moon as Planet;
                        // A single planet that still has a moon keeps the mission going.
                        // Non-planet moons of the star are ignored.
                        if (planet.moonOrbits.Count != 0) {
                            flag = false;
                        }
                    }
                }
                if (flag) {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_pruning1_success"), 8f, (MissionAPI.MessageEvent)null);
                }
            }
        }

        public override void Begin() {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 1, Strung.Get("mission_pruning1_message1"), true, (MissionAPI.MessageEvent)null);
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_pruning1_message2"), false, null);
            Vector2 vector = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(vector, 3000);
            api.AddQuarantine(QuarantineType.Nothing, vector, 3000);
            body = Star.NewStar(world.stars, vector, 2800);
            float num = body.radius + 40f;
            for (int i = 0; i < 8; i++) {
                int evolutionPase;
                // The evolution phases for i = 0 to 7 come out as 1,0,1,0,1,0,2,2. Even indices
                // get 1 and odd ones 0, and indices 6 and 7 are overridden to 2.
                if (i % 2 != 0) evolutionPase = 0; else evolutionPase = 1;
                if (i > 5) evolutionPase = 2;
                // createCustomPlanet takes num by ref and moves it outward, so each planet gets a
                // larger orbit than the last.
                Planet planet = world.God.Create.createCustomPlanet(body, ref num, Create.RandSmallPlanetMass, Create.EvolvingLife, evolutionPase);
                // A planet that fails to be created is skipped, and no monitors are registered for
                // it.
                if (planet == null) continue;
                switch (i) {
                    case 5:
                        planet.ownOrbit.CurrentAngle = MathHelper.Pi;
                        planet.ownOrbit.PerpSpeed = 1f;
                        break;
                    case 6:
                        planet.ownOrbit.CurrentAngle = -MathHelper.PiOver4;
                        planet.ownOrbit.PerpSpeed = -1f;
                        break;
                    case 7:
                        planet.ownOrbit.CurrentAngle = 0f;
                        planet.ownOrbit.PerpSpeed = 1f;
                        break;
                }
                // Touching any of these planets with the player's body fails the mission, and so
                // does a planet being destroyed or leaving the star's orbit.
                api.MonitorCollision(0, new MissionAPI.MonitorEvent(SomethingCollided), world.Player.Control, planet);
                api.MonitorDestruction(0, new MissionAPI.MonitorEvent(SomethingDestroyed), planet);
                api.MonitorNotInOrbit(0, new MissionAPI.MonitorEvent(SomethingDestroyed), body, planet);
            }
            api.AddMissionObject(body);
            api.AddSimpleIndicator((GameObject)body, Color.White, 0.6f);
            api.MonitorDestruction(0, new MissionAPI.MonitorEvent(StarDestroyed), body);
            api.SetPlayerShipsIgnoreSystem(body);
        }

        private void SomethingCollided(int eventID) {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8f, (MissionAPI.MessageEvent)null);
        }

        private void SomethingDestroyed(int eventID) {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8f, (MissionAPI.MessageEvent)null);
        }

        private void StarDestroyed(int eventID) {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8f, (MissionAPI.MessageEvent)null);
        }

        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    // Losing control entirely does not fail the mission; only controlling a body
                    // of the wrong type does.
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_pruning1_fail"), 8f, (MissionAPI.MessageEvent)null);
                    break;
            }
        }

        /// <summary>
        /// This undoes everything Begin registered, including the player-ships ignore set on the
        /// star.
        /// </summary>
        public override void Reset() {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            api.ClearPlayerShipsIgnore();
        }

        private Body body = null;
    }
}
