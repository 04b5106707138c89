/*
 * Draws an animated dashed double ring around either a live game object or a fixed point, fading
 * in on activation and fading out before it gives itself back to its BoundingAreaManager pool. The
 * manager calls Update every frame with its own interface fade value, which the ring applies only
 * when FadesWithInterface is set. Remove only starts the fade; the return to the pool happens in a
 * later Update once alpha drops below 0.01. If a followed object becomes inactive, the ring keeps
 * its last position and fades out there.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Power;
using Microsoft.Xna.Framework.Audio;
using Power.Core;

namespace Solar2
{
    public class BoundingArea : IDrawableObject
    {
        public BoundingAreaManager manager;

        GameObject target;
        Vector2 targetPosition;

        float rotation;
        float radius;
        Color color;
        EasedFloat alpha;

        /// <summary>
        /// Set by Remove; while true, Update waits for the fade to finish before returning the ring
        /// to the pool.
        /// </summary>
        bool readyToRemove;

        float interfaceAlpha;

        //behaviors

        public float LineWidth;
        public float BetweenLines;

        public float VerticalScale;
        public float SecondRingBuffer;

        public bool FadesWithInterface;

        public BoundingArea(BoundingAreaManager manager)
        {
            targetPosition = Vector2.Zero;
            radius = 10.0f;
            color = Color.White;
            float easedTime = .5f;
            EaseFunction easeFunction = Ease.quadEaseInOut;
            alpha = new EasedFloat(easedTime, easeFunction);
            interfaceAlpha = 1.0f;

            LineWidth = 20.0f;
            BetweenLines = 10.0f;
            VerticalScale = .4f;
            SecondRingBuffer = 6.0f;

            this.manager = manager;
        }

        public void Activate(GameObject target, Color color, float radius)
        {
            this.target = target;
            targetPosition = Vector2.Zero;
            this.color = color;
            this.radius = radius;
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;
            readyToRemove = false;
        }

        public void Activate(Vector2 targetPosition, Color color, float radius)
        {
            target = null;
            this.targetPosition = targetPosition;
            this.color = color;
            this.radius = radius;
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;
            readyToRemove = false;
        }

        public void SetTarget(GameObject target)
        {
            this.target = target;
            targetPosition = Vector2.Zero;
        }

        public void SetTarget(Vector2 targetPosition)
        {
            target = null;
            this.targetPosition = targetPosition;
        }

        public bool HasTarget()
        {
            return (target != null);
        }

        public Vector2 GetTargetPosition()
        {
            return (target == null) ? targetPosition : target.position;
        }

        public void Remove()
        {
            if (readyToRemove)
                return;

            readyToRemove = true;
            // Calling Remove again during the fade changes nothing.
            alpha.Value = 0;
        }

        void ActualRemove()
        {
            target = null;
            manager.ReturnObject(this);
            // Cleared on return so a reused ring does not inherit interface fading from its last
            // user.
            FadesWithInterface = false;
        }

        public void Update(float elapsed, float interfaceAlpha)
        {
            this.interfaceAlpha = interfaceAlpha;

            if (target != null)
            {
                if (!target.isActive)
                {
                    // Keeps the object's last position so the fade-out is drawn where it vanished;
                    // this frame skips the rotation and fade step.
                    targetPosition = target.position;
                    target = null;
                    Remove();
                    return;
                }
            }

            if (readyToRemove)
            {
                if (alpha.Value < .01f)
                {
                    ActualRemove();
                    return;
                }
            }

            // Pi/10 radians per second, one full turn every 20 seconds.
            rotation += MathHelper.Pi / 10.0f * elapsed;
            alpha.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            // Culls the whole ring when its centre is not within a margin of twice the radius of
            // the view.
            if (!manager.world.Camera.OnScreen(GetTargetPosition(), radius * 2.0f))
                return;

            //draw evenly spaced lines
            int ct = (int)((radius * 2.0f * MathHelper.Pi) / (LineWidth + BetweenLines));

            // Keeps the count even so outer and inner dashes are equal in number. For radius 75:
            // 2*75*Pi = 471.2, divided by 30 gives 15, lowered to 14.
            if (ct % 2 == 1)
                ct--;

            Anim barAnim = spritesheet.GetAnim((int)Graphic.NULL_BLUE);
            Rectangle rectangle = barAnim.GetRectangle();
            Vector2 halfSizeOfRenderRectangle = new Vector2(rectangle.Width / 2.0f, rectangle.Height / 2.0f);
            // Stretches the sprite horizontally to exactly LineWidth pixels; the vertical scale is
            // a plain factor.
            Vector2 scale = new Vector2(LineWidth / rectangle.Width, VerticalScale);

            for (int i = 0; i < ct; i++)
            {
                float tempRadius = radius;
                float tempAlpha = .5f;
                float tempRotation = (float)i / (float)ct * MathHelper.TwoPi + rotation;

                // Odd dashes form the inner ring, SecondRingBuffer closer in, dimmer, and with
                // mirrored angle so they turn the opposite way.
                if (i % 2 == 1)
                {
                    tempRadius -= SecondRingBuffer;
                    tempAlpha = .3f;
                    tempRotation = -tempRotation;
                }

                Vector2 position = this.GetTargetPosition() + Funk.Polar(tempRotation, tempRadius);
                float finalAlpha = (!FadesWithInterface) ? alpha.Value * tempAlpha :
                    alpha.Value * tempAlpha * interfaceAlpha;
                spriteBatch.Draw(spritesheet.Texture, position, rectangle,
                    color * finalAlpha, tempRotation + MathHelper.PiOver2, halfSizeOfRenderRectangle, scale, SpriteEffects.None, 1.0f);
            }
        }
    }
}
