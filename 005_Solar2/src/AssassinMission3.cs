/*
 * Runs a mission in which a striker spawns just off screen and must be destroyed. Begin spawns it
 * and registers ShipDestroyed to fire on its destruction, MissionFail ends or annotates the
 * attempt on player events, and Reset clears the monitors, marker and mission object. hasDied
 * carries a death from MissionFail to ShipDestroyed so that success after dying earns no
 * achievement.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class AssassinMission3 : Mission
    {
        /// <summary>
        /// Assigned in Begin and cleared in Reset. The same reference is given to every api call
        /// that tracks the striker, so Reset can detach it.
        /// </summary>
        private Ship targetShip;
        private bool hasDied;

        public AssassinMission3(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_assassin3", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_assassin3_message1"), false);

            // Places the striker 500 units off screen in a random direction from the camera
            // centre, after first despawning whatever lies within 300 units of that point.
            Vector2 pos = this.world.Camera.BeyondScreen(this.world.Camera.CameraCenter(), Funk.RandAngle(), 500f);
            world.DespawnAllAroundPoint(pos, 300f);
            targetShip = Solar2.Striker.NewStriker(this.world.strikers, pos);
            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
            api.AddMissionObject(targetShip);

            api.MonitorDestruction(0, ShipDestroyed, targetShip);
            hasDied = false;
        }

        public void ShipDestroyed(int eventID)
        {
            // Both conditions are needed for achievement credit: no death this attempt and default
            // god mode. EndMission(true) follows regardless.
            if (!this.hasDied && api.WasDefaultGodMode())
                this.world.WorldObjectives.MissionCompletedForAchieve(Identifier);

            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_assassin3_success"), 8f);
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
                    // No body under control leaves the mission running; it fails only when a body
                    // of another type is controlled.
                    if (this.world.Player.Control != null && !this.PlayerIsRequiredType())
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Recording the death instead of ending the mission lets the player still
                    // finish it, only without credit.
                    this.hasDied = true;
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin3_dead"), false);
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
