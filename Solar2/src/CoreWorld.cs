/*
 * Gathers the world's bodies in one place: one pooled depth container per body kind, and flat
 * lists that group bodies across kinds (planets, asteroids, stars, ships, active life, nomad and
 * combat ships). It also holds the orbit and saved-body managers. The class has no methods, so
 * filling and emptying these collections is left to the code that holds it.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;

namespace Solar2
{
	public class CoreWorld
	{
		public OrbitManager Orbits;
		public SavedBodyManager SavedBodies;

		public PooledDepthContainer<Asteroid> asteroids = new PooledDepthContainer<Asteroid>();
		public PooledDepthContainer<Planet> planets = new PooledDepthContainer<Planet>();
		public PooledDepthContainer<Star> stars = new PooledDepthContainer<Star>();
		public PooledDepthContainer<MultiStar> multiStars = new PooledDepthContainer<MultiStar>();
		public PooledDepthContainer<BlackHole> blackHoles = new PooledDepthContainer<BlackHole>();
		public PooledDepthContainer<Striker> strikers = new PooledDepthContainer<Striker>();
		public PooledDepthContainer<Capital> capitals = new PooledDepthContainer<Capital>();
		public PooledDepthContainer<Heavy> heavys = new PooledDepthContainer<Heavy>();
		public PooledDepthContainer<Aura> auras = new PooledDepthContainer<Aura>();
		public PooledDepthContainer<Missile> missiles = new PooledDepthContainer<Missile>();
		public PooledDepthContainer<Turret> turrets = new PooledDepthContainer<Turret>();

		/// <summary>
		/// The numbers are initial capacities only; each list still grows past them.
		/// </summary>
		public List<Planet> allPlanets = new List<Planet>(100);
		public List<Asteroid> allAsteroids = new List<Asteroid>(1000);
		public List<Star> allStars = new List<Star>(200);
		public List<Ship> allShips = new List<Ship>(200);
		public List<Life> activeLife = new List<Life>(30);
		public List<Ship> nomadShips = new List<Ship>(200);
		public List<Ship> combatShips = new List<Ship>(200);
	}
}
