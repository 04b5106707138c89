/*
 * Owns a pool of 20 BoundingArea rings, updates them each frame and fades their shared interface
 * value when toggled. The value eased by Toggle over 0.2 seconds is passed to every ring as its
 * interface alpha.
 */
using Microsoft.Xna.Framework;
using Power;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power.Core;

namespace Solar2
{
    public class BoundingAreaManager : PooledDepthContainer<BoundingArea>
    {
        public World world;

        bool isVisible;

        EasedFloat transition;

        public BoundingAreaManager(World world)
        {
            float easedTime = .2f;
            EaseFunction easeFunction = Ease.quadEaseOut;
            transition = new EasedFloat(easedTime, easeFunction);

            this.world = world;

            BoundingArea[] boundingArea = new BoundingArea[20];
            for (int i = 0; i < boundingArea.Length; i++)
            {
                boundingArea[i] = new BoundingArea(this);
            }
            FillPool(boundingArea);
        }

        public void Toggle()
        {
            if (isVisible)
            {
                isVisible = false;
                // Hiding snaps the value to 1 and eases it toward 0; showing does the reverse.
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
            // Runs backwards because a ring can return itself to the pool during its own Update.
            for (int i = this.objects.Count - 1; i >= 0; i--)
                objects[i].Update(elapsed, transition.Value);
        }

        public BoundingArea AddBoundingArea(GameObject target, Color color, float radius)
        {
            // The ring is returned so the caller can retarget it or call Remove later.
            BoundingArea ind = GetNewObject();
            ind.Activate(target, color, radius);
            return ind;
        }

        public BoundingArea AddBoundingArea(Vector2 targetPosition, Color color, float radius)
        {
            BoundingArea ind = GetNewObject();
            ind.Activate(targetPosition, color, radius);
            return ind;
        }
    }
}
