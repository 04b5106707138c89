/*
 * Mission in which the player must ram a hostile planet. Begin queues the briefing, calls
 * BodyDestroyed(-1) to spawn the first target, and records the player's body. If the target is
 * destroyed some other way, its destruction monitor calls BodyDestroyed(0), which shows a notice
 * and spawns a replacement. Update adds asteroid moons around the target. BodyCollisionEvent ends
 * the mission with success on contact, and Reset clears everything the mission added.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class Kamikaze1 : Mission
    {
        Body body;
        /// <summary>
        /// Body used in the collision test; refreshed on every control change so that switching
        /// bodies still counts.
        /// </summary>
        Body playerBody;
        Timer hackCreateAsteroidsTimer = new Timer(2, 1);

        public Kamikaze1(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_kamikaze1", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 7, Strung.Get("mission_kamikaze1_msg1_1"), true);
            api.AddStaticMessageToQueue(0, 1, Strung.Get("mission_kamikaze1_msg1_2"), false, null);

            BodyDestroyed(-1);
            playerBody = world.Player.Control;
        }

        // missions are passed the elapsed game time so they can do what they need to do in their own time
        public override void Update(float elapsed)
        {
            // Acts only when the timer fires and the target is active. newRadius is passed by ref
            // through all six createAsteroidMoon calls, so each call starts from the value the
            // previous one left.
            if (hackCreateAsteroidsTimer.Update(elapsed) && body.isActive)
            {
                float newRadius = body.radius;
                for (int i = 0; i < 6; i++)
                    world.God.Create.createAsteroidMoon(body as Planet, ref newRadius);
            }
        }

        void BodyDestroyed(int eventID)
        {
            // Begin passes -1, which skips the notice. 0 is the id the destruction monitor is
            // registered with at the end of this method.
            if (eventID == 0)
            {
                api.ClearAllMessages();
                api.AddStaticMessageToQueue(0, 0, Strung.Get("mission_kamikaze1_msg2_1"), false, null);
            }

            // The target goes 2500 beyond the screen at a random angle from the player. A 2000
            // area around that point is despawned and quarantined.
            Vector2 newPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2500);

            world.DespawnAllAroundPoint(newPosition, 2000);
            api.AddQuarantine(QuarantineType.Nothing, newPosition, 2000);

            body = Planet.NewPlanet(world.planets, newPosition, Create.RandLargePlanetMass());
            body.velocity = Funk.RandVector(0, 20);

            Planet planet = body as Planet;

            // Restarting the timer gives each replacement target its own batch of moons.
            hackCreateAsteroidsTimer.Reset();

            // Life starts from maxed values, then is overridden to 0 strikers, 5 capitals and 1
            // heavy.
            Create.MaxedLife(ref Create.TempLifeValues);
            Create.TempLifeValues.strikers = 0;
            Create.TempLifeValues.capitals = 5;
            Create.TempLifeValues.heavys = 1;
            planet.life.SetLife(ref Create.TempLifeValues);
            planet.life.SetHatesAsteroidsForever();

            // The shield cap grows with life level. For example, level 2 gives 2*15+20 = 50, and
            // the starting shield is a random value between 0 and 50.
            float shieldMax = (planet.life.xp.Level * 15) + 20;
            planet.shield.SetShield(Funk.RandFloat(0, shieldMax));
            planet.shield.SetMaxShield(shieldMax);

            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.6f);

            api.MonitorDestruction(0, BodyDestroyed, body);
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
                    // The new body is stored even when the check below ends the mission.
                    if (world.Player.Control != null)
                        playerBody = world.Player.Control;

                    if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Unlike the other fail cases, death does not end this mission; only a static
                    // message is shown.
                    api.ClearAllMessages();
                    api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze1_dead"), false, null);
                    break;
            }
        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();

            body = null;
            playerBody = null;
        }

        public override void BodyCollisionEvent(Body body1, Body body2)
        {
            // Matches the player and target in either order.
            if ((body1 == playerBody && body2 == body) || (body1 == body && body2 == playerBody))
            {
                // Monitors are cleared first, so the destruction monitor from BodyDestroyed is no
                // longer registered when the target is removed and exploded.
                api.ClearAllMonitors();

                world.RemoveObject(body);
                (body as Planet).Explode();

                api.EndMission(true);
                api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_kamikaze1_success"), 8, null);
            }
        }
    }
}
