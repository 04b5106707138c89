/*
 * Runs a mission in which the player must destroy a capital ship spawned just off-screen. Begin
 * spawns and marks the target and registers MissionSuccessful as its destruction callback.
 * MissionFail ends the mission or lets it continue depending on the reason, and Reset removes the
 * monitors and markers. hasDied is shared between MissionFail and MissionSuccessful, so a player
 * death before the kill withholds achievement credit.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class AssassinMission1 : Mission
    {
        Ship targetShip = null;

        bool hasDied = false;

        public AssassinMission1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null)
            : base(world, "m_assassin1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin1_message1"), false, null);

            // Picks a point 500 beyond the screen edge from the camera centre, in a random
            // direction, so the target appears out of view.
            Vector2 pos = world.Camera.BeyondScreen(world.Camera.CameraCenter(), Funk.RandAngle(), 500);
            // Clears everything within 100 of the spawn point before the capital is placed there.
            world.DespawnAllAroundPoint(pos, 100);
            targetShip = Capital.NewCapital(world.capitals, pos);
            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
            api.AddMissionObject(targetShip);
            api.MonitorDestruction(0, MissionSuccessful, targetShip);

            hasDied = false;
        }

        public void MissionSuccessful(int eventID)
        {
            // Achievement credit needs both conditions: the player was never destroyed during this
            // run, and WasDefaultGodMode holds.
            if (!hasDied && api.WasDefaultGodMode()) world.WorldObjectives.MissionCompletedForAchieve(Identifier);
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_assassin1_success"), 8, null);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                case (MissionFailReason.Abort):
                case (MissionFailReason.ManualRespawn):
                    api.EndMission(false);
                    break;

                case (MissionFailReason.PlayerControlChange):
                    // A control change ends the mission only when the player controls something
                    // whose type differs from the required type; a null Control is ignored.
                    if (world.Player.Control != null && !world.Player.isType(requiredPlayerBodyType))
                        api.EndMission(false);
                    break;

                // Death does not end the mission; it only sets hasDied, which later blocks the
                // achievement.
                case (MissionFailReason.PlayerDestroyed):
                    hasDied = true;
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 5, Strung.Get("mission_assassin1_dead"), false, null);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.RemoveMissionObject(targetShip);
            api.RemoveSimpleIndicator(targetShip);
            targetShip = null;
            hasDied = false;
        }
    }
}
