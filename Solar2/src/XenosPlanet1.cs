/*
 * A mission to destroy an alien fleet. Begin shows a static message, picks a point just beyond the
 * screen in a random direction, and spawns the fleet there with AllShipsDead as its callback. That
 * callback ends in success. MissionFail ends as failed for abort, manual respawn, destruction, or
 * control of the wrong body type. Reset clears messages, monitors, objects, indicators and the
 * fleet.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class XenosPlanet1 : Mission
    {
        public XenosPlanet1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
            : base(world, "m_xenosPlanet1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
            
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(MQ.Left, MI.Get, Strung.Get("mission_xenosplanet1_message1"), false, null);
            Vector2 _spawnPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 300f);
            // AllShipsDead is the only path to success; the numeric fleet arguments are passed as
            // they stand.
            api.SpawnXenosFleet(6, AllShipsDead, 2, 2, 2, _spawnPosition, 200f);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case MissionFailReason.Abort:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    // Losing all control does not end the mission; only controlling a body of the
                    // wrong type does.
                    if (world.Player.Control != null && !PlayerIsRequiredType()) api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // The second true argument is passed only for destruction, alongside the fail
                    // message.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(MQ.Left, 5, Strung.Get("mission_xenosplanet1_fail"), HUD.MessageTimeTiny, null);
                    break;
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMessages();
            api.ClearAllMonitors();
            api.ClearAllMissionObjects();
            api.ClearAllSimpleIndicators();
            // The fleet is cleared last, after the monitors that watch it.
            api.ClearXenosFleet();
        }

        private void AllShipsDead(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(MQ.Left, 9, Strung.Get("mission_xenosplanet1_success"), HUD.MessageTimeTiny, null);
        }
    }
}
