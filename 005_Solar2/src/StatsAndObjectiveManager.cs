/*
 * Watches gameplay events and per-frame player state to record stats and complete objectives. Game
 * code calls the event methods when bodies are destroyed, orbits change, a big crunch begins or
 * missions finish, and Update runs the per-frame timers and state checks. Speed cycle, mission
 * timer and flying blind are tracked in fields shared between Update and the event methods:
 * BeginSpeedCycle starts the cycle, Update times it and may cancel it, and BigCrunchEngaged
 * finishes it. Every objective goes through TryTripObjective, which completes it and shows its
 * popup at most once.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using Power;
using Power.Core;

namespace Solar2
{
    //holds assorted detection for objectives as well as maintaining stats 
    public class StatsAndObjectiveManager
    {
        private World world;

        //timers
        private bool missionTimerActive;
        /// <summary>
        /// Grows in Update only between BeginMissionTimer and EndMissionTimer; the value is in
        /// seconds.
        /// </summary>
        private float missionTimer;

        private bool speedCycleActive;
        private float currentSpeedCycleTime;
        /// <summary>
        /// Gets the same elapsed time scaled by 252. Wherever the two are compared, a gap over one
        /// second after dividing by 252 ends the cycle without a result. After 600 s the second
        /// holds 151200, which divides back to 600.
        /// </summary>
        private float currentSpeedCycleTime2;

        //objective thresholds
        const int asteroidNursery = 15;
        const int elite = 6;
        const int grindStar = 40;
        const int shipsDestroyedByPlayerLifePlanetAmount = 100;

        /// <summary>
        /// Counted in seconds (1200 = 20 minutes). The maximum thresholds beside it are in minutes
        /// and are checked against TotalMinutes, while hoboStarTime and imLateTime are in seconds.
        /// </summary>
        const float speedCycleTime = 20.0f * 60.0f;
        const float maxSpeedCycleTime = 40.0f;
        const float hoboStarTime = 180.0f;
        const float maxHoboStarTime = 6.0f;
        const float imLateTime = 60.0f;
        const float maximLateTime = 2.0f;

        bool flyingBlindActive;
        /// <summary>
        /// Black-hole mass below which hiding the left interface arms the flying blind objective.
        /// </summary>
        const int flyingBlindMinBlackHole = 150000;

        //popups to update
        RightPopup speedCycleTimePopup;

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

        public void ShipDestroyedByPlayerLife(Ship ship)
        {
            StatsData.IncrementInteger("s_shipsDestroyedByYourLife", 1);
        }

        public void BodyDestroyedByPlayerLife(Body body)
        {
        }

        public void PlayerLifeDestroyedShip(int totalKills)
        {
            // Completes once the kill total passed in reaches 100.
            if (!ObjectiveData.IsCompleted("o_supremacy") && totalKills >= shipsDestroyedByPlayerLifePlanetAmount)
                TryTripObjective("o_supremacy");
        }

        //if the current control has a new orbit, check for size type objectives
        public void NewOrbitAroundPlayer()
        {
            Body servant = world.Player.Control;

            if (servant == null)
                return;

            //when a planet and an asteroids are in orbit
            if (servant.bodyType == BodyType.Planet)
            {
                if (!ObjectiveData.IsCompleted("o_asteroidNursery") &&
                    servant.moonOrbits.Count >= asteroidNursery)
                {
                    // Needing 15 orbits in total is only a quick pre-check; the objective needs 15
                    // asteroids. With 20 moons of which 14 are asteroids, it is not met.
                    int count = 0;
                    foreach (Orbit orbit in servant.moonOrbits)
                        if (orbit.moon.bodyType == BodyType.Asteroid)
                            count++;

                    if (count >= asteroidNursery)
                        TryTripObjective("o_asteroidNursery");
                }

                //keep track of most moons around a planet
                if (servant.moonOrbits.Count > StatsData.GetInteger("s_mostAsteroidsAroundPlanet"))
                    StatsData.SetInteger("s_mostAsteroidsAroundPlanet", servant.moonOrbits.Count);
            }

            //when multiple star systems
            else if (servant.bodyType == BodyType.MultiStar)
            {
                // The cast assumes a MultiStar body is always a MultiStar instance.
                if (!ObjectiveData.IsCompleted("o_elite") &&
                    servant.moonOrbits.Count >= elite &&
                    (servant as MultiStar).StarCount() >= elite)
                {
                    TryTripObjective("o_elite");
                }

                //keep track of largest star system
                int size = (servant as MultiStar).StarCount();
                if (size > StatsData.GetInteger("s_largestMultiStarSystem"))
                    StatsData.SetInteger("s_largestMultiStarSystem", size);

                if (size >= grindStar && !ObjectiveData.IsCompleted("o_grindStar"))
                    TryTripObjective("o_grindStar");
            }
        }

        //notification of player hitting stuff and the growth of the blackhole
        public void PlayerPlanetCollision(Body other)
        {
        }

        //notification of planet composition changing
        public void PlayerPlanetCompositionChanged()
        {
        }

        public void BeginSpeedCycle()
        {
            speedCycleActive = true;
            currentSpeedCycleTime = 0.0f;
            currentSpeedCycleTime2 = 0.0f;
        }

        public void BigCrunchEngaged()
        {
            if (flyingBlindActive)
                TryTripObjective("o_flyingBlind");

            if (speedCycleActive)
            {
                TimeSpan time = TimeSpan.FromSeconds(currentSpeedCycleTime);

                // An over-long cycle returns without resetting, leaving Update to cancel it once
                // it passes 2400 seconds.
                if (time.TotalMinutes > maxSpeedCycleTime)
                    return;

                if (Math.Abs(currentSpeedCycleTime - currentSpeedCycleTime2 / 252.0f) > 1.0f)
                    return;

                RightPopup popup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_speedcycle_over"), null, 10.0f);
                popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
                popup.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), time.Minutes, time.Seconds);

                // Zero means no record yet. Because any cycle over 40 minutes was rejected above,
                // hours are 0, so Minutes*60+Seconds equals whole seconds: 1000.7 s gives 16:40
                // and stores 1000.
                if (StatsData.GetInteger("s_fastestSpeedCycle") == 0 ||
                    time.Minutes * 60 + time.Seconds < StatsData.GetInteger("s_fastestSpeedCycle"))
                    StatsData.SetInteger("s_fastestSpeedCycle", time.Minutes * 60 + time.Seconds);

                //generate completion popup
                if (currentSpeedCycleTime <= speedCycleTime)
                    TryTripObjective("o_speedCycle");

                speedCycleActive = false;
                currentSpeedCycleTime = 0.0f;
                currentSpeedCycleTime2 = 0.0f;
            }
        }

        /// <summary>
        /// Respawning by hand cancels the speed cycle and the flying blind state.
        /// </summary>
        public void PlayerManualRespawn()
        {
            speedCycleActive = false;
            currentSpeedCycleTime = 0.0f;
            currentSpeedCycleTime2 = 0.0f;
            flyingBlindActive = false;
        }

        public void BeginMissionTimer()
        {
            missionTimer = 0.0f;
            missionTimerActive = true;
        }

        public float EndMissionTimer()
        {
            missionTimerActive = false;
            return missionTimer;
        }

        public void ImLateCheck(float time)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(time);

            // The popup appears for runs up to 2 minutes, but the objective needs 60 seconds or
            // less; 90 s shows 1:30 without completing it.
            if (timeSpan.TotalMinutes > maximLateTime)
                return;

            RightPopup popup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timepopup_over"), null, 10.0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat( Strung.Get("missions_timepopup_under"), timeSpan.Minutes, timeSpan.Seconds);

            if (time <= imLateTime)
                TryTripObjective("o_imLate");
        }

        public void HoboStarCheck(float time)
        {
            TimeSpan timeSpan = TimeSpan.FromSeconds(time);

            // Same pattern: popup up to 6 minutes, objective at 180 seconds or less.
            if (timeSpan.TotalMinutes > maxHoboStarTime)
                return;

            RightPopup popup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_timepopup_over"), null, 10.0f);
            popup.UnderBox.TextBuilder.Remove(0, popup.UnderBox.TextBuilder.Length);
            popup.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), timeSpan.Minutes, timeSpan.Seconds);

            if (time <= hoboStarTime)
                TryTripObjective("o_hoboStar");
        }

        public void MissionCompletedForAchieve(string mission)
        {
            // The list is created on first use in the current save game.
            if (Main.CurrentSaveGame.missionsForAchieves == null)
                Main.CurrentSaveGame.missionsForAchieves = new List<string>(10);

            List<string> missions = Main.CurrentSaveGame.missionsForAchieves;

            //if not already registered, register it
            if( !missions.Contains(mission) )
                missions.Add(mission);
            else
                return;

            //test for ninja
            if( missions.Contains("m_assassin1") &&
                missions.Contains("m_assassin2") &&
                missions.Contains("m_assassin3") )
            {
                TryTripObjective("o_ninja");
            }
        }

        public void MissionCompletedChallenge()
        {
            if (!ObjectiveData.IsCompleted("o_challengeNovice") &&
                MissionTrees.ChallengeAllMissionsCompleted())
                TryTripObjective("o_challengeNovice");

            if (!ObjectiveData.IsCompleted("o_challengePro") &&
                ChallengeAllMissionsHardCompleted())
                TryTripObjective("o_challengePro");
        }

        public bool ChallengeAllMissionsHardCompleted()
        {
            // Every challenge mission must be completed, and each stat must also reach hardValue
            // in the mission's direction. With lowerIsBetter and hardValue 30, a stat of 32 fails.
            if (!MissionTrees.ChallengeAllMissionsCompleted())
                return false;

            for (int i = 0; i < MissionTrees.ChallengeAllMissions.Count; i++)
            {
                string missionName = MissionTrees.ChallengeAllMissions[i];
                ChallengeMission challengeMission = world.God.Missions.GetMission(missionName) as ChallengeMission;

                if (challengeMission.lowerIsBetter)
                {
                    if (StatsData.GetInteger(challengeMission.stat) > challengeMission.hardValue)
                        return false;
                }
                else
                {
                    if (StatsData.GetInteger(challengeMission.stat) < challengeMission.hardValue)
                        return false;
                }
            }

            return true;
        }

        public void Update(float elapsed)
        {
            if (speedCycleActive)
            {
                currentSpeedCycleTime += elapsed;
                currentSpeedCycleTime2 += elapsed * 252.0f;

                // && binds tighter than ||: a star over mass 3000, or any black hole.
                if (world.Player.isType(BodyType.Star) && world.Player.Control.mass > 3000 ||
                    world.Player.isType(BodyType.BlackHole))
                {
                    if (speedCycleTimePopup == null)
                    {
                        // Made once and then retitled each frame with the running minutes and
                        // seconds.
                        speedCycleTimePopup = world.RightInterface.AddBasicPopup(59, Strung.Get("missions_speedcycle_over"), null, 0.0f);
                    }
                    if (Math.Abs(currentSpeedCycleTime - currentSpeedCycleTime2 / 252.0f) > 1.0f)
                    {
                        speedCycleActive = false;
                        currentSpeedCycleTime = 0.0f;
                        currentSpeedCycleTime2 = 0.0f;
                    }
                    else
                    {
                        TimeSpan time = TimeSpan.FromSeconds(currentSpeedCycleTime);
                        speedCycleTimePopup.UnderBox.TextBuilder.Remove(0, speedCycleTimePopup.UnderBox.TextBuilder.Length);
                        speedCycleTimePopup.UnderBox.TextBuilder.ConcatFormat(Strung.Get("missions_timepopup_under"), time.Minutes, time.Seconds);
                    }
                }

                // Leaving the default god, becoming dark matter or passing 40 minutes cancels the
                // cycle, which removes the popup on the next frame.
                if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter() || currentSpeedCycleTime > 40 * 60)
                {
                    speedCycleActive = false;
                    currentSpeedCycleTime = 0.0f;
                    currentSpeedCycleTime2 = 0.0f;
                }
            }

            else if (speedCycleTimePopup != null)
            {
                // Runs once the cycle is inactive, fading the popup and dropping the reference so
                // a new cycle makes a new one.
                speedCycleTimePopup.BeginFadeOut();
                speedCycleTimePopup = null;
            }

            if (missionTimerActive)
                missionTimer += elapsed;

            //check for super clock objective
            if (world.Player.isType(BodyType.Star) || world.Player.isType(BodyType.MultiStar))
            {
                // Needs at least 10 planets in orbit, none with negative PerpSpeed; moons that are
                // not planets are ignored.
                if (!ObjectiveData.IsCompleted("o_superClock") && world.Player.Control.PlanetsInOrbit() >= 10)
                {
                    bool success = true;
                    for (int i = 0; i < world.Player.Control.moonOrbits.Count; i++)
                    {
                        if (world.Player.Control.moonOrbits[i].moon.bodyType == BodyType.Planet &&
                            world.Player.Control.moonOrbits[i].PerpSpeed < 0.0f) //no planets orbiting the other way
                        {
                            success = false;
                            break;
                        }
                    }

                    if (success)
                        TryTripObjective("o_superClock");
                }
            }

            if (world.Player.isType(BodyType.BlackHole))
            {
                // Below the mass threshold the flag follows the hidden interface; at or above it,
                // the flag can only be cleared. Growing past the threshold with the interface
                // never shown keeps it set for BigCrunchEngaged.
                if (world.Player.Control.mass < flyingBlindMinBlackHole)
                {
                    if (world.LeftInterface.InterfaceVisible)
                        flyingBlindActive = false;
                    else
                        flyingBlindActive = true;
                }
                else if (world.LeftInterface.InterfaceVisible)
                    flyingBlindActive = false;

                if (!GameStats.IsDefaultGod() || world.Player.isDarkMatter())
                    flyingBlindActive = false;
            }
            else
                flyingBlindActive = false;
        }

        public void TryTripObjective(string objectiveName)
        {
            // Marking the objective complete before showing the popup means repeat calls never
            // show it twice.
            if (ObjectiveData.IsCompleted(objectiveName))
                return;

            ObjectiveData.SetCompleted(objectiveName, true);
            world.RightInterface.AddObjectivePopup(objectiveName, ObjectiveCompletionLevel.Complete);
        }

        //shortcut functions for tripping objectives

        public static bool CheckIntegerObjectiveStat(string objectiveName, int amountDesired, string statName)
        {
            // An objective that is already complete reports false, so callers never trip it again;
            // otherwise the stat must reach the desired amount.
            if (ObjectiveData.IsCompleted(objectiveName))
                return false;

            return (StatsData.GetInteger(statName) >= amountDesired);
        }

        public static bool CheckFloatObjectiveStat(string objectiveName, float amountDesired, string statName)
        {
            if (ObjectiveData.IsCompleted(objectiveName))
                return false;

            // Same check as the integer version, applied to a float stat.
            return (StatsData.GetFloat(statName) >= amountDesired);
        }

    }
}
