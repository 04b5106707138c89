/*
 * Wave-defense mission: Begin queues the intro message and spawns the first Xenos fleet.
 * AllShipsDead is passed to each spawn as the callback, so clearing a fleet advances wave and
 * spawns the next one. After three fleets (waves 0 to 2) the next call ends the mission as a
 * success. MissionFail ends it on abort, on manual respawn, on a switch to the wrong body type, or
 * when the player is destroyed.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class XenosStar2 : Mission
    {
        private int wave = 0;

        public XenosStar2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_xenosStar2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_xenosstar2_message1"));
            // Set to -1 because AllShipsDead increments before it chooses, so this first call
            // spawns wave 0.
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
                    // A control change fails the mission only if the player now controls something
                    // of a type the mission does not allow.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Destruction passes a second argument to EndMission and queues the failure
                    // text.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_xenosstar2_fail"), 8);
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

        /// <summary>
        /// eventID is not read, and each call advances exactly one wave. The spawn point comes from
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
                    api.SpawnXenosFleet(6, AllShipsDead, 12, 8, 0, spawnPos, 400);
                    break;
                case 1:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 500);
                    api.SpawnXenosFleet(6, AllShipsDead, 6, 14, 8, spawnPos, 400);
                    break;
                case 2:
                    spawnPos = world.Camera.BeyondScreen(playerPos, Funk.RandAngle(), 500);
                    api.SpawnXenosFleet(8, AllShipsDead, 0, 20, 0, spawnPos, 400);
                    break;
                // Reached on the fourth call, after the three fleets are gone.
                default:
                    api.EndMission(true);
                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_xenosstar2_success"), 8);
                    break;
            }
        }
    }
}
