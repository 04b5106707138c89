/*
 * Runs a timed duel between the player's multistar system and an enemy star system placed near it;
 * the duel is won when two monitored enemy stars have been destroyed. InitPlayerSystem builds the
 * player's two-star multistar with ten planets and shields, InitPhysicsOptions raises ship and
 * turret numbers and speeds up life creation, and InitChallenge places the enemy system, registers
 * its star moons for destruction monitoring and starts the clock at once. EnemyDefeated counts
 * destructions and finishes with the elapsed time when the count reaches two. MissionFail ends the
 * run when the player is destroyed or becomes a black hole, and ResetChallenge clears the popup,
 * clock, list and counter.
 */
using Microsoft.Xna.Framework;
using Power;
using System.Collections.Generic;

namespace Solar2
{
    public class StarDuelChallenge : ChallengeMission
    {
        private bool begun = false;
        private float time = 0f;
        private RightPopup popup = null;
        private Body body;
        /// <summary>
        /// Number of EnemyDefeated calls this run; the mission finishes only when it equals exactly
        /// 2.
        /// </summary>
        private int deadStars = 0;
        /// <summary>
        /// Monitored enemy stars. EnemyDefeated drops the inactive ones, but the win test uses
        /// deadStars rather than this list.
        /// </summary>
        private List<Body> activeStars = new List<Body>(2);

        public StarDuelChallenge(World world) :
            base(world, "c_starDuel", "s_starDuel", 180, 120, 60, true, true)
        {

        }

        public override void Update(float elapsed)
        {
            // begun is set directly in InitChallenge, so the clock runs from then, and the popup
            // shows whole milliseconds.
            if(begun && !challengeFinished)
            {
                time += elapsed;
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                FormatTimeAppendToStringBuilder((int)(time * 1000), ref popup.UnderBox.TextBuilder);
            }
                
        }


        protected override Body InitPlayerSystem()
        {
            Vector2 pos = RandomSpawnPoint(5000f);

            //create multistar center
            MultiStar multiStar = MultiStar.NewMultiStar(world.multiStars, pos);

            //create multistar orbiting bodies
            int bodies = 2;
            // Two stars of mass 1700 sit at angles 0 and π, 60 from the centre.
            float angleGap = MathHelper.TwoPi / bodies;
            for (int i = 0; i < bodies; i++)
            {
                float angle = i * angleGap;
                float distance = 60f;
                Vector2 position = Create.OrbitPosition(multiStar, distance, angle);
                Star star = Star.NewStar(world.stars, position, 1700f);
                world.Orbits.InitiateOrbit(multiStar, star, -40f, angle);
            }

            //create 10 random planets off each star, and more stars
            float totalRadius = 0f;
            // ArrangeOrbitTree writes the current outer radius into totalRadius, and each
            // createCustomPlanet call receives it by ref. The last argument, Next(0, 2), is 0 or
            // 1.
            world.Orbits.ArrangeOrbitTree(multiStar, out totalRadius);
            for (int i = 0; i < 10; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(multiStar, ref totalRadius, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0,2));
            }
            // FillTemp is followed by ten EaseStarsInTemp calls, and the orbit tree is then
            // arranged a second time.
            multiStar.FillTemp();
            for (int i = 0; i < 10; i++)
            {
                multiStar.EaseStarsInTemp();
            }
            world.Orbits.ArrangeOrbitTree(multiStar, out totalRadius);

            //create shields
            world.God.Create.createRandomStarShields(multiStar, 1.0f);

            return multiStar;
        }

        protected override void InitPhysicsOptions()
        {
            // Extra ships are scaled by 10, turrets by 6, life creation time by 0.1 and gravity by
            // 0.05.
            GameStats.Adjust_ExtraShips_Factor.SetOverride(true, 10f);
            GameStats.Adjust_ExtraTurrets_Factor.SetOverride(true, 6f);

            GameStats.Adjust_LifeCreationTime_Factor.SetOverride(true, .1f);

            GameStats.Adjust_Grav_Factor.SetOverride(true, .05f);
        }

        protected override void InitChallenge()
        {
            api.ClearAllMessages();
            api.AddTimedMessageToQueue(0, -1, MissionData.GetDescription(Identifier), 8f, null);

            world.DespawnAllOffscreen(400f);
            //set quarantine in place
            api.AddQuarantine(QuarantineType.Nothing, world.Player.Control.position, float.MaxValue);

            //place star
            Vector2 pos = api.SafePlayerPosition() + Funk.RandVector(3000f);
            // CustomMassValue is set just before the createCustomStar call that receives
            // Create.CustomMass. The star is placed at an offset from RandVector(3000f) around the
            // player's position.
            Create.CustomMassValue = 3800;
            float totalRadius;
            body = world.God.Create.createCustomStar(pos, 2, Create.CustomMass, out totalRadius);

            //create 10 random planets off the star
            for (int i = 0; i < 10; i++)
            {
                Planet planet = world.God.Create.createCustomPlanet(body, ref totalRadius, Create.RandMaxPlanetMass, Create.MaxedLife, world.random.Next(0, 2));
            }

            //add shiled
            world.God.Create.createRandomStarShields(body, 1.0f); 

            //re-calc orbit after children have been added
            world.Orbits.ArrangeOrbitTree(body, out totalRadius);

            // Only moons of type Star are monitored, made mission objects, given a white indicator
            // and listed; every monitor calls EnemyDefeated.
            for (int i = 0; i < body.moonOrbits.Count; i++)
            {
                if (body.moonOrbits[i].moon.bodyType == BodyType.Star)
                {
                    api.MonitorDestruction(0, EnemyDefeated, body.moonOrbits[i].moon);
                    api.AddMissionObject(body.moonOrbits[i].moon);

                    api.AddSimpleIndicator(body.moonOrbits[i].moon, Color.White, .7f);

                    activeStars.Add(body.moonOrbits[i].moon); //record when they are killed via the index
                }
            }

            // The central body is added as a mission object without a destruction monitor.
            api.AddMissionObject(body);
            begun = true;

            popup = world.RightInterface.AddBasicPopup(59, Strung.Get("challenge_units_time"), null, 0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            FormatTimeAppendToStringBuilder(0, ref popup.UnderBox.TextBuilder);

            world.Music.PlayTrack("music_discoveries", true);

        }

        private void EnemyDefeated(int eventID)
        {
            deadStars++;

            // The list is walked backwards so that RemoveAt does not skip the entry that follows a
            // removed one.
            for (int i = activeStars.Count - 1; i >= 0; i--)
            {
                if (!activeStars[i].isActive)
                {
                    activeStars.RemoveAt(i);
                }
            }

            // Because of the equality test, only the second defeat finishes the mission, and only
            // while the player controls a body; the result is the time in milliseconds.
            if (deadStars == 2 && world.Player.Control != null)
            {
                MissionDone(2f, (int)(time * 1000));
            }
        }

        public override void MissionFail(MissionFailReason reason)
        {
            base.MissionFail(reason);

            // Destruction is handled by the shared helper. Becoming a black hole through a control
            // change while unfinished, with a mission active, also ends the run with the
            // control-change failure text.
            MissionFailPlayerDestroyed(reason);

            //sometimes we need a start to fail for other reasons, such as the player becomes a black hole (failure makes more stars spawn)
            if (reason == MissionFailReason.PlayerControlChange && !challengeFinished && api.HasActiveMission
                && world.Player.Control != null && world.Player.isType(BodyType.BlackHole))
                MissionDone(3f, Strung.Get("challenges_controlchange"));
        }

        protected override void ResetChallenge()
        {
            if (popup != null)
            {
                popup.BeginFadeOut();
                popup = null;
            }

            // The clock, flag, list and counter go back to zero; the enemy body reference is left
            // as it is.
            time = 0f;
            begun = false;
            activeStars.Clear();
            deadStars = 0;
        }





    }
}
