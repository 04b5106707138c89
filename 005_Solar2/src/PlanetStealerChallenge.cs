/*
 * Runs a challenge in which the player, starting as a two-star multistar, gathers stolen planets
 * into its orbit; the run ends at ten planets or as soon as one is lost. OrbitInitiatedEvent marks
 * each stolen planet that starts orbiting the player's body with a green ring and records it in
 * boundingAreas. Update shows the count in a popup and ends the mission at ten,
 * OrbitTerminatedEvent ends it when a recorded planet leaves the player's orbit, and MissionFail
 * ends it on destruction or on a change to a non-star body. MissionOver passes the recorded count
 * as the result, and ResetChallenge removes every ring and clears the dictionary.
 */
using Microsoft.Xna.Framework;
using Power;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Solar2
{
    public class PlanetStealerChallenge : ChallengeMission
    {
        private RightPopup popup = null;
        /// <summary>
        /// Maps each stolen planet held in orbit to its ring. Its Count is the score, and the key
        /// check in OrbitInitiatedEvent keeps a planet from being counted twice.
        /// </summary>
        private Dictionary<Body, BoundingArea> boundingAreas = new Dictionary<Body, BoundingArea>(7);

        public PlanetStealerChallenge(World world)
            : base(world, "c_planetStealer", "s_planetStealer", 2, 4, 6, false, false)
        {
            
        }

        #region Update
        public override void Update(float elapsed)
        {
            // Relies on the popup created in InitChallenge, and updates only while the player
            // controls a body and the challenge is unfinished.
            if (world.Player.Control != null && !challengeFinished)
            {
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat("{0}", boundingAreas.Count);

                // Reaching 10 ends the run, and MissionOver then also trips the objective.
                if (boundingAreas.Count >= 10)
                {
                    MissionOver();
                    return;
                }
            }
        }
        #endregion

        #region Init


        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(6000f);

            //create multistar center
            MultiStar multiStar = MultiStar.NewMultiStar(world.multiStars, pos);

            //create multistar orbiting bodies
            int bodies = 2;
            // Two stars, at angles 0 and π (TwoPi / 2), sit 50 from the centre with mass 1600 and
            // orbit the multistar with -40.
            float angleGap = MathHelper.TwoPi / bodies;
            for (int i = 0; i < bodies; i++)
            {
                float angle = i * angleGap;
                float distance = 50f;
                Vector2 position = Create.OrbitPosition(multiStar, distance, angle);
                Star star = Star.NewStar(world.stars, position, 1600f);
                world.Orbits.InitiateOrbit(multiStar, star, -40f, angle);
            }

            //return the parent for camera positioning and stealing target 
            return multiStar;
        }

        /// <summary>
        /// Collision damage is switched off and gravity is scaled to 0.8.
        /// </summary>
        protected override void InitPhysicsOptions()
        {
            GameStats.Adjust_CollisionDamage_Factor.SetOverride(true, 0f);
            GameStats.Adjust_Grav_Factor.SetOverride(true, .8f);
        }


        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 16f, null);

            popup = world.RightInterface.AddBasicPopup(58, Strung.Get("challenge_units_stolen"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.Append(0);

            // Adds a seed built on createSolarSystemOnLifeStageLarge around the camera centre,
            // with the values 3000, 6000 and 1500f.
            world.God.Seeds.AddSeed(new SeedSystem(world.God.Create.createSolarSystemOnLifeStageLarge), world.Camera.CameraCenter(), 3000, 6000, 1500f);

            world.Music.PlayTrack("music_solar2v3", true);

        }
        #endregion

        #region Mission States



        /// <summary>
        /// All done, success?
        /// </summary>
        private void MissionOver()
        {
            // The objective is tripped only at 10 or more, so a run that ends early through a lost
            // planet or destruction still reports its count but does not trip it.
            if(boundingAreas.Count >= 10)
                world.WorldObjectives.TryTripObjective("o_masterThief");

            MissionDone(2f, boundingAreas.Count);
        }

        /// <summary>
        /// The player has failed. If it was because they destroyed it, just end the mission, since (technically) turning into a black 
        /// hole it not your punishment
        /// </summary>
        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);

            // Acts only while the run is unfinished. A control change to a Star or MultiStar body,
            // or to no body at all, leaves the run going.
            if (!challengeFinished)
            {
                //if the player went into another star and didn't get destroyed, they did not succeed
                if (reason == MissionFailReason.PlayerControlChange && world.Player.Control != null && world.Player.Control.bodyType != BodyType.Star &&
                    world.Player.Control.bodyType != BodyType.MultiStar)
                {
                    MissionOver();
                }
                //if the player was destroyed (as probably most of them will be), the mission is simply over, no matter what has been accomplished
                else if (reason == MissionFailReason.PlayerDestroyed)
                {
                    MissionOver();
                }
            }
        }
        #endregion

        #region Reset

        protected override void ResetChallenge()
        {
            if (popup != null)
                popup.BeginFadeOut();

            popup = null;

            // Each ring is removed from the world before the map is emptied, because Clear alone
            // only drops the references.
            foreach (KeyValuePair<Body, BoundingArea> item in boundingAreas)
                item.Value.Remove();

            boundingAreas.Clear(); 
        }

        #endregion

        public override void OrbitInitiatedEvent(Body parent, Body moon)
        {
            // A planet is counted only if it is flagged HasBeenStolen, orbits the body the player
            // controls and is not already recorded. It then gets a green ring of 50 with thick,
            // tightly spaced, flattened lines.
            if (!challengeFinished && parent == world.Player.Control && moon.bodyType == BodyType.Planet && ((Planet)moon).HasBeenStolen
                 && !boundingAreas.ContainsKey(moon))
            {
                BoundingArea area = world.BoundingAreas.AddBoundingArea(moon, new Color(0, 255, 0), 50f);
                area.LineWidth = 12f;
                area.BetweenLines = 14f;
                area.VerticalScale = .35f;
                area.SecondRingBuffer = 4f;
                boundingAreas.Add(moon, area);
            }
        }

        public override void OrbitTerminatedEvent(Body parent, Body moon)
        {
            // Losing any recorded planet ends the run at once. That planet is still in the
            // dictionary, so it is included in the count passed to MissionDone.
            if (!challengeFinished && parent == world.Player.Control && boundingAreas.ContainsKey(moon))
            {
                MissionOver();
            }
        }


    }
}
