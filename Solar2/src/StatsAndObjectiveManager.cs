/*
 * Turns gameplay events and per-frame checks into saved statistics and completed objectives. Game
 * code calls the event methods (ship kills, new orbits, big crunch, respawn, mission timing and
 * completion) and calls Update each frame. Conditions that pass go through TryTripObjective, which
 * marks an objective complete once and shows its popup. A speed-cycle run starts with
 * BeginSpeedCycle and is timed in Update by two counters that must agree. It shows a live timer
 * once the player is a heavy star or a black hole, and it is scored in BigCrunchEngaged. Several
 * checks are skipped during challenge missions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public class StatsAndObjectiveManager
    {
        World world;

        /// <summary>
        /// Needed both as the planet's moon-orbit count and as its count of asteroid moons.
        /// </summary>
        const int asteroidNursery = 15;

        /// <summary>
        /// Needed both as the multi-star's orbit count and as its star count.
        /// </summary>
        const int elite = 6;

        const int grindStar = 40;

        /// <summary>
        /// Kill total at which o_supremacy trips.
        /// </summary>
        const int shipsDestroyedByPlayerLifePlanetAmount = 100;    

        /// <summary>
        /// In seconds: a run of 20 minutes or less earns o_speedCycle.
        /// </summary>
        const float speedCycleTime = 1200f;

        /// <summary>
        /// In minutes: Update cancels a run that passes 40 minutes, which is 2400 seconds.
        /// </summary>
        const float maxSpeedCycleTime = 40f;

        /// <summary>
        /// In seconds (3 minutes) for o_hoboStar; maxHoboStarTime is in minutes and caps the popup.
        /// </summary>
        const float hoboStarTime = 60f * 3f;

        const float maxHoboStarTime = 6f;

        /// <summary>
        /// In seconds for o_imLate; maximLateTime is in minutes and caps the popup.
        /// </summary>
        const float imLateTime = 60f;

        const float maximLateTime = 2f;

        const int flyingBlindMinBlackHole = 150000;

        bool missionTimerActive = false;

        /// <summary>
        /// Grows in Update only while missionTimerActive is set.
        /// </summary>
        float missionTimer = 0;

        bool speedCycleActive = false;

        float currentSpeedCycleTime = 0;

        /// <summary>
        /// Accumulates elapsed times 252; divided back by 252 it should match
        /// currentSpeedCycleTime, and a gap of more than 1 second cancels the run.
        /// </summary>
        float currentSpeedCycleTime2 = 0;

        bool flyingBlindActive = false;

        /// <summary>
        /// Live timer popup for a speed-cycle run, created once and faded out when the run ends.
        /// </summary>
        RightPopup speedCycleTimePopup = null;
        


        public StatsAndObjectiveManager(World world)
        {
            this.world = world;
        }

        public void AsteroidDestroyedByPlayerCollision(Body body)
        {


           
        }

        public void PlanetDestroyedByPlayerCollision(Body body)
        {           
            
           
        }

        public void StarDestroyedByPlayerCollision(Body body)
        {
          
           
        }

        public void ShipDestroyedByPlayerCollision(Ship ship)
        {            
          

        }

        public void ShipDestroyedByPlayerWithOwnPlanet(Ship ship)
        {            
          
        }

        /// <summary>
        /// Adds one to the saved count for each ship.
        /// </summary>
        public void ShipDestroyedByPlayerLife(Ship ship)
        {
            
            StatsData.IncrementInteger("s_shipsDestroyedByYourLife",1);
        }

        public void BodyDestroyedByPlayerLife(Body body)
        {
            
        }

        
        /// <summary>
        /// totalKills comes from the caller; nothing is counted here.
        /// </summary>
        public void PlayerLifeDestroyedShip(int totalKills)
        {
            if (world.God.Missions.HasActiveMission)
            {
                if (world.God.Missions.IsChallengeMission)
                {
                    return;
                }
            }
            if (!ObjectiveData.IsCompleted("o_supremacy"))
            {
                if(totalKills>=shipsDestroyedByPlayerLifePlanetAmount)
                {
                    TryTripObjective("o_supremacy");
                }
               
            }
        }

        public void NewOrbitAroundPlayer()
        {
            Body body = world.Player.Control;

            if (body == null)
            {
                return;
            }

            if (world.God.Missions.HasActiveMission)
            {
                if(world.God.Missions.IsChallengeMission)
                {
                    return;
                }
            }

            if(body.bodyType==BodyType.Planet)
            {
                if (!ObjectiveData.IsCompleted("o_asteroidNursery"))
                {                    
                    // Total orbits are checked first because fewer than 15 orbits cannot hold 15
                    // asteroids; only after that are the asteroid moons counted.
                    if(body.moonOrbits.Count>= asteroidNursery)
                    {
                        int astCount = 0;
                        foreach (Orbit orbit in body.moonOrbits)
                        {
                            if(orbit.moon.bodyType==BodyType.Asteroid)
                            {
                                astCount++;
                            }
                        }

                        if(astCount>= asteroidNursery)
                        TryTripObjective("o_asteroidNursery");
                    }
                    
                }
                // The record stores the count of all moon orbits, not only asteroids.
                if (body.moonOrbits.Count > StatsData.GetInteger("s_mostAsteroidsAroundPlanet"))
                {
                    StatsData.SetInteger("s_mostAsteroidsAroundPlanet", body.moonOrbits.Count);
                }
            }

            if (body.bodyType == BodyType.MultiStar)
            {               

                if(!ObjectiveData.IsCompleted("o_elite"))
                {                    
                    if(body.moonOrbits.Count>=elite)
                    {
                        // Needs at least 6 orbits and at least 6 stars.
                        if ((body as MultiStar).StarCount() >= elite)
                            TryTripObjective("o_elite");
                    }
                }

                // A body typed MultiStar is cast to MultiStar, and its star count feeds both the
                // record and o_grindStar at 40 stars.
                int multiStarCount = (body as MultiStar).StarCount();
                if (multiStarCount > StatsData.GetInteger("s_largestMultiStarSystem"))
                    StatsData.SetInteger("s_largestMultiStarSystem", multiStarCount);

                if (multiStarCount >= grindStar)
                {
                    if (!ObjectiveData.IsCompleted("o_grindStar"))
                    {
                        TryTripObjective("o_grindStar");
                    }
                }
            }
        }

        public void PlayerPlanetCollision(Body other)
        {          
        }

        public void PlayerPlanetCompositionChanged()
        {           
        }

        /// <summary>
        /// Starts the run from zero on both counters.
        /// </summary>
        public void BeginSpeedCycle()
        {
            speedCycleActive = true;
            currentSpeedCycleTime = 0;
            currentSpeedCycleTime2 = 0;
        }

        public void BigCrunchEngaged()
        {

            // Flying blind is not cleared here, so it stays set after a crunch until Update or a
            // respawn clears it.
            if(flyingBlindActive)
            {
                TryTripObjective("o_flyingBlind");
            }

            if (speedCycleActive)
            {

               

                TimeSpan worth = TimeSpan.FromSeconds(currentSpeedCycleTime);

                // Beyond 40 minutes, nothing is recorded.
                if(worth.TotalMinutes>40f)
                {
                    return;
                }
                
                // If the counters disagree by more than a second, the check also ends without
                // recording anything.
                if (Math.Abs(currentSpeedCycleTime - currentSpeedCycleTime2 / 252f) > 1f)
                {
                    return;
                }

               

                RightPopup RData = this.world.RightInterface.AddBasicPopup(59, Strung.Get("missions_speedcycle_over"), null, 10f);
                RData.UnderBox.TextBuilder.Remove(0, RData.UnderBox.TextBuilder.Length);
                RData.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), (int)worth.Minutes, (int)worth.Seconds);
                // Stored as whole seconds, with 0 meaning no record yet. Because runs over 40
                // minutes returned above, Minutes*60+Seconds equals the full second count; for
                // example, 1000.7 s gives 16*60+40 = 1000.
                if (StatsData.GetInteger("s_fastestSpeedCycle") == 0 || worth.Minutes * 60 + worth.Seconds < StatsData.GetInteger("s_fastestSpeedCycle"))
                {
                    StatsData.SetInteger("s_fastestSpeedCycle", worth.Minutes * 60 + worth.Seconds);
                }

                // The objective is awarded only for runs of 1200 seconds or less; slower runs
                // still get the popup and the record.
                if (currentSpeedCycleTime<=speedCycleTime)
                {                   
                    TryTripObjective("o_speedCycle");

                }


                speedCycleActive = false;
                currentSpeedCycleTime = 0;
                currentSpeedCycleTime2 = 0;
            }
        }

        /// <summary>
        /// Respawning cancels a speed-cycle run and clears the flying-blind flag.
        /// </summary>
        public void PlayerManualRespawn()
        {
            speedCycleActive = false;
            currentSpeedCycleTime = 0;
            currentSpeedCycleTime2 = 0;

            flyingBlindActive = false;
        }

        public void BeginMissionTimer()
        {
            missionTimer = 0;
            missionTimerActive = true;   
        }

        /// <summary>
        /// Stops counting but keeps the value; BeginMissionTimer resets it.
        /// </summary>
        public float EndMissionTimer()
        {
            missionTimerActive = false;
            return missionTimer;
        }

        /// <summary>
        /// time is in seconds. Over 2 minutes nothing happens; up to 2 minutes a popup shows the
        /// time; only 60 seconds or less trips o_imLate. For example, 90 seconds passes 1 and 30 to
        /// the popup text but trips nothing.
        /// </summary>
        public void ImLateCheck(float time)
        {
            
            TimeSpan worth = TimeSpan.FromSeconds(time);
            if(worth.TotalMinutes>maximLateTime)
            {
                return;
            }


            RightPopup RData = this.world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timepopup_over"), null, 10f);
            RData.UnderBox.TextBuilder.Remove(0, RData.UnderBox.TextBuilder.Length);
            RData.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), (int)worth.Minutes, (int)worth.Seconds);

            if (time <= imLateTime)
            {
                TryTripObjective("o_imLate");                
            }
        }

        /// <summary>
        /// Same pattern with a 6-minute popup cap and a 180-second objective limit: 240 seconds
        /// passes 4 and 0 to the popup without tripping o_hoboStar.
        /// </summary>
        public void HoboStarCheck(float time)
        {

            TimeSpan worth = TimeSpan.FromSeconds(time);
            if (worth.TotalMinutes > maxHoboStarTime)
            {
                return;
            }

            RightPopup RData = this.world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timepopup_over"), null, 10f);
            RData.UnderBox.TextBuilder.Remove(0, RData.UnderBox.TextBuilder.Length);
            RData.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), (int)worth.Minutes, (int)worth.Seconds);

            if (time <= hoboStarTime)
            {
                TryTripObjective("o_hoboStar");
            }
        }

        public void MissionCompletedForAchieve(string mission)
        {
            // The list lives in the save game and is created on first use.
            if (Main.CurrentSaveGame.missionsForAchieves == null)
                Main.CurrentSaveGame.missionsForAchieves = new List<string>(10);
            List<string> mList = Main.CurrentSaveGame.missionsForAchieves;
            //not in list
            if (!mList.Contains(mission))
                mList.Add(mission);
            else
                return;

            // A mission already in the list returns before this check, so o_ninja is tested only
            // when a new id arrives, and it needs all three assassin ids.
            if (mList.Contains("m_assassin1") && mList.Contains("m_assassin2") && mList.Contains("m_assassin3"))
                TryTripObjective("o_ninja");
        }

        /// <summary>
        /// Novice needs every challenge mission completed; Pro also needs the hard targets checked
        /// below.
        /// </summary>
        public void MissionCompletedChallenge()
        {
            if (!ObjectiveData.IsCompleted("o_challengeNovice"))
            {
                if (MissionTrees.ChallengeAllMissionsCompleted())
                    TryTripObjective("o_challengeNovice");
            }

            if (!ObjectiveData.IsCompleted("o_challengePro"))
            {
                if (ChallengeAllMissionsHardCompleted())
                    TryTripObjective("o_challengePro");
            }


        }

        public bool ChallengeAllMissionsHardCompleted()
        {

            if (!MissionTrees.ChallengeAllMissionsCompleted())
                return false;

            // Each challenge mission's stat must reach hardValue in its own direction, and equal
            // counts as reaching it. For example, with lowerIsBetter and a hardValue of 30, a stat
            // of 30 passes and 31 fails.
            for (int i = 0; i < MissionTrees.ChallengeAllMissions.Count; i++)
            {
                string mID = MissionTrees.ChallengeAllMissions[i];
                ChallengeMission cm = world.God.Missions.GetMission(mID) as ChallengeMission;

                if (cm.lowerIsBetter)
                {
                    if (StatsData.GetInteger(cm.stat) > cm.hardValue)
                        return false;
                }
                else
                {
                    if (StatsData.GetInteger(cm.stat) < cm.hardValue)
                        return false;
                }

            }

            return true;
        }

        public void Update(float elapsed)
        {


            if(speedCycleActive)
            {
                currentSpeedCycleTime += elapsed;
                // Second counter for the agreement check, used both below and in BigCrunchEngaged.
                currentSpeedCycleTime2 += elapsed*252f;

                // By operator precedence, this reads as (a star with mass over 2000) or a black
                // hole.
                if (world.Player.isType(BodyType.Star) && world.Player.Control.mass > 2000f || world.Player.isType(BodyType.BlackHole))
                {

                    if (speedCycleTimePopup == null)
                    {
                        // Created only once per run; later frames just rewrite its text.
                        speedCycleTimePopup = this.world.RightInterface.AddBasicPopup(59, Strung.Get("missions_speedcycle_over"), null, 0f);
                       
                    }

                    if (Math.Abs(currentSpeedCycleTime - currentSpeedCycleTime2 / 252f) > 1f)
                    {
                        speedCycleActive = false;
                        currentSpeedCycleTime = 0;
                        currentSpeedCycleTime2 = 0;
                    }
                    else
                    {
                        TimeSpan worth = TimeSpan.FromSeconds(currentSpeedCycleTime);

                        speedCycleTimePopup.UnderBox.TextBuilder.Remove(0, speedCycleTimePopup.UnderBox.TextBuilder.Length);
                        speedCycleTimePopup.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), (int)worth.Minutes, (int)worth.Seconds);
                    }
                }


               
                // A non-default god or a dark-matter player cancels the run; otherwise a run past
                // 2400 seconds is cancelled.
                if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter())
                {
                    speedCycleActive = false;
                    currentSpeedCycleTime = 0;
                    currentSpeedCycleTime2 = 0;
                }
                else if (currentSpeedCycleTime > maxSpeedCycleTime * 60f)
                {
                    speedCycleActive = false;
                    currentSpeedCycleTime = 0;
                    currentSpeedCycleTime2 = 0;
                }

                

            }
            else
            {
                // A run cancelled above keeps its popup until the next Update reaches this branch.
                if (speedCycleTimePopup != null)
                {
                    speedCycleTimePopup.BeginFadeOut();
                    speedCycleTimePopup = null;
                }
            }




            if (missionTimerActive)
            {
                // This runs before the challenge-mission return, so the timer also counts during
                // challenge missions.
                missionTimer += elapsed;
               
            }

            if (world.God.Missions.HasActiveMission)
            {
                if (world.God.Missions.IsChallengeMission)
                {
                    return;
                }
            }

            if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                if (!ObjectiveData.IsCompleted("o_superClock"))
                {

                    // Needs at least 10 planets, and every planet orbit needs a PerpSpeed of zero
                    // or more; non-planet moons are ignored.
                    if (world.Player.Control.PlanetsInOrbit() >= 10)
                    {
                        bool isIt = true;
                        for(int i = 0; i<world.Player.Control.moonOrbits.Count; i++)
                        {
                            if(world.Player.Control.moonOrbits[i].moon.bodyType==BodyType.Planet)
                            {
                                if(world.Player.Control.moonOrbits[i].PerpSpeed < 0)
                                {
                                    isIt = false;
                                    break;
                                }
                            }
                        }

                        if (isIt)
                        {
                            TryTripObjective("o_superClock");
                        }
                   }
                }
            }


            // Flying blind survives only while the player stays a black hole under the default god
            // without dark matter.
            if (world.Player.isType(BodyType.BlackHole))
            {
                if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter())
                {
                    flyingBlindActive = false;
                }
            }
            else
            {
                flyingBlindActive = false;
            }

        }

        public void FlyingBlindBegin()
        {
            flyingBlindActive = true;
        }

        /// <summary>
        /// Does nothing once an objective is complete, so callers may call it repeatedly.
        /// </summary>
        public void TryTripObjective(string objectiveName)
        {
            if (ObjectiveData.IsCompleted(objectiveName))
                return;

            ObjectiveData.SetCompleted(objectiveName, true);            
            world.RightInterface.AddObjectivePopup(objectiveName, ObjectiveCompletionLevel.Complete);
            
        }

        /// <summary>
        /// Returns false once the objective is complete; otherwise returns whether the integer stat
        /// has reached amountDesired.
        /// </summary>
        public static bool CheckIntegerObjectiveStat(string objectiveName, int amountDesired, string statName)
        {
            if (ObjectiveData.IsCompleted(objectiveName))
                return false;

            return StatsData.GetInteger(statName) >= amountDesired;
        }

        /// <summary>
        /// Float counterpart of the check above.
        /// </summary>
        public static bool CheckFloatObjectiveStat(string objectiveName, float amountDesired, string statName)
        {
            if (ObjectiveData.IsCompleted(objectiveName))
                return false;

            return StatsData.GetFloat(statName) >= amountDesired;
        }
    }
}
