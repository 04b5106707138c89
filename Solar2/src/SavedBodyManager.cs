/*
 * Converts live bodies to SavedBody records and back, recursing through moons so a whole system is
 * captured from its root. Save-game snapshots always allocate new records. In-game snapshots take
 * records from a pool that grows on demand and gets them back through ReturnSavedBodyToPool. Every
 * relative position, moons included, is measured from the root body's position; loading adds each
 * one to a single spawn point and attaches each moon to its parent's orbit.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class SavedBodyManager
    {
        private CoreWorld coreWorld;
        private GenericPool<SavedBody> savedBodyPool;

        public SavedBodyManager(CoreWorld coreWorld)
        {
            this.coreWorld = coreWorld;
            // The pool starts with two reusable records.
            SavedBody[] items = new SavedBody[2]
            {
                new SavedBody(),
                new SavedBody()
            };
            this.savedBodyPool = new GenericPool<SavedBody>(items);
        }

        public Body LoadBodyFromSaveGame(SavedBody body, Vector2 spawnPosition) => this.CreateBodyFromSaved(body, spawnPosition, (Body)null);

        public SavedBody SaveBodyForSaveGame(Body body) => this.CreateSavedFromBody(body, body.position, (SavedBody)null, true);

        /// <summary>
        /// With clear set, the record and all its moons go back to the pool after the body is
        /// built, so the caller must not keep using the record.
        /// </summary>
        public Body LoadIngameSavedBody(SavedBody savedBody, Vector2 spawnPosition, bool clear)
        {
            Body body = this.CreateBodyFromSaved(savedBody, spawnPosition, (Body)null);
            if (clear)
                this.ReturnSavedBodyToPool(savedBody);
            return body;
        }

        public SavedBody SaveIngameBody(Body body) => this.CreateSavedFromBody(body, body.position, (SavedBody)null, false);

        private Body CreateBodyFromSaved(
          SavedBody savedBody,
          Vector2 position,
          Body parent)
        {
            Vector2 position1 = position + savedBody.relativePosition;
            Body body = (Body)null;
            float mass;
            // Each body type clamps its saved mass: asteroids 1 to 20, planets 20 to 180, stars
            // 1000 to 4000 and black holes 30000 to 1000000, so a planet saved at 250 loads with
            // 180. Multi-stars take no mass.
            switch (savedBody.type)
            {
                case BodyType.Asteroid:
                    mass = MathHelper.Clamp(savedBody.mass, 1f, 20f);
                    Microsoft.Xna.Framework.Color color = Funk.UnpackColor(savedBody.color1);
                    body = (Body)Asteroid.NewAsteroid(this.coreWorld.asteroids, position1, savedBody.asteroidType, mass, color, savedBody.texture1, savedBody.textureRotation, savedBody.texture2);
                    break;
                case BodyType.Planet:
                    mass = MathHelper.Clamp(savedBody.mass, 20f, 180f);
                    Microsoft.Xna.Framework.Color primaryColor = Funk.UnpackColor(savedBody.color1);
                    Microsoft.Xna.Framework.Color secondaryColor = Funk.UnpackColor(savedBody.color2);
                    Planet planet = Planet.NewPlanet(this.coreWorld.planets, position1, mass, primaryColor, secondaryColor, savedBody.texture1, savedBody.texture2, savedBody.textureRotation);
                    // A phase of -1 marks a pooled record saved without life, as a null lifeValues
                    // does for a save-game record.
                    if (savedBody.lifeValues != null && savedBody.lifeValues.phase != -1)
                        planet.life.SetLife(ref savedBody.lifeValues);
                    planet.specials.FromList(ref savedBody.specialAsteroids);
                    // The shield starts only when positive, with the saved value passed as both
                    // arguments.
                    if ((double)savedBody.shield > 0.0)
                        planet.shield.StartShield(savedBody.shield, savedBody.shield);
                    planet.UpdateComposition();
                    body = (Body)planet;
                    break;
                case BodyType.Star:
                    mass = MathHelper.Clamp(savedBody.mass, 1000f, 4000f);
                    Star star = Star.NewStar(this.coreWorld.stars, position1, mass);
                    star.specials.FromList(ref savedBody.specialAsteroids);
                    star.shield.SetShield(savedBody.shield);
                    star.UpdateComposition();
                    body = (Body)star;
                    break;
                case BodyType.MultiStar:
                    MultiStar multiStar = MultiStar.NewMultiStar(this.coreWorld.multiStars, position1);
                    body = (Body)multiStar;
                    break;
                case BodyType.BlackHole:
                    mass = MathHelper.Clamp(savedBody.mass, 30000f, 1000000f);
                    BlackHole blackHole = BlackHole.NewBlackHole(this.coreWorld.blackHoles, position1, mass);
                    body = (Body)blackHole;
                    break;
            }
            // This body is built and attached to its parent before its own moons are created and
            // attached to it.
            if (parent != null)
                this.coreWorld.Orbits.InitiateOrbit(parent, body, savedBody.orbitSpeed, savedBody.orbitAngle);
            if (savedBody.moons.Count > 0)
            {
                for (int index = 0; index < savedBody.moons.Count; ++index)
                    this.CreateBodyFromSaved(savedBody.moons[index], position, body);
            }
            return body;
        }

        private SavedBody CreateSavedFromBody(
          Body body,
          Vector2 position,
          SavedBody parent,
          bool createNewObjects)
        {
            SavedBody savedBody;
            // Save-game records are fresh objects; in-game records come from the pool, which first
            // gets a new record whenever it is empty.
            if (createNewObjects)
            {
                savedBody = new SavedBody();
            }
            else
            {
                if (this.savedBodyPool.IsPoolEmpty())
                    this.savedBodyPool.AddToPool(new SavedBody());
                savedBody = this.savedBodyPool.GetNextItem();
            }
            savedBody.type = body.bodyType;
            savedBody.mass = body.mass;
            // Offset from the root's position, since the same position is passed down to every
            // moon.
            savedBody.relativePosition = body.position - position;
            switch (body.bodyType)
            {
                case BodyType.Asteroid:
                    Asteroid asteroid = (Asteroid)body;
                    savedBody.asteroidType = asteroid.asteroidType;
                    savedBody.color1 = asteroid.color.PackedValue;
                    asteroid.GetAsteroidGraphics(out savedBody.texture1, out savedBody.textureRotation, out savedBody.texture2);
                    break;
                case BodyType.Planet:
                    Planet planet = (Planet)body;
                    savedBody.color1 = planet.primaryColor.PackedValue;
                    savedBody.color2 = planet.secondaryColor.PackedValue;
                    planet.GetPlanetGraphics(out savedBody.texture1, out savedBody.texture2, out savedBody.textureRotation);
                    // Without life, save-game records drop lifeValues to null, while pooled
                    // records keep the object and set phase -1. CreateBodyFromSaved treats -1 as
                    // no life, and ReturnSavedBodyToPool can still reset the kept object.
                    if (planet.life.isLife)
                        planet.life.GetLife(ref savedBody.lifeValues);
                    else if (createNewObjects)
                        savedBody.lifeValues = (LifeValues)null;
                    else
                        savedBody.lifeValues.phase = -1;
                    planet.specials.ToList(ref savedBody.specialAsteroids);
                    if (planet.shield != null)
                        savedBody.shield = planet.shield.GetShield();
                    body = (Body)planet;
                    break;
                case BodyType.Star:
                    Star star = (Star)body;
                    star.specials.ToList(ref savedBody.specialAsteroids);
                    if (star.shield != null)
                        savedBody.shield = star.shield.GetShield();
                    break;
                case BodyType.MultiStar:
                    break;
                case BodyType.BlackHole:
                    break;
            }
            // Only moons store an orbit angle and speed, and only when they have an orbit.
            if (parent != null && body.ownOrbit != null)
            {
                savedBody.orbitAngle = body.ownOrbit.CurrentAngle;
                savedBody.orbitSpeed = body.ownOrbit.PerpSpeed;
            }
            // Cleared before refilling so a reused record holds only this body's current moons.
            savedBody.moons.Clear();
            for (int index = 0; index < body.moonOrbits.Count; ++index)
                savedBody.moons.Add(this.CreateSavedFromBody(body.moonOrbits[index].moon, position, savedBody, createNewObjects));
            return savedBody;
        }

        /// <summary>
        /// Only records found in the pool's list are handled. Moons are returned first; then the
        /// record's life values are reset and its moon list is emptied before it rejoins the pool.
        /// </summary>
        public void ReturnSavedBodyToPool(SavedBody savedBody)
        {
            if (!((List<SavedBody>)this.savedBodyPool).Contains(savedBody))
                return;
            if (savedBody.moons.Count > 0)
            {
                for (int index = 0; index < savedBody.moons.Count; ++index)
                    this.ReturnSavedBodyToPool(savedBody.moons[index]);
            }
            savedBody.lifeValues.Default();
            savedBody.moons.Clear();
            this.savedBodyPool.ReturnItem(savedBody);
        }
    }
}
