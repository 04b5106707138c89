/*
 * Runs a timed challenge in which the player must push a cluster of red planets out of a white
 * ring while keeping a blue planet inside it. InitChallenge builds the ring around a point 1000
 * units left of the player, scatters the red planets near its centre and places the blue one on
 * the centre, then schedules ActuallyStarted, which creates the time popup and sets begun. From
 * then on, Update advances the clock and tests both lists against the ring each frame until
 * MissionDone is called. ResetChallenge fades the popup, removes the ring and empties both lists
 * so the next InitChallenge can rebuild them.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
using System.Collections.Generic;

namespace Solar2
{
    public class AtomChallenge : ChallengeMission
    {
        /// <summary>
        /// Stays false until ActuallyStarted runs, so the clock and the win and loss checks in
        /// Update stay idle during the opening delay.
        /// </summary>
        private bool begun = false;
        private float time = 0f;
        private RightPopup popup = null;
        private BoundingArea area = null;

        private System.Random rand;
        /// <summary>
        /// Number of red planets placed at the start; the challenge is won only when every active
        /// one has left the ring.
        /// </summary>
        private const int redPlanetCount = 7;
        private const int bluePlanetCount = 1;
        /// <summary>
        /// Scatter radius for the red planets around the ring centre; InitChallenge uses 80% of it
        /// on top of a 32-unit floor.
        /// </summary>
        private const float atomRadius = 160f;
        /// <summary>
        /// Radius of the white ring, and of both the win and the loss test in Update.
        /// </summary>
        private const float circleRadius = 800f;
        /// <summary>
        /// Centre of the ring, set in InitChallenge and used by every distance test.
        /// </summary>
        private Vector2 startPosition = Vector2.Zero;
        private List<Body> redPlanets = new List<Body>(10);
        private List<Body> bluePlanets = new List<Body>(10);

        public AtomChallenge(World world) :
            base(world, "c_atom", "s_atom", 40, 25, 15, true, true)
        {

        }

        public override void Update(float elapsed)
        {
            if (begun && !challengeFinished)
            {
                time += elapsed;

                // The popup text is cleared and rewritten every frame with the elapsed time in
                // whole milliseconds, so 12.3456 shows as 12345.
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);

                //check to see if any blue planets are outside of the circle
                bool failed = false;
                for (int i = 0; i < bluePlanets.Count; i++)
                {
                    if (!bluePlanets[i].isActive)
                        continue;

                    // A blue planet fails the run only once its centre is farther away than the
                    // ring radius plus its own radius, meaning it lies wholly outside the ring.
                    // Inactive blue planets are skipped and never cause failure.
                    if (Vector2.Distance(bluePlanets[i].position, startPosition) > circleRadius + bluePlanets[i].radius)
                    {
                        failed = true;
                        break;
                    }
                }

                // The failure test runs first, so if the last red planet leaves in the same frame
                // as the blue one, the run counts as failed.
                if (failed)
                {
                    MissionDone(3f, Strung.Get("challenge_atom_fail"));
                    return;
                }
                else
                {
                    bool success = true;
                    for (int i = 0; i < redPlanets.Count; i++)
                    {
                        if (!redPlanets[i].isActive)
                            continue;

                        // A red planet blocks success while its centre is closer than the ring
                        // radius plus its own radius. With a radius of 20, it counts as out once
                        // its centre is 820 or more from the centre. Inactive red planets are
                        // skipped, so a destroyed one also counts as cleared.
                        if (Vector2.Distance(redPlanets[i].position, startPosition) < circleRadius + redPlanets[i].radius)
                        {
                            success = false;
                            break;
                        }
                    }

                    if (success)
                    {
                        // The result handed over is the elapsed time in milliseconds.
                        MissionDone(2f, (int)(time * 1000f));
                        return;
                    }
                        

                }

                
            }

        }


        /// <summary>
        /// The player starts as a single planet of mass 70 at a random spawn point.
        /// </summary>
        protected override Body InitPlayerSystem()
        {
            //set spawn point
            Vector2 location = RandomSpawnPoint(8000f);

            //create the center
            Planet planet = Planet.NewPlanet(world.planets, location, 70f);

            return planet;
        }

        protected override void InitPhysicsOptions()
        {
            // Collisions deal no damage, gravity is scaled to 0.8 and player speed to 2.2, so
            // planets can be shoved around without being destroyed by impact.
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0f);
            GameStats.Adjust_Grav_Factor.SetOverride(true, .8f);
            GameStats.Adjust_PlayerSpeed_Factor.SetOverride(true, 2.2f);
        }

        protected override void InitChallenge()
        {
            //set mission message
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f, null);

            // Offscreen objects are despawned before the ring and planets are created around the
            // player.
            world.DespawnAllOffscreen(400f);
            //set quarantine in place
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            //create central starting circle
            startPosition = world.Player.Control.position + new Vector2(-1000f, 0f);
            // The ring is kept in area so that ResetChallenge can remove it.
            area = world.BoundingAreas.AddBoundingArea(startPosition, Color.White, circleRadius);

            //create the red planets
            rand = new System.Random();
            // Each red planet gets a random angle and a distance in [32, 160): atomRadius 160
            // times 0.8 gives up to 128, plus 32. With angle 0 and distance 100, a planet lands
            // 100 units right of the centre, which is 900 units left of the player.
            for (int i = 0; i < redPlanetCount; i++)
            {
                Vector2 v = startPosition;
                float angle = (float)rand.NextDouble() * MathHelper.TwoPi;
                float distance = (float)rand.NextDouble() * atomRadius * .8f + 32;
                v.X += (float)(distance * Math.Cos(angle));
                v.Y += (float)(distance * Math.Sin(angle));
                Planet planet = Planet.NewPlanet(world.planets, v, 40f, new Color(255, 100, 100), Color.Red, 3, 0, 0f);
                api.AddMissionObject(planet);
                redPlanets.Add(planet);
            }

            //create the inside blue planet
            for (int i = 0; i < bluePlanetCount; i++)
            {
                Vector2 v = startPosition;
                float angle = (float)rand.NextDouble() * MathHelper.TwoPi;
                float distance = (float)rand.NextDouble() * atomRadius;
                v.X += (float)(distance * Math.Cos(angle));
                v.Y += (float)(distance * Math.Sin(angle));

                //new platent ontop
                v = startPosition;
                // The blue planet is placed exactly on the ring centre with mass 70, so it starts
                // 800 units from the edge it must not cross.
                Planet planet = Planet.NewPlanet(world.planets, v, 70f, new Color(100, 100, 255), Color.Blue, 2, 0, 0f);
                api.AddMissionObject(planet);
                bluePlanets.Add(planet);
            }

            

            //set mission state
            begun = false;

            // The start is deferred to a timed event (2f) rather than setting begun here, which
            // keeps the clock stopped until that event fires.
            api.AddTimedEvent(ActuallyStarted, 0, 2f);

            world.Music.PlayTrack("music_suspense", true);
        }

        /// <summary>
        /// Called by the timed event. The popup is created only now, and Update reads it only after
        /// the begun flag set here is true.
        /// </summary>
        private void ActuallyStarted(int msgID)
        {
            //reset all popup data
            popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);

            begun = true;
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);
            MissionFailPlayerDestroyed(reason);
            MissionFailControlChanged(reason);
        }

        protected override void ResetChallenge()
        {
            // The null checks let a reset run even when ActuallyStarted never fired or the ring
            // was already removed.
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            if (area != null)
            {
                area.Remove();
                area = null;
            }

            begun = false;
            time = 0f;

            // Only the lists are cleared here; the next InitChallenge refills them.
            redPlanets.Clear();
            bluePlanets.Clear();
        }





    }
}
