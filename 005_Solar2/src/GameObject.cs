using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Base for every world object. Subclasses supply activation, removal, update, damage and
    /// drawing; the helpers below let any object classify another by type and state.
    /// </summary>
    public abstract class GameObject : IDrawableObject, IRelativePosition
    {
        //World reference
        protected World world;

        public Vector2 position = Vector2.Zero;

        //Move speed
        public Vector2 velocity = Vector2.Zero;

        //Movement rotation
        public float rotation = 0;

        //Size
        //Collision radius
        public float radius;
        public float mass;

        //Scale for dynamically shrinking/growing
        public float scale = 1;

        public Anim anim;
        public ObjectType objectType;
        public bool isActive = false;

        //This object is an important game object that shouldn't despawn and screw up stuff
        public bool missionObject = false;

        public AudioEmitter emitter = new AudioEmitter();

        /// <summary>
        /// The world reference is needed by subclasses for spawning and lookups; it is never
        /// reassigned here.
        /// </summary>
        public GameObject(World world)
        {
            this.world = world;
        }

        //Used to help with sorting/drawing
        public virtual Vector2 Position
        {
            get { return position; }
        }

        public abstract void Activate();
        public abstract void Deactivate();
        public abstract void Remove();

        public abstract void Update(float elapsed);
        public abstract void Damage(GameObject obj, float damage, float rotation);

        public abstract void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet);

        //Helper functions

        //Check if a given body is a "living" planet... aka either a normal planet or an unrecognized "Life Giver"
        public bool IsAliveLifePlanet(GameObject obj)
        {
            // objectType is checked first so the casts to Body and Planet only run on bodies; the
            // && short-circuits, so non-planets never reach the Planet cast.
            return ((obj.objectType == ObjectType.Body && ((Body)obj).bodyType == BodyType.Planet) && ((Planet)obj).life.isLife && obj.isActive);
        }

        public bool IsAliveShip(GameObject obj)
        {
            // The cast to Ship only runs once objectType is Ship, so any object can be passed in.
            return (obj.objectType == ObjectType.Ship && ((Ship)obj).isActive);
        }

        public bool IsDeadShip(GameObject obj)
        {
            return (obj.objectType == ObjectType.Ship && !((Ship)obj).isActive);
        }

        public bool IsAliveLifeShip(GameObject obj)
        {
            // Counts only active ships that are not nomads.
            return (obj.objectType == ObjectType.Ship && obj.isActive && !((Ship)obj).isNomad);
        }

        public virtual void DebugDraw()
        {
            //Debug bounding sphere
            DebugShapeRenderer.AddBoundingSphere(new Microsoft.Xna.Framework.BoundingSphere(new Vector3(position, 0), radius), Color.HotPink);
        }
    }
}
