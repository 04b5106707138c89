/*
 * Runs a mission in which a heavy ship spawns just off screen and must be destroyed. Begin creates
 * and marks the ship and hooks its destruction to MissionSuccessful, MissionFail handles player
 * events, and Reset removes Begin's registrations. The hasDied flag is shared by these methods, so
 * dying mid-attempt does not stop success but does withhold achievement credit.
 */
using Power;
using Microsoft.Xna.Framework;

namespace Solar2
{
    public class AssassinMission2 : Mission
    {
        /// <summary>
        /// Holds the ship from Begin until Reset. The indicator, mission-object list and
        /// destruction monitor all refer to this reference.
        /// </summary>
        private Ship targetShip;
        private bool hasDied;

        public AssassinMission2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : base(world, "m_assassin2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_assassin2_message1"), false);

            // The spawn point is 500 units beyond the screen at a random angle from the camera
            // centre. A 300-unit radius around it is cleared first, a wider area than for the
            // capital.
            Vector2 pos = this.world.Camera.BeyondScreen(this.world.Camera.CameraCenter(), Funk.RandAngle(), 500f);
            world.DespawnAllAroundPoint(pos, 300f);
            targetShip = Solar2.Heavy.NewHeavy(this.world.heavys, pos);
            api.AddSimpleIndicator(targetShip, Color.White, 0.6f);
            api.AddMissionObject(targetShip);

            api.MonitorDestruction(0, MissionSuccessful, targetShip);
            this.hasDied = false;
        }

        public void MissionSuccessful(int eventID)
        {
            // Checks the flag before EndMission runs. Credit needs no death during this attempt
            // and default god mode.
            if (!this.hasDied && api.WasDefaultGodMode())
                this.world.WorldObjectives.MissionCompletedForAchieve(Identifier);

            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_assassin2_success"), 8f);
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
                    // A null Control does not count as a change of body type; only controlling a
                    // body of a type other than the required one ends the mission.
                    if (this.world.Player.Control != null && !this.PlayerIsRequiredType())
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // The mission stays active after a death, so the heavy can still be destroyed
                    // for a plain success without credit.
                    this.hasDied = true;
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_assassin2_dead"), false);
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
