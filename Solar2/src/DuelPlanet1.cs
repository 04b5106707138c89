/*
 * Runs a mission that spawns one rival planet beyond the screen. The mission succeeds when that
 * planet is destroyed and fails when the player gets far away from it after having seen it. Begin
 * clears and quarantines the spawn area, builds and strengthens the planet, and registers it for
 * an indicator and destruction monitoring. EnemyDefeated is the destruction callback. Update
 * watches the camera each frame, MissionFail maps failure reasons to EndMission calls, and Reset
 * clears every registration and both fields so Begin can run again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class DuelPlanet1 : Mission
    {
        /// <summary>
        /// The rival planet created in Begin. It is null before that and after Reset, which is why
        /// Update checks it before reading it.
        /// </summary>
        Body body = null;

        /// <summary>
        /// Latches to true the first time the planet comes into view. Until then the far-away
        /// failure check in Update is skipped, so a planet spawned off screen cannot fail the
        /// mission before the player has seen it.
        /// </summary>
        bool wasOnScreen = false;

        public DuelPlanet1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions = null) :
            base(world, "m_duelPlanet1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {

        }

        public override void Update(float elapsed)
        {
            // Once the planet is inactive every check stops, so after its destruction only
            // EnemyDefeated decides the outcome.
            if (body != null && body.isActive)
            {
                if (wasOnScreen == false)
                {
                    if (world.Camera.OnScreen(body.position, 200))
                    {
                        wasOnScreen = true;
                    }
                }
                else
                {
                    // This check passes 2000 to OnScreen, ten times the 200 used for sighting, so
                    // the player has to get much farther away than the moment of first sighting
                    // before the mission fails.
                    if (world.Camera.OnScreen(body.position, 2000) == false)
                    {
                        api.EndMission(false);

                        api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelplanet1_run"), 8, null);
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_duelplanet1_message1"), false, null);

            // The spawn point lies 3500 beyond the screen from the player's safe position in a
            // direction from Funk.RandAngle. The despawn and quarantine radii are both 2500, so
            // the emptied area is the same one the quarantine keeps empty.
            Vector2 dest = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500);
            world.DespawnAllAroundPoint(dest, 2500);
            api.AddQuarantine(QuarantineType.Nothing, dest, 2500);
            body = Planet.NewPlanet(world.planets, dest, 160);
            Planet planet = body as Planet;
            // The life, xp, ship and shield setup runs only when NewPlanet produced a mass above
            // 80; lighter planets keep what NewPlanet gave them.
            if (planet.mass > 80)
            {
                // Create.TempLifeValues is a shared static value that is filled here in steps and
                // then handed by ref to SetLife.
                Create.MaxedLife(ref Create.TempLifeValues);
                Create.TempLifeValues.xp = UpgradeStat.ExperienceToLevelInRelative(GameStats.Life_XPLevels, 2);
                Create.TempLifeValues.strikers = 3;
                Create.TempLifeValues.capitals = 1;
                Create.TempLifeValues.heavys = 1;	
                planet.life.SetLife(ref Create.TempLifeValues);
                planet.life.asteroidAttackCooldown = float.MaxValue;
                // Shield grows with the life level: a level of 2 gives 2 * 15 + 20 = 50, which is
                // set as both current and maximum shield.
                float shieldToSet = (planet.life.xp.Level * 15.0f) + 20.0f;
                planet.shield.SetShield(shieldToSet);
                planet.shield.SetMaxShield(shieldToSet);
            }
            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.6f);
            // The event ID 0 is handed back to EnemyDefeated, which ignores it.
            api.MonitorDestruction(0, EnemyDefeated, body);
        }

        private void EnemyDefeated(int eventID)
        {
            api.EndMission(true);

            api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet1_success"), 16, null);
        }

        public override void MissionFail(MissionFailReason reason)
        {
            // Abort and ManualRespawn always fail. A control change fails only when a controlled
            // body exists and is not the required type. Player destruction fails with the extra
            // true argument and queues a message.
            switch (reason)
            {
                case MissionFailReason.Abort:
                    //fail them

                    api.EndMission(false);
                    break;
                case MissionFailReason.ManualRespawn:
                    //fail them

                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    //fail if the player changes their bodytype

                    if (world.Player.Control != null)
                    {
                        if (PlayerIsRequiredType() == false)
                            api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    //fail them

                    api.EndMission(false, true);

                    api.AddTimedMessageToQueue(0, 5, Strung.Get("mission_duelplanet1_fail"), 8, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes every api registration made in Begin and resets both fields, so a later Begin
        /// starts from scratch.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;

            wasOnScreen = false;
        }
    }
}
