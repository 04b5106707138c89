/*
 * Draws a rotating dashed ring around either a game object or a fixed world point. The manager
 * owns the instances. Activate picks the target, color and radius and fades the ring in, and
 * Remove starts a fade-out. Update hands the ring back to the manager once that fade drops below
 * .01. A followed object that goes inactive leaves the ring at its last position while it fades.
 * Draw spreads dashes alternately over two concentric rings that turn in opposite directions.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Power;


namespace Solar2
{
    public class BoundingArea: IDrawableObject
    {

        public BoundingAreaManager manager;

        /// <summary>
        /// When set, the ring follows this object; otherwise targetPosition is used.
        /// </summary>
        GameObject target = null;

        Vector2 targetPosition = Vector2.Zero;

        float rotation = 0;

        float radius = 10f;

        Color color = Color.White;

        EasedFloat alpha = new EasedFloat(.5f, Ease.quadEaseInOut);

        /// <summary>
        /// Set by Remove and cleared by Activate; while it is set, further Remove calls do nothing.
        /// </summary>
        bool readyToRemove = false;

        float interfaceAlpha = 1f;

        public float LineWidth = 20f;

        public float BetweenLines = 10f;

        public float VerticalScale = .4f;

        public float SecondRingBuffer = 6f;

        /// <summary>
        /// Reset in ActualRemove so that a reused pooled ring does not keep this setting.
        /// </summary>
        public bool FadesWithInterface = false;

        public BoundingArea(BoundingAreaManager manager)
        {
            this.manager = manager;
        }


        public void Activate(GameObject target, Color color, float radius)
        {
            this.target = target;
            targetPosition = Vector2.Zero;
            this.color = color;
            this.radius = radius;
            alpha.AbsoluteValue = 0f;
            alpha.Value = 1f;
            readyToRemove = false;
        }

        public void Activate(Vector2 targetPosition, Color color, float radius)
        {
            this.target = null;
            this.targetPosition = targetPosition;
            this.color = color;
            this.radius = radius;
            alpha.AbsoluteValue = 0f;
            alpha.Value = 1f;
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
            return target != null;
        }

        public Vector2 GetTargetPosition()
        {
            return (target!=null)? target.position: targetPosition;
        }



        public void Remove()
        {
            if (readyToRemove)
                return;


            readyToRemove = true;
            alpha.Value = 0f;
        }

        /// <summary>
        /// Clears the target so the pooled ring holds no object reference after it is returned.
        /// </summary>
        void ActualRemove()
        {
            target = null;
            manager.ReturnObject(this);
            FadesWithInterface = false;
        }

        public void Update(float elapsed, float interfaceAlpha)
        {
            this.interfaceAlpha = interfaceAlpha;
            // The object's last position is copied before the object is dropped, so the fading
            // ring stays where the object was.
            if (target!=null && !target.isActive)
            {
                targetPosition = target.position;
                target = null;
                Remove();
                return;
            }

            if (readyToRemove)
            {
                if(alpha.Value<.01f)
                {
                    ActualRemove();
                    return;
                }
            }

            // Spins 0.1π radians per elapsed unit, which is one full turn every 20 units.
            rotation += (float)Math.PI * .1f * elapsed;
            alpha.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spritesheet)
        {


            if(!manager.world.Camera.OnScreen(GetTargetPosition(), radius*2))
            {
                return;
            }

            // Dash count is the circumference divided by one dash plus its gap: radius 110 with
            // the defaults gives 691.2 / 30 = 23, which is trimmed below to 22.
            int amount = (int)(2f * radius * (float)Math.PI / (LineWidth + BetweenLines));

            // An even count splits the dashes equally between the outer and inner rings.
            if (amount % 2 == 1)
                amount--;

            SpriteSheetRuntime.Anim anim = spritesheet.GetAnim(43);
            Rectangle sourceRectangle = anim.GetRectangle();
            Vector2 origin = new Vector2(sourceRectangle.Width / 2f, sourceRectangle.Height / 2f);

            // Width stretches the sprite to LineWidth; height uses a fixed VerticalScale.
            Vector2 scale = new Vector2(LineWidth / sourceRectangle.Width, VerticalScale);

            for (int i = 0; i < amount; i++)
            {

                float bonusRadius = radius;
                float ppa = .5f;
                float personalRotation = ((float)i / (float)amount) * (float)Math.PI * 2f + rotation;
                // Odd dashes go on the inner ring, SecondRingBuffer closer in and dimmer, with the
                // angle negated so that ring turns the other way.
                if (i % 2 == 1)
                {
                    bonusRadius -= SecondRingBuffer;
                    ppa = .3f;
                    personalRotation = -personalRotation;
                }
                Vector2 LocalPos = GetTargetPosition() + Funk.Polar(personalRotation, bonusRadius);


                float totalAlpha = (FadesWithInterface)? alpha.Value * ppa*interfaceAlpha : alpha.Value * ppa;

                // Each dash is turned a quarter turn from its polar angle.
                spriteBatch.Draw(spritesheet.Texture,
                                    LocalPos,
                                    sourceRectangle,
                                        color*totalAlpha,
                                        personalRotation + (float)Math.PI * 0.5f,
                                        origin,
                                        scale,
                                        SpriteEffects.None,
                                        1f);
            }

        }
       
    }
}
