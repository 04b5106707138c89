/*
 * Abstract base for objects in a World. It holds the shared position, velocity, rotation, radius,
 * mass and scale that subclasses move and draw, plus an audio emitter. Lifecycle (Activate,
 * Deactivate, Remove), per-frame Update, Damage and Draw are left to each subclass. The predicate
 * helpers classify another object by its objectType tag and active flag.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public abstract class GameObject : IDrawableObject, IRelativePosition {

        protected World world;

        public ObjectType objectType;
        
        public virtual Vector2 RelativePosition { get { return position; } }

        public Vector2 position = Vector2.Zero;
        public Vector2 velocity = Vector2.Zero;
        public float rotation = 0;
        public float radius = 0;
        public float mass = 0;
        public float scale = 1;

        public Anim anim = null;

        public bool isActive = false;

        public bool missionObject = false;

        public AudioEmitter emitter = new AudioEmitter();

        public GameObject(World world)
        {
            this.world = world;
        }
        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void Remove();
        public abstract void Update(float elapsed);
        public abstract void Damage(GameObject obj, float damage, float rotation);
        public abstract void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet);

        /// <summary>
        /// The &amp;&amp; chain short-circuits, so the Body and Planet casts run only after
        /// objectType is Body; a Body whose bodyType is Planet is taken to be a Planet instance.
        /// </summary>
        public bool IsAliveLifePlanet(GameObject obj)
        {
            return obj.objectType == ObjectType.Body && (obj as Body).bodyType == BodyType.Planet && (obj as Planet).life.isLife && obj.isActive;
        }

        public bool IsAliveShip(GameObject obj)
        {
            return obj.objectType == ObjectType.Ship && (obj as Ship).isActive;
        }

        public bool IsDeadShip(GameObject obj)
        {
            return obj.objectType == ObjectType.Ship && !(obj as Ship).isActive;
        }

        /// <summary>
        /// Like IsAliveShip, but nomad ships are excluded.
        /// </summary>
        public bool IsAliveLifeShip(GameObject obj)
        {
            return obj.objectType == ObjectType.Ship && obj.isActive && !(obj as Ship).isNomad;
        }

        public virtual void DebugDraw()
        {
            DebugShapeRenderer.AddBoundingSphere(new BoundingSphere(new Vector3(position, 0), radius), Color.HotPink);
        }

    }
}
