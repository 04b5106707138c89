/*
 * Runs a mission in which a large star system appears away from the player and the player must
 * destroy its star. Begin builds the system and registers a destruction monitor whose callback
 * wins the mission. Update fails the mission if the star, once seen, drifts far from view.
 * MissionFail handles outcomes reported from outside. Reset clears what Begin registered and nulls
 * body, which disables the checks in Update.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class DuelStar2 : Mission
    {
        Body body;
        /// <summary>
        /// Set the first time the star passes the OnScreen check with 200. Only after that can the
        /// check with 3000 end the mission, so the star's off-screen spawn cannot fail it at once.
        /// </summary>
        bool wasOnScreen;

        public DuelStar2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_duelStar2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                if (!wasOnScreen)
                {
                    if (world.Camera.OnScreen(body.position, 200))
                    {
                        wasOnScreen = true;
                    }
                }
                else
                {
                    if (!world.Camera.OnScreen(body.position, 3000))
                    {
                        api.EndMission(false);
                        api.AddTimedMessageToQueue((int)Chats.System, 0, Strung.Get("mission_duelstar2_run"), 8, null);
                    }
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue((int)Chats.System, 4, Strung.Get("mission_duelstar2_message1"), false, null);

            // The star goes 4000 out via BeyondScreen at a random angle. The same 3000 radius
            // around it is despawned and quarantined so nothing else sits there.
            Vector2 starPosition = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 4000);
            world.DespawnAllAroundPoint(starPosition, 3000);
            api.AddQuarantine(QuarantineType.Nothing, starPosition, 3000);

            float previousRadius;
            body = world.God.Create.createCustomStar(starPosition, 1, Create.RandLargeStarMass, out previousRadius);

            // previousRadius is passed by ref, so each of the six planets is placed out from the
            // previous one, starting from the star's radius. Next(0, 2) yields 0 or 1.
            for (int i = 0; i < 6; i++)
            {
                world.God.Create.createCustomPlanet(body, ref previousRadius, Create.RandLargePlanetMass, 
                    Create.MediumLife, world.random.Next(0, 2));
            }
            world.God.Create.createRandomStarShields(body, 0.5f);
            // ArrangeOrbitTree overwrites previousRadius, which nothing reads afterwards.
            world.Orbits.ArrangeOrbitTree(body, out previousRadius);
            
            api.AddMissionObject(body);
            api.AddSimpleIndicator(body, Color.White, 0.7f);

            // Destroying the star is the only way this mission is won.
            api.MonitorDestruction(0, EnemyDefeated, body);
        }

        void EnemyDefeated(int eventID)
        {
            api.EndMission(true);
            api.AddTimedMessageToQueue((int)Chats.System, 1, Strung.Get("mission_duelstar2_success"), 8, null);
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
                    // A control change fails the mission only when the player now controls a body
                    // of the wrong type. A null control is ignored.
                    if (world.Player.Control != null && !PlayerIsRequiredType())
                    {
                        api.EndMission(false);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    api.EndMission(false, true);
                    api.AddTimedMessageToQueue((int)Chats.System, 5, Strung.Get("mission_duelstar2_fail"), 8, null);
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
            wasOnScreen = false;
        }
    }
}
