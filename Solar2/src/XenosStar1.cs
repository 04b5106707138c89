/*
 * Runs a three-wave fight. Begin sets the wave counter to -1 and calls AllShipsDead directly, so
 * that call spawns wave 0. Each fleet is spawned with AllShipsDead as its callback, so destroying
 * a wave advances the counter and spawns the next. The call after wave 2 is destroyed reaches the
 * default case and ends the mission with success.
 */
using Power;

using PowerRuntime;

using SpriteSheetRuntime;

using Microsoft.Xna.Framework;

namespace Solar2
{
    public class XenosStar1 : Mission
    {
        /// <summary>
        /// Index of the current wave, advanced at the start of each AllShipsDead call.
        /// </summary>
        private int wave;

        public XenosStar1(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions = null) :
            base(world, "m_xenosStar1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_xenosstar1_message1"), false);

            // Starting at -1 makes the increment in AllShipsDead give 0 for the first wave.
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
                        api.EndMission(false);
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

            // Begin sets the counter to -1 again, so this value is overwritten before the next
            // run.
            wave = 0;
        }

        private void AllShipsDead(int eventID)
        {
            wave++;

            Vector2 spawnPosition;

            // Each wave spawns 500 beyond the screen in a random direction, with 400 passed as the
            // last argument. The first argument grows 4, 6, 8 from wave to wave, together with
            // larger later arguments.
            switch (wave)
            {
                case 0:
                    spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                        Funk.RandAngle(), 500f);
                        api.SpawnXenosFleet(4, AllShipsDead, 0, 0, 8, spawnPosition, 400f);
                    break;
                case 1:
                    spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                        Funk.RandAngle(), 500f);
                        api.SpawnXenosFleet(6, AllShipsDead, 0, 0, 14, spawnPosition, 400f);
                    break;
                case 2:
                    spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(),
                        Funk.RandAngle(), 500f);
                        api.SpawnXenosFleet(8, AllShipsDead, 0, 4, 14, spawnPosition, 400f);
                    break;
                // A fourth call, wave 3, means the third fleet is gone, so the mission succeeds.
                default:
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_xenosstar1_success"), 8f);
                    break;
            }
        }
    }
}
