/*
 * Models a system of several stars orbiting an unseen centre whose mass is the sum of the stars'
 * masses. Each update collects the star orbits into a static scratch list and eases the stars
 * toward equal spacing and a shared orbit speed. It also turns on the stars' shields when the
 * planets' life phase is high enough and sets a sound multiplier from the star count. When one
 * star remains, Collision moves the other moons onto it, passes player control to it and removes
 * the multi-star. Instances come from a pool through NewMultiStar and go back on Remove.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Solar2
{
    public class MultiStar : Body
    {
        public PooledDepthContainer<MultiStar> container;
        /// <summary>
        /// Shared by every instance, so its contents are valid only right after FillTemp on the
        /// same object.
        /// </summary>
        protected static List<Orbit> tempOrbits = new List<Orbit>(10);
		/// <summary>
		/// The star that the others are spaced from; it is reselected whenever it leaves this
		/// system.
		/// </summary>
		public Body easeStar;

		public float soundMultiplier;

        public MultiStar(World world, GraphicsManager graphics, PooledDepthContainer<MultiStar> container)
            : base(world, graphics)
        {
            this.container = container;

            bodyType = BodyType.MultiStar;
            scale = 1;
            mass = 1;
            radius = 100;
        }

        protected void Activate(Vector2 position)
        {
            base.Activate();

            this.position = position;

            // Placeholder mass; the next update replaces it with the sum of the stars' masses.
            mass = 2000;
        }

        #region Events

        public override void Remove()
        {
            base.Remove();

            if (container != null)
                container.ReturnObject(this);

			easeStar = null;
        }

        public override void Update(float elapsed)
        {
            Update(elapsed, world.Particles.BodyExtraParticles);

            if (!missionObject && !world.Camera.OnScreen(position, 4000) && !world.Player.isControl(this))
                world.RemoveObject(this);

			// In this mode a player-controlled multi-star loses star orbits until one remains,
			// then Collision(null, 0) collapses it into that star.
			if (world.Player.isControl(this) && !Main.IsFullVersion)
			{
				FillTemp();

				int tempOrbitsCount = tempOrbits.Count - 1;
				for (int i = 0; i < tempOrbitsCount; i++)
				{
					for (int j = 0; j < moonOrbits.Count; j++)
					{
						if (moonOrbits[j].moon.bodyType == BodyType.Star)
						{
							moonOrbits[j].Terminate();
							break;
						}
					}
				}

				Collision(null, 0);
			}
        }

        public override void Update(float elapsed, ParticleCPUSystem particleSystem)
        {
            base.Update(elapsed);

            FillTemp();
            // With no stars left, the player loses their body if this was it, and the multi-star
            // is removed.
            if (isActive && tempOrbits.Count == 0)
            {
                // This shouldn't ever happen
                if (world.Player.isControl(this))
                    world.Player.PlayerDestroyed();
                world.RemoveObject(this);
                return;
            }

            EaseStarsInTemp();

            int totalPhase = TotalPhase();
            // Shields need a total phase of at least 6. The maximum shield is 20 per phase split
            // across the stars, so phase 9 with three stars gives 60 each. Switching shields off
            // also empties them.
            bool isShieldActive = totalPhase >= 6;
            float maxShield = totalPhase * 20;

            mass = 0;

            // Calculate my total mass
            for (int i = 0; i < tempOrbits.Count; i++)
            {
                Star star = (Star)tempOrbits[i].moon;

                if (isShieldActive && !star.shield.ShieldActive)
                    star.shield.ShieldActive = true;
                else if (!isShieldActive && star.shield.ShieldActive)
                {
                    star.shield.ShieldActive = false;
                    star.shield.SetShield(0);
                }

                if (star.shield.ShieldActive)
                    star.shield.SetMaxShield(maxShield / tempOrbits.Count);
                mass += star.mass;
            }

			// More stars lower the multiplier in steps, from 1 down to .6 at eight stars.
			switch (tempOrbits.Count)
			{
				case 0:
				case 1:
				case 2:
					soundMultiplier = 1;
					break;
				case 3:
					soundMultiplier = .85f;
					break;
				case 4:
					soundMultiplier = .8f;
					break;
				case 5:
					soundMultiplier = .75f;
					break;
				case 6:
					soundMultiplier = .7f;
					break;
				case 7:
					soundMultiplier = .65f;
					break;
				case 8:
					soundMultiplier = .6f;
					break;
				default:
					// Reached only with more than eight stars. Nine gives 1 - (1 - 1/7.5) * 1.6 ≈
					// -.39, clamped to .5, and larger counts also clamp to .5.
					if (tempOrbits.Count > 3)
					{
						soundMultiplier = MathHelper.Clamp(1f - FactorInverse(tempOrbits.Count + 4, .5f) * 1.6f, .5f, 1f);
					}
					break;
			}
        }

		private float FactorInverse(int amount, float equationFactor)
		{
			// Rises from 0 toward 1 as amount grows: amount 13 with factor .5 gives 1 - 1/7.5 ≈
			// .867.
			return -1f / (amount * equationFactor + 1) + 1;
		}

        // Call update without the star updating
        protected void CallBodyUpdate(float elapsed)
        {
            // Lets subclasses reach Body.Update directly, skipping this class's update overrides.
            base.Update(elapsed);
        }

        public override void Collision(Body other, float force)
        {
            if (!isActive)
                return;
            // Refilled here because another call may have overwritten the shared list.
            FillTemp();
            Body star = (tempOrbits.Count > 0) ? tempOrbits[0].moon : null;
			// With one star left, each other moon is re-parented onto that star, keeping its
			// current angle and speed. The loop ends only because Terminate removes the orbit from
			// moonOrbits. A system with no stars throws.
			if (tempOrbits.Count == 1)
			{
				while (moonOrbits.Count > 0)
				{
					Orbit orbit = moonOrbits[0];
					if (orbit.moon == star)
					{
						orbit.Terminate();
						continue;
					}

					float angle = orbit.CurrentAngle;
					float perpSpeed = orbit.PerpSpeed;
					Body moon = orbit.moon;
					orbit.Terminate();

					world.Orbits.InitiateOrbit(star, moon, perpSpeed, angle);
				}

				if (world.Player.isControl(this))
					world.Player.SetControl(star);
				world.RemoveObject(this);
			}
			else if (tempOrbits.Count == 0)
				throw new Exception("Oh ddears, multi star has no stars");
        }

        // Collect the orbits of all stars
        public void FillTemp()
        {
            tempOrbits.Clear();
            for (int i = 0; i < moonOrbits.Count; i++)
            {
                if (moonOrbits[i].moon.bodyType == BodyType.Star)
                    tempOrbits.Add(moonOrbits[i]);
            }
        }

		public virtual void EaseStarsInTemp()
		{
			if (tempOrbits.Count < 2)
				return;

			// See that we have a star chosen
			if (easeStar == null || !easeStar.isActive || easeStar.ownOrbit == null || easeStar.ownOrbit.parent != this)
				easeStar = tempOrbits[0].moon;

			// See that the distances between the stars are equal
			// To do so take the position of the first star and set the angle of each consecutive star to it's angle + its order times the neutral angle
			tempOrbits.Sort();
			// Rotating the sorted list puts easeStar first, so the others are spaced out from it
			// in sorted order.
			while (tempOrbits[0].moon != easeStar)
			{
				Orbit temp = tempOrbits[0];
				tempOrbits.RemoveAt(0);
				tempOrbits.Add(temp);
			}

			// See that all the stars are orbiting at the same perpspeed
			// To do so the perpspeed of the stars ease to the average
			float myPerpSpeed = 0;
			for (int i = 0; i < tempOrbits.Count; i++)
				myPerpSpeed += tempOrbits[i].PerpSpeed;

			myPerpSpeed /= tempOrbits.Count;

			// Target angles are evenly spaced: with three stars they are the first star's angle
			// plus 0, 2π/3 and 4π/3.
			float angleIncrease = MathHelper.TwoPi / tempOrbits.Count;
			for (int i = 0; i < tempOrbits.Count; i++)
			{
				float h = tempOrbits[0].CurrentAngle + angleIncrease * i;
				float desiredAngle = tempOrbits[i].CurrentAngle;
				Funk.EasedAngle(ref desiredAngle, h, 10f);
				tempOrbits[i].CurrentAngle = desiredAngle;

				float desiredSpeed = tempOrbits[i].PerpSpeed;
				// Each star's speed eases toward the mean with factor 10, so the stars settle on
				// one speed instead of jumping to it.
				Funk.EasedFloat(ref desiredSpeed, myPerpSpeed, 10f);
				tempOrbits[i].PerpSpeed = desiredSpeed;
			}
		}

        public int StarCount()
        {
            FillTemp();
            return tempOrbits.Count;
        }

        /// <summary>
        /// Stars are refused; anything else is handed to the lightest star, which absorbs it.
        /// </summary>
        public override void Absorb(Body body)
        {
            if (body.bodyType == BodyType.Star)
                return;
            Body star = null;
            for (int i = 0; i < moonOrbits.Count; i++)
            {
                if (moonOrbits[i].moon.bodyType != BodyType.Star)
                    continue;

                if (star == null || moonOrbits[i].moon.mass < star.mass)
                    star = moonOrbits[i].moon;
            }
            star.Absorb(body);
        }
        #endregion

        /// <summary>
        /// The multi-star itself draws nothing; only its stars are visible.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet) { }

        public static MultiStar NewMultiStar(PooledDepthContainer<MultiStar> container, Vector2 position)
        {
            if (container.IsPoolEmpty())
            {
                // Refilling reads the world from objects[0], so the container must already hold an
                // object; ten are added per refill.
                World world = container.objects[0].world;
                for (int i = 0; i < 10; i++)
                    container.AddToPool(new MultiStar(world, world.Graphics, container));
            }
            MultiStar multiStar = container.GetNewObject();
            multiStar.Activate(position);
            return multiStar;
        }
    }
}
