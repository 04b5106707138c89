/*
 * Runs a mission that is won once no planet orbiting a new star has a mass of 80 or more. It is
 * lost if the star or any of its five planets is destroyed, or a planet leaves orbit. Begin
 * creates the system and routes all those monitors to AnythingDestroyed. Update tests the mass
 * condition every frame. Reset clears what Begin registered.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class Pruning2 : Mission
    {
        Body body;

        public Pruning2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_pruning2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                // A planet of exactly 80 still blocks success. Only Planet orbiters are tested,
                // and an empty orbit list counts as success.
                bool success = true;
                for (int i = 0; i < body.moonOrbits.Count; i++)
                {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        Planet moon = body.moonOrbits[i].moon as Planet;
                        if (moon.mass >= 80)
                        {
                            // moon is large, fail
                            success = false;
                        }
                    }
                }
                if (success)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue((int)Chats.System, 8, Strung.Get("mission_pruning2_success"), 8, null);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue((int)Chats.System, 3, Strung.Get("mission_pruning2_message1"), true, null);
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_pruning2_message2"), false, null);

            Vector2 starPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(starPosition, 3000);
            api.AddQuarantine(QuarantineType.Nothing, starPosition, 3000);

            body = Star.NewStar(world.stars, starPosition, Create.RandLargeStarMass());

            // Planet orbits start 40 beyond the star's radius and move outward with each ref call.
            float previousRadius = body.radius + 40;

            for (int i = 0; i < 5; i++)
            {
                // CustomMassValue must be set before each call that passes Create.CustomMass.
                // Planets 0 and 3 get 70 and the other three 85, so three planets start above the
                // limit that Update checks.
                Create.CustomMassValue = i == 0 || i == 3 ? 70 : 85;
                Planet planet = world.God.Create.createCustomPlanet(body, ref previousRadius, Create.CustomMass, 
                    Create.EmptyLife, 0);

                // Every planet, like the star, has a destruction monitor, and leaving orbit goes
                // to the same failure. Unlike the star's monitors, each planet is also registered
                // as a mission object.
                api.MonitorDestruction(0, AnythingDestroyed, planet);
                api.MonitorNotInOrbit(0, AnythingDestroyed, body, planet);
                api.AddMissionObject(planet);
            }

            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.7f);

            api.MonitorDestruction(0, AnythingDestroyed, body);
        }

        void AnythingDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue((int)Chats.System, 0, Strung.Get("mission_pruning2_fail2"), 8, null);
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
                    api.AddTimedMessageToQueue((int)Chats.System, 5, Strung.Get("mission_pruning2_fail"), 8, null);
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
        }
    }
}
