/*
 * Runs a mission that spawns a Xenos fleet near the player and is won when SpawnXenosFleet calls
 * back AllShipsDead. Begin places the fleet with BeyondScreen 300 out at a random angle.
 * MissionFail ends the mission on abort, manual respawn, player destruction, or a switch to a body
 * of the wrong type. Reset clears messages, monitors, mission objects, indicators and the fleet.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class XenosPlanet1 : Mission
    {
        public XenosPlanet1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosPlanet1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_xenosplanet1_message1"), false, null);

            // Only 300 is passed to BeyondScreen, so the fleet spawns close by.
            Vector2 enemyPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);
            api.SpawnXenosFleet(6, AllShipsDead, 2, 2, 2, enemyPosition, 200);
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
                    // A null control is ignored, so only taking over a body of the wrong type
                    // fails the mission.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue((int)Chats.System, (int)TimedMessageIDs.MissionFail, Strung.Get("mission_xenosplanet1_fail"), 8,null);
                    break;
            }
        }

        public override void Reset()
        {
            // Reset also clears messages, so the opening message from Begin does not outlast the
            // mission.
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue((int)Chats.System, 9, Strung.Get("mission_xenosplanet1_success"), 8, null);
        }
    }
}
