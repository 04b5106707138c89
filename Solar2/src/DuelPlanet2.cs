/*
 * Runs a mission that spawns a large star with three planets beyond the screen. The player wins by
 * destroying all three planets, or, as long as none has been destroyed, by the star leaving the
 * camera view checked with 5500. Begin builds the system and registers each planet with its list
 * index as the destruction event ID. PlanetDestroyed uses that ID to null the matching entry in
 * planets and ends the mission once every entry is null. wasPlanetDestroyed links the two paths:
 * after the first kill, Update stops checking the star, so only destroying all planets can end the
 * mission.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class DuelPlanet2 : Mission
    {
        Body body = null;

        /// <summary>
        /// Holds the planets in creation order, and index i equals the event ID given to
        /// MonitorDestruction. Destroyed planets are set to null rather than removed, so the
        /// indices of the others stay valid.
        /// </summary>
        List<Body> planets = new List<Body>(7);

        /// <summary>
        /// Set by the first planet destruction. It turns off the star-distance win in Update and
        /// keeps later kills from queueing the first-kill message again.
        /// </summary>
        bool wasPlanetDestroyed = false;

        public DuelPlanet2(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) :
            base(world, "m_duelPlanet2", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {

        }

        public override void Update(float elapsed)
        {
            if (wasPlanetDestroyed == false)
            {
                if (body.isActive)
                {
                    // Leaving the star far behind only counts as a win while no planet has been
                    // destroyed.
                    if (world.Camera.OnScreen(body.position, 5500) == false)
                    {
                        api.EndMission(true);

                        api.AddTimedMessageToQueue(0, 1, Strung.Get("mission_duelplanet2_save"), 8, null);
                    }
                }
            }
        }


        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 4, Strung.Get("mission_duelplanet2_message1"), false, null);

            Vector2 dest = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3000);
            world.DespawnAllAroundPoint(dest, 2000);
            api.AddQuarantine(QuarantineType.Nothing, dest, 2000);
            // starQuestion comes out of createCustomStar and is passed by ref into each
            // createCustomPlanet call, so every planet call can read and change it.
            float starQuestion;
            body = world.God.Create.createCustomStar(dest,
                1, Create.RandLargeStarMass, out starQuestion);
            for (int i = 0; i < 3; i++)
            {
                Body x = world.God.Create.createCustomPlanet(body, ref starQuestion,
                    Create.RandLargePlanetMass, Create.SmallLife, world.random.Next(0, 2));
                planets.Add(x);
                // The loop index is the event ID, so PlanetDestroyed(i) later addresses
                // planets[i].
                api.MonitorDestruction(i, PlanetDestroyed, x);
                api.AddSimpleIndicator(x, Color.White, 0.6f);

                api.AddMissionObject(x);
            }

            world.God.Create.createRandomStarShields(body, 0);

            api.AddMissionObject(body);
        }

        private void PlanetDestroyed(int eventID)
        {
            // Only the first destruction clears the queued messages and posts the destroy message;
            // later kills skip straight to the sound.
            if (wasPlanetDestroyed == false)
            {
                api.ClearAllMessages();
                    
                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet2_msgdestroy"), 8, null);
            }
            // The sound uses the planet's emitter, so it must play before the entry is set to
            // null.
            world.Audio.PlayBasicCue("mission_kittyplanetdestroyed", planets[eventID].emitter, world.Camera);
            planets[eventID] = null;

            wasPlanetDestroyed = true;

            bool finalDestruction = true;

            // The mission is finished only when no entry is left non-null. For example, after IDs
            // 0 and 2 have fired, planets[1] is still set and the loop stops early with false.
            for (int i = 0; i < planets.Count; i++)
            {
                if (planets[i] != null)
                {
                    finalDestruction = false;
                    break;
                }
            }

            if (finalDestruction)
            {
                //game objective if god mode is true, since if they can kill it then who cares
                if(api.WasDefaultGodMode())
                    world.WorldObjectives.TryTripObjective("o_kitties");
                api.EndMission(true);

                api.AddTimedMessageToQueue(0, 2, Strung.Get("mission_duelplanet2_success"), 16, null);
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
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

                    api.AddTimedMessageToQueue(0, 4, Strung.Get("mission_duelplanet2_fail"), 8, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Clearing planets matters because Begin appends to it, so without the clear the indices
        /// would no longer match the event IDs 0 to 2.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;

            wasPlanetDestroyed = false;

            planets.Clear();
        }
    }
}
