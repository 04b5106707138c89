/*
 * Runs a mission of three successive hostile fleet waves, won once the third wave is destroyed.
 * Begin sets wave to -1 and calls AllShipsDead directly, so its increment spawns wave 0. Each
 * fleet is spawned with AllShipsDead as its completion callback, which chains the next wave. When
 * the counter reaches 3, the default branch ends the mission successfully. Reset clears messages,
 * monitors, objects, indicators and the fleet and zeroes the counter.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class XenosStar1 : Mission
    {
        #region Variable Declarations
        /// <summary>
        /// Index of the wave now alive. It is -1 only for the instant before the first spawn in
        /// Begin.
        /// </summary>
        private int wave;
        #endregion

        #region Initialization
        public XenosStar1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_xenosStar1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }
        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_xenosstar1_message1"));

            // Must be -1 so that the increment in AllShipsDead lands on case 0. Starting at 0
            // would skip the first wave.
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
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_xenosstar1_fail"), 8f);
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
            // Each wave is spawned 500 units past the camera edge in a random direction from the
            // player, with a 400 spread argument.
            switch (wave)
            {
                case 0:
	                Vector2 position1 = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(4, AllShipsDead, 0, 0, 8, position1, 400f);
                    break;
                case 1:
	                Vector2 position2 = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(6, AllShipsDead, 0, 0, 14, position2, 400f);
                    break;
                case 2:
	                Vector2 position3 = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 500f);
                    api.SpawnXenosFleet(8, AllShipsDead, 0, 4, 14, position3, 400f);
                    break;
                // Reached when wave becomes 3, after the fleet of case 2 has been destroyed.
                default:
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_xenosstar1_success"), 8f);
                    break;
            }
        }
        #endregion
    }
}
