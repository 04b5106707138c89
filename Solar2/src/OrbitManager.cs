using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

using Power;

namespace Solar2
{
    public class OrbitManager : PooledDepthContainer<Orbit>
    {
        //OrbitContainer does a lot of things, master class for all of them.
        //  
        //  The OrbitContainer holds all currently active orbits
        //  Also holds special functions (and rules) for orbits.
        //  
        //  Mainly this is to save space in the Body class.
        //  Also makes sense now because Orbits are more complicated now.

        public World world;

        /// <summary>
        /// Pool starting size only; it grows in steps of ten when it runs out, so this is not a
        /// hard cap.
        /// </summary>
        private const int MaxOrbits = 50;





        #region Constructors, etc

        public OrbitManager(World world) : base()
        {
            this.world = world;

            //Create MaxOrbits up front, more are added to the pool when it runs out.
            Orbit[] orbs = new Orbit[MaxOrbits];
            for (int i = 0; i < orbs.Length; i++)
                orbs[i] = new Orbit(this);

            objects.FillPool(orbs);
        }

        #endregion




        #region Orbit Initiation

        /// <summary>
        /// Checks only whether an orbit may start; speed checks are in TryToMoveIntoOrbit.
        /// </summary>
        public bool CheckForOrbit(Body parent, Body moon, float distSquared)
        {
            //If it already has an orbit, it can't pick a new one - it must break the orbit as normal
            if (moon.ownOrbit != null)
                return false;



            //To much radius added - two objects crashed into each other.
            float distFromParents = parent.radius + moon.radius;
            // Within 30 units of touching counts as a crash, not an orbit. Radii 50 and 20 need a
            // distance over 100.
            if (distSquared < (30f + distFromParents) * (30f + distFromParents))
                return false;

            //If the moon is too far away, dont allow it for asteroids - they usually have high speeds
            //  that send them away
            if (moon.bodyType == BodyType.Asteroid && distSquared > (100f + distFromParents) * (100f + distFromParents))
                return false;


            //These collision checks are ONLY FOR PLANETS - fuck you back off scab
            if (moon.bodyType == BodyType.Planet)
            {
                //Gaurd against too many planets in a certain solar system - could get weird.
                if (parent.bodyType == BodyType.Star)
                {
                    // Distance is measured from centre, so the parent radius is added to the
                    // system size.
                    float sysSize = Create.MaxSystemSizeStar(parent.mass) + parent.radius;
                    if (Math.Sqrt(distSquared) > sysSize)
                        return false;

                    // Full systems reject new planets, the same count ArrangeOrbitTree uses to
                    // drop outer planets.
                    if (!(parent.PlanetsInOrbit() < Create.MaxPlanetsAllowedStar(parent.mass)))
                        return false;
                }
                else if (parent.bodyType == BodyType.MultiStar)
                {
                    float sysSize = 1230f + parent.radius;
                    if (Math.Sqrt(distSquared) > sysSize)
                        return false;
                    // Ten matches the maxPossible used for multistars in ArrangeOrbitTree.
                    if (!(parent.PlanetsInOrbit() < 10))
                        return false;
                }


                //Prevents a planet that the player just left from entering orbit again...
                //  bit weird to have it there but whatever dude.
                if (world.Player.isControl(parent) && !world.Camera.OnScreen(moon.position, -30f))
                    return false;
            }

            //Dont put a planet into orbit if 
            //  The parent is already a moon to another planet because we dont want 
            //      double orbits that spin us out of control (OLD)
            //  The moon is controlled by the player (Don't move if he's on it)
            //  The moon has a list of bodies it cannot start orbitting against (Bomb Planet)
            if (parent.bodyType == BodyType.Star && parent.ownOrbit != null)
                return false;

            if (world.Player.isControl(moon))
                return false;

            // The Count check skips the Contains scan when the list is empty.
            if (moon.cannotOrbit.Count > 0 && moon.cannotOrbit.Contains(parent))
                return false;


            //No problems encountered above, HOORAY
            return true;
        }

        //Speed that moves into orbit can depend on many things but is mostly static
        public void TryToMoveIntoOrbit(Body parent, Body moon)
        {
            float awaySpeed, perpSpeed;
            RelativeSpeeds(parent, moon, out perpSpeed, out awaySpeed);

            // A moon is caught only when it is not moving much toward or away from the parent and
            // still has some sideways speed; a head-on fall is not captured.
            if (Funk.InRange(awaySpeed, -40f, 40f) && !Funk.InRange(perpSpeed, -10f, 10f))
            {
                if(moon.bodyType == BodyType.Asteroid)
                    world.Audio.PlayBasicCue("orbit_planet_to_asteroid", parent.emitter, world.Camera);
                else if (moon.bodyType == BodyType.Planet)
                    world.Audio.PlayBasicCue("orbit_star_to_planet", parent.emitter, world.Camera);
                InitiateOrbit(parent, moon, perpSpeed, Funk.VectorToAngle(moon.position - parent.position));
            }
        }

        

        public Orbit InitiateOrbit(Body parent, Body moon, float perpSpeed, float angle)
        {
            // Inactive bodies get no orbit and the caller receives null.
            if (!parent.isActive || !moon.isActive)
            {
                return null;
            }

            //Create more orbit objects if they are gone
            if (objects.IsPoolEmpty())
            {
                for (int x = 0; x < 10; x++)
                    objects.AddToPool(new Orbit(this));
            }

            // Both links are set before Initiate so the moon can not pick up a second orbit while
            // the events below run.
            Orbit orbit = objects.GetNextItem();
            orbit.parent = parent;
            orbit.moon = moon;
            moon.ownOrbit = orbit;
            parent.moonOrbits.Add(orbit);


            orbit.Initiate(parent, moon, perpSpeed, angle);

            if (orbit.parent != null && world != null)
            {
                if (moon.bodyType == BodyType.Planet)
                    (moon as Planet).OrbitInitiated(orbit.parent);


                // Walks the chain to its root, so a moon of a planet around the player's body
                // still counts.
                if (TopOfOrbitTree(orbit) == world.Player.Control)
                    world.WorldObjectives.NewOrbitAroundPlayer();

                world.God.Missions.OrbitInitiatedEvent(parent, moon);
            }

            return orbit;
        }

        #endregion




        #region Orbit Termination

        public void TerminateOrbit(Orbit orbit)
        {
            // Hooks and mission events run while parent and moon are still linked.
            if (orbit.moon.bodyType == BodyType.Planet)
                (orbit.moon as Planet).OrbitTerminated(orbit.parent);


            if (world != null)
            world.God.Missions.OrbitTerminatedEvent(orbit.parent, orbit.moon);



            //Prepare for termination
            orbit.parent.moonOrbits.Remove(orbit);
            // Cleared before the pool return so the moon can enter a new orbit.
            orbit.moon.ownOrbit = null;

            //Null them off for good measure
            orbit.parent = null;
            orbit.moon = null;

            objects.ReturnItem(orbit);
        }

        #endregion



        #region Orbit Helpers

        public void RelativeSpeeds(Body parent, Body moon, out float perpSpeed, out float awaySpeed)
        {
            Vector2 diff = moon.position - parent.position;
            // Angles here are atan2 in radians; zero length vectors give angle 0 and their speed
            // term drops out.
            double angleFromParent = Math.Atan2(diff.Y, diff.X);

            float speed1 = moon.velocity.Length(),
                speed2 = parent.velocity.Length();

            double angle1 = Math.Atan2(moon.velocity.Y, moon.velocity.X),
                angle2 = Math.Atan2(parent.velocity.Y, parent.velocity.X);

            //Moon is 90 degrees behind angleFromParent, this is angle zero
            double angleZero = angleFromParent - MathHelper.PiOver2;

            // Both speeds are projected on axes rotated a quarter turn from the parent-to-moon
            // line, and the parent's share is subtracted, giving the moon's motion relative to the
            // parent. Positive away speed moves the moon outward.
            awaySpeed = -(float)(speed1 * Math.Sin(angleZero - angle1) - speed2 * Math.Sin(angleZero - angle2));
            perpSpeed = -(float)(speed1 * Math.Cos(angleZero - angle1) - speed2 * Math.Cos(angleZero - angle2));
        }

        public Body TopOfOrbitTree(Orbit orbit)
        {
            Body temp = orbit.parent;
            // Follows parent links up; a loop of orbits would never end.
            while (temp.ownOrbit != null)
                temp = temp.ownOrbit.parent;

            return temp;
        }

        public void ArrangeOrbitTree(Orbit orbit, out float systemRadius)
        {
            ArrangeOrbitTree(TopOfOrbitTree(orbit), out systemRadius);
        }

        public void ArrangeOrbitTree(Body parent, out float systemRadius)
        {
            // systemRadius starts at the body's own radius; with no moons a planet or star returns
            // just that.
            systemRadius = parent.radius;

            //There are three cases here - planets, stars, and multistars
            //  That each need individual processes to arrange the orbit structures
            //  correctly.


            //PLANET:   All orbits away distances should be updated,
            //          but we do not care about termination
            if (parent.bodyType == BodyType.Planet)
            {
                if (parent.moonOrbits.Count == 0)
                    return;



                // Each moon's target is the running edge plus its radius, then the edge moves past
                // it: with base 30 plus 15, a gap of 5 and a moon of radius 10, target 60 and next
                // edge 70.
                systemRadius += 15f;

                // Sorting by distance keeps the nearest moon on the innermost slot, so moons do
                // not swap paths.
                parent.moonOrbits.Sort();

                for (int a = 0; a < parent.moonOrbits.Count; a++)
                {
                    systemRadius += 5f;

                    systemRadius += parent.moonOrbits[a].moon.radius;
                    parent.moonOrbits[a].SetTargetDistance(systemRadius);

                    systemRadius += parent.moonOrbits[a].moon.radius;
                }
            }

            //STAR:     Orbits need to arrange their tree AND terminate 
            //          the child orbits that are too big.
            else if (parent.bodyType == BodyType.Star)
            {
                if (parent.moonOrbits.Count == 0)
                    return;

                systemRadius += 40f;

                parent.moonOrbits.Sort();

                int firstKill = -1;
                int planets = 0;
                int maxPossible = Create.MaxPlanetsAllowedStar(parent.mass);

                for (int a = 0; a < parent.moonOrbits.Count; a++)
                {
                    planets++;

                    // Orbits past the star's limit are skipped, not removed, so the loop indexes
                    // stay valid; they are ended after the loop.
                    if (planets > maxPossible)
                    {
                        if (firstKill == -1)
                            firstKill = a;
                        continue;
                    }


                    systemRadius += 50f;

                    systemRadius += parent.moonOrbits[a].moon.radius;
                    parent.moonOrbits[a].SetTargetDistance(systemRadius);

                    systemRadius += parent.moonOrbits[a].moon.radius;


                    float garb;
                    // Each planet's own moons are arranged too; their returned size is not added
                    // to the star's spacing.
                    ArrangeOrbitTree(parent.moonOrbits[a].moon, out garb);
                }



                //This is reversed for removal reasons since you
                //  can instead 'wrap' over the list when calling remove.
                if (firstKill != -1)
                {
                    // Going from the end means Terminate removing from moonOrbits never shifts an
                    // index yet to be visited.
                    for (int a = parent.moonOrbits.Count - 1; a >= firstKill; a--)
                    {
                        parent.moonOrbits[a].Terminate();
                    }
                }
            }

            else if(parent.bodyType == BodyType.MultiStar)
            {
                parent.moonOrbits.Sort();
                int stars = 0,
                    planets = 0,
                    maxPossible = 10;

                float smallestRad = 0f;


                //This is complicated...
                // Stars have to be arranged and assigned a specific orbit distance
                //  This means reorganizing the multistar component
                //  Afterwards other planets can be added normally
                for (int a = 0; a < parent.moonOrbits.Count; a++)
                {
                    if (parent.moonOrbits[a].moon.bodyType == BodyType.Star)
                    {
                        stars++;
                        // Despite its name this keeps the largest star radius, so the ring spacing
                        // fits the biggest star.
                        if (parent.moonOrbits[a].moon.radius > smallestRad)
                            smallestRad = parent.moonOrbits[a].moon.radius;
                    }
                }

                //=360/(divided to make us inward)
                float angleBetween = (6.28318550f) / stars;

                // Stars sit on a regular polygon; the chord between neighbours is
                // 2·orbSize·sin(angle/2), so each gap is at least the radius plus 28 doubled.
                // Three stars of radius 100: angle 2.094, orbSize = 128 / 0.866 ≈ 147.8.
                float orbSize = (smallestRad + 28f) / (float)Math.Sin(angleBetween / 2f);
                systemRadius = orbSize + smallestRad + 30f;
                // The multistar body's radius is rewritten so that it covers the star ring.
                parent.radius = orbSize + smallestRad;

                //The start of the non-star bodies
                int firstKill = -1;
                for (int a = 0; a < parent.moonOrbits.Count; a++)
                {
                    if (parent.moonOrbits[a].moon.bodyType == BodyType.Star)
                    {
                        //This is the updaing
                        parent.moonOrbits[a].SetTargetDistance(orbSize);
                    }
                    else
                    {
                        planets++;

                        //If this planet would be out of range - delete it from the orbits list
                        //  it will time to 'pass over' the loop.
                        if(planets > maxPossible )
                        {
                            if (firstKill == -1)
                                firstKill = a;
                            continue;
                        }

                        systemRadius += 50f;

                        systemRadius += parent.moonOrbits[a].moon.radius;
                        parent.moonOrbits[a].SetTargetDistance(systemRadius);

                        systemRadius += parent.moonOrbits[a].moon.radius;


                        float garb;
                        ArrangeOrbitTree(parent.moonOrbits[a].moon, out garb);
                    }
                }



                //This is reversed for removal reasons since you
                //  can instead 'wrap' over the list when calling remove.
                //
                if (firstKill != -1)
                {
                    // Star orbits inside the cut range are left in place; only non-star orbits are
                    // ended.
                    for (int a = parent.moonOrbits.Count - 1; a >= firstKill; a--)
                    {
                        if (parent.moonOrbits[a].moon.bodyType == BodyType.Star)
                        {
                            //This is a problem
                            //  We handle multistars differently then normal because
                            //  they have to be arranged in a specific order first.

                            //Solution?  It doesn't look weird either way,
                            //  so I have removed special planets and now we are not
                            //  required to add more planets.  Since we need
                            //  stars for special planets, that's what adding
                            //  stars will be used for.

                            //Realistically we probably won't ever need more
                            //  then 10 planets per multistar system - doubt I'll make more then three
                        }
                        else
                            parent.moonOrbits[a].Terminate();
                    }
                }
            }
        }

        #endregion



        
    }
}
