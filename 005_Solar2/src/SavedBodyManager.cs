/*
 * Converts game bodies (asteroids, planets, stars, multi-stars, black holes) and their moon trees
 * to and from SavedBody records. Saving walks a body and its moonOrbits recursively and stores
 * every position relative to the root's position. Loading rebuilds each body through coreWorld's
 * collections, loads moons against the same spawn position and reattaches them with InitiateOrbit.
 * Save-game calls allocate fresh records, while in-game calls take them from a pool of 200 that
 * ReturnSavedBodyToPool refills, recursing through moons.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    /// <summary>
    /// A serializable record whose meaningful fields depend on type. For example, color2,
    /// lifeValues and a positive shield are only read back for planets.
    /// </summary>
    [Serializable()]
    public class SavedBody
    {
        public BodyType type;
        public Vector2 relativePosition;
        public float mass;
        public float shield;

        //Asteroids and planets.
        public AsteroidType asteroidType;

        //Display properties.
        public uint color1;
        /// <summary>
        /// Colors are stored as packed values and rebuilt with Funk.UnpackColor on load.
        /// </summary>
        public uint color2;
        public int texture1;
        public int texture2;
        public float textureRotation;

        //Orbit properties. Note that some bodies' parents aren't saved.
        public float orbitAngle;
        /// <summary>
        /// orbitAngle and orbitSpeed are written only for moons that have an orbit, and read on
        /// load only when a parent body exists.
        /// </summary>
        public float orbitSpeed;

        //Possible specials.
        public List<AsteroidType> specialAsteroids = new List<AsteroidType>(50);
        /// <summary>
        /// On load, a null lifeValues or a phase of -1 means the planet has no life.
        /// </summary>
        public LifeValues lifeValues = new LifeValues();

        //Moons
        public List<SavedBody> moons = new List<SavedBody>(20);
    }

    public class SavedBodyManager
    {
        CoreWorld coreWorld;
        /// <summary>
        /// Only the in-game path (createNewObjects false) takes records from this pool;
        /// ReturnSavedBodyToPool gives them back.
        /// </summary>
        GenericPool<SavedBody> savedBodyPool;

        public SavedBodyManager(CoreWorld coreWorld)
        {
            this.coreWorld = coreWorld;
            // All 200 records are created up front and handed to the pool.
            SavedBody[] savedBodies = new SavedBody[200];

            for (int i = 0; i < savedBodies.Length; i++)
            {
                savedBodies[i] = new SavedBody();
            }
            savedBodyPool = new GenericPool<SavedBody>(savedBodies);
        }

        //Used to access functions from the exterior.
        #region Creation-Save-Load Serves
        /// <summary>
        /// Loades a body, and places it such that its position is standardi.e. the center  of the body is at the spawnPosition.
        /// 
        /// Don't recommend that you use this method, saving and reloading solar systems save gamesactually just from these positions. Instead this is used for loading a body  use 
        /// World.Empty() to place the body at a reasonable position if you want to have the system as a whole appear at the spawnPosition.
        /// </summary>
        public Body LoadBodyFromSaveGame(SavedBody body, Vector2 spawnPosition)
        {
            // Behaves like LoadIngameSavedBody, except that the record is never handed back to the
            // pool.
            Body gamebody = CreateBodyFromSaved(body, spawnPosition, null);
            return gamebody;
        }

        /// <summary>
        /// Gets a SavedBody actualy from an ingame solar system.
        /// 
        /// Don't recommend that you use this method, saving and reloading solar systems save games off of their relative positions. Instead this is used in conjuction with LoadBodyFromSaveGame.
        /// </summary>
        public SavedBody SaveBodyForSaveGame(Body body)
        {
            // With createNewObjects true, every record in the tree is newly allocated, so none of
            // them belongs to the pool. A planet without life gets a null lifeValues.
            SavedBody saved = CreateSavedFromBody(body, body.position, null, true);
            return saved;
        }

        /// <summary>
        /// Loads a body such that its position is at the center of the spawnPosition.
        /// </summary>
        public Body LoadIngameSavedBody(SavedBody savedBody, Vector2 spawnPosition, bool clear)
        {
            Body gamebody = CreateBodyFromSaved(savedBody, spawnPosition, null);
            // With clear set, the record tree goes back to the pool after the bodies are built, so
            // the caller must not use savedBody afterwards.
            if (clear)
                ReturnSavedBodyToPool(savedBody);
            return gamebody;
        }

        public SavedBody SaveIngameBody(Body body)
        {
            // The caller holds these pooled records until LoadIngameSavedBody with clear, or
            // ReturnSavedBodyToPool, hands them back.
            SavedBody saved = CreateSavedFromBody(body, body.position, null, false);
            return saved;
        }
        #endregion

        //The meat and patocksm of loading and saving.
        #region This is How We Internally Save SOlar System Bodies To Game Data.
        private Body CreateBodyFromSaved(SavedBody savedBody, Vector2 position, Body parent)
        {
            // Every body in the tree, moons included, is placed at the same spawn position plus
            // its stored offset, because moons were saved relative to the root rather than to
            // their parent.
            Vector2 relPos = position + savedBody.relativePosition;
            Body returnBody = null;
            float mass;
            switch (savedBody.type)
            {
                case BodyType.Asteroid:
                    // Masses are clamped per type on load: asteroids 1 to 20, planets 20 to 180,
                    // stars 1000 to 4000, black holes 30000 to 1000000. A saved planet of mass
                    // 250, for example, loads as 180. Multi-stars take no mass.
                    mass = MathHelper.Clamp(savedBody.mass, 1f, 20f);
                    Color asteroidColor = Funk.UnpackColor(savedBody.color1);
                    Asteroid asteroid = Asteroid.NewAsteroid(coreWorld.asteroids, relPos, savedBody.asteroidType, mass, asteroidColor, savedBody.texture1, savedBody.textureRotation, savedBody.texture2);
                    returnBody = asteroid;
                    break;
                case BodyType.Planet:
                    mass = MathHelper.Clamp(savedBody.mass, 20f, 180f);
                    Color color1 = Funk.UnpackColor(savedBody.color1);
                    Color color2 = Funk.UnpackColor(savedBody.color2);
                    Planet planet = Planet.NewPlanet(coreWorld.planets, relPos, mass, color1, color2, savedBody.texture1, savedBody.texture2, savedBody.textureRotation);
                    if (savedBody.lifeValues != null && savedBody.lifeValues.phase != -1)
                    {
                        planet.life.SetLife(ref savedBody.lifeValues);
                    }
                    planet.specials.FromList(ref savedBody.specialAsteroids);

                    // A planet gets a shield only when the saved value is positive, started with
                    // that value for both arguments; a star always receives SetShield, even with
                    // zero.
                    if (savedBody.shield > 0f)
                        planet.shield.StartShield(savedBody.shield, savedBody.shield);

                    // Composition is recomputed only after the specials have been restored.
                    planet.UpdateComposition();
                    returnBody = planet;
                    break;
                case BodyType.Star:
                    mass = MathHelper.Clamp(savedBody.mass, 1000f, 4000f);
                    Star star = Star.NewStar(coreWorld.stars, relPos, mass);
                    star.specials.FromList(ref savedBody.specialAsteroids);
                    star.shield.SetShield(savedBody.shield);
                    star.UpdateComposition();
                    returnBody = star;
                    break;
                case BodyType.MultiStar:
                    MultiStar multiStar = MultiStar.NewMultiStar(coreWorld.multiStars, relPos);
                    returnBody = multiStar;
                    break;
                case BodyType.BlackHole:
                    mass = MathHelper.Clamp(savedBody.mass, 30000, 1000000f);
                    BlackHole blackHole = BlackHole.NewBlackHole(coreWorld.blackHoles, relPos, mass);
                    returnBody = blackHole;
                    break;
            }
            // Only moons are loaded with a parent, so only they get an orbit from the saved speed
            // and angle; the root body is placed without one.
            if (parent != null)
            {
                coreWorld.Orbits.InitiateOrbit(parent, returnBody, savedBody.orbitSpeed, savedBody.orbitAngle);
            }
            if (savedBody.moons.Count > 0)
            {
                for (int i = 0; i < savedBody.moons.Count; i++)
                {
                    // Moons receive the original spawn position, not their parent's. Their bodies
                    // are not returned; they are linked to the parent only through the orbit
                    // started above.
                    CreateBodyFromSaved(savedBody.moons[i], position, returnBody);
                }
            }
            return returnBody;
        }

        private SavedBody CreateSavedFromBody(Body body, Vector2 position, SavedBody parent, bool createNewObjects)
        {
            SavedBody returnSaved;
            // Save-game records are allocated fresh; in-game records come from the pool.
            if(createNewObjects)
                returnSaved = new SavedBody();
            else
                returnSaved = savedBodyPool.GetNextItem();
                
            returnSaved.type = body.bodyType;
            returnSaved.mass = body.mass;
            // position is the root's position throughout the tree, so each offset is measured from
            // the root and the root's own offset is zero.
            returnSaved.relativePosition = body.position - position;

            switch (body.bodyType)
            {
                case BodyType.Asteroid:
                    Asteroid ast = (Asteroid)body;
                    returnSaved.asteroidType = ast.asteroidType;
                    returnSaved.color1 = ast.color.PackedValue;
                    ast.GetAsteroidGraphics(out returnSaved.texture1, out returnSaved.textureRotation, out returnSaved.texture2);
                    break;
                case BodyType.Planet:
                    Planet planet = (Planet)body;
                    returnSaved.color1 = planet.primaryColor.PackedValue;
                    returnSaved.color2 = planet.secondaryColor.PackedValue;
                    planet.GetPlanetGraphics(out returnSaved.texture1, out returnSaved.texture2, out returnSaved.textureRotation);
                    // Without life, the record must still signal the absence. Fresh records drop
                    // lifeValues to null, while pooled ones keep their LifeValues object and mark
                    // phase -1, which loading treats the same way.
                    if (planet.life.isLife)
                        planet.life.GetLife(ref returnSaved.lifeValues);
                    else
                    {
                        if (createNewObjects)
                            returnSaved.lifeValues = null;
                        else
                            returnSaved.lifeValues.phase = -1;
                    }
                    planet.specials.ToList(ref returnSaved.specialAsteroids);
                    // The shield value is copied only when the body has a shield object.
                    if (planet.shield != null)
                        returnSaved.shield = planet.shield.GetShield();
                    break;
                case BodyType.Star:
                    Star star = (Star)body;
                    star.specials.ToList(ref returnSaved.specialAsteroids);
                    if (star.shield != null)
                        returnSaved.shield = star.shield.GetShield();
                    break;
                case BodyType.MultiStar:
                    break;
                case BodyType.BlackHole:
                    break;
            }
            // Orbit data is taken only for moons that currently have an orbit.
            if (parent != null && body.ownOrbit != null)
            {
                returnSaved.orbitAngle = body.ownOrbit.CurrentAngle;
                returnSaved.orbitSpeed = body.ownOrbit.PerpSpeed;
            }

            // A pooled record may still hold moons from an earlier use, so the list is cleared
            // before it is refilled.
            returnSaved.moons.Clear();
            for (int i = 0; i < body.moonOrbits.Count; i++)
            {
                // Each moon is saved against the same root position, with this record as its
                // parent.
                returnSaved.moons.Add(CreateSavedFromBody(body.moonOrbits[i].moon, position, returnSaved, createNewObjects));
            }
            return returnSaved;
        }

        public void ReturnSavedBodyToPool(SavedBody savedBody)
        {
            // Records that are not in the pool, such as those built for save games, are left
            // alone.
            if (!savedBodyPool.Contains(savedBody))
                return;
            //Clear moons first.
            if (savedBody.moons.Count > 0)
            {
                // Moons are returned first, each through the same pool check.
                for (int i = 0; i < savedBody.moons.Count; i++)
                {
                    ReturnSavedBodyToPool(savedBody.moons[i]);
                }
            }
            // Life values and moons are reset before the record returns, so its next user starts
            // from defaults.
            savedBody.lifeValues.Default();
            savedBody.moons.Clear();
            savedBodyPool.ReturnItem(savedBody);
        }
        #endregion
    }
}
