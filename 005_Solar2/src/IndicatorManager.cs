/*
 * Keeps a pool of Indicator objects for the world's HUD, hands them out through the Add methods,
 * and updates and draws the active ones. The pool starts with 30 prebuilt indicators and gains ten
 * more each time it runs dry. A shared eased transition, flipped by Toggle, goes to every
 * indicator as its interface alpha, so the whole set fades in or out together. The transition
 * starts at 0, which keeps indicators invisible until the first Toggle.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class IndicatorManager : PooledDepthContainer<Indicator>
    {
        public World world;
        /// <summary>
        /// Static sprite scale shared by all indicators and multiplied into each one's draw scale.
        /// </summary>
        public static float InterfaceScale = 1;
        private bool isVisible;
        /// <summary>
        /// Show/hide fade eased between 0 and 1 and passed to each indicator every frame.
        /// </summary>
        private EasedFloat transition = new EasedFloat(0.2f, Ease.quadEaseOut);
        private Vector2 interfaceCenterPos = Vector2.Zero;
        private Vector2 latestPlayerPos = Vector2.Zero;

        public IndicatorManager(World world)
        {
            this.world = world;
            Indicator[] indicators = new Indicator[30];
            for (int i = 0; i < indicators.Length; i++)
            {
                indicators[i] = new Indicator(this);
            }
            FillPool(indicators);
            // Setting both to 0 keeps the indicators hidden until Toggle is called.
            transition.AbsoluteValue = 0;
            transition.Value = 0;
        }

        /// <summary>
        /// The shared scale comes from the zoom factor alone; a zoom factor of 1 gives 0.8.
        /// </summary>
        public static void SetViewport(Viewport viewport)
        {
            InterfaceScale = WorldCamera.ZoomFactor * 0.8f;
        }

        /// <summary>
        /// Flips visibility and restarts the fade from the opposite end, so toggling during a fade
        /// jumps to that end before easing.
        /// </summary>
        public void Toggle()
        {
            if (isVisible)
            {
                isVisible = false;
                transition.AbsoluteValue = 1;
                transition.Value = 0;
            }
            else
            {
                isVisible = true;
                transition.AbsoluteValue = 0;
                transition.Value = 1;
            }
        }

        public void Update(float elapsed)
        {
            transition.Update(elapsed);

            if (world.Player.Control != null)
                latestPlayerPos = world.Player.Control.position;
            interfaceCenterPos = world.Camera.ToScreen(latestPlayerPos);
            // Walks backward because an indicator's Update can return it to the pool, which may
            // take it out of objects during the loop.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                objects[i].Update(elapsed, transition.Value);
            }
        }

        /// <summary>
        /// Each Add method takes an indicator from the pool and activates it. The returned instance
        /// goes back to the pool after its fade-out from Remove, so a held reference may later
        /// point at another target.
        /// </summary>
        public Indicator AddSimpleIndicator(GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            Indicator ind = GetFromPool();
            ind.ActivateSimple(target, color, scale, targetDestroyedCallback);
            return ind;
        }

        public Indicator AddSimpleIndicator(Vector2 targetPosition, Color color, float scale)
        {
            Indicator ind = GetFromPool();
            ind.ActivateSimple(targetPosition, color, scale);
            return ind;
        }

        public Indicator AddMissionIndicator(GameObject target, Color color, float scale, int missionIconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            Indicator ind = GetFromPool();
            ind.ActivateMission(target, color, scale, missionIconAnimIndex, targetDestroyedCallback);
            return ind;
        }

        public Indicator AddMissionIndicator(Vector2 targetPosition, Color color, float scale, int missionIconAnimIndex)
        {
            Indicator ind = GetFromPool();
            ind.ActivateMission(targetPosition, color, scale, missionIconAnimIndex);
            return ind;
        }

        public Indicator AddBlackHoleIndicator(GameObject target)
        {
            Indicator ind = GetFromPool();
            ind.ActivateBlackHole(target);
            return ind;
        }

        public Indicator AddSimpleDistanceIndicator(GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            Indicator ind = GetFromPool();
            ind.ActivateSimpleDistance(target, color, scale, arrowMaxDist, targetDestroyedCallback);
            return ind;
        }

        public Indicator AddSimpleDistanceIndicator(Vector2 targetPosition, Color color, float scale, float arrowMaxDist)
        {
            Indicator ind = GetFromPool();
            ind.ActivateSimpleDistance(targetPosition, color, scale, arrowMaxDist);
            return ind;
        }

        /// <summary>
        /// Adds ten new indicators when the pool is empty instead of running out.
        /// </summary>
        private Indicator GetFromPool()
        {
            if (IsPoolEmpty())
            {
                for (int i = 0; i < 10; i++)
                {
                    AddToPool(new Indicator(this));
                }
            }
            return GetNewObject();
        }

        /// <summary>
        /// Draws all active indicators in one deferred, alpha-blended batch with an identity
        /// matrix, because their positions are already in screen coordinates.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, Matrix.Identity);
            base.Draw(spriteBatch, spriteSheet);
            spriteBatch.End();
        }
    }
}
