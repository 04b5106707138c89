/*
 * Runs a mission that spawns a Xenos fleet beside the player with BeyondScreen 300 at a random
 * angle and is won through the AllShipsDead callback. Begin sends 10 as the first count, with 4, 3
 * and 4 after the callback. MissionFail ends the mission on abort, manual respawn, loss of the
 * player's body, or control of a body of the wrong type. Reset clears messages, monitors, mission
 * objects, indicators and the fleet.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class XenosPlanet3 : Mission
    {
        public XenosPlanet3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosPlanet3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_xenosplanet3_message1"), false, null);

            // A random angle from the safe player position, with 300 through BeyondScreen, sets
            // where the fleet appears.
            Vector2 enemyPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);
            api.SpawnXenosFleet(10, AllShipsDead, 4, 3, 4, enemyPosition, 200);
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
                    // A null control is ignored, so only a non-null body of the wrong type ends
                    // the mission.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue((int)Chats.System, 7, Strung.Get("mission_xenosplanet3_fail"), 8,null);
                    break;
            }
        }

        public override void Reset()
        {
            // Messages are cleared along with the fleet, monitors, mission objects and indicators.
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue((int)Chats.System, 1, Strung.Get("mission_xenosplanet3_success"), 8, null);
        }
    }
}
