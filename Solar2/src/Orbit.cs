using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Orbit : IDrawableObject, IComparable<Orbit>
    {
        private OrbitManager manager;


        //    Orbit:  When a planet is within influence of a star, it must have
        //            an orbit object:  A planet can only have one orbit (the star with
        //            the greatest influence), but a star can have many orbits.
        // Orbits have some particular quirks:
        //  CurrentDistance (Away Distance) is only changed by moon.Radius of objects
        //      when they are added to an orbit.  Sometimes a planet will 'bump' into other
        //      planets when new ones are added.  That is expected.
        //      CurrentDistance can also be changed by the PerpSpeed, which is inversely related.
        //  PerpSpeed is relative and depends on the speed of the central object.
        //      This allows for 'shuffling' where planets move apart for a bit.
        //      The AwayDistance also slowly returns to normal (IF the moon falls into orbit).  
        //  CurrentAngle and Period make up the current angular speed of the planet.
        //  Planets have a maximum PerpSpeed to maintain a 'true' orbit.  They can't move faster
        //      then they would in orbit, but they can move slower.  
        //  Orbital moons also get assigned a +Velocity value related to their Period and
        //      current distance.  That allows the orbit path to be more deviant then
        //      if we just assigned a set position.  Check the Orbit.UpdateOrbit method for
        //      how the velocity is determined.
        public Body parent;
        public Body moon;

        private float currentAngle;     //Final location should be parent.position + Polar(angle, AwayDistance)
        public float CurrentAngle
        {
            get { return currentAngle; }
            set { currentAngle = value; }
        }
        private float period;           //Angular speed around huge circle.
        public float PerpSpeed           //Speed that pushes the object around the outside of the circle.
        {
            // PerpSpeed is derived, never stored: period 0.5 rad/s at distance 200 reads as 250,
            // and setting 100 at that distance stores period 0.5.
            get { return period * currentDistance; }
            set { period = value / currentDistance; }
        }
        private float currentDistance; //The 'outward' distance - away from parent

        private float targetDistance;  //If not within current distance, moon will get away speed
        private float awaySpeed = 0f;  //The current speed away from/towards parent object.

        public float CurrentDistance
        {
            get { return currentDistance; }
        }


        //Special Orbital Effect Vars
        private float orbitFadeInTime = 0f;
        private float orbitYScale = 0.3f;
        private float orbitAlpha = 1f;


        //This orbits 'throttle' only updates the away speed at a fixed interval
        //  to save performance.  Helps with having all those transitory
        //  bodies not ping around collisions.
        //If we want to 'throttle back' even more, we can increase 
        //  this number.
        private Timer timer = new Timer(1f / 60f);


        public Orbit(OrbitManager manager)
        {
            this.manager = manager;
        }

        //This is called immediately after a reset to start up
        //  The orbit objects.
        public void Initiate(Body parent, Body moon, float perpSpeed, float angle)
        {
            //These two values will be lerped together
            //  On 'new' orbits so we don't get any sudden jerks.
            //  Make sure to reset the value when put into the 'pool'
            Vector2.Distance(ref parent.position, ref moon.position, out currentDistance);
            // Target starts equal to the real distance so a fresh orbit has no pull until the
            // manager arranges the tree and sets a new target.
            targetDistance = currentDistance;

            
            // Period is angular speed, so PerpSpeed is split by the starting distance; a moon
            // already sitting on its parent gives zero distance and an infinite or NaN period.
            period = perpSpeed / currentDistance;

            currentAngle = angle;

            //Reset the 'fade in' timer
            orbitFadeInTime = 0f;

            awaySpeed = 0f;

            timer.Reset();


            //Just fun, little special effect for orbits 
            //  around star systems... joke about star-map screen
            if(parent.bodyType == BodyType.MultiStar && moon.bodyType == BodyType.Star)
                orbitYScale = 0.45f;
            else
                orbitYScale = 0.3f;


            // Orbits around a BossMultiStar start with zero alpha, so their lines are never drawn
            // visibly.
            if(parent.bodyType == BodyType.MultiStar && parent is BossMultiStar)
                orbitAlpha = 0f;
            else
                orbitAlpha = 0.2f;
        }

        public void SetTargetDistance(float newDist)
        {
            targetDistance = newDist;
        }

        public void UpdateOrbit(float elapsed)
        {
            //This system is reletively dynamic and movement between
            //  the distances is very based on frames.
            //  I'm not really happy with this but its the best way to
            //  do it right now.

            if (timer.Update(elapsed))
            {
                // Runs at most once per 1/60 s tick: the gap to the target adds 0.8 of itself to
                // the away speed, then 0.85 damping keeps it from ringing. A gap of 100 from rest
                // gives 80, then 68 after damping.
                awaySpeed += (targetDistance - currentDistance) * 0.8f;

                //So the really far away we are, the lower friction we have to use
                //  have to use faster friction else things go oscillate a bit much
                awaySpeed *= 0.85f; 
            }

            // Distance integrates every frame even when the timer did not fire, so the away speed
            // carries between ticks.
            currentDistance += awaySpeed * elapsed;

            //Update for Planets - we can slow down or speed up the 'inner' orbits
            //  so that they don't all crowd together.
            if (moon.bodyType == BodyType.Planet)
            {
                // Long frames skip the speed correction so a single hitch cannot scale the period
                // by a large jump.
                if (elapsed < 0.05f)
                {
                    
                    //We want orbits that are too fast to slow down, but don't
                    //  speed up to fast
                    if (Math.Abs(PerpSpeed) > 70f)
                        period *= Funk.FIMultiplier(slowFriction, elapsed);
                    else if (Math.Abs(PerpSpeed) < 20f)
                        period *= Funk.FIMultiplier(fasterFriction, elapsed);
                }
            }


            // Angle advances by period alone; the speed limits above only take effect through
            // period.
            currentAngle += period * elapsed;
            Funk.WrapAngle(ref currentAngle);

            //Calculate the final position of the moon relative to its parent.
            //  Note: we want to update the velocity - when entering orbit
            //  the velocity is generally slowed down and then changed
            //  based on the perpSpeed and currentDistance when update is first called.

            //  If this did not happen, some interesting things would occur and
            //  the orbit would be completely wrong.
            Vector2 final = parent.position + Funk.Polar(currentAngle, currentDistance);
            // Velocity is set so the physics step lands the moon on the orbit point; a zero
            // elapsed frame leaves velocity as it was to avoid dividing by zero.
            if (elapsed != 0f)
                moon.velocity = (final - moon.position) / elapsed;



            //Increase the 'fade in' which is used for orbit drawing
            orbitFadeInTime += elapsed;
        }

        public void MoonCollided(bool cantBreak)
        {
            float awaySpeed, perpSpeed;
            manager.RelativeSpeeds(parent, moon, out perpSpeed, out awaySpeed);


            //Star Distances always error, we don't care anyway
            //  Slowly push them apart.
            if (parent.bodyType == BodyType.MultiStar && moon.bodyType == BodyType.Star)
            {
                // Star moons of a multistar always stay in orbit on collision; the relative away
                // speed is halved and reversed to ease them apart.
                this.awaySpeed = -awaySpeed * 0.5f;
            }
            //We will 'catch' the moon if the awaySpeed is very low - planet-planet slow collisions
            //  or, if we are larger then the moon, set the PerpSpeed of the moon to our PerpSpeed so it moves
            //  inline with this object.

            //Cannot break is set for the start of a 'lazy orbit', where the planets can only push apart
            //  which makes the system stable overtime.
            else if (cantBreak || Funk.InRange(awaySpeed, -160f, 160f))
            {
                // Set PerpSpeed before awaySpeed is irrelevant here, but PerpSpeed uses the
                // current distance, so the caught moon keeps the same tangential speed at its
                // present radius.
                this.PerpSpeed = perpSpeed;
                this.awaySpeed = awaySpeed;
            }
            //Break the orbits if moon on moon collisions
            //  Lots of gaurds inside are used to make sure this is never called when
            //  the parent is a planet - this is where we don't break those orbits!!
            else
            {
                // Leaves parent and moon null on this object; callers must not use them
                // afterwards.
                Terminate();
            }
        }

        public void Terminate()
        {
            manager.TerminateOrbit(this);
        }

        public void FireOutwards(float force)
        {
            Vector2 dirNormal;
            Vector2.Subtract(ref moon.position, ref parent.position, out dirNormal);
            Funk.SafeNormalize(ref dirNormal);

            // Terminate clears moon and parent, so both are copied first; the direction is also
            // taken before the break.
            Body temp = moon;
            Body oldParent = parent;

            Terminate();

            //The body uses its moon's previous parent's veloicty compared to
            //  its own new parent
            temp.velocity = oldParent.velocity + dirNormal * force;
        }


        /// <summary>
        /// Sort order: for two multistar orbits, stars sort by angle from the parent, other equal
        /// kinds by distance, and mixed kinds by body type value, which keeps same-type moons
        /// grouped. Everything else sorts by distance.
        /// </summary>
        public int CompareTo(Orbit other)
        {
            if (parent.bodyType == BodyType.MultiStar && other.parent.bodyType == BodyType.MultiStar)
            {
                if (moon.bodyType == other.moon.bodyType)
                {
                    if (moon.bodyType == BodyType.Star)
                    {
                        Vector2 vec = Vector2.Subtract(parent.position, moon.position);
                        Vector2 vec2 = Vector2.Subtract(other.parent.position, other.moon.position);
                        float thisAngle = Funk.VectorToAngle(vec);
                        float otherAngle = Funk.VectorToAngle(vec2);

                        return thisAngle.CompareTo(otherAngle);
                    }
                    else
                        return CurrentDistance.CompareTo(other.CurrentDistance);
                }
                else
                {
                    int i1 = (int)moon.bodyType;
                    int i2 = (int)other.moon.bodyType;
                    return i1.CompareTo(i2);
                }
            }
            
            return CurrentDistance.CompareTo(other.CurrentDistance);
        }


        #region Drawing / Debugging

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            Anim anim = spritesheet.GetAnim(43);
            Rectangle rect = anim.GetRectangle();

            Vector2 difference = parent.position - moon.position;
            // The sprite is stretched from the moon to the parent, so its x scale is the gap
            // divided by the sprite width.
            float scaleX = difference.Length(),
                angle = (float)Math.Atan2(difference.Y, difference.X),
                fadeIn = MathHelper.Clamp((orbitFadeInTime * 2f), 0f, 1f);

            Vector2 origin = new Vector2(0, rect.Height / 2);

            spriteBatch.Draw(spritesheet.Texture, moon.position, rect, Color.White * (fadeIn * orbitAlpha),
                angle, origin, new Vector2(scaleX / rect.Width, fadeIn * orbitYScale), SpriteEffects.None, 1f);


            if (World.ShowFullOrbits && manager.world != null)
            {
                DebugShapeRenderer.AddCircle(parent.position, currentDistance, Color.White * (fadeIn * orbitAlpha * 2f));
            }
        }

        /// <summary>
        /// Per-frame factors of 0.997 and 1.003 at 60 fps, turned into factors that hold for any
        /// frame length.
        /// </summary>
        static readonly float slowFriction = Funk.FIMultiplierFactorFromPerFrame(60f, 0.997f);
        static readonly float fasterFriction = Funk.FIMultiplierFactorFromPerFrame(60f, 1.003f);

        #endregion
    }
}
