/*
 * Wave-defense mission: Begin queues the intro message and spawns the first Xenos fleet.
 * AllShipsDead, given to each spawn as its callback, advances wave and spawns the next fleet, four
 * in all (waves 0 to 3). The last wave uses 600 instead of 500 for BeyondScreen and 500 instead of
 * 400 as the final spawn argument, and the call after it ends the mission as a success.
 * MissionFail ends the mission on abort, on manual respawn, on a change to a disallowed body type,
 * or when the player is destroyed.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class XenosStar3 : Mission
    {
        private int wave = 0;

        public XenosStar3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_xenosStar3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 7, Strung.Get("mission_xenosstar3_message1"));
            // Set to -1 because AllShipsDead increments first, so this call spawns wave 0.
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
                    // Fails only when the player now controls something of a type the mission does
                    // not allow.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Destruction passes a second argument to EndMission and queues the failure
                    // text.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_xenosstar3_fail"), 8);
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
            
            // Begin sets wave to -1 again before spawning, so this value does not affect the next
            // run.
            wave = 0;
        }

        /// <summary>
        /// eventID is not read, and each call moves one wave forward. The spawn point comes from
        /// world.Camera.BeyondScreen around the player's position, at a random angle.
        /// </summary>
        private void AllShipsDead(int eventID)
        {
            wave++;
            Vector2 playerPos = api.SafePlayerPosition();
            Vector2 spawnPos;

            switch (wave)
            {
                case 0:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 500);
                    api.SpawnXenosFleet(10, AllShipsDead, 10, 10, 10, spawnPos, 400);
                    break;
                case 1:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 500);
                    api.SpawnXenosFleet(12, AllShipsDead, 18, 10, 10, spawnPos, 400);
                    break;
                case 2:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 500);
                    api.SpawnXenosFleet(12, AllShipsDead, 22, 12, 12, spawnPos, 400);
                    break;
                case 3:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 600);
                    api.SpawnXenosFleet(10, AllShipsDead, 20, 20, 20, spawnPos, 500);
                    break;
                // Reached on the fifth call, after all four fleets are cleared.
                default:
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_xenosstar3_success"), 8);
                    break;
            }
        }
    }
}
