using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    /// <summary>
    /// Runs a mission that spawns a Xenos fleet 300 out from the player at a random angle via
    /// BeyondScreen and is won when the fleet's callback AllShipsDead runs. Begin passes a larger
    /// first count and larger following numbers than XenosPlanet1. MissionFail handles abort,
    /// respawn, control change and player destruction. Reset clears messages, monitors, mission
    /// objects, indicators and the fleet.
    /// </summary>
    public class XenosPlanet2 : Mission
    {
        public XenosPlanet2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosPlanet2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_xenosplanet2_message1"), false, null);

            // The spawn point starts from the safe player position and uses the same 300 through
            // BeyondScreen.
            Vector2 enemyPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300);
            api.SpawnXenosFleet(8, AllShipsDead, 3, 3, 3, enemyPosition, 200);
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
                    // Control changes fail the mission only when the new non-null body is not the
                    // required type.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue((int)Chats.System, (int)TimedMessageIDs.MissionFail, Strung.Get("mission_xenosplanet2_fail"), 8,null);
                    break;
            }
        }

        public override void Reset()
        {
            // Clearing the fleet here removes any remaining ships together with the messages and
            // monitors.
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
        }

        void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue((int)Chats.System, 9, Strung.Get("mission_xenosplanet2_success"), 8, null);
        }
    }
}
