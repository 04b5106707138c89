/*
 * Pools 20 BoundingArea rings and drives them with a shared interface fade. AddBoundingArea takes
 * a pooled ring, activates it on an object or a point, and returns it so the caller can later call
 * Remove. Toggle flips visibility and restarts the transition between 0 and 1. Update passes the
 * transition's value to every ring, and a ring applies it only when FadesWithInterface is set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public class BoundingAreaManager : PooledDepthContainer<BoundingArea>
    {
        public World world;

        bool isVisible = false;
     
        EasedFloat transition = new EasedFloat(.2f, Ease.quadEaseOut);

        public BoundingAreaManager(World world)
        {
            this.world = world;
            BoundingArea[] bas = new BoundingArea[20];
            for (int i = 0; i < bas.Length; i++)
                bas[i] = new BoundingArea(this);
            FillPool(bas);
        }

        public void Toggle()
        {
            if(isVisible)
            {
                isVisible = false;
                transition.AbsoluteValue = 1f;
                transition.Value = 0f;
            }
            else
            {
                isVisible = true;
                transition.AbsoluteValue = 0f;
                transition.Value = 1f;
            }
        }

        public void Update(float elapsed)
        {
            transition.Update(elapsed);
            // The loop runs backward because a ring that finishes fading calls ReturnObject on
            // this manager during its own Update.
            for (int i = objects.Count - 1; i >= 0; i--)
            {
                objects[i].Update(elapsed, transition.Value);
            }
        }

        public BoundingArea AddBoundingArea(GameObject target, Color color, float radius)
        {
            BoundingArea ba = GetNewObject();
            ba.Activate(target, color, radius);
            return ba;
        }

        public BoundingArea AddBoundingArea(Vector2 targetPosition, Color color, float radius)
        {
            BoundingArea ba = GetNewObject();
            ba.Activate(targetPosition, color, radius);
            return ba;
        }

    }
}
