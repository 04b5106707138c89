/*
 * Runs a mission that is won once none of the planets orbiting a new star has moons of its own. It
 * is lost if the player touches a planet, a planet is destroyed or leaves orbit, or the star is
 * destroyed. Begin builds a fixed-mass star with eight planets and registers those monitors.
 * Update tests the moon condition every frame. Reset clears everything Begin registered, including
 * the ship-ignore setting.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class Pruning1 : Mission
    {
        Body body;

        public Pruning1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_pruning1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                // Only Planet orbiters are tested, and a star with no orbiters counts as success
                // at once. The loop does not stop early, but one planet with moons is enough to
                // block success.
                bool success = true;
                for (int i = 0; i < body.moonOrbits.Count; i++)
                {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        Planet moon = body.moonOrbits[i].moon as Planet;
                        if (moon.moonOrbits.Count != 0)
                        {
                            // moon has moons, fail
                            success = false;
                        }
                    }
                }
                if (success)
                {
                    api.EndMission(true);
                    api.AddTimedMessageToQueue((int)Chats.System, 8, Strung.Get("mission_pruning1_success"), 8, null);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue((int)Chats.System, 1, Strung.Get("mission_pruning1_message1"), true, null);
            api.AddStaticMessageToQueue((int)Chats.System, 3, Strung.Get("mission_pruning1_message2"), false, null);

            Vector2 starPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(starPosition, 3000);
            api.AddQuarantine(QuarantineType.Nothing, starPosition, 3000);

            // The star's mass is fixed at 2800 rather than drawn at random.
            body = Star.NewStar(world.stars, starPosition, 2800);

            // Orbits are laid out from 40 beyond the star's radius, and each createCustomPlanet
            // call advances previousRadius.
            float previousRadius = body.radius + 40;

            for (int i = 0; i < 8; i++)
            {
                // Even i gives type 1 and odd i gives 0. i 6 and 7 get 2, so the sequence is
                // 1,0,1,0,1,0,2,2.
                int type = i % 2 != 0 ? 0 : 1;
                if (i > 5)
                {
                    type = 2;
                }
                Planet planet = world.God.Create.createCustomPlanet(body, ref previousRadius, Create.RandSmallPlanetMass,
                    Create.EvolvingLife, type);

                // createCustomPlanet can return null. Such a slot gets no orbit changes or
                // monitors.
                if (planet != null)
                {
                    // Planets 5 to 7 get fixed starting angles and perpendicular speeds: π with 1,
                    // −π/4 with −1, and 0 with 1.
                    switch (i)
                    {
                        case 5:
                            planet.ownOrbit.CurrentAngle = MathHelper.Pi;
                            planet.ownOrbit.PerpSpeed = 1;
                            break;
                        case 6:
                            planet.ownOrbit.CurrentAngle = -MathHelper.PiOver4;
                            planet.ownOrbit.PerpSpeed = -1;
                            break;
                        case 7:
                            planet.ownOrbit.CurrentAngle = 0;
                            planet.ownOrbit.PerpSpeed = 1;
                            break;
                    }
                    // The collision monitor is tied to the body the player controls at this
                    // moment. Touching, destroying or dislodging a planet all end in the same
                    // failure message.
                    api.MonitorCollision(0, SomethingCollided, world.Player.Control, planet);
                    api.MonitorDestruction(0, SomethingDestroyed, planet);
                    api.MonitorNotInOrbit(0, SomethingDestroyed, body, planet);
                }
            }

            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.6f);
            
            api.MonitorDestruction(0, StarDestroyed, body);
            // Undone by ClearPlayerShipsIgnore in Reset.
            api.SetPlayerShipsIgnoreSystem(body);
        }

        void SomethingCollided(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue((int)Chats.System, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8, null);
        }
        void SomethingDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue((int)Chats.System, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8, null);
        }
        void StarDestroyed(int eventID)
        {
            api.EndMission(false);
            api.AddTimedMessageToQueue((int)Chats.System, 0, Strung.Get("mission_pruning1_fail_destroyed"), 8, null);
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
                    api.AddTimedMessageToQueue((int)Chats.System, (int)TimedMessageIDs.MissionFail, Strung.Get("mission_pruning1_fail"), 8, null);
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
            api.ClearPlayerShipsIgnore();
        }
    }
}
