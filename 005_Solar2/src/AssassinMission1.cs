/*
 * Runs a mission in which a capital ship spawns just off screen and must be destroyed. Begin
 * spawns and marks the ship and registers MissionSuccessful as its destruction callback,
 * MissionFail reacts to player events, and Reset undoes what Begin registered. The hasDied flag
 * links these methods: a death during the attempt still allows success, but it blocks achievement
 * credit.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class AssassinMission1 : Mission
    {
        /// <summary>
        /// Set by Begin and nulled by Reset. The same reference goes to the indicator,
        /// mission-object and destruction-monitor calls, so Reset can remove each of them with it.
        /// </summary>
        private Ship targetShip;
        private bool hasDied;

        public AssassinMission1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_assassin1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin1_message1"), false);

            // Puts the target 500 units past the screen edge, in a random direction from the
            // camera centre. Everything within 100 units of that point is despawned before the
            // capital is created there.
            Vector2 pos = this.world.Camera.BeyondScreen(this.world.Camera.CameraCenter(), Funk.RandAngle(), 500f);
            world.DespawnAllAroundPoint(pos, 100f);
            targetShip = Solar2.Capital.NewCapital(this.world.capitals, pos);
            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
            api.AddMissionObject(targetShip);

            api.MonitorDestruction(0, MissionSuccessful, targetShip);
            this.hasDied = false;
        }

        public void MissionSuccessful(int eventID)
        {
            // Achievement credit needs both a death-free attempt and default god mode. The mission
            // itself succeeds either way.
            if(!this.hasDied && api.WasDefaultGodMode())
                this.world.WorldObjectives.MissionCompletedForAchieve(Identifier);

            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_assassin1_success"), 8f);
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
                    // While Control is null the mission keeps running; it ends only once the
                    // player controls a body of another type.
                    if (this.world.Player.Control != null && !this.world.Player.isType(requiredPlayerBodyType))
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Dying does not end the mission. It only records the death, so a later kill
                    // still succeeds but earns no achievement credit.
                    this.hasDied = true;
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 5, Strung.Get("mission_assassin1_dead"), false);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.RemoveMissionObject(targetShip);
            api.RemoveSimpleIndicator(targetShip);
            targetShip = null;
            this.hasDied = false;
        }
    }
}
