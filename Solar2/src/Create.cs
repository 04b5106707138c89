/*
 * Spawns the game world's bodies (stars, multi-star groups, planets with optional life, asteroid
 * fields, black holes and nomad fleets) at positions outside the camera view, choosing masses,
 * counts and life from random rolls weighted by the current game and life stage. Public create*
 * entry points roll counts and pick MassFunction and LifeFunction delegates, then pass them down
 * to createCustom* methods that allocate the pooled bodies and set up their orbits. In a solar
 * system, one float radius is passed by ref from star to planet to asteroid moon, so each new body
 * is placed just outside the last. Every creation step checks Camera.OnScreen first and returns or
 * skips when the spot is visible. FullOrbitHelper is a small drawable that renders the debug shape
 * buffer with the camera projection.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Drawable that flushes DebugShapeRenderer each time it is drawn, using the world camera's
    /// projection so the debug shapes line up with world space.
    /// </summary>
    public class FullOrbitHelper : IDrawableObject
    {
        World world;

        public FullOrbitHelper(World world)
        {
            this.world = world;
        }

        /// <summary>
        /// Passes a fixed 1/60 s step and an identity view matrix, so shapes are drawn with the
        /// camera's projection alone.
        /// </summary>
        public void Draw(Microsoft.Xna.Framework.Graphics.SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            DebugShapeRenderer.Draw(1f / 60f, Matrix.Identity, world.Camera.GetProjectionMatrix());
        }
    }

    /// <summary>
    /// Instance methods read World state (camera, player, God stages, pools), while the mass and
    /// life delegates are static and share one Random.
    /// </summary>
    public class Create
	{
        World world;

        /// <summary>
        /// Shared scratch LifeValues that createCustomPlanet refills through a LifeFunction just
        /// before handing it to planet.life.SetLife. Its contents are only meaningful right after
        /// that fill.
        /// </summary>
        public static LifeValues TempLifeValues = new LifeValues();

        /// <summary>
        /// Fills a LifeValues in place, starting from Default(). The static instances below are the
        /// choices that lifeFunctionOnChance returns from.
        /// </summary>
        public delegate void LifeFunction(ref LifeValues lifeValues);
        public static LifeFunction EmptyLife = new LifeFunction(createEmptyLife);
        public static LifeFunction EvolvingLife = new LifeFunction(createEvolvingLife);
        public static LifeFunction SmallLife = new LifeFunction(createSmallLife);
        public static LifeFunction MediumLife = new LifeFunction(createMediumLife);
        public static LifeFunction LargeLife = new LifeFunction(createLargeLife);
        public static LifeFunction MaxedLife = new LifeFunction(createMaxedLife);

        /// <summary>
        /// Produces a body mass. Each static instance wraps a fixed Random range, so callers can
        /// choose a distribution without knowing its bounds.
        /// </summary>
        public delegate int MassFunction();
        public static MassFunction RandStarMass = new MassFunction(randStarMass);
        public static MassFunction RandStarMassWithNeutron = new MassFunction(randStarMassWithNeutron);
        public static MassFunction RandLargeStarMassWithNeutron = new MassFunction(randLargeStarMassWithNeutron);
        public static MassFunction RandSmallStarMass = new MassFunction(randSmallStarMass);
        public static MassFunction RandLargeStarMass = new MassFunction(randLargeStarMass);
        public static MassFunction RandRedStarMass = new MassFunction(randRedStarMass);
        public static MassFunction RandSmallNeutronStarMass = new MassFunction(randSmallNeutronStarMass);
        public static MassFunction RandNeutronStarMass = new MassFunction(randNeutronStarMass);
        public static MassFunction RandPlanetMass = new MassFunction(randPlanetMass);
        public static MassFunction RandSmallPlanetMass = new MassFunction(randSmallPlanetMass);
        public static MassFunction RandLargePlanetMass = new MassFunction(randLargePlanetMass);
        public static MassFunction RandMaxPlanetMass = new MassFunction(randMaxPlanetMass);
        public static MassFunction RandBlackHoleMass = new MassFunction(randBlackHoleMass);
        public static MassFunction CustomMass = new MassFunction(customMass);

        /// <summary>
        /// Value returned by CustomMass, so it must be set before that delegate is invoked.
        /// </summary>
        public static int CustomMassValue = 0;

        /// <summary>
        /// Planet mass thresholds. createCustomPlanet gives life only to planets heavier than
        /// LifePlanetMass, and the random planet ranges below sit either side of it.
        /// </summary>
        public const int MinPlanetMass = 20;
        public const int LifePlanetMass = 80;
        public const int LargePlanetMass = 120;
        public const int MaxPlanetMass = 180;

        /// <summary>
        /// Star mass thresholds used by MaxPlanetsAllowedStar to pick a planet limit.
        /// </summary>
        public const int BlueStarMass = 1000;
        public const int YellowStarMass = 1500;
        public const int RedStarMass = 2000;
        public const int NeutronStarMass = 3000;
        public const int MaxStarMass = 4000;

        /// <summary>
        /// Black hole bounds: createBlackHole clamps its mass into MinBlackHoleMass..EndGameMass.
        /// </summary>
        public const int MiniBlackHoleMass = 30000;
        public const int MinBlackHoleMass = 100000;
        public const int MaxBlackHoleMass = 150000;

        public const int EndGameMass = 1000000;

        /// <summary>
        /// Planet limits per star class. MaxPlanetsAllowedStar returns the same numbers as
        /// literals, and MultiStarPlanets applies to any system with more than one star.
        /// </summary>
        public const int BlueStarPlanets = 3;
        public const int YellowStarPlanets = 6;
        public const int RedStarPlanets = 8;
        public const int MultiStarPlanets = 10;
        public const int NeutronPlanets = 4;

        /// <summary>
        /// Orbit spacing in world units. Several of these constants are also passed elsewhere as
        /// chance values or on-screen margins.
        /// </summary>
        public const float OrbitBaseBufferPlanet = 15;
        public const float OrbitBaseBufferStar = 40;
        public const float OrbitBaseBufferMultiStar = 30;
        public const float OrbitBufferBetweenMultiStars = 28;
        /// <summary>
        /// Integer division: 30000 / 600 gives a gap of exactly 50 between a planet's orbit and
        /// whatever lies inside it.
        /// </summary>
        public const float OrbitBufferPlanetOnStar = MiniBlackHoleMass / 600;
        public const float OrbitBufferAsteroidOnPlanet = 5;
        /// <summary>
        /// 10 * 120 + 30 = 1230.
        /// </summary>
        public const float MaxSystemSizeMultiStar = MultiStarPlanets * LargePlanetMass + OrbitBaseBufferMultiStar;
        /// <summary>
        /// One Random shared by every static mass function and instance method.
        /// </summary>
        private static Random r = new Random();

        /// <summary>
        /// Random.Next has an exclusive upper bound, so this gives 1250..2499. That spans the Blue,
        /// Yellow and Red thresholds but stays below NeutronStarMass.
        /// </summary>
        private static int randStarMass()
        {
            return r.Next(1250, 2500);
        }
        /// <summary>
        /// A roll of Funk.Chance(3) switches to the neutron range 3100..3899. Otherwise the normal
        /// star range is used.
        /// </summary>
        private static int randStarMassWithNeutron()
        {
            if(Funk.Chance(3))
                return randNeutronStarMass();
            return randStarMass();
        }
        private static int randLargeStarMassWithNeutron()
        {
            if (Funk.Chance(6))
                return randNeutronStarMass();
            return randLargeStarMass();
        }
        private static int randSmallStarMass()
        {
            return r.Next(1250, 1750);
        }
        private static int randLargeStarMass()
        {
            return r.Next(1750, 2500);
        }
        private static int randRedStarMass()
        {
            // 2500..2989, which is above RedStarMass and below NeutronStarMass, so
            // MaxPlanetsAllowedStar gives 8.
            return r.Next(2500, 2990);
        }
        private static int randSmallNeutronStarMass()
        {
            return r.Next(3050, 3200);
        }
        private static int randNeutronStarMass()
        {
            return r.Next(3100, 3900);
        }
        private static int randPlanetMass()
        {
            return r.Next(MinPlanetMass, LargePlanetMass);
        }
        private static int randSmallPlanetMass()
        {
            return r.Next(MinPlanetMass, 78);
        }
        private static int randLargePlanetMass()
        {
            return r.Next(90, LargePlanetMass);
        }
        private static int randMaxPlanetMass()
        {
            return r.Next(140, 175);
        }
        private static int randBlackHoleMass()
        {
            // Minimum and maximum are equal, so Random.Next returns exactly MaxBlackHoleMass
            // (150000) every time.
            return r.Next(MaxBlackHoleMass, MaxBlackHoleMass);
        }
        private static int customMass()
        {
            return CustomMassValue;
        }

        /// <summary>
        /// Picks the planet limit by mass band. For example, 1200 gives 3, 1700 gives 6, 2200 gives
        /// 8, and anything at or above 3000 (neutron range) falls through to 4.
        /// </summary>
        public static int MaxPlanetsAllowedStar(float mass)
        {
            if (mass < YellowStarMass)
                return 3;
            else if (mass >= YellowStarMass && mass < RedStarMass)
                return 6;
            else if (mass >= RedStarMass && mass < NeutronStarMass)
                return 8;
            return 4;
        }

        /// <summary>
        /// Allows for each permitted planet having the largest planet mass plus both base buffers.
        /// For example, a 1200-mass star gives 120 * 3 + 40 + 30 = 430.
        /// </summary>
        public static float MaxSystemSizeStar(float mass)
        {
            return (LargePlanetMass * MaxPlanetsAllowedStar(mass)) + OrbitBaseBufferStar + OrbitBaseBufferMultiStar;
        }

        public Create(World world)
        {
            this.world = world;
        }

        public void createSmallAsteroidField(Vector2 position)
        {
            // The asteroid count is drawn here. createCustomAsteroidField may still place fewer,
            // because it skips positions that are on screen.
            createCustomAsteroidField(position, r.Next(3, 7), 200);
        }
        public void createMediumAsteroidField(Vector2 position)
        {
            createCustomAsteroidField(position, r.Next(8, 15), 500);
        }
        public void createLargeAsteroidField(Vector2 position)
        {
            // r.Next(10, 20) yields 10..19 asteroids. The constants are used here only as numbers.
            createCustomAsteroidField(position, r.Next(MultiStarPlanets, MinPlanetMass), 700);
        }
        public void createPlanetOnLifeStageSystemLife(Vector2 position)
        {
            // The LifeFunction here re-reads the life stage for each planet it fills. The planet
            // mass is random in 20..119, so only planets heavier than 80 actually receive life.
            createCustomPlanet(position, RandPlanetMass, createSystemLifeOnLifeStage, Funk.RandInt(0, 3));
        }
        public void createPlanetOnLifeStageSoloLife(Vector2 position)
        {
            createCustomPlanet(position, RandPlanetMass, createSoloLifeOnLifeStage, Funk.RandInt(0, 3));
        }
        public void createPlanet(Vector2 position)
        {
            // lifeFunctionOnChance is evaluated once, before the planet exists, so the life size
            // is fixed by this roll and used only if the mass exceeds LifePlanetMass.
            createCustomPlanet(position, RandPlanetMass, lifeFunctionOnChance(20, 20, 20, 20), Funk.RandInt(0, 3));
        }
        public void createSmallPlanet(Vector2 position)
        {
            createCustomPlanet(position, RandSmallPlanetMass, lifeFunctionOnChance(1, 1, 1, 1), Funk.RandInt(0, 3));
        }
        public void createLargePlanet(Vector2 position)
        {
            createCustomPlanet(position, RandLargePlanetMass, lifeFunctionOnChance(20, OrbitBaseBufferMultiStar, OrbitBaseBufferMultiStar, 20), Funk.RandInt(0, 3));
        }

        /// <summary>
        /// Usually one star. When the first roll succeeds, each later roll overwrites the count, so
        /// 5 beats 4, which beats the 3-or-2 pick.
        /// </summary>
        public void createSolarSystem(Vector2 position)
        {
            int starCount = 1;
            if (Funk.Chance(OrbitBaseBufferPlanet))
            {
                starCount = Funk.Chance(OrbitBaseBufferPlanet) ? 3 : 2;
                starCount = Funk.Chance(4) ? 4 : starCount;
                starCount = Funk.Chance(2) ? 5 : starCount;
            }
            // In the LargeStar and MultiStar game stages, every star may roll a neutron mass. In
            // other stages only single stars can, and multi-star groups stay in 1250..2499.
            MassFunction starMassFunction;
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                starMassFunction = RandStarMassWithNeutron;
            else
            {
                if (starCount == 1)
                    starMassFunction = RandStarMassWithNeutron;
                else
                    starMassFunction = RandStarMass;
            }

            // A life chance of 0..1 sets the share of large (life-bearing) planets. One
            // LifeFunction is chosen here and used by every life planet in this system.
            createCustomSolarSystem(position, starCount, starMassFunction, Funk.RandFloat(0, 1), lifeFunctionOnChance(20, 20, 20, 20), false);
        }

        public void createSmallSolarSystem(Vector2 position)
        {
            int starCount = 1;
            if (Funk.Chance(10))
            {
                starCount = Funk.Chance(10) ? 3 : 2;
                starCount = Funk.Chance(1) ? 4 : starCount;
            }

            // Small stars only, a life-planet chance of at most 0.2, and weights that allow only
            // small or evolving life.
            createCustomSolarSystem(position, starCount, RandSmallStarMass, Funk.RandFloat(0, 0.2f), lifeFunctionOnChance(0, 0, 20, 20), false);
        }

        public void createSolarSystemOnLifeStageSmall(Vector2 position)
        {
            int starCount = 1;
            if (Funk.Chance(OrbitBaseBufferPlanet))
            {
                starCount = Funk.Chance(OrbitBaseBufferPlanet) ? 3 : 2;
                starCount = Funk.Chance(4) ? 4 : starCount;
                starCount = Funk.Chance(2) ? 5 : starCount;
            }
            MassFunction starMassFunction;
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                starMassFunction = RandStarMassWithNeutron;
            else
            {
                if (starCount == 1)
                    starMassFunction = RandStarMassWithNeutron;
                else
                    starMassFunction = RandStarMass;
            }

            // Same star rolls as createSolarSystem, but with more life planets (0.4..0.8).
            // createSystemLifeOnLifeStage re-rolls life size per planet from the life stage, and
            // the planet count is scaled by the life stage.
            createCustomSolarSystem(position, starCount, starMassFunction, Funk.RandFloat(0.4f, 0.8f), createSystemLifeOnLifeStage, true);
        }


        public void createSolarSystemOnLifeStageLarge(Vector2 position)
        {
            // Matches the number of stars in the player's multi-star so that the spawned systems
            // keep pace with the player. Other player types count as 1.
            int starCount = world.Player.isType(BodyType.MultiStar) ? (world.Player.Control as MultiStar).StarCount() : 1;
            int systemCount = 1;

            // With more than 3 player stars, the count is derived from a random value. For
            // example, with 6 stars and ran = 0.5, the first branch gives Round(6 * 0.125) = 1.
            if(starCount > 3)
            {
                if(Funk.Chance(75))
                {
                    float ran = Funk.RandFloat();
                    systemCount = (int)Math.Round(starCount * ran * ran * ran);
                }
                else
                {
                    float ran = Funk.RandFloat();
                    // The second branch can go above or below starCount. With 6 stars: ran = 0
                    // gives 6 + Floor(-1.8) = 4, ran = 0.5 gives 6 + Floor(0.15) = 6, and ran = 1
                    // gives 6 + 6 = 12.
                    systemCount = starCount + (int)Math.Floor((ran * ran * starCount * 1.3f) - (starCount * 0.3f));
                }

                // The cubic branch can round to 0, so the count is raised to 1.
                if (systemCount < 1) systemCount = 1;
            }
            else
            {
                if (Funk.Chance(20))
                {
                    systemCount = Funk.Chance(20) ? 3 : 2;
                    systemCount = Funk.Chance(4) ? 4 : systemCount;
                    systemCount = Funk.Chance(2) ? 5 : systemCount;
                }
            }

            MassFunction starMassFunction;
            // The late stages use either pure neutron masses or large-or-neutron masses, with even
            // odds between the two.
            if (world.God.GameStage == GameStage.LargeStar || world.God.GameStage == GameStage.MultiStar)
                starMassFunction = Funk.Chance(2) ? RandNeutronStarMass : RandLargeStarMassWithNeutron;
            else
            {
                if (systemCount == 1)
                    starMassFunction = RandLargeStarMassWithNeutron;
                else
                    starMassFunction = RandLargeStarMass;
            }

            // Funk.Chance(0.1f) overrides every earlier choice with the neutron range.
            if (Funk.Chance(0.1f))
            {
                starMassFunction = RandNeutronStarMass;
            }

            createCustomSolarSystem(position, systemCount, starMassFunction, Funk.RandFloat(0.8f, 1), createSystemLifeOnLifeStage, true);
        }

        public void createNomadsOnLifeStageSmall(Vector2 position)
        {
            // Maps the life stage to a fleet size. NoLife and Small both give the small fleet, and
            // any stage not listed spawns nothing.
            switch (world.God.LifeStage)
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
            // Same mapping shifted up one size: Small gives a medium fleet, and both Medium and
            // Large give a large one.
            switch (world.God.LifeStage)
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
            // Random.Next upper bounds are exclusive: 1..3 strikers, 0..1 capitals, no heavies,
            // spread within 100 units.
            createCustomNomadFleet(position, 100, r.Next(1, 4), r.Next(0, 2), 0);
        }
        public void createMediumNomadFleet(Vector2 position)
        {
            createCustomNomadFleet(position, 200, r.Next(3, 6), r.Next(1, 5), r.Next(0, 5));
        }
        public void createLargeNomadFleet(Vector2 position)
        {
            // 6..11 strikers, 5..8 capitals and 4..7 heavies within 300 units.
            createCustomNomadFleet(position, 300, r.Next(6, 12), r.Next(5, 9), r.Next(4, 8));
        }

        public void createBlackHole(Vector2 position)
        {
            // When the player is a black hole, the new one is sized relative to the player, so it
            // is usually larger.
            if (world.Player.isType(BodyType.BlackHole))
            {
                float mass = world.Player.Control.mass;
                // Chance(80) adds 80000..119999. Otherwise 40001..100000 is subtracted.
                if (Funk.Chance(80))
                    mass += r.Next(80000, 120000);
                else
                    mass += r.Next(-100000, -40000);
                // Clamped and truncated to a whole number. For example, a player mass of 150000
                // minus 70000 gives 80000, which is raised to MinBlackHoleMass (100000).
                mass = (int)MathHelper.Clamp(mass, MinBlackHoleMass, EndGameMass);

                createCustomBlackHole(position, mass);
            }
            else
            {
                createCustomBlackHole(position, RandBlackHoleMass());
            }
        }


        /// <summary>
        /// Builds the star or star group, adds planets outward from it, re-arranges all orbits and
        /// then may add shields. Returns the central body, or null when the star spot is on screen
        /// (in that case nothing is created).
        /// </summary>
        public Body createCustomSolarSystem(Vector2 position, int starCount, MassFunction starMassFunction, float lifePLanetChance, LifeFunction lifeFunction, bool planetCountOnLifeStage)
        {
            float systemRadius = 0;

            Body centralBody = createCustomStar(position, starCount, starMassFunction, out systemRadius);

            // systemRadius now holds the distance just past the star or star group. Each planet
            // pushes it further out.
            if (centralBody == null) return null;

            int planetCount = 0;

            // Multi-star systems always allow 10 planets. Single stars use the limit for their
            // mass band.
            int maxPlanetCount = starCount > 1 ? MultiStarPlanets : MaxPlanetsAllowedStar(centralBody.mass);

            int minPlanetCount = 1;

            // Raises the minimum planet count with the life stage. For example, with max 8 at
            // Large, a roll of 0.75 gives Ceiling(6) = 6, so 6..8 planets. The factor never
            // exceeds 1, so the minimum stays at or below the maximum.
            if (planetCountOnLifeStage)
            {
                switch (world.God.LifeStage)
                {
                    case LifeStage.NoLife:
                        minPlanetCount = 1;
                        break;
                    case LifeStage.Small:
                        minPlanetCount = (int)Math.Ceiling(Funk.RandFloat(0.1f, 0.4f) * maxPlanetCount);
                        break;
                    case LifeStage.Medium:
                        minPlanetCount = (int)Math.Ceiling(Funk.RandFloat(0.2f, 0.6f) * maxPlanetCount);
                        break;
                    case LifeStage.Large:
                        minPlanetCount = (int)Math.Ceiling(Funk.RandFloat(0.6f, 1) * maxPlanetCount);
                        break;
                }
            }

            // The upper bound is inclusive because of + 1.
            planetCount = r.Next(minPlanetCount, maxPlanetCount + 1);

            for (int i = 0; i < planetCount; i++)
            {
                MassFunction planetMassFunction;
                // Large planet masses (90..119) always exceed LifePlanetMass and small ones
                // (20..77) never do, so this roll alone decides whether the planet gets life.
                if (Funk.RandFloat(0, 1) < lifePLanetChance)
                    planetMassFunction = RandLargePlanetMass;
                else 
                    planetMassFunction = RandSmallPlanetMass;

                // systemRadius goes in by ref and returns advanced past the new planet and its
                // moons' orbit band. A planet skipped because it is on screen leaves systemRadius
                // unchanged.
                createCustomPlanet(centralBody, ref systemRadius, planetMassFunction, lifeFunction, r.Next(0, 3));
            }

            // Re-lays out the whole orbit tree once all planets exist and overwrites systemRadius
            // with the arranged size.
            world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
            // A lower limit of 0 lets a shielded system's shield roll anywhere from 0 up to its
            // maximum.
            createRandomStarShields(centralBody, 0);

            return centralBody;
        }
        /// <summary>
        /// Creates either one star or a MultiStar centre with star moons. systemRadius comes back
        /// as the distance planets should start from.
        /// </summary>
        public Body createCustomStar(Vector2 position, int starCount, MassFunction starMassFunction, out float systemRadius)
        {
            systemRadius = 0;
            // Returns null before anything is allocated, so callers must check for it.
            // systemRadius has already been set to 0.
            if (world.Camera.OnScreen(position, 200)) return null;
            Body centralBody;
            if (starCount > 1)
            {
                centralBody = MultiStar.NewMultiStar(world.multiStars, position);

                // Stars are spaced evenly around the centre. For example, 4 stars sit at 0, 90,
                // 180 and 270 degrees.
                float angleStep = (float)(Math.PI * 2) / starCount;
                for (int i = 0; i < starCount; i++)
                {
                    float stepAngle = i * angleStep;

                    float dist = (starCount*MinPlanetMass) + (MinPlanetMass);
                    Vector2 orbitCenter = OrbitPosition(centralBody, dist, stepAngle);

                    Star star = Star.NewStar(world.stars, orbitCenter, starMassFunction());

                    star.position = Funk.Polar(stepAngle, (starCount * MinPlanetMass) + star.radius) + centralBody.position;

                    // Stars are attached with a fixed -40 in the argument where planets get
                    // OrbitSpeed(), and the star's own angle is used as the start angle.
                    world.Orbits.InitiateOrbit(centralBody, star, -OrbitBaseBufferStar, stepAngle);

                    if(Funk.Chance(OrbitBaseBufferStar) && world.Player.isDarkMatter()) // multi star
                    {
                        star.AddSpecials(Funk.RandInt(5,18), 0);
                    }
                }
                MultiStar multi = centralBody as MultiStar;
                // FillTemp and then 10 EaseStarsInTemp calls must run after every star is attached
                // and before the orbit tree is arranged, because ArrangeOrbitTree produces the
                // radius returned to the caller.
                multi.FillTemp();
                for (int i = 0; i < MultiStarPlanets; i++)
                    multi.EaseStarsInTemp();
                world.Orbits.ArrangeOrbitTree(centralBody, out systemRadius);
            }
            else
            {
                centralBody = Star.NewStar(world.stars, position, starMassFunction());
                // A single star's planets start 40 units beyond its surface.
                systemRadius = centralBody.radius + OrbitBaseBufferStar;

                if(Funk.Chance(OrbitBaseBufferStar) && world.Player.isDarkMatter()) // single star
                {
                    (centralBody as Star).AddSpecials(Funk.RandInt(5, 18), 0);
                }
            }

            return centralBody;
        }
        public void createRandomStarShields(Body centralBody, float lowerLimitRatio)
        {
            // Only bodies whose TotalPhase is at least 6 get a shield. The maximum shield is phase
            // * 20, so phase 7 rolls between lowerLimitRatio * 140 and 140.
            int phase = centralBody.TotalPhase();
            if(centralBody.bodyType == BodyType.Star)
            {
                if(phase >= 6)
                {
                    centralBody.shield.ShieldActive = true;
                    // For a single star, the star itself is switched on and given the rolled
                    // value.
                    centralBody.shield.SetShield(Funk.RandFloat(lowerLimitRatio * phase * 20, phase * 20));
                }
            }
            else if(centralBody.bodyType == BodyType.MultiStar)
            {
                if (phase >= 6)
                {
                    // For a multi-star group, one total is rolled and split evenly across the star
                    // moons. For example, 140 across 4 stars gives each star 35 as both values
                    // passed to StartShield.
                    float shield = Funk.RandFloat(lowerLimitRatio * phase * 20, phase * 20);
                    int starCount = 0;
                    for (int i = 0; i < centralBody.moonOrbits.Count; i++)
                        if (centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
                            starCount++;
                    // The second loop divides only after finding a star, so the first loop has
                    // already counted at least one and starCount is never 0 here.
                    for (int i = 0; i < centralBody.moonOrbits.Count; i++)
                        if (centralBody.moonOrbits[i].moon.bodyType == BodyType.Star)
                            centralBody.moonOrbits[i].moon.shield.StartShield(shield/starCount, shield / starCount);
                }
            }
            

        }
        public void createCustomAsteroidField(Vector2 position, int amount, float maxRadius)
		{
            // Scatters asteroids within maxRadius of the centre. Any asteroid whose position lands
            // on screen is dropped and not retried.
            for (int i = 0; i < amount; i++)
            {
                Vector2 asteroidPos = position + Funk.RandVector(0, maxRadius);
                if(world.Camera.OnScreen(asteroidPos, OrbitBaseBufferMultiStar)) continue;

                Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, asteroidPos, AsteroidType.Normal);
                asteroid.velocity = Funk.RandVector(10, OrbitBaseBufferMultiStar);
            }

            // Adds dark-matter asteroids only in the BlackHole game stage or when the player is
            // dark matter.
            if(world.God.GameStage == GameStage.BlackHole || world.Player.isDarkMatter())
            {
                // Squaring a uniform value biases the count low. The count is 8 * x^2, and the
                // loop rounds it up: x = 0.5 gives 2, x = 0.6 gives 2.88, which yields 3.
                float amountDM = (float)r.NextDouble();
                amountDM *= amountDM;
                amountDM *= 8;
                for (int i = 0; i < amountDM; i++)
                {
                    Vector2 asteroidPos = position + Funk.RandVector(0, maxRadius);
                    // This margin is OrbitBufferPlanetOnStar (50), a little wider than the 30 used
                    // for normal asteroids.
                    if (world.Camera.OnScreen(asteroidPos, OrbitBufferPlanetOnStar)) continue;

                    Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, asteroidPos, AsteroidType.DarkMatter);
                    asteroid.velocity = Funk.RandVector(10, OrbitBaseBufferMultiStar);
                }
            }
		}
        public Planet createCustomPlanet(Vector2 position, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
        {
            float sytemRadius = 0;
            // A free-floating planet gets a throwaway radius and no orbit parent.
            return createCustomPlanet(position, null, ref sytemRadius, massFunction, lifeFunction, asteroidMoons);
        }
        public Planet createCustomPlanet(Body orbiting,  ref float sytemRadius, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
        {
            // An orbiting planet ignores position, because its placement comes entirely from the
            // parent and sytemRadius.
            return createCustomPlanet(Vector2.Zero, orbiting, ref sytemRadius, massFunction, lifeFunction, asteroidMoons);
        }
        public Planet createCustomPlanet(Vector2 position, Body orbiting, ref float sytemRadius, MassFunction massFunction, LifeFunction lifeFunction, int asteroidMoons)
		{
            Planet planet;
            float orbitDist = 0;

            if(orbiting == null)
            {
                // A free planet is skipped if visible, and otherwise drifts at a random velocity
                // of 0..20.
                if (world.Camera.OnScreen(position, OrbitBaseBufferStar + 20)) return null;

                planet = Planet.NewPlanet(world.planets, position, (float)massFunction());
                planet.velocity = Funk.RandVector(0, 20);
            }
            else
            {
                float stepAngle = Funk.RandAngle();

                // The visibility test uses the inner edge of the planet's orbit band, because the
                // planet's radius is unknown until it has been created.
                Vector2 orbitCenter = Funk.Polar(stepAngle, (sytemRadius + OrbitBufferPlanetOnStar)) + orbiting.position;

                if (world.Camera.OnScreen(orbitCenter, OrbitBaseBufferStar + 20)) return null;

                planet = Planet.NewPlanet(world.planets, orbitCenter, (float)massFunction());

                // Reserves the gap, then half the planet, places its centre, then reserves the
                // other half. For example, sytemRadius 100 with radius 10 places the centre at 160
                // and leaves sytemRadius at 170 for the next planet.
                sytemRadius += OrbitBufferPlanetOnStar;

                sytemRadius += planet.radius;
                planet.position = Funk.Polar(stepAngle, sytemRadius) + orbiting.position;
                sytemRadius += planet.radius;

                // Each planet orbits with a random speed and direction from OrbitSpeed(), starting
                // at the angle it was placed on.
                world.Orbits.InitiateOrbit(orbiting, planet, OrbitSpeed(), stepAngle);
            }

            // Asteroid moons start 15 units beyond the planet surface and are spaced out from
            // there.
            orbitDist = planet.radius + OrbitBaseBufferPlanet;

            // Only planets heavier than 80 are filled with life and a shield. Lighter planets keep
            // whatever the pool gives them.
            if (planet.mass > LifePlanetMass)
            {
                // The LifeFunction fills the shared TempLifeValues, which then has to be handed to
                // SetLife before any other planet creation reuses it.
                lifeFunction(ref TempLifeValues);
                planet.life.SetLife(ref TempLifeValues);
            
                // The shield scales with the life level: level 3 gives a maximum of 3 * 15 + 20 =
                // 65, and the current shield starts randomly in 0..65.
                float shieldTot = (planet.life.xp.Level * OrbitBaseBufferPlanet) + 20;
                planet.shield.SetShield(Funk.RandFloat(0, shieldTot));
                planet.shield.SetMaxShield(shieldTot);
            }
            // Each moon advances orbitDist, so successive moons stack outward. A moon skipped
            // because it is on screen leaves no gap.
            for (int i = 0; i < asteroidMoons; i++)
            {
                createAsteroidMoon(planet, ref orbitDist);
            }

            // The same dark-matter special roll as for stars, with a smaller special count.
            if(Funk.Chance(OrbitBaseBufferMultiStar) && world.Player.isDarkMatter()) // planet
            {
                planet.AddSpecials(Funk.RandInt(1, 8), 0);
            }

            return planet;
        }
        public void createAsteroidMoon(Planet planet, ref float sytemRadius)
        {
            float stepAngle = Funk.RandAngle();

            // Same stacking as planets: 5 units of gap, half the asteroid, the centre, then the
            // other half, measured from the planet's centre.
            Vector2 orbitCenter = Funk.Polar(stepAngle, sytemRadius + OrbitBufferAsteroidOnPlanet) + planet.position;

            if (world.Camera.OnScreen(orbitCenter, OrbitBaseBufferMultiStar)) return;

            Asteroid asteroid = Asteroid.NewAsteroid(world.asteroids, orbitCenter, AsteroidType.Normal);

            sytemRadius += OrbitBufferAsteroidOnPlanet;

            sytemRadius += asteroid.radius;
            asteroid.position = Funk.Polar(stepAngle, sytemRadius) + planet.position;
            sytemRadius += asteroid.radius;

            world.Orbits.InitiateOrbit(planet, asteroid, OrbitSpeed(), stepAngle);
        }
        public void createCustomBlackHole(Vector2 position, float mass)
        {
            // Black holes need a wider off-screen margin (300) than other bodies before they are
            // spawned.
            if (world.Camera.OnScreen(position, 100 * 3)) return;
            BlackHole blackHole = BlackHole.NewBlackHole(world.blackHoles, position, mass);
            blackHole.velocity = Funk.RandVector(0, 20);
        }
        public void createCustomNomadFleet(Vector2 position, float maxRadius, int strikerAmount, int capitalAmount, int heavyAmount)
        {
            // random direction all ships in fleet will face when made
            float defaultAngle = Funk.VectorToAngle(world.Camera.CameraCenter() - position);
            // The heading is the direction toward the camera centre turned by up to 90 degrees
            // either way, so every ship in the fleet faces the same direction.
            defaultAngle += Funk.RandFloat(-((float)Math.PI / 2), (float)Math.PI / 2);
            Vector2 fleetDir = Funk.Polar(defaultAngle, 1);

            for(int i = 0; i < strikerAmount; i++)
            {
                float ranShipAngle = Funk.RandAngle();
                float ranShipRad = Funk.RandFloat(0, maxRadius);
                // The distance is uniform in 0..maxRadius, so ships are scattered in a disc around
                // the fleet centre. Each type is placed by its own identical loop.
                Vector2 nomadPos = position + Funk.Polar(ranShipAngle, ranShipRad);
                createNomad(nomadPos, ShipType.Striker, fleetDir);
            }

            for (int i = 0; i < capitalAmount; i++)
            {
                float ranShipAngle = Funk.RandAngle();
                float ranShipRad = Funk.RandFloat(0, maxRadius);
                Vector2 nomadPos = position + Funk.Polar(ranShipAngle, ranShipRad);
                createNomad(nomadPos, ShipType.Capital, fleetDir);
            }

            for (int i = 0; i < heavyAmount; i++)
            {
                float ranShipAngle = Funk.RandAngle();
                float ranShipRad = Funk.RandFloat(0, maxRadius);
                Vector2 nomadPos = position + Funk.Polar(ranShipAngle, ranShipRad);
                createNomad(nomadPos, ShipType.Heavy, fleetDir);
            }
        }
        public void createNomad(Vector2 position, ShipType type, Vector2 moveDir)
        {
            if(world.Camera.OnScreen(position, OrbitBaseBufferMultiStar)) return;
            Ship nomad = null;
            switch(type)
            {
                case ShipType.Striker:
                    if (!this.CanCreateShip<Striker>(world.strikers)) return;
                    nomad = Striker.NewStriker(world.strikers, position); break;
                case ShipType.Capital:
                    if (!this.CanCreateShip<Capital>(world.capitals)) return;
                    nomad = Capital.NewCapital(world.capitals, position); break;
                case ShipType.Heavy:
                    if (!this.CanCreateShip<Heavy>(world.heavys)) return;
                    nomad = Heavy.NewHeavy(world.heavys, position); break;
            }

            if(nomad != null)
            {
                // The home point is 1800 units from the spawn point along the fleet heading, so
                // every ship in a fleet gets a parallel target.
                nomad.homePosition = position + moveDir*1800;
            }
        }

        public void createSystemLifeOnLifeStage(ref LifeValues lifeValues)
        {
            // Weights for large, medium, small and evolving life. As the life stage rises, the
            // weight moves toward large life, and at Large the evolving weight is 0.
            LifeFunction LifeFunction = null;

            switch (world.God.LifeStage)
            {
                case LifeStage.NoLife:
                    LifeFunction = lifeFunctionOnChance(5, 10, OrbitBaseBufferMultiStar, OrbitBaseBufferStar);
                    break;
                case LifeStage.Small:
                    LifeFunction = lifeFunctionOnChance(10, OrbitBaseBufferPlanet, OrbitBaseBufferStar, 20);
                    break;
                case LifeStage.Medium:
                    LifeFunction = lifeFunctionOnChance(20, OrbitBaseBufferStar, 20, 10);
                    break;
                case LifeStage.Large:
                    LifeFunction = lifeFunctionOnChance(60, 20, 10, 0);
                    break;
            }
            // Invoked once per planet, so each planet in a system draws its own life size.
            LifeFunction(ref lifeValues);
        }
        public void createSoloLifeOnLifeStage(ref LifeValues lifeValues)
        {
            // Solo planets favour smaller or evolving life, for example (0, 0, 20, 60) at NoLife,
            // where only small or evolving life can be chosen.
            LifeFunction LifeFunction = null;

            switch (world.God.LifeStage)
            {
                case LifeStage.NoLife:
                    LifeFunction = lifeFunctionOnChance(0, 0, 20, 60);
                    break;
                case LifeStage.Small:
                    LifeFunction = lifeFunctionOnChance(0, 10, OrbitBaseBufferMultiStar, OrbitBaseBufferStar);
                    break;
                case LifeStage.Medium:
                    LifeFunction = lifeFunctionOnChance(5, 10, OrbitBaseBufferMultiStar, OrbitBaseBufferMultiStar);
                    break;
                case LifeStage.Large:
                    LifeFunction = lifeFunctionOnChance(10, 20, OrbitBaseBufferMultiStar, 20);
                    break;
            }
            LifeFunction(ref lifeValues);
        }
        public LifeFunction lifeFunctionOnChance(float largeChance, float mediumChance, float smallChance, float evolvingChance)
        {
            // A roulette pick over the four weights. For example, (10, 15, 40, 20) gives a sum of
            // 85, and a roll of 30 falls in 25..65, so it returns SmallLife. Ties at a boundary go
            // to the earlier band, and neither EmptyLife nor MaxedLife is ever returned.
            float sum = largeChance + mediumChance + smallChance + evolvingChance;
            float ran = Funk.RandFloat(0, sum);
            if (ran <= largeChance)
            {
                return LargeLife;
            }
            else if (ran > largeChance && ran <= largeChance + mediumChance)
            {
                return MediumLife;
            }
            else if (ran > largeChance + mediumChance && ran <= largeChance + mediumChance + smallChance)
            {
                return SmallLife;
            }
            else return EvolvingLife;
        }

        /// <summary>
        /// Default values with no evolution time.
        /// </summary>
        private static void createEmptyLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.evolutionTime = 0;
        }
        private static void createEvolvingLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            // Evolution time is randomised within -25..25, while the large, medium, small and
            // maxed fills all set it to 25.
            lifeValues.evolutionTime = Funk.RandFloat(-25, 25);
        }
        private static void createSmallLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = 25;

            lifeValues.strikers = Funk.RandInt(0, 3);
            lifeValues.capitals = Funk.Chance(20) ? 1 : 0;
            lifeValues.heavys = Funk.Chance(20) ? 1 : 0;
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(1, 3);
            // XP is a fraction of the total relative experience over all life levels: small life
            // gets 0..0.3, medium 0.4..0.7, large 0.7..1 and maxed the full amount.
            float xpMax = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = xpMax * Funk.RandFloat(0, 0.3f);
        }
        private static void createMediumLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = 25;

            lifeValues.strikers = Funk.RandInt(1, 4);
            lifeValues.capitals = Funk.RandInt(0, 2);
            lifeValues.heavys = Funk.RandInt(0, 2);
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(2, 4);
            float xpMax = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = xpMax * Funk.RandFloat(0.4f, 0.7f);
        }
        private static void createLargeLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = 25;

            lifeValues.strikers = Funk.RandInt(1, 4);
            lifeValues.capitals = Funk.RandInt(1, 3);
            lifeValues.heavys = Funk.RandInt(1, 3);
            lifeValues.auras = 0;
            lifeValues.turrets = Funk.RandInt(3, 6);
            float xpMax = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = xpMax * Funk.RandFloat(0.7f, 1.0f);
        }
        private static void createMaxedLife(ref LifeValues lifeValues)
        {
            lifeValues.Default();
            lifeValues.phase = 2;
            lifeValues.evolutionTime = 25;

            // Fixed counts and full XP, with no randomness.
            lifeValues.strikers = 3;
            lifeValues.capitals = 2;
            lifeValues.heavys = 2;
            lifeValues.auras = 0;
            lifeValues.turrets = 5;
            float xpMax = UpgradeStat.TotalExperienceInRelative(GameStats.Life_XPLevels);
            lifeValues.xp = xpMax;
        }

        public static float OrbitSpeed()
        {
            // The magnitude is 20..160 and a coin flip chooses the direction of orbit.
            float speed = Funk.RandFloat(20, 160);
            if (Funk.Coin()) speed = -speed;
            return speed;
        }

        public static Vector2 OrbitPosition(Body body, float orbitDistance, float orbitAngle)
        {
            // Offset from the body's current position, not from its orbit centre.
            return Funk.Polar(orbitAngle, orbitDistance) + body.position;
        }
        

        /// <summary>
        /// Enforces the global limit of GameStats.TotalShips by counting world.combatShips,
        /// whatever pool the new ship goes into.
        /// </summary>
        public bool CanCreateShip<T>(PooledDepthContainer<T> container) where T : IDrawableObject
        {
            // Missiles bypass the ship limit.
            if (typeof(T) == typeof(Missile))
            {
                return true;
            }
            else
            {
                return world.combatShips.Count < GameStats.TotalShips;
            }
        }
    }
}
