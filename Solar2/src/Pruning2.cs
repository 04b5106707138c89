/*
 * Runs a mission in which the player must cut every planet of a new star system below 80 mass
 * without destroying any body or knocking a planet out of orbit. Begin clears and quarantines a
 * 3000-unit area off-screen and builds a random large star with five lifeless planets. Update
 * succeeds once every planet orbiting the star is under 80 mass. Any destruction of a tracked
 * body, or a planet leaving orbit, fails through AnythingDestroyed.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2 {
    public class Pruning2 : Mission {
        public Pruning2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_pruning2", requiredPlayerBodyType, missionIndicator, requiredMissions) {}

        public override void Update(float elapsed) {
            if (body != null) {
                bool flag = true;
                for (int i = 0; i < body.moonOrbits.Count; i++) {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet) {
                        Planet planet = body.moonOrbits[i].moon as Planet;
                        // Planets are made at 70 or 85, so only the two 85-mass planets need
                        // trimming. For example, reducing both to 79 would end the mission as a
                        // success.
                        if (planet.mass >= 80f) {
                            flag = false;
                        }
                    }
                }
                if (flag) {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_pruning2_success"), 8f, (MissionAPI.MessageEvent)null);
                }
            }
        }

        public override void Begin() {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 3, Strung.Get("mission_pruning2_message1"), true, (MissionAPI.MessageEvent)null);
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_pruning2_message2"), false, null);
            Vector2 vector = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(vector, 3000);
            api.AddQuarantine(QuarantineType.Nothing, vector, 3000);
            body = Star.NewStar(world.stars, vector, Create.RandLargeStarMass());
            float distance = body.radius + 40f;
            for (int i = 0; i < 5; i++) {
                // CustomMassValue is set before each call because Create.CustomMass reads it. For
                // i = 0 to 4 the masses are 70, 85, 70, 70, 85.
                Create.CustomMassValue = ((i != 0 && i != 3 && i != 2) ? 85 : 70);
                // distance is passed by ref and grows with each planet, so each orbit is wider
                // than the last.
                Planet planet = world.God.Create.createCustomPlanet(body, ref distance, Create.CustomMass, Create.EmptyLife, 0);
                api.MonitorDestruction(0, new MissionAPI.MonitorEvent(AnythingDestroyed), planet);
                api.MonitorNotInOrbit(0, new MissionAPI.MonitorEvent(AnythingDestroyed), body, planet);
                api.AddMissionObject(planet);
            }
            api.AddMissionObject(body);
            api.AddSimpleIndicator((GameObject)body, Color.White, 0.7f);
            api.MonitorDestruction(0, new MissionAPI.MonitorEvent(AnythingDestroyed), body);
        }

        private void AnythingDestroyed(int eventID) {
            api.EndMission(false);
            api.AddTimedMessageToQueue(0, 0, Strung.Get("mission_pruning2_fail2"), 8f, (MissionAPI.MessageEvent)null);
        }

        public override void MissionFail(MissionFailReason reason) {
            switch (reason) {
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    // Only controlling a body of the wrong type fails the mission; losing control
                    // entirely does not.
                    if (world.Player.Control != null && !PlayerIsRequiredType()) {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_pruning2_fail"), 8f, (MissionAPI.MessageEvent)null);
                    break;
            }
        }

        public override void Reset() {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
        }

        private Body body = null;
    }
}
