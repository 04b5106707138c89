/*
 * Shows a vertical stack of popups in the top-right corner, drawn from a fixed pool of nine. Add
 * methods take a popup from the pool and activate it, or return null when none is free. Each popup
 * hands itself back through RemoveInstantPopup once it has faded out. Update assigns each pool
 * index a slot 70 units down. Draw renders every popup under one matrix built from the static
 * position and scale, which SetViewport sets.
 */
using SpriteSheetRuntime;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class RightInterface : IDrawableObject
    {
        public static Vector2 InterfacePosition = new Vector2(100, 100);
        public static float InterfaceScale = 1f;

        public static readonly Vector2 BackgroundSize = new Vector2(360, 64);
        /// <summary>
        /// Nine popups are created once, so at most nine can be out of the pool together.
        /// </summary>
        GenericPool<RightPopup> popupPool;

        public World world;

        public RightInterface(World world)
        {
            this.world = world;

            RightPopup[] pool = new RightPopup[9];
            for (int i = 0; i < pool.Length; ++i)
                pool[i] = new RightPopup(this, world.epsilon.Main.FontsContent["venus_12"]);

            popupPool = new GenericPool<RightPopup>(pool);
        }

        public static void SetViewport(Rectangle viewport, float interfaceScaleMultiplier)
        {
            if(PowerMain.SafeRight > 0)
            {
                InterfacePosition.X = 0;
            } else
            {
                InterfacePosition.X = 20;
            }
            if (PowerMain.SafeTop > 0)
            {
                InterfacePosition.Y = 0;
            } else
            {
                InterfacePosition.Y = 20;
            }
            // The scale is the viewport width over 1280, times 0.8, times the multiplier, and it
            // is capped at width/1280. For a 1920-wide viewport, a multiplier of 1 gives 1.2,
            // while 1.5 gives 1.8, which is capped to 1.5.
            InterfaceScale = MathHelper.Clamp((viewport.Width / 1280f) * 0.8f * interfaceScaleMultiplier, 0, viewport.Width / 1280f);
        }

        public RightPopup AddObjectivePopup(string objName, ObjectiveCompletionLevel level)
        {
            if(popupPool.IsPoolEmpty())
            {
                return null;
            }
            Color c = Color.White;
            string message;
            switch(level)
            {
                // A Complete level gives green and an Incomplete level gives red. Any other level
                // keeps white with an empty second line.
                case ObjectiveCompletionLevel.Complete:
                    c = Color.LightGreen;
                    message = Strung.Get("menu_complete");
                    break;
                case ObjectiveCompletionLevel.Incomplete:
                    c = Color.Red;
                    message = Strung.Get("menu_incomplete");
                    break;
                default:
                    message = "";
                    break;
            }
            // Moves the colour 10% toward white. In the Activate call below, this lightened colour
            // fills the under-text parameter and the raw colour fills the background parameter.
            Color backing = Color.Lerp(c, Color.White, 0.1f);
            RightPopup popup = popupPool.GetNextItem();
            popup.Activate(ObjectiveData.GetIcon(objName), Strung.Get(ObjectiveData.GetName(objName)), message, 10f, backing, c);
            return popup;
        }

        /// <summary>
        /// With the default totalTime of 0 the popup never times out. It stays until something
        /// calls BeginFadeOut on it or returns it through RemoveInstantPopup.
        /// </summary>
        public RightPopup AddBasicPopup(int iconIndex, string overMessage, string underMessage = null, float totalTime = 0f)
        {
            if (popupPool.IsPoolEmpty())
            {
                return null;
            }
            RightPopup popup = popupPool.GetNextItem();
            popup.Activate(iconIndex, overMessage, underMessage, totalTime);
            return popup;
        }

        public void RemoveInstantPopup(RightPopup popup)
        {
            popupPool.ReturnItem(popup);
        }

        public void Update(float elapsed)
        {
            // A gap of 70 is 6 units more than the 64-unit popup height, so stacked popups never
            // overlap.
            float gap = 70;
            for (int i = 0; i < popupPool.Count; ++i)
            {
                popupPool[i].Update(elapsed, new Vector2(0, i * gap));
            }
        }

        Matrix TransformMatrix()
        {
            Vector2 startingPosition = new Vector2(PowerMain.SafeArea.Right, PowerMain.SafeArea.Top);
            startingPosition.Y += InterfacePosition.Y;
            startingPosition.X -= InterfacePosition.X;
            // The scaled 360-unit panel width is subtracted so that the panel's right edge, not
            // its left, sits at the inset. For example, with a safe-area right edge of 1280, an
            // inset of 20 and a scale of 1.2, X is 1280 - 20 - 432 = 828.
            startingPosition.X -= BackgroundSize.X * InterfaceScale;

            // Scaling is applied before translation, so popups draw in unscaled local units and
            // only the origin is placed in screen space.
            return Matrix.Identity * Matrix.CreateScale(InterfaceScale, InterfaceScale, 0) * Matrix.CreateTranslation(new Vector3(startingPosition, 0));
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            if (world.epsilon.isPaused)
                return;

            Matrix localTransform = TransformMatrix();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, localTransform);

            for (int i = 0; i < popupPool.Count; ++i)
            {
                popupPool[i].Draw(spriteBatch, spriteSheet);
            }

            spriteBatch.End();
        }
    }
}
