/*
 * Runs a mission that spawns a large star with six small planets, each orbiting with a positive
 * PerpSpeed. The player wins once every one of those planets reports a PerpSpeed of zero or below
 * while still in the star's moon orbits. Begin builds and registers the system and calls
 * SetPlayerShipsIgnoreSystem on the star. Destroying the star or any planet calls
 * SomethingDestroyed, which fails the mission. Update tests the win condition every frame and,
 * until then, records whether a player-controlled planet has evolved life; that flag and hasDied
 * decide the o_gentle objective on success. Reset clears all of it, including the ships-ignore
 * setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;

namespace Solar2
{
    public class OrbitFixer : Mission
    {
        Body body = null;

        /// <summary>
        /// The six planets made in Begin. Update counts down from its Count to confirm that each of
        /// them was seen among the star's moons with a non-positive speed.
        /// </summary>
        List<Body> thePlanets = new List<Body>(10);

        /// <summary>
        /// Set by MissionFail when the player is destroyed; player death does not end this mission.
        /// </summary>
        bool hasDied = false;

        bool hadLife = false;

        public OrbitFixer(World world, BodyType requiredPlayerBodyType, int missionIndicator, string[] requiredMissions) : 
            base(world, "m_orbitFixer", requiredPlayerBodyType, missionIndicator, requiredMissions)
        {
        }

        public override void Update(float elapsed)
        {
            if (body != null)
            {
                // win drops at the first planet moon with a positive speed, and the loop stops
                // there. count falls by one for each listed planet found with a speed of zero or
                // below. With all six found at zero or below, count reaches 0 and win stays true.
                // A listed planet no longer in moonOrbits keeps count above 0.
                bool win = true;
                int count = thePlanets.Count;
                for (int i = 0; i < body.moonOrbits.Count; i++)
                {
                    if (body.moonOrbits[i].moon.bodyType == BodyType.Planet)
                    {
                        Planet planet = body.moonOrbits[i].moon as Planet;

                        if (planet.ownOrbit.PerpSpeed > 0)
                        {
                            win = false;

                            break;
                        }
                        else
                        {
                            if (thePlanets.Contains(planet))
                                count--;
                        }
                    }
                }
                if(count == 0 && win)
                {
                    //only award no death if god mode is true
                    if(!hasDied && !hadLife && api.WasDefaultGodMode())
                        world.WorldObjectives.TryTripObjective("o_gentle");

                    api.EndMission(true);

                    api.AddTimedMessageToQueue(0, 8, Strung.Get("mission_orbitfixer_success"), 8, null);
                }
                else if(hadLife == false && world.Player.isType(BodyType.Planet))
                {
                    if ((world.Player.Control as Planet).life.HasEvolvedLife)
                        hadLife = true;
                }
            }
        }

        public override void Begin()
        {
            api.ClearAllMessages();
            api.AddStaticMessageToQueue(0, 6, Strung.Get("mission_orbitfixer_message1"), false, null);

            Vector2 dest = world.Camera.BeyondScreen(api.SafePlayerPosition(), Funk.RandAngle(), 3500);
            world.DespawnAllAroundPoint(dest, 2500);
            api.AddQuarantine(QuarantineType.Nothing, dest, 2500);             
            float starQuestion;
            body = world.God.Create.createCustomStar(dest,
                1, Create.RandLargeStarMass, out starQuestion);
            for (int i = 0; i < 6; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref starQuestion, 
                    Create.RandSmallPlanetMass, Create.SmallLife, world.random.Next(0, 2));                

                // Negative speeds are flipped so every planet starts with a positive PerpSpeed,
                // which means the mission cannot count as won on its first frame.
                if (planet.ownOrbit.PerpSpeed < 0)
                    planet.ownOrbit.PerpSpeed = -planet.ownOrbit.PerpSpeed;

                // Mass is raised to at least 40. UpdateComposition is called after the direct mass
                // change.
                if(planet.mass < 40)
                {
                    planet.mass = 40;
                    planet.UpdateComposition();
                }

                thePlanets.Add(planet);
                // Every planet and the star use event ID 0, which SomethingDestroyed ignores.
                api.MonitorDestruction(0, SomethingDestroyed, planet);

                api.AddMissionObject(planet);
            }

            world.God.Create.createRandomStarShields(body, 0);
            api.AddMissionObject(body);

            api.AddSimpleIndicator(body, Color.White, 0.6f);
            api.MonitorDestruction(0, SomethingDestroyed, body);

            api.SetPlayerShipsIgnoreSystem(body);

            hasDied = false;            
        }

        private void SomethingDestroyed(int eventID)
        {
            api.EndMission(false);

            api.AddTimedMessageToQueue(0, 6, Strung.Get("mission_orbitfixer_fail"), 8, null);
        }

        /// <summary>
        /// Abort and ManualRespawn fail the mission. A control change to a body of the required
        /// type calls SetPlayerShipsIgnoreSystem on the star again instead of failing. Player
        /// destruction only records hasDied.
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            switch (reason)
            {
                //fail them                
                case MissionFailReason.Abort:
                case MissionFailReason.ManualRespawn:
                    api.EndMission(false);
                    break;
                case MissionFailReason.PlayerControlChange:
                    if (world.Player.Control != null)
                    {
                        if (!PlayerIsRequiredType())
                            api.EndMission(false);
                        else
                            api.SetPlayerShipsIgnoreSystem(body);
                    }
                    break;
                case MissionFailReason.PlayerDestroyed:
                    hasDied = true;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Undoes everything Begin set up, including the ships-ignore setting, and clears both
        /// flags and the planet list so a later Begin starts again from six new planets.
        /// </summary>
        public override void Reset()
        {
            api.ClearAllMonitors();
            api.ClearAllSimpleIndicators();
            api.ClearAllMissionObjects();
            api.ClearAllQuarantine();
            body = null;
            thePlanets.Clear();
            hasDied = false;
            hadLife = false;
            api.ClearPlayerShipsIgnore();
        }
    }
}
