/*
 * Runs a one-on-one fight against a single planet spawned out of view. Begin arms that planet with
 * life, fleets and shields when it is heavy enough, then registers it for a marker and destruction
 * monitoring. Update fails the mission if the player lets the planet drift away after first
 * sighting it. EnemyDefeated ends the mission with success, and MissionFail handles the other
 * endings. Reset drops everything Begin registered so that Begin can run again.
 */
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace Solar2
{
    public class DuelPlanet1 : Mission
    {
        /// <summary>
        /// The opponent. It is null before Begin and after Reset, and that null is what keeps
        /// Update idle in those states.
        /// </summary>
        Body body;

        public DuelPlanet1(World world, BodyType requiredPlayerBodyType,
            int missionIndicator, string[] requiredMissions)
            : base(world, "m_duelPlanet1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        /// <summary>
        /// Set once the planet first passes the OnScreen test. Only after that can losing it count
        /// as running away.
        /// </summary>
        bool wasOnScreen;
        public override void Update(float elapsed)
        {
            if (body != null && body.isActive)
            {
                if (!wasOnScreen)
                {
                    // Arming uses OnScreen with 200f, while the failing check below uses the
                    // larger 2000f, so the two tests apply different values before and after the
                    // first sighting.
                    if (world.Camera.OnScreen(body.position, 200f))
                    {
                        wasOnScreen = true;
                    }
                }
                else if (!world.Camera.OnScreen(body.position, 2000f))
                {
                    api.EndMission(false);
                    api.AddTimedMessageToQueue(0, 5, "mission_duelplanet1_run".Get(), 8f);
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 3, "mission_duelplanet1_message1".Get());
            // The spawn point is pushed past the screen edge at a random angle from the player.
            // The area around it is then emptied and quarantined with the same 2500f radius.
            Vector2 position = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500f);
            world.DespawnAllAroundPoint(position, 2500f);
            api.AddQuarantine(QuarantineType.Nothing, position, 2500f);

            body = Planet.NewPlanet(world.planets, position, 160f);
            Planet planet = body as Planet;
            // The armed setup only applies above 80 mass, and the planet is asked for 160f. Shield
            // is level * 15 + 20, so a life at level 4 gives 80 for both the current and the
            // maximum shield.
            if (planet.mass > 80f)
            {
                Create.MaxedLife(ref Create.TempLifeValues);
                Create.TempLifeValues.xp = UpgradeStat.ExperienceToLevelInRelative(
                    GameStats.Life_XPLevels, 4);
                Create.TempLifeValues.strikers = 4;
                Create.TempLifeValues.capitals = 1;
                Create.TempLifeValues.heavys = 2;
                planet.life.SetLife(ref Create.TempLifeValues);
                // The asteroid attack cooldown is pushed out to float.MaxValue for this planet.
                planet.life.asteroidAttackCooldown = float.MaxValue;
                float shieldLevel = (float)planet.life.xp.Level * 15f + 20f;
                planet.shield.SetShield(shieldLevel);
                planet.shield.SetMaxShield(shieldLevel);
            }

            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White);
            // Destroying the planet calls EnemyDefeated, which ends the mission with success.
            api.MonitorDestruction(0, EnemyDefeated, body);
        }

        void EnemyDefeated(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 2, "mission_duelplanet1_success".Get(), 16f);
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
                    // A control change only fails the mission when the player now controls a body
                    // of the wrong type. A null Control does not fail it.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 5, "mission_duelplanet1_fail".Get(), 8f);
                    break;
            }
        }

        public override void Reset()
        {
            // Every registration made in Begin is dropped here. wasOnScreen must go back to false,
            // or a new run's planet could count as already sighted.
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            wasOnScreen = false;
        }
    }
}
