/*
 * Coordinates one world. Each frame it derives GameStage and LifeStage from the body the player
 * controls. A GameStage change outside the endgame swaps the active spawn seeds through
 * ChangeToStage, and BeginEndgame clears the seeds and starts the matching scripted sequence. It
 * also keeps map indicators for black holes in step with the player. CreateMissionAPI must run
 * before Update, ChangeToStage or BeginEndgame, because Seeds and Missions are only created there.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using Power;
using PowerRuntime;

namespace Solar2
{
    public class God
    {
        public World world;

        public SeedManager Seeds;
        public Create Create;
        public EndGame EndGameScenes;

        public FinalCutscene FinalCutscene;

        public MissionAPI Missions;

        /// <summary>
        /// While true, Update never reseeds, so a scripted sequence runs without the stage logic
        /// interfering.
        /// </summary>
        public bool isEndgame { get { return GameStage == GameStage.BigCrunch || GameStage == GameStage.BigBang || GameStage == GameStage.Final; } }
        public GameStage GameStage = GameStage.None;
        public LifeStage LifeStage = LifeStage.None;


        /// <summary>
        /// Maps each black hole to its indicator; the list is a reusable buffer so removals happen
        /// after the dictionary enumeration ends.
        /// </summary>
        private Dictionary<Body, Indicator> blackHoleIndicators = new Dictionary<Body, Indicator>(10);
        private List<Body> blackHolesToRemove = new List<Body>(10);

        public God(World world)
        {
            this.world = world;
            Create = new Create(world);
            EndGameScenes = new EndGame(world);
            // FinalCutscene loads its content in its constructor, so world.epsilon.content must be
            // ready when God is built.
            FinalCutscene = new FinalCutscene(world, world.epsilon.content);
            
        }

        public void CreateMissionAPI()
        {
            Seeds = new SeedManager(world);
            Missions = new MissionAPI(world);
        }

        /// <summary>
        /// Clears all seeds and adds one seed per object kind, positioned from the camera centre. A
        /// stage not listed here ends up with no seeds, though GameStage is still set.
        /// </summary>
        public void ChangeToStage(GameStage newStage)
        {
            Seeds.ClearSeeds();
            Vector2 start = world.Camera.CameraCenter();

            switch (newStage)
            {
                case GameStage.Asteroid:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), start, 1000, 1500, 700);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), start, 3000, 5000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), start, 3000, 8000, 1000);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), start, 10000, 18000, 800); 
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.SmallPlanet:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), start, 1000, 2000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), start, 2000, 5000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanet), start, 3000, 8000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), start, 4000, 8000, 1000);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), start, 5000, 18000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.LargePlanet:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), start, 1000, 2000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), start, 2000, 4000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), start, 3000, 8000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), start, 4000, 8000, 1000);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageSmall), start, 5000, 12000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.SmallStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), start, 1500, 3000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), start, 2000, 5000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), start, 4000, 8000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), start, 4000, 8000, 1000);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), start, 6000, 14000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.MedianStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), start, 1500, 3500, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), start, 2000, 5000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), start, 5000, 9000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), start, 5000, 10000, 1500);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), start, 6000, 12000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.LargeStar:
                // Large single stars and multi-star systems share one seed set.
                case GameStage.MultiStar:
                    Seeds.AddSeed(new SeedSystem(Create.createLargeAsteroidField), start, 1500, 3000, 800); 
                    Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), start, 3000, 7000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), start, 2000, 9000, 600);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), start, 5000, 10000, 1500);
                    Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), start, 6000, 18000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 60000, 300000, 3000);
                    break;
                case GameStage.BlackHole:
                    Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), start, 1500, 2000, 800);
                    Seeds.AddSeed(new SeedSystem(Create.createPlanet), start, 2000, 5000, 500);
                    Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), start, 3000, 5000, 1100);
                    Seeds.AddSeed(new SeedSystem(Create.createMediumNomadFleet), start, 4000, 7000, 600);
                    // Only the black-hole stage gives createBlackHole numbers this small; every
                    // other stage uses 60000 and 300000.
                    Seeds.AddSeed(new SeedSystem(Create.createBlackHole), start, 8000, 14000, 3500);
                    break;
            }

            GameStage = newStage;
        }

        public void BeginEndgame(GameStage endGame)
        {
            // Only repeating the same endgame throws; moving from BigCrunch to BigBang is allowed.
            if(isEndgame && GameStage == endGame)
                throw new Exception("Can't do a second duplicate endgame : " + endGame.ToString());
            GameStage = endGame;
            // Clearing seeds stops new bodies from spawning during the sequence.
            Seeds.ClearSeeds();
            switch (endGame)
            {
                case GameStage.BigBang:
                    EndGameScenes.bigBang.Start();
                    break;
                case GameStage.BigCrunch:
                    EndGameScenes.bigSuck.Start();
                    world.WorldObjectives.BigCrunchEngaged();
                    break;
                case GameStage.Final:
                    FinalCutscene.Play();
                    break;
            }
        }

        /// <summary>
        /// Sub-systems are updated first, then the stages are recomputed from the player's current
        /// body.
        /// </summary>
        public void Update(float elapsed)
        {
            Missions.Update(elapsed);
            Seeds.Update(elapsed);
            EndGameScenes.Update(elapsed);
            FinalCutscene.Update(elapsed);


            if (world.Player.Control != null)
            {
                //Game Stage
                Body control = world.Player.Control;
                // Body types not listed stay None. Outside the endgame this also triggers
                // ChangeToStage(None), which leaves no seeds.
                GameStage newGameStage = GameStage.None;
                switch (control.bodyType)
                {
                    case BodyType.Asteroid:
                        newGameStage = GameStage.Asteroid;
                        break;
                    case BodyType.Planet:
                        // A planet of mass 79.9 counts as SmallPlanet; 80 and above counts as
                        // LargePlanet.
                        newGameStage = control.mass < 80 ? GameStage.SmallPlanet : GameStage.LargePlanet;
                        break;
                    case BodyType.Star:
                        // Under 1500 is a small star, 1500 up to but not including 2000 is median,
                        // and 2000 or more is large.
                        if (control.mass < 1500)
                            newGameStage = GameStage.SmallStar;
                        else if (control.mass >= 1500 && control.mass < 2000)
                            newGameStage = GameStage.MedianStar;
                        else
                            newGameStage = GameStage.LargeStar;
                        break;
                    case BodyType.MultiStar:
                        newGameStage = GameStage.MultiStar;
                        break;
                    case BodyType.BlackHole:
                        newGameStage = GameStage.BlackHole;
                        break;
                }

                if (newGameStage != GameStage && !isEndgame)
                {
                    ChangeToStage(newGameStage);
                }


                //Life Stage
                LifeStage newLifeStage = LifeStage.None;
                switch (control.bodyType)
                {
                    case BodyType.Asteroid:
                    case BodyType.BlackHole:
                        newLifeStage = LifeStage.NoLife;
                        break;
                    case BodyType.Planet:
                        Planet planet = control as Planet;
                        // Life phases up to 2 count as Small and higher phases as Medium.
                        if (planet.life.isLife)
                            newLifeStage = planet.life.phase <= 2 ? LifeStage.Small : LifeStage.Medium;
                        else
                            newLifeStage = LifeStage.NoLife;
                        break;
                    case BodyType.Star:
                    case BodyType.MultiStar:
                        // Total phase 0 means NoLife, 1–10 Small, 11–20 Medium, above 20 Large. A
                        // negative total matches no branch and leaves None.
                        int phase = control.TotalPhase();
                        if (phase == 0)
                            newLifeStage = LifeStage.NoLife;
                        else if (phase > 0 && phase <= 10)
                            newLifeStage = LifeStage.Small;
                        else if (phase > 10 && phase <= 20)
                            newLifeStage = LifeStage.Medium;
                        else if (phase > 20 && phase <= 40)
                            newLifeStage = LifeStage.Large;
                        else if (phase > 40)
                            newLifeStage = LifeStage.Large;
                        // The threshold is ten per XP level plus ten; with four levels it would be
                        // 50. It is skipped while an active mission is a challenge.
                        if (phase >= 10 * (GameStats.Life_XPLevels.Length+1) && (!Missions.HasActiveMission || !Missions.IsChallengeMission))
                        {
                            world.WorldObjectives.TryTripObjective("o_overCrowding");
                        }
                        break;
                }

                if (newLifeStage != LifeStage)
                {
                    LifeStage = newLifeStage;
                }
            }


            if (world.Player.Control != null)
            {
                for (int i = 0; i < world.blackHoles.objects.Count; i++)
                {
                    BlackHole bh = world.blackHoles.objects[i];
                    // Inactive holes and the one the player controls never get an indicator.
                    if (!bh.isActive || world.Player.isControl(bh)) continue;


                    // In the black-hole stage only holes at least as heavy as the player are
                    // marked. With a player of mass 100, a hole of 120 is marked; once the player
                    // reaches 130 its indicator is removed.
                    if (GameStage == GameStage.BlackHole)
                    {
                        if (bh.mass < world.Player.Control.mass && blackHoleIndicators.ContainsKey(bh))
                        {
                            blackHoleIndicators[bh].Remove();
                            blackHoleIndicators.Remove(bh);
                        }
                        else if (bh.mass >= world.Player.Control.mass && !blackHoleIndicators.ContainsKey(bh))
                        {
                            Indicator i2 = world.Indicators.AddBlackHoleIndicator(bh);
                            blackHoleIndicators.Add(bh, i2);
                        }
                    }
                    else
                    {
                        if (!blackHoleIndicators.ContainsKey(bh))
                        {
                            Indicator i2 = world.Indicators.AddBlackHoleIndicator(bh);
                            blackHoleIndicators.Add(bh, i2);
                        }
                    }
                }

                // Holes that went inactive are collected first and removed after enumeration,
                // since the dictionary can't change while it is enumerated.
                foreach (var pair in blackHoleIndicators)
                {
                    if (!pair.Key.isActive)
                        blackHolesToRemove.Add(pair.Key);
                }

                while (blackHolesToRemove.Count > 0)
                {
                    blackHoleIndicators.Remove(blackHolesToRemove[0]);
                    blackHolesToRemove.RemoveAt(0);
                }

            }
            else
            {
                // With no controlled body, every indicator is removed and the map emptied.
                if (blackHoleIndicators.Count > 0)
                {
                    //remove all
                    foreach (var pair in blackHoleIndicators)//cant change during enumeration so this happens
                        pair.Value.Remove();

                    blackHoleIndicators.Clear();
                }
            }


        }
    }
}
