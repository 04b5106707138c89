/*
 * Three-stage mission tracked by state. In state 0 the player heads to a command post ringed by
 * asteroids and a dark matter asteroid. Reaching the post sets state 1, which spawns a distant
 * star system while Update streams asteroid troops at the star. Destroying the star sets state 2,
 * and the player must return to the post. Distance and destruction monitors advance each stage,
 * and Reset tears down monitors, indicators, objects, quarantine and bounding areas.
 */
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class Kamikaze2 : Mission
    {
        Body body;

        /// <summary>
        /// Chosen once in Begin and reused as the return target in the last stage.
        /// </summary>
        Vector2 commandPost;
        /// <summary>
        /// Public. The second stage checks it so its indicator is only restored while it is still
        /// active.
        /// </summary>
        public Body darkMatterAsteroid;

        /// <summary>
        /// 0 means heading to the post, 1 the star stage, 2 returning. Only Update reads it.
        /// </summary>
        int state;

        Timer troopTimer = new Timer(0.05f);

        public Kamikaze2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions)
            : base(world, "m_kamikaze2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 4, Strung.Get("mission_kamikaze2_msg1_1"), true);
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg1_2"), false, null);

            // The post is placed 2000 beyond the screen at a random angle. A 1200 area around it
            // is despawned and quarantined, and coming within 300 of it fires
            // CommandPostFirstReached.
            commandPost = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 2000);
            world.DespawnAllAroundPoint(commandPost, 1200);
            api.AddQuarantine(QuarantineType.Nothing, commandPost, 1200);

            api.AddBoundingArea(commandPost, Color.White, 300);
            api.AddSimpleIndicator(commandPost, Color.White, 0.6f);
            api.MonitorPositionDistance(0, CommandPostFirstReached, commandPost, 300);

            darkMatterAsteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(100),
                AsteroidType.DarkMatter);
            api.AddMissionObject(darkMatterAsteroid);

            for (int i = 0; i < 15; i++)
            {
                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, commandPost + Funk.RandVector(300),
                    AsteroidType.Normal);
                asteroid.velocity = Funk.RandVector(0, 10);
                api.AddMissionObject(asteroid);
            }

            state = 0;
        }

        void CommandPostFirstReached(int eventID)
        {
            api.ClearAllMessages();
            api.AddInputMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg2_1"), true);
            api.AddStaticMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_msg2_2"), false, null);

            Vector2 starPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 5000);
            world.DespawnAllAroundPoint(starPosition, 2000);
            api.AddQuarantine(QuarantineType.Nothing, starPosition, 3000);

            float radius;

            // radius comes out of createCustomStar and is passed by ref into each of the six
            // createCustomPlanet calls, so every planet starts from the value the previous one
            // left.
            body = world.God.Create.createCustomStar(starPosition, 1, Create.RandLargeStarMass, out radius);

            for (int i = 0; i < 6; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref radius, Create.RandLargePlanetMass, Create.LargeLife,
                    world.random.Next(0, 2));

                if (planet.life.isLife)
                    planet.life.SetHatesAsteroidsForever();
            }

            // Clearing removes the command post indicator from stage one before the new indicators
            // are added.
            api.ClearAllSimpleIndicators();

            if (darkMatterAsteroid.isActive)
                api.AddSimpleIndicator(darkMatterAsteroid, Color.White, 0.6f);

            api.AddMissionObject(body);
            api.AddSimpleDistanceIndicator(body, Color.White, 0.7f, 5000);

            api.MonitorDestruction(0, EnemyDestroyed, body);

            state = 1;
        }

        public override void Update(float elapsed)
        {
            if (state == 1 && troopTimer.Update(elapsed))
            {
                Vector2 newTroopPosition;
                int i = 0;

                // Tries random points offset from the star by Funk.RandVector(1200, 2000),
                // stopping at the first one for which OnScreen with 50 returns false.
                do
                {
                    newTroopPosition = body.position + Funk.RandVector(1200, 2000);

                    if (!world.Camera.OnScreen(newTroopPosition, 50))
                        break;
                }
                while (i++ < 10);

                // A point found while i is still below 10 spawns one asteroid aimed at the star
                // with a random speed of 200 to 500. Otherwise nothing spawns on this tick.
                if (i < 10)
                {
                    Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, newTroopPosition, AsteroidType.Normal);

                    Vector2 direction = body.position - newTroopPosition;
                    Power.Funk.SafeNormalize(ref direction);
                    asteroid.velocity = Funk.RandSpread(direction, Funk.RandFloat(200, 500), 300);
                }
            }
        }

        void EnemyDestroyed(int eventID)
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 2, Strung.Get("mission_kamikaze2_msg3_1"), false, null);
            // The second distance monitor reuses id 0 and the same 300 radius, and this one leads
            // to success.
            api.AddSimpleIndicator(commandPost, Color.White, 0.7f);
            api.MonitorPositionDistance(0, CommandPostSecondReached, commandPost, 300);
            state = 2;
        }

        void CommandPostSecondReached(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_kamikaze2_success"), 8, null);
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
                    if (world.Player.Control != null && !PlayerIsRequiredType()) // wrong body selected
                        api.EndMission(false);
                    break;
                case MissionFailReason.PlayerDestroyed:
                    // Death ends the mission with an extra true argument and a timed failure
                    // message, where Kamikaze1 only shows a message.
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue(0, 3, Strung.Get("mission_kamikaze2_dead"), 8, null);
                    break;
            }

        }

        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            api.ClearAllBoundingAreas();

            body = null;
            darkMatterAsteroid = null;

            state = 0;
        }
    }
}
