/*
 * Spawns bodies into a World: single and multi-star systems, planets with asteroid moons and life,
 * asteroid fields, black holes and nomad ship fleets, all with randomly drawn masses and counts.
 * Static MassFunction and LifeFunction delegates supply the masses and life setups. The preset
 * methods pick counts and delegates, often from the world's GameStage or LifeStage, and pass them
 * to the createCustom methods, which build bodies and register orbits through world.Orbits. Orbit
 * placement passes a running system radius by ref from the star through each planet and asteroid
 * moon, so each new body sits outside the previous one; ArrangeOrbitTree then lays the tree out
 * again. Most spawns are skipped when the camera reports the spot on screen, so callers can get
 * null or fewer bodies than asked for.
 */
using System;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
	/// <summary>
	/// Instances hold the World that bodies are added to; the static mass and life functions need
	/// no instance.
	/// </summary>
	public class Create
	{
		/// <summary>
		/// Fills the passed LifeValues in place; planet creation hands it the shared TempLifeValues
		/// and then reads that value back.
		/// </summary>
		public delegate void LifeFunction(ref LifeValues lifeValues);
		/// <summary>
		/// Creators invoke it once per body, so each body gets its own draw.
		/// </summary>
		public delegate int MassFunction();

		/// <summary>
		/// World whose pools, camera, orbits, player and God stages the instance creators read and
		/// write; set once in the constructor.
		/// </summary>
		private World world;
		
		#region StaticCreationFunctions

		#region Variables & Constants
		// masses
		public static LifeValues TempLifeValues = new LifeValues();

		// life starter functions
		public static Create.LifeFunction EmptyLife = createEmptyLife;
		public static Create.LifeFunction EvolvingLife = createEvolvingLife;
		public static Create.LifeFunction SmallLife = createSmallLife;
		public static Create.LifeFunction MediumLife = createMediumLife;
		public static Create.LifeFunction LargeLife = createLargeLife;
		public static Create.LifeFunction MaxedLife = createMaxedLife;

		// mass functions
		public static Create.MassFunction RandStarMass = randStarMass;
		public static Create.MassFunction RandStarMassWithNeutron = randStarMassWithNeutron;
		public static Create.MassFunction RandLargeStarMassWithNeutron = randLargeStarMassWithNeutron;
		public static Create.MassFunction RandSmallStarMass = randSmallStarMass;
		public static Create.MassFunction RandLargeStarMass = randLargeStarMass;
		public static Create.MassFunction RandRedStarMass = randRedStarMass;
		public static Create.MassFunction RandSmallNeutronStarMass = randSmallNeutronStarMass;
		public static Create.MassFunction RandNeutronStarMass = randNeutronStarMass;
		public static Create.MassFunction RandPlanetMass = randPlanetMass;
		public static Create.MassFunction RandSmallPlanetMass = randSmallPlanetMass;
		public static Create.MassFunction RandLargePlanetMass = randLargePlanetMass;
		public static Create.MassFunction RandMaxPlanetMass = randMaxPlanetMass;
		public static Create.MassFunction RandBlackHoleMass = randBlackHoleMass;
		public static Create.MassFunction CustomMass = customMass;

		/// <summary>
		/// One Random shared by all instances and static mass functions, so every draw advances the
		/// same sequence.
		/// </summary>
		private static Random r = new Random();

		
		/// <summary>
		/// Planet masses above LifePlanetMass (80) get life in createCustomPlanet; MinPlanetMass
		/// also serves as a spacing and shield unit for stars.
		/// </summary>
		public const int MinPlanetMass = 20;
		public const int LifePlanetMass = 80;
		public const int LargePlanetMass = 120; // 120
		public const int MaxPlanetMass = 180;

		/// <summary>
		/// Star mass bands used by MaxPlanetsAllowedStar: below 1500 is blue, 1500 to 1999 yellow,
		/// 2000 to 2999 red, and 3000 and up neutron.
		/// </summary>
		public const int BlueStarMass = 1000;
		public const int YellowStarMass = 1500;
		public const int RedStarMass = 2000;
		public const int NeutronStarMass = 3000;
		public const int MaxStarMass = 4000;

		public const int MiniBlackHoleMass = 30000;
		public const int MinBlackHoleMass = 100000;
		public const int MaxBlackHoleMass = 150000;
		public const int EndGameMass = 1000000;

		/// <summary>
		/// Planet caps per star band; MultiStarPlanets caps systems with more than one star and is
		/// also reused as a loop count and an asteroid bound.
		/// </summary>
		public const int BlueStarPlanets = 3;
		public const int YellowStarPlanets = 6;
		public const int RedStarPlanets = 8;
		public const int MultiStarPlanets = 10;
		public const int NeutronPlanets = 4;

		/// <summary>
		/// Evaluates to 15; it is also reused as a chance weight and as the per-level shield step
		/// for planets.
		/// </summary>
		public const float OrbitBaseBufferPlanet = Create.MinPlanetMass - 5f;
		public const float OrbitBaseBufferStar = 40f;
		public const float OrbitBaseBufferMultiStar = 30f;

		public const float OrbitBufferBetweenMultiStars = 28f;
		/// <summary>
		/// Evaluates to 50, the gap left between a system's current radius and each new orbiting
		/// planet.
		/// </summary>
		public const float OrbitBufferPlanetOnStar = Create.MinPlanetMass + 30f;
		public const float OrbitBufferAsteroidOnPlanet = 5f;

		/// <summary>
		/// Returned by the CustomMass delegate at call time, so assign it before invoking
		/// CustomMass.
		/// </summary>
		public static int CustomMassValue = 0;
		public const float MaxSystemSizeMultiStar = 1230f;

		#endregion
		#region Creation Functions
		private static int randStarMass()
		{
			// Random.Next excludes its upper bound, so this yields 1250 to 2499, spanning the
			// blue, yellow and red bands.
			return r.Next(Create.YellowStarMass - 250, Create.RedStarMass + 500);
		}

		private static int randStarMassWithNeutron()
		{
			// A passing Funk.Chance(3f) roll makes the star a neutron star instead.
			if(Funk.Chance(3f))
			{
				return Create.randNeutronStarMass();
			}

			return Create.randStarMass();
		}

		private static int randLargeStarMassWithNeutron()
		{
			if(Funk.Chance(6f))
			{
				return Create.randNeutronStarMass();
			}
			
			return Create.randLargeStarMass();
		}

		private static int randSmallStarMass()
		{
			// Yields 1250 to 1749: blue or low yellow.
			return r.Next(Create.YellowStarMass - 250, Create.YellowStarMass + 250);
		}

		private static int randLargeStarMass()
		{
			// Yields 1750 to 2499: upper yellow or red.
			return r.Next(Create.YellowStarMass + 250, Create.RedStarMass + 500);
		}

		private static int randRedStarMass()
		{
			// Yields 2500 to 2989, inside the red band.
			return r.Next(Create.RedStarMass + 500, Create.NeutronStarMass - 10);
		}

		private static int randSmallNeutronStarMass()
		{
			// Yields 3050 to 3199.
			return r.Next(Create.NeutronStarMass + 50, Create.NeutronStarMass + 200);
		}

		private static int randNeutronStarMass()
		{
			// Yields 3100 to 3899, inside the neutron band below MaxStarMass.
			return r.Next(Create.NeutronStarMass + 100, Create.MaxStarMass - 100);
		}


		private static int randPlanetMass()
		{
			// Yields 20 to 119; only values of 81 and up get life in createCustomPlanet.
			return r.Next(Create.MinPlanetMass, Create.LargePlanetMass);
		}

		private static int randSmallPlanetMass()
		{
			// Yields 20 to 77, never above LifePlanetMass, so planets from this function never
			// receive life.
			return r.Next(Create.MinPlanetMass, Create.MinPlanetMass + 58);
		}

		private static int randLargePlanetMass()
		{
			// Yields 90 to 119, always above LifePlanetMass, so these planets always receive life.
			return r.Next(Create.MinPlanetMass + 70, Create.LargePlanetMass);
		}
		private static int randMaxPlanetMass()
		{
			// Yields 140 to 174.
			return r.Next(Create.MinPlanetMass + 120, Create.MinPlanetMass + 155);
		}

		private static int randBlackHoleMass()
		{
			// Random.Next returns its lower bound when both bounds are equal, so this always
			// yields 150000.
			return r.Next(Create.MaxBlackHoleMass, Create.MaxBlackHoleMass);
		}

		private static int customMass()
		{
			return CustomMassValue;
		}
		#endregion

		#region Creation Helpers
		/// <summary>
		/// Example: mass 1800 falls in [1500, 2000) and allows 6 planets; any mass of 3000 or more
		/// allows 4.
		/// </summary>
		public static int MaxPlanetsAllowedStar(float mass)
		{
			if(mass < Create.YellowStarMass)
			{ // Blue Star
				return Create.BlueStarPlanets;
			}
			else if(mass >= Create.YellowStarMass && mass < Create.RedStarMass)
			{ // Yellow Star
				return Create.YellowStarPlanets;
			}
			else if(mass >= Create.RedStarMass && mass < Create.NeutronStarMass)
			{ // Red Star
				return Create.RedStarPlanets;
			}

			return Create.NeutronPlanets; // neutron
		}
		public static float MaxSystemSizeStar(float mass)
		{ // planets * planet size + star base + multis base
			// Example: a yellow star allows 6 planets, giving 120 * 6 + 40 + 30 = 790.
			return Create.LargePlanetMass * MaxPlanetsAllowedStar(mass) + Create.OrbitBaseBufferStar + Create.OrbitBaseBufferMultiStar;
		}
		#endregion
		#endregion

		#region Functions
		public Create(World world)
		{
			this.world = world;
		}

		#region Create DynamicSize functions

		#region createAsteroidField
		public void createSmallAsteroidField(Vector2 position)
		{
			// Scatters 3 to 6 asteroids within 200 units.
			this.createCustomAsteroidField(position, r.Next(3, 7), 200f);
		}
		public void createMediumAsteroidField(Vector2 position)
		{
			// Scatters 8 to 14 asteroids within 500 units.
			this.createCustomAsteroidField(position, r.Next(8, 15), 500f);
		}
		public void createLargeAsteroidField(Vector2 position)
		{
			// The constants only supply the bounds 10 and 20, giving 10 to 19 asteroids within 700
			// units.
			this.createCustomAsteroidField(position, r.Next(Create.MultiStarPlanets, Create.MinPlanetMass), 700f);
		}
		#endregion

		#region createPlanet
		public void createPlanetOnLifeStageSystemLife(Vector2 position)
		{
			// Draws a life tier for this planet from the current LifeStage through
			// createSystemLifeOnLifeStage; the last argument is the asteroid-moon count.
			createCustomPlanet(position, Create.RandPlanetMass, createSystemLifeOnLifeStage, Funk.RandInt(0, 3));
		}
		public void createPlanetOnLifeStageSoloLife(Vector2 position)
		{
			createCustomPlanet(position, Create.RandPlanetMass, createSoloLifeOnLifeStage, Funk.RandInt(0, 3));
		}
		public void createPlanet(Vector2 position)
		{
			// The life tier is drawn before the mass and only takes effect if the mass exceeds 80.
			createCustomPlanet(position, Create.RandPlanetMass, lifeFunctionOnChance(20f, 20f, 20f, 20f), Funk.RandInt(0, 3));
		}
		public void createSmallPlanet(Vector2 position)
		{
			createCustomPlanet(position, Create.RandSmallPlanetMass, lifeFunctionOnChance(1f, 1f, 1f, 1f), Funk.RandInt(0, 3));
		}
		public void createLargePlanet(Vector2 position)
		{
			// Weights 20, 30, 30, 20 for large, medium, small and evolving life; the 90 to 119
			// mass range guarantees the life is applied.
			createCustomPlanet(position, Create.RandLargePlanetMass, lifeFunctionOnChance(20f, Create.OrbitBaseBufferMultiStar, Create.OrbitBaseBufferMultiStar, 20f), Funk.RandInt(0, 3));
		}
		#endregion

		#region createSolarSystem

		public void createSolarSystem(Vector2 position)
		{
			// Stays 1 unless a Funk.Chance(15f) roll passes; then it starts at 2 or 3, and the
			// later rolls can replace it with 4 and then 5, each overriding the one before.
			int starCount = 1;
			if(Funk.Chance(15f))
			{
				starCount = Funk.Chance(Create.OrbitBaseBufferPlanet) ? 3 : 2;
				starCount = Funk.Chance(4f) ? 4 : starCount;
				starCount = Funk.Chance(2f) ? 5 : starCount;
			}

			Create.MassFunction starMassFunction;
			// In the LargeStar and MultiStar stages every system can get a neutron star; otherwise
			// only single-star systems can, and multi-star ones use RandStarMass.
			if(world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
			{
				starMassFunction = RandStarMassWithNeutron;
			}
			else
			{
				if(starCount == 1)
				{
					starMassFunction = RandStarMassWithNeutron;
				}
				else
				{
					starMassFunction = RandStarMass;
				}
			}

			// The life tier is drawn once here and shared by every life-bearing planet in the
			// system; the 0 to 1 life-planet chance sets how often a planet gets a life-capable
			// mass.
			createCustomSolarSystem(position, starCount, starMassFunction, Funk.RandFloat(0f, 1f), lifeFunctionOnChance(20f, 20f, 20f, 20f), false);
		}
		public void createSmallSolarSystem(Vector2 position)
		{
			int starCount = 1;
			if(Funk.Chance(10f))
			{
				starCount = Funk.Chance(10f) ? 3 : 2;
				starCount = Funk.Chance(1f) ? 4 : starCount;
			}

			// A life-planet chance of at most 0.2 and weights 0, 0, 20, 20 make these systems
			// mostly lifeless, with small or evolving life otherwise.
			createCustomSolarSystem(position, starCount, RandSmallStarMass, Funk.RandFloat(0f, 0.2f), lifeFunctionOnChance(0f, 0f, 20f, 20f), false);
		}
		public void createSolarSystemOnLifeStageSmall(Vector2 position)
		{
			int starCount = 1;
			// Same count logic as createSolarSystem; OrbitBaseBufferPlanet supplies 15 as the
			// chance.
			if(Funk.Chance(Create.OrbitBaseBufferPlanet))
			{
				starCount = Funk.Chance(Create.OrbitBaseBufferPlanet) ? 3 : 2;
				starCount = Funk.Chance(4f) ? 4 : starCount;
				starCount = Funk.Chance(2f) ? 5 : starCount;
			}

			Create.MassFunction starMassFunction;
			if(world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
			{
				starMassFunction = RandStarMassWithNeutron;
			}
			else
			{
				if(starCount == 1)
				{
					starMassFunction = RandStarMassWithNeutron;
				}
				else
				{
					starMassFunction = RandStarMass;
				}
			}

			// Passing true raises the minimum planet count by LifeStage, and
			// createSystemLifeOnLifeStage draws a new tier for each planet.
			createCustomSolarSystem(position, starCount, starMassFunction, Funk.RandFloat(0.4f, 0.8f), createSystemLifeOnLifeStage, true);
		}
		public void createSolarSystemOnLifeStageLarge(Vector2 position)
		{
			// Matches the player's own star count when the player controls a MultiStar, otherwise
			// 1.
			int starCount = world.Player.isType(BodyType.MultiStar) ? (world.Player.Control as MultiStar).StarCount() : 1;
			
			int planetCount = 1;
			// planetCount is what createCustomSolarSystem receives as its star count below.
			if(starCount > 3)
			{
				if(Funk.Chance(75f))
				{
					float baseFloat = Funk.RandFloat();
					// Cubing the random value biases toward small counts; with starCount 5 and a
					// value of 0.5, 5 * 0.125 = 0.625 rounds to 1.
					planetCount = (int)System.Math.Round((float)starCount * baseFloat * baseFloat * baseFloat);
				}
				else
				{
					float baseFloat = Funk.RandFloat();
					// With starCount 5 and a value of 0.8: 5 + floor(5 * 1.3 * 0.64 - 1.5) = 5 +
					// floor(2.66) = 7; a value of 0 gives 5 + floor(-1.5) = 3.
					planetCount = starCount + (int)System.Math.Floor((float)starCount * 1.3f * baseFloat * baseFloat - (float)starCount * 0.3f);
				}
				
				// Keeps at least one, since the cubic branch can round to 0.
				if(planetCount < 1)
				{
					planetCount = 1;
				}
			}
			else
			{
				if(Funk.Chance(20f))
				{
					planetCount = Funk.Chance(20f) ? 3 : 2;
					planetCount = Funk.Chance(4f) ? 4 : planetCount;
					planetCount = Funk.Chance(2f) ? 5 : planetCount;
				}
			}

			Create.MassFunction starMassFunction;
			if(world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
			{
				// A passing Funk.Chance(2f) roll makes every star in the system a neutron star.
				starMassFunction = Funk.Chance(2f) ? RandNeutronStarMass : RandLargeStarMassWithNeutron;
			}
			else
			{
				if(planetCount == 1)
				{
					starMassFunction = RandLargeStarMassWithNeutron;
				}
				else
				{
					starMassFunction = RandLargeStarMass;
				}
			}

			// This override applies after every branch above, including the stage-based choice.
			if(Funk.Chance(0.1f))
			{
				starMassFunction = Create.RandNeutronStarMass;
			}

			createCustomSolarSystem(position, planetCount, starMassFunction, Funk.RandFloat(0.8f, 1f), createSystemLifeOnLifeStage, true);
		}
		#endregion

		#region createNomads
		public void createNomadsOnLifeStageSmall(Vector2 position)
		{
			// Fleet size follows the life stage; a LifeStage outside these four cases spawns
			// nothing.
			switch(world.God.LifeStage)
			{
				case LifeStage.NoLife:
					createSmallNomadFleet(position);
					break;
				case LifeStage.Small:
					createSmallNomadFleet(position);
					break;
				case LifeStage.Medium:
					createMediumNomadFleet(position);
					break;
				case LifeStage.Large:
					createLargeNomadFleet(position);
					break;
			}
		}
		public void createNomadsOnLifeStageLarge(Vector2 position)
		{
			// Same as the small variant but one size tier larger for the Small and Medium stages.
			switch(world.God.LifeStage)
			{
				case LifeStage.NoLife:
					createSmallNomadFleet(position);
					break;
				case LifeStage.Small:
					createMediumNomadFleet(position);
					break;
				case LifeStage.Medium:
					createLargeNomadFleet(position);
					break;
				case LifeStage.Large:
					createLargeNomadFleet(position);
					break;
			}
		}
		public void createSmallNomadFleet(Vector2 position)
		{
			// 1 to 3 strikers, 0 or 1 capital and no heavies within 100 units.
			this.createCustomNomadFleet(position, 100f, r.Next(1, 4), r.Next(0, 2), 0);
		}
		public void createMediumNomadFleet(Vector2 position)
		{
			// 3 to 5 strikers, 1 to 4 capitals and 0 to 4 heavies within 200 units.
			this.createCustomNomadFleet(position, 200f, r.Next(3, 6), r.Next(1, 5), r.Next(0, 5));
		}
		public void createLargeNomadFleet(Vector2 position)
		{
			// 6 to 11 strikers, 5 to 8 capitals and 4 to 7 heavies within 300 units.
			this.createCustomNomadFleet(position, 300f, r.Next(6, 12), r.Next(5, 9), r.Next(4, 8));
		}
		#endregion

		#region createBlackHole
		public void createBlackHole(Vector2 position)
		{
			// A black-hole player gets a rival scaled to its own mass; any other player gets the
			// fixed RandBlackHoleMass value.
			if(world.Player.isType(BodyType.BlackHole))
			{
				float playerMass = world.Player.Control.mass;
				if(Funk.Chance(80f))
				{
					// Usually 80000 to 119999 heavier than the player.
					playerMass += r.Next(80000,120000);
				}
				else
				{
					// Otherwise 40001 to 100000 lighter.
					playerMass += r.Next(-100000,-40000);
				}
				// Clamps into [100000, 1000000] and truncates; e.g. 120000 minus 70000 gives
				// 50000, which is raised to 100000.
				playerMass = (int)MathHelper.Clamp(playerMass, MinBlackHoleMass, EndGameMass);
				createCustomBlackHole(position, playerMass);
			}
			else
			{
				this.createCustomBlackHole(position, RandBlackHoleMass());
			}
		}
		#endregion

		#endregion

		#region Create Custom Functions
		#region Solar Systems
		public Body createCustomSolarSystem(Vector2 position, int starCount, Create.MassFunction starMassFunction, float lifePLanetChance, Create.LifeFunction lifeFunction, bool planetCountOnLifeStage)
		{
			// Running outer radius of the system; createCustomStar seeds it and each planet pushes
			// it outward by ref.
			float systemRadius = 0f;

			Body centralBody = createCustomStar(position, starCount, starMassFunction, out systemRadius);
			// createCustomStar returns null when the spot is on screen, and then nothing in the
			// system is created.
			if(centralBody == null)
			{
				return null;
			}
			
			int orbitBodyMax = 0;
			// Single stars use their mass band's cap; any multi-star system caps at 10.
			int maxPlanetsInSystem = starCount <= 1 ? Create.MaxPlanetsAllowedStar(centralBody.mass) : Create.MultiStarPlanets;

			int lowerLimit = 1;
			// Raises the minimum planet count with the life stage; e.g. Small stage, cap 6 and
			// factor 0.3 give ceil(1.8) = 2, so 2 to 6 planets. The ceiling never exceeds the cap,
			// so the range below stays valid.
			if(planetCountOnLifeStage)
			{
				switch(world.God.LifeStage)
				{
					case LifeStage.NoLife:
						lowerLimit = 1;
						break;
					case LifeStage.Small:
						lowerLimit = (int)System.Math.Ceiling(Funk.RandFloat(0.1f, 0.4f) * maxPlanetsInSystem);
						break;
					case LifeStage.Medium:
						lowerLimit = (int)System.Math.Ceiling(Funk.RandFloat(0.2f, 0.6f) * maxPlanetsInSystem);
						break;
					case LifeStage.Large:
						lowerLimit = (int)System.Math.Ceiling(Funk.RandFloat(0.6f, 1f) * maxPlanetsInSystem);
						break;
				}
			}
			
			// The upper bound is exclusive, hence the +1 so the cap itself can be drawn.
			orbitBodyMax = r.Next(lowerLimit, maxPlanetsInSystem + 1);
			for(int i = 0; i < orbitBodyMax; i++)
			{
				Create.MassFunction currentPlanetMassFunction;
				// Per-planet chance of a 90 to 119 mass, which always gets life, versus a 20 to 77
				// mass, which never does.
				if(Funk.RandFloat(0f, 1f) < lifePLanetChance)
				{
					currentPlanetMassFunction = Create.RandLargePlanetMass;
				}
				else
				{
					currentPlanetMassFunction = Create.RandSmallPlanetMass;
				}
				// Null returns for on-screen spots are ignored, so fewer planets than orbitBodyMax
				// can appear; a skipped planet does not advance systemRadius.
				createCustomPlanet(centralBody, ref systemRadius, currentPlanetMassFunction, lifeFunction, r.Next(0, 3));
			}

			// Lays out the whole tree again after all bodies exist and overwrites systemRadius.
			world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
			// A ratio of 0 lets shields range from zero up to the phase-based maximum.
			createRandomStarShields(centralBody, 0f);
			return centralBody;
		}

		#endregion

		#region Stars
		public Body createCustomStar(Vector2 position, int starCount, Create.MassFunction starMassFunction, out float systemRadius)
		{
			systemRadius = 0f;
			// Skips creation when the camera reports the position visible with a 200 margin;
			// callers must handle the null.
			if(world.Camera.OnScreen(position, 200f)) return null;

			Body centralBody;
			if(starCount > 1)
			{ // MultiStar System
				centralBody = MultiStar.NewMultiStar(world.multiStars, position);

				// Stars are spaced evenly; 3 stars sit 2π/3 apart.
				float orbitAngleBetweenStars = MathHelper.TwoPi / starCount;

				int i;
				for(i = 0; i < starCount; i++)
				{
					float angle = i * orbitAngleBetweenStars;
					// Provisional distance starCount * 20 + 20 (80 for 3 stars), used only to
					// place the star before its radius is known.
					float orbitDistance = starCount * Create.MinPlanetMass + Create.MinPlanetMass;
					Vector2 orbitPositionStar = OrbitPosition(centralBody, orbitDistance, angle);

					Star newStar = Star.NewStar(world.stars, orbitPositionStar, starMassFunction.Invoke());
					// Once the radius is known, the star moves to starCount * 20 plus its own
					// radius from the center.
					newStar.position = Funk.Polar(angle, starCount * Create.MinPlanetMass + newStar.radius) + centralBody.position;
					// Passes -40 in the slot that planets fill with OrbitSpeed().
					world.Orbits.InitiateOrbit(centralBody, newStar, -Create.OrbitBaseBufferStar, angle);

					// Specials appear only while the player is dark matter, on a passing
					// Funk.Chance(40f) roll.
					if(Funk.Chance(Create.OrbitBaseBufferStar) && world.Player.isDarkMatter())
					{
						newStar.AddSpecials(Funk.R.Next(5, 18), 0);
					}
				}
				MultiStar mltStar = centralBody as MultiStar;
				// FillTemp must run before the EaseStarsInTemp passes; MultiStarPlanets only
				// supplies the pass count of 10.
				mltStar.FillTemp();
				for(i = 0; i < Create.MultiStarPlanets; i++)
				{
					mltStar.EaseStarsInTemp();
				}
				// Sets systemRadius from the arranged star ring so planets orbit outside it.
				world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
			}
			else
			{ // Normal Star system
				centralBody = Star.NewStar(world.stars, position, starMassFunction.Invoke());
				// For a single star, planets start outside its radius plus a 40 buffer.
				systemRadius = centralBody.radius + Create.OrbitBaseBufferStar;

				if(Funk.Chance(Create.OrbitBaseBufferStar) && world.Player.isDarkMatter())
				{
					(centralBody as Star).AddSpecials(Funk.R.Next(5, 18), 0);
				}
			}
			return centralBody;
		}

		public void createRandomStarShields(Body centralBody, float lowerLimitRatio)
		{
			// Shields appear only at a total phase of 6 or more; the maximum is phase * 20, e.g.
			// 120 at phase 6.
			int starPhase = centralBody.TotalPhase();
			if(centralBody.bodyType == BodyType.Star)
			{
				if(starPhase >= 6f)
				{
					centralBody.shield.ShieldActive = true;
					centralBody.shield.SetShield(Funk.RandFloat(lowerLimitRatio * starPhase * Create.MinPlanetMass, starPhase * Create.MinPlanetMass));
				}
			}
			else if(centralBody.bodyType == BodyType.MultiStar)
			{
				if(starPhase >= 6f)
				{
					// One amount is drawn for the whole system and split evenly over the star
					// moons; 120 over 3 stars gives 40 each, passed as both StartShield values.
					float shieldAmount = Funk.RandFloat(lowerLimitRatio * starPhase * Create.MinPlanetMass, starPhase * Create.MinPlanetMass);

					int starInSystemCount = 0;
					// Stars are counted first because other bodies may also orbit the MultiStar.
					for(int i = 0; i < centralBody.moonOrbits.Count; i++)
					{
						if(centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
						{
							starInSystemCount++;
						}
					}
					
					for(int i = 0; i < centralBody.moonOrbits.Count; i++)
					{
						if(centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
						{
							centralBody.moonOrbits[i].moon.shield.StartShield(((shieldAmount)/starInSystemCount), ((shieldAmount)/starInSystemCount));
						}
					}
				}
			}
		}
		#endregion

		#region Asteroids
		public void createCustomAsteroidField(Vector2 position, int amount, float maxRadius)
		{
			for(int i = 0; i < amount; i++)
			{
				// Each asteroid is offset up to maxRadius from the center; on-screen spots are
				// skipped, so fewer than amount may spawn.
				Microsoft.Xna.Framework.Vector2 asteroidPosition = position + Funk.RandVector(0f, maxRadius);
				if(world.Camera.OnScreen(asteroidPosition, Create.OrbitBaseBufferMultiStar))
				{
					continue;
				}
				Asteroid newAsteroid = Asteroid.NewAsteroid(world.asteroids, asteroidPosition, AsteroidType.Normal);
				newAsteroid.velocity = Funk.RandVector(10f, Create.OrbitBaseBufferMultiStar);
			}
			
			// Extra dark-matter asteroids: squaring a NextDouble value in [0, 1) biases toward
			// few, and j < k gives ceil(k) attempts; e.g. 0.6 gives k = 2.88 and 3 attempts.
			if(world.God.GameStage == GameStage.BlackHole || world.Player.isDarkMatter())
			{
				float k = (float)r.NextDouble();
				k *= k;
				k *= 8f;
				for(int j = 0; j < k; j++)
				{
					Vector2 asteroidPosition = position + Funk.RandVector(0f, maxRadius);
					if(!world.Camera.OnScreen(asteroidPosition, Create.OrbitBufferPlanetOnStar))
					{
						Asteroid newAsteroid = Asteroid.NewAsteroid(world.asteroids, asteroidPosition, AsteroidType.DarkMatter);
						newAsteroid.velocity = Funk.RandVector(10f, Create.OrbitBaseBufferMultiStar);
					}
				}
			}
		}
		#endregion

		#region Planets
		public Planet createCustomPlanet(Vector2 position, Create.MassFunction massFunction, Create.LifeFunction lifeFunction, int asteroidMoons)
		{
			float planetSystemRadius = 0;
			// Free-floating planet: a null orbit target and a throwaway radius.
			return this.createCustomPlanet(position, null, ref planetSystemRadius, massFunction, lifeFunction, asteroidMoons);
		}
		public Planet createCustomPlanet(Body orbiting, ref float sytemRadius, Create.MassFunction massFunction, Create.LifeFunction lifeFunction, int asteroidMoons)
		{
			// Orbiting planet: the position argument is unused because the orbit sets the
			// position.
			return this.createCustomPlanet(Vector2.Zero, orbiting, ref sytemRadius, massFunction, lifeFunction, asteroidMoons);
		}
		public Planet createCustomPlanet(Vector2 position, Body orbiting, ref float sytemRadius, Create.MassFunction massFunction, Create.LifeFunction lifeFunction, int asteroidMoons)
		{
			Planet newPlanet;
			float newRadius = 0f;

			if(orbiting == null)
			{
				// Free planets are skipped when visible with a 60 margin; otherwise they drift
				// with a random velocity of up to 20.
				if(world.Camera.OnScreen(position, Create.MinPlanetMass + 40))
				{
					return null;
				}
				newPlanet = Planet.NewPlanet(world.planets, position, massFunction.Invoke());
				newPlanet.velocity = Funk.RandVector(0f, Create.OrbitBaseBufferPlanet + 5f);
			}
			else
			{
				float orbitAngle = Funk.RandAngle();
				// Provisional spot at the current radius plus 50, checked for visibility before
				// the planet and its radius exist.
				Microsoft.Xna.Framework.Vector2 newPlanetPosition = Funk.Polar(orbitAngle, sytemRadius + Create.OrbitBufferPlanetOnStar) + orbiting.position;
				
				if(world.Camera.OnScreen(newPlanetPosition, Create.MinPlanetMass + 40))
				{
					return null;
				}

				newPlanet = Planet.NewPlanet(world.planets, newPlanetPosition, massFunction.Invoke());
				// Puts the center at old radius + 50 + r and then extends by r, so the radius ends
				// at the planet's outer edge; e.g. radius 100 and planet radius 10 put the center
				// at 160 and leave the radius at 170.
				sytemRadius += Create.OrbitBufferPlanetOnStar + newPlanet.radius;
				newPlanet.position = Funk.Polar(orbitAngle, sytemRadius) + orbiting.position;
				sytemRadius += newPlanet.radius;

				world.Orbits.InitiateOrbit(orbiting, newPlanet, OrbitSpeed(), orbitAngle);
			}

			// Asteroid moons start outside the planet's radius plus 15.
			newRadius = newPlanet.radius + Create.OrbitBaseBufferPlanet;

			// Only masses above 80 get life; the life function fills the shared TempLifeValues and
			// SetLife then reads it, so these two calls must stay in this order.
			if(newPlanet.mass > Create.LifePlanetMass)
			{
				lifeFunction(ref TempLifeValues);
				newPlanet.life.SetLife(ref TempLifeValues);
				
				// The maximum shield is life level * 15 + 20, e.g. 50 at level 2; the current
				// shield starts anywhere from 0 up to it.
				float shieldAmount = (float)newPlanet.life.xp.Level * Create.OrbitBaseBufferPlanet + 20f;
				newPlanet.shield.SetShield(Funk.RandFloat(0f, shieldAmount));
				newPlanet.shield.SetMaxShield(shieldAmount);
			}

			for(int i = 0; i < asteroidMoons; i++)
			{
				// Each moon pushes newRadius outward by ref so the next one orbits outside it.
				createAsteroidMoon(newPlanet, ref newRadius);
			}

			// Dark-matter-only specials on a passing Funk.Chance(30f) roll.
			if(Funk.Chance(Create.OrbitBaseBufferMultiStar) && world.Player.isDarkMatter())
			{
				newPlanet.AddSpecials(Funk.R.Next(1, 8), 0);
			}

			return newPlanet;
		}

		public void createAsteroidMoon(Planet planet, ref float sytemRadius)
		{
			float orbitAngle = Funk.RandAngle();
			// Same two-step placement as planets, with a gap of 5: radius 25 and asteroid radius 3
			// put the center at 33 and leave the radius at 36. A visible spot adds no moon and
			// leaves the radius unchanged.
			Microsoft.Xna.Framework.Vector2 newAsteroidPosition = Funk.Polar(orbitAngle, sytemRadius + Create.OrbitBufferAsteroidOnPlanet) + planet.position;
			
			if(world.Camera.OnScreen(newAsteroidPosition, Create.OrbitBaseBufferMultiStar))
			{
				return;
			}

			Asteroid newAstroid = Asteroid.NewAsteroid(world.asteroids, newAsteroidPosition, AsteroidType.Normal);
			sytemRadius += Create.OrbitBufferAsteroidOnPlanet + newAstroid.radius;
			newAstroid.position = Funk.Polar(orbitAngle, sytemRadius) + planet.position;
			sytemRadius += newAstroid.radius;

			world.Orbits.InitiateOrbit(planet, newAstroid, OrbitSpeed(), orbitAngle);
		}

		#endregion

		#region blackHole
		public void createCustomBlackHole(Vector2 position, float mass)
		{
			// Skipped when visible with a 300 margin.
			if(world.Camera.OnScreen(position, 300f))
			{
				return;
			}
			BlackHole newHole = BlackHole.NewBlackHole(world.blackHoles, position, mass);
			newHole.velocity = Funk.RandVector(0f, Create.OrbitBaseBufferPlanet + 5f);
		}
		#endregion

		#region Nomads
		public void createCustomNomadFleet(Vector2 position, float maxRadius, int strikerAmount, int capitalAmount, int heavyAmount)
		{
			// computer nomad fleet heading
			float moveAngle = Funk.VectorToAngle(world.Camera.CameraCenter() - position);
			// The fleet heads toward the camera center, turned by up to a quarter turn either way.
			moveAngle += Funk.RandFloat(-MathHelper.PiOver2, MathHelper.PiOver2);
			// Length-1 direction shared by every ship in the fleet.
			Microsoft.Xna.Framework.Vector2 moveDir = Funk.Polar(moveAngle, 1);

			// create nomad fleets of striker, capital, and heavy nomads
			for(int i = 0; i < strikerAmount; i++)
			{
				// Each ship is scattered at a random angle and distance up to maxRadius; ships
				// that cannot be created are dropped.
				Microsoft.Xna.Framework.Vector2 fleetPositionStriker = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0f, maxRadius));
				this.createNomad(fleetPositionStriker, ShipType.Striker, moveDir);
			}
			for(int j = 0; j < capitalAmount; j++)
			{
				Microsoft.Xna.Framework.Vector2 fleetPositionCaptial = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0f, maxRadius));
				this.createNomad(fleetPositionCaptial, ShipType.Capital, moveDir);
			}
			for(int k = 0; k < heavyAmount; k++)
			{
				Microsoft.Xna.Framework.Vector2 fleetPositionHeavy = position + Funk.Polar(Funk.RandAngle(), Funk.RandFloat(0f, maxRadius));
				this.createNomad(fleetPositionHeavy, ShipType.Heavy, moveDir);
			}
		}
		public void createNomad(Vector2 position, ShipType type, Vector2 moveDir)
		{
			// On-screen spawns are skipped with a 30 margin.
			if(world.Camera.OnScreen(position, Create.OrbitBaseBufferMultiStar))
			{
				return;
			}

			Ship newShip = null;
			switch(type)
			{
				case ShipType.Striker:
					// Each type checks the global combat-ship cap; the container type only decides
					// the Missile exemption.
					if(!CanCreateShip(world.strikers))
					{
						return;
					}
					newShip = Striker.NewStriker(world.strikers, position);
					break;
				case ShipType.Capital:
					if(!CanCreateShip(world.capitals))
					{
						return;
					}
					newShip = Capital.NewCapital(world.capitals, position);
					break;
				case ShipType.Heavy:
					if(!CanCreateShip(world.heavys))
					{
						return;
					}
					newShip = Heavy.NewHeavy(world.heavys, position);
					break;
			}

			// newShip stays null for ship types outside the three cases.
			if(newShip != null)
			{
				// movement home position based on target direction
				newShip.homePosition = position + 1800f * moveDir;
			}
		}
		
		#endregion
		#endregion

		#region LifeValues
		/// <summary>
		/// Draws a new tier on every call, so each planet in a system gets its own. The weights
		/// (large, medium, small, evolving) shift toward large as LifeStage rises, e.g. 60, 20, 10,
		/// 0 at the Large stage.
		/// </summary>
		public void createSystemLifeOnLifeStage(ref LifeValues lifeValues)
		{
			Create.LifeFunction lifeFunction = null;
			switch(world.God.LifeStage)
			{
				case LifeStage.NoLife:
					lifeFunction = lifeFunctionOnChance(5f, 10f, Create.OrbitBaseBufferMultiStar, Create.OrbitBaseBufferStar);
					break;
				case LifeStage.Small:
					lifeFunction = lifeFunctionOnChance(10f, Create.OrbitBaseBufferPlanet, Create.OrbitBaseBufferStar, 20f);
					break;
				case LifeStage.Medium:
					lifeFunction = lifeFunctionOnChance(20f, Create.OrbitBaseBufferStar, 20f, 10f);
					break;
				case LifeStage.Large:
					lifeFunction = lifeFunctionOnChance(60f, 20f, 10f, 0f);
					break;
			}
			lifeFunction(ref lifeValues);
		}
		/// <summary>
		/// Lone planets get lower large-life weights than system planets at every stage; NoLife
		/// uses 0, 0, 20, 60.
		/// </summary>
		public void createSoloLifeOnLifeStage(ref LifeValues lifeValues)
		{
			Create.LifeFunction lifeFunction = null;
			switch(world.God.LifeStage)
			{
				case LifeStage.NoLife:
					lifeFunction = lifeFunctionOnChance(0f, 0f, 20f, 60f);
					break;
				case LifeStage.Small:
					lifeFunction = lifeFunctionOnChance(0f, 10f, Create.OrbitBaseBufferMultiStar, Create.OrbitBaseBufferStar);
					break;
				case LifeStage.Medium:
					lifeFunction = lifeFunctionOnChance(5f, 10f, Create.OrbitBaseBufferMultiStar, Create.OrbitBaseBufferMultiStar);
					break;
				case LifeStage.Large:
					lifeFunction = lifeFunctionOnChance(10f, 20f, Create.OrbitBaseBufferMultiStar, 20f);
					break;
			}
			lifeFunction(ref lifeValues);
		}

		#region createFunctions

		public Create.LifeFunction lifeFunctionOnChance(float largeChance, float mediumChance, float smallChance, float evolvingChance)
		{
			// Weighted pick by cumulative thresholds: weights 20, 20, 20, 20 give a roll in [0,
			// 80], where up to 20 is large, up to 40 medium, up to 60 small and the rest evolving.
			float totalChance = largeChance + mediumChance + smallChance + evolvingChance;
			float randomChance = Funk.RandFloat(0f, totalChance);

			if(randomChance <= largeChance)
			{ // Large LifeFunction
				return Create.LargeLife;
			}
			else if(randomChance > largeChance && randomChance <= largeChance + mediumChance)
			{ // Medium LifeFunction
				return Create.MediumLife;
			}
			else if(randomChance > largeChance + mediumChance && randomChance <= largeChance + mediumChance + smallChance)
			{ // Small LifeFunction
				return Create.SmallLife;
			}

			return Create.EvolvingLife;
		}
				
		private static void createEmptyLife(ref LifeValues lifeValues)
		{ // emtpy life values
			// Resets to defaults and zeroes the evolution timer.
			lifeValues.Default();
			lifeValues.evolutionTime = 0f;
		}

		private static void createEvolvingLife(ref LifeValues lifeValues)
		{ // evolving Life
			lifeValues.Default();
			// Default fields with an evolution timer drawn between -25 and 25.
			lifeValues.evolutionTime = Funk.RandFloat(-25f, 25f);
		}
		private static void createSmallLife(ref LifeValues lifeValues)
		{ // evolved life
			lifeValues.Default();
			
			// check new life
			lifeValues.phase = 2;
			// Every evolved tier sets phase 2 and a timer of 25; the tiers differ only in ship and
			// turret counts and in their xp share.
			lifeValues.evolutionTime = 25f;

			// random defaults
			lifeValues.strikers = Funk.RandInt(0, 3);
			lifeValues.capitals = Funk.Chance(20f) ? 1 : 0;
			lifeValues.heavys = Funk.Chance(20f) ? 1 : 0;
			lifeValues.auras = 0;
			lifeValues.turrets = Funk.RandInt(1, 3);
			
			float lifeLimit = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
			// xp is a share of the total life experience: up to 0.4 here, 0.4 to 0.7 for medium,
			// 0.7 to 1 for large and the whole amount for maxed.
			lifeValues.xp = (float)lifeLimit * Funk.RandFloat(0f, 0.4f);
		}
		private static void createMediumLife(ref LifeValues lifeValues)
		{ // evolved life
			lifeValues.Default();
			
			// check new life
			lifeValues.phase = 2;
			lifeValues.evolutionTime = 25f;

			// random defaults
			lifeValues.strikers = Funk.RandInt(1, 4);
			lifeValues.capitals = Funk.RandInt(0, 2);
			lifeValues.heavys = Funk.RandInt(0, 2);
			lifeValues.auras = 0;
			lifeValues.turrets = Funk.RandInt(2, 4);
			
			float lifeLimit = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
			lifeValues.xp = (float)lifeLimit * Funk.RandFloat(0.4f, 0.7f);
		}
		private static void createLargeLife(ref LifeValues lifeValues)
		{ // evolved life
			lifeValues.Default();
			
			// check new life
			lifeValues.phase = 2;
			lifeValues.evolutionTime = 25f;

			// random defaults
			lifeValues.strikers = Funk.RandInt(1, 4);
			lifeValues.capitals = Funk.RandInt(1, 3);
			lifeValues.heavys = Funk.RandInt(1, 3);
			lifeValues.auras = 0;
			lifeValues.turrets = Funk.RandInt(3, 6);
			
			float lifeLimit = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
			lifeValues.xp = (float)lifeLimit * Funk.RandFloat(0.7f, 1f);
		}
		private static void createMaxedLife(ref LifeValues lifeValues)
		{ // evolved life
			lifeValues.Default();

			// check new life
			lifeValues.phase = 2;
			lifeValues.evolutionTime = 25f;

			// random defaults
			lifeValues.strikers = 3;
			lifeValues.capitals = 2;
			lifeValues.heavys = 2;
			lifeValues.auras = 0;
			lifeValues.turrets = 5;

			float lifeLimit = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
			lifeValues.xp = (float)lifeLimit;
		}
		#endregion

		#endregion

		#region Positioning Helpers

		public static float OrbitSpeed()
		{
			// Magnitude 20 to 160 with a coin-flip sign, so planets and moons can orbit in either
			// direction.
			float orbitSpeed = Funk.RandFloat(20f, 160f);
	    	if(Funk.Coin()) { orbitSpeed = -orbitSpeed; }
	    	return orbitSpeed;
		}

	    public static Microsoft.Xna.Framework.Vector2 OrbitPosition(Body body, float orbitDistance, float orbitAngle)
	    {
	    	// Offsets the body's position by orbitDistance along orbitAngle.
	    	return Funk.Polar(orbitAngle, orbitDistance) + body.position;
	    }


	    public bool CanCreateShip<T>(PooledDepthContainer<T> container) where T : IDrawableObject
		{
			// Missile containers bypass the cap; every other type is limited by world.combatShips
			// against GameStats.TotalShips, whichever container was passed.
			if(typeof(T) == typeof(Missile)) { return true; }
			return (world.combatShips.Count < GameStats.TotalShips);
		}

	    #endregion
	    #endregion
	}
}
