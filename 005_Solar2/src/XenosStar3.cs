/*
 * Runs a mission of four successive hostile fleet waves, won when the fourth is destroyed. Begin
 * sets wave to -1 and calls AllShipsDead itself, so its increment spawns wave 0. Each fleet is
 * spawned with AllShipsDead as its completion callback, so destroying one wave spawns the next.
 * When the counter reaches 4, the default branch ends the mission in success. Reset clears
 * messages, monitors, mission objects, indicators and the fleet and zeroes the counter.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class XenosStar3 : Mission
    {
        #region Variable Declarations
        /// <summary>
        /// Index of the wave now alive. It is -1 only before the first spawn.
        /// </summary>
        private int wave;
        #endregion

        #region Initialization
        public XenosStar3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosStar3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_xenosstar3_message1"));

            // Must be -1 so that the first increment selects case 0 rather than skipping it.
            wave = -1;
            AllShipsDead(0);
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
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_xenosstar3_fail"), 8f);
                    break;
            }
        }
        public override void Reset()
        {
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            api.ClearXenosFleet();
            wave = 0;
        }
        #endregion

        #region Event Handling
        private void AllShipsDead(int eventID)
        {
            wave += 1;
            // Declared once and shared by every case, since each case only needs it for its own
            // spawn.
            Vector2 position;
            switch (wave)
            {
                case 0:
                    position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(10, AllShipsDead, 10, 10, 10, position, 400f);
                    break;
                case 1:
                    position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(12, AllShipsDead, 18, 10, 10, position, 400f);
                    break;
                case 2:
                    position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(12, AllShipsDead, 22, 12, 12, position, 400f);
                    break;
                // The last wave spawns farther out than the rest, 600 rather than 500 past the
                // camera edge, with a 500 spread argument instead of 400.
                case 3:
                    position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 600f);
                    api.SpawnXenosFleet(10, AllShipsDead, 20, 20, 20, position, 500f);
                    break;
                // Reached when wave becomes 4, after the case 3 fleet is destroyed.
                default:
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_xenosstar3_success"), 8f);
                    break;
            }
        }
        #endregion
    }
}
