/*
 * Tracks which stage of the game the player is in and keeps world generation in step with it. Each
 * Update derives a GameStage from the controlled body's type and mass, and outside the endgame it
 * reseeds the world through ChangeToStage. It also derives a LifeStage and keeps one indicator per
 * relevant black hole. BeginEndgame moves into the big crunch, big bang or final cutscene and
 * starts the matching script from EndGame or FinalCutscene. CreateMissionAPI must run before
 * Update, ChangeToStage or BeginEndgame, because Seeds and Missions are only created there.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace Solar2 {
	public class God {

		public World world;

		public SeedManager Seeds;
		public Create Create;
		public EndGame EndGameScenes;
		public FinalCutscene FinalCutscene;

		public MissionAPI Missions;

		public GameStage GameStage;
		public LifeStage LifeStage;
		/// <summary>
		/// While this is true, Update will not change GameStage from the player's body.
		/// </summary>
		public bool isEndgame { get { return GameStage == GameStage.BigCrunch ||
											 GameStage == GameStage.BigBang ||
											 GameStage == GameStage.Final; } }

		/// <summary>
		/// Keyed by black hole, so each one gets at most one indicator.
		/// </summary>
		private Dictionary<Body, Indicator> blackHoleIndicators = new Dictionary<Body, Indicator>(10);
		/// <summary>
		/// Reused scratch list: keys are gathered here first because removing from a Dictionary
		/// inside its own foreach throws.
		/// </summary>
		private List<Body> blackHolesToRemove = new List<Body>(10);

		public God(World world) {
			this.world = world;
			Create = new Create(world);
			EndGameScenes = new EndGame(world);
			FinalCutscene = new FinalCutscene(world, world.epsilon.content);
		}

		public void CreateMissionAPI() {
			Seeds = new SeedManager(world);
			Missions = new MissionAPI(world);
		}


		/// <summary>
		/// Clears every seed and adds a new set centred on the camera. Every case includes
		/// createBlackHole, whose numbers drop from 120000–250000 to 8000–14000 in the BlackHole
		/// stage.
		/// </summary>
		public void ChangeToStage(GameStage newStage) {


			Seeds.ClearSeeds();
			Vector2 position = world.Camera.CameraCenter();

			switch (newStage) {
				case GameStage.Asteroid:
					Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), position, 1000, 1500, 700f);
					Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), position, 3000, 5000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), position, 3000, 10000, 1000f);
					Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), position, 10000, 18000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;

				case GameStage.SmallPlanet:
					Seeds.AddSeed( new SeedSystem(Create.createMediumAsteroidField), position, 1000, 2000, 800);
					Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), position, 2000, 5000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createPlanet), position, 3000, 8000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), position, 4000, 10000, 1000f);
					Seeds.AddSeed(new SeedSystem(Create.createSmallNomadFleet), position, 5000, 14000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;

				case GameStage.LargePlanet:
					Seeds.AddSeed( new SeedSystem(Create.createMediumAsteroidField), position, 1000, 2000, 800);
					Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), position, 2000, 4000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSystemLife), position, 3000, 8000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), position, 4000, 10000, 1000f);
					Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageSmall), position, 5000, 12000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;

				case GameStage.SmallStar:
					Seeds.AddSeed( new SeedSystem(Create.createLargeAsteroidField), position, 1500, 3000, 800);
					Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), position, 2000, 5000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), position, 4000, 8000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageSmall), position, 5000, 10000, 1000f);
					Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), position, 6000, 14000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;
				
				case GameStage.MedianStar:
					Seeds.AddSeed( new SeedSystem(Create.createLargeAsteroidField), position, 1500, 3500, 800);
					Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), position, 2000, 5000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), position, 5000, 9000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), position, 6000, 12000, 1500f);
					Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), position, 6000, 12000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;
				
				case GameStage.LargeStar:
				// LargeStar and MultiStar share one seed set.
				case GameStage.MultiStar:
					Seeds.AddSeed( new SeedSystem(Create.createLargeAsteroidField), position, 1500, 3500, 800);
					Seeds.AddSeed(new SeedSystem(Create.createSmallPlanet), position, 4000, 7000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createPlanetOnLifeStageSoloLife), position, 3000, 9000, 600f);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystemOnLifeStageLarge), position, 6000, 12000, 1500f);
					Seeds.AddSeed(new SeedSystem(Create.createNomadsOnLifeStageLarge), position, 6000, 12000, 800f);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 120000, 250000, 3000f);
					break;
//*****************************************************************
//BLACK HOLE TREE
//*****************************************************************
				case GameStage.BlackHole:
					Seeds.AddSeed(new SeedSystem(Create.createMediumAsteroidField), position, 1500, 2000, 800);
					Seeds.AddSeed(new SeedSystem(Create.createPlanet), position, 2000, 5000, 500);
					Seeds.AddSeed(new SeedSystem(Create.createSolarSystem), position, 3000, 5000, 1100);
					Seeds.AddSeed(new SeedSystem(Create.createMediumNomadFleet), position, 4000, 7000, 600);
					Seeds.AddSeed(new SeedSystem(Create.createBlackHole), position, 8000, 14000, 4000);
					break;
			}

			// Stages without a case, such as None and the endgame stages, still clear the seeds
			// and are recorded.
			GameStage = newStage;
		}

		public void BeginEndgame(GameStage endGame) {
			// Only the same endgame twice is refused. Moving from BigCrunch to BigBang is allowed,
			// and the bigSuck script relies on that.
			if (isEndgame && GameStage == endGame) {
				throw new Exception("Can't do a second duplicate endgame : " + endGame);
			}

			GameStage = endGame;
			Seeds.ClearSeeds();

			switch (endGame) {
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
		/// Advances missions, seeds and both cutscene scripts before working out the player's
		/// stage.
		/// </summary>
		public void Update(float elapsed) {
			Missions.Update(elapsed);
			Seeds.Update(elapsed);
			EndGameScenes.Update(elapsed);
			FinalCutscene.Update(elapsed);

			//Check the player life and stage and what not today.
			Body control = world.Player.Control;
			if (control != null) {
				GameStage newGameStage = GameStage.None;
				switch (control.bodyType) {
					case BodyType.Asteroid: newGameStage = GameStage.Asteroid; break;
					// A planet under mass 80 is SmallPlanet. Stars under 1500 are small, 1500 up
					// to 2000 median, and 2000 or more large; for example, mass 1800 gives
					// MedianStar.
					case BodyType.Planet: newGameStage = control.mass < 80f ? GameStage.SmallPlanet : GameStage.LargePlanet ; break;
					case BodyType.Star:
						if (control.mass < 1500f) { newGameStage = GameStage.SmallStar;  }
						else if (control.mass >= 1500f && control.mass < 2000f) { newGameStage = GameStage.MedianStar; }
						else { newGameStage = GameStage.LargeStar; }
						break;
					case BodyType.MultiStar: newGameStage = GameStage.MultiStar; break;
					case BodyType.BlackHole: newGameStage = GameStage.BlackHole; break;
				}

				// After BigBangOver resets the stage to None, this check reseeds for the new
				// asteroid on the next tick.
				if (newGameStage != GameStage && !isEndgame) {
					ChangeToStage(newGameStage);
				}

				LifeStage newLife = LifeStage.None;
				switch (control.bodyType) {
					case BodyType.Asteroid:
					case BodyType.BlackHole:
						newLife = LifeStage.NoLife;
						break;
					case BodyType.Planet:
						Planet planet = control as Planet;
						if (planet.life.isLife) {
							// A living planet at phase 0 to 2 counts as Small life; higher phases
							// count as Medium.
							if (planet.life.phase <= 2) { newLife = LifeStage.Small; }
							else { newLife = LifeStage.Medium; }
						}
						else { newLife = LifeStage.NoLife; }
						break;
					case BodyType.Star:
					case BodyType.MultiStar:
						// Total phase 0 means no life, 1 to 10 Small, 11 to 20 Medium, and
						// anything above 20 Large.
						int phase = control.TotalPhase();
						if (phase == 0) { newLife = LifeStage.NoLife; }
						else if (phase > 0 && phase <= 10) { newLife = LifeStage.Small; }
						else if (phase > 10 && phase <= 20) { newLife = LifeStage.Medium; }
						else if (phase > 20 && phase <= 40) { newLife = LifeStage.Large; }
						else if (phase > 40) { newLife = LifeStage.Large; }
						// The threshold is 10 × (number of XP levels + 1); with 4 levels that is
						// phase 50. It is skipped during an active challenge mission.
						if (phase >= 10 * (GameStats.Life_XPLevels.Length+1)) {
							if (!Missions.HasActiveMission || !Missions.IsChallengeMission ) {
								world.WorldObjectives.TryTripObjective("o_overCrowding");
							}
						}
						break;
				}


				if (newLife != LifeStage) {
					LifeStage = newLife;
				}
			}
			//Create an indicator for the black holes.
			if (world.Player.Control != null) {
				for (int i = 0; i < world.blackHoles.objects.Count; i++) {
					BlackHole checkBlackHole = world.blackHoles.objects[i];
					// Skips inactive black holes and the one the player controls.
					if (!checkBlackHole.isActive || world.Player.isControl(checkBlackHole)) { continue; }

					// In the BlackHole stage only holes at least as heavy as the player are
					// marked, and lighter ones lose their marker. In every other stage each active
					// black hole gets one.
					if (GameStage == GameStage.BlackHole) {
						if (checkBlackHole.mass < world.Player.Control.mass) {
							if (blackHoleIndicators.ContainsKey(checkBlackHole)) {
								blackHoleIndicators[checkBlackHole].Remove();
								blackHoleIndicators.Remove(checkBlackHole);
							}
						}
						else if (checkBlackHole.mass >= world.Player.Control.mass) {
							if (!blackHoleIndicators.ContainsKey(checkBlackHole)) {
								Indicator indicator = world.Indicators.AddBlackHoleIndicator(checkBlackHole);
								blackHoleIndicators.Add(checkBlackHole, indicator);
							}
						}
					}
					else {
						if (!blackHoleIndicators.ContainsKey(checkBlackHole)) {
							Indicator indicator = world.Indicators.AddBlackHoleIndicator(checkBlackHole);
							blackHoleIndicators.Add(checkBlackHole, indicator);
						}
					}
				}
				//Kill inactive black holes.
				foreach (KeyValuePair<Body, Indicator> kvp in blackHoleIndicators) {
					if (!kvp.Key.isActive) {
						blackHolesToRemove.Add(kvp.Key);
					}
				}
				while (blackHolesToRemove.Count > 0) {
					blackHoleIndicators.Remove(blackHolesToRemove[0]);
					blackHolesToRemove.RemoveAt(0);
				}
			}
			else if (blackHoleIndicators.Count > 0) {
				foreach (KeyValuePair<Body, Indicator> kvp in blackHoleIndicators) {
					kvp.Value.Remove();
				}
				blackHoleIndicators.Clear();
			}
		}
	}
}
