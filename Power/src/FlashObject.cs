/*
 * Holds one placed object of a Flash-style timeline: its frame settings, its parsed transform, and
 * a link to the keyframe, the parent container and an optional tween target. The Get methods each
 * return a value for a frame: they interpolate toward the tween target by the keyframe's tween
 * factor, then fold in the parent's value, which the parent computes the same way from its own
 * parent. Parents are queried at their CurrentRelativeFrame, so a parent's Draw must run before
 * its children are drawn or measured. Subclasses add graphics, polygons or nested timelines and
 * override Draw.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
    public class FlashObject
    {
        public string Name { get { return name; } }
        public string MetaName { get { return metaName; } }
        public int CurrentFrame { get { return currentFrame; } }
        public FlashAnimationType Animation { get { return animation; } }
        public Vector2 Position { get { return position; } }
        public float Rotation { get { return rotation; } }
        public SpriteEffects Flip { get { return flip; } }
        public Vector2 Scale { get { return scale; } }
        public Color Color { get { return color; } }
        public FlashObjectType Type { get { return type; } }
        public FlashObject Parent { get { return parent; } }
        public FlashObject TweenTo { get { return tweenTo; } }
        public FlashKeyFrame KeyFrame { get { return keyFrame; } }
        public int CurrentRelativeFrame { get { return currentRelativeFrame; } }

        protected string name;
        protected string metaName;
        protected int currentFrame;
        protected FlashAnimationType animation;

        protected Vector2 position;
        protected float rotation;
        protected SpriteEffects flip;
        protected Vector2 scale;

        protected Color color;

        protected FlashObjectType type;

        /// <summary>
        /// Null marks a top-level object; in that case every Get method returns the local, tweened
        /// value unchanged.
        /// </summary>
        protected FlashObject parent = null;
        protected FlashObject tweenTo = null;
        protected FlashKeyFrame keyFrame = null;
        /// <summary>
        /// Set only by Draw, it is the frame children use when they ask this object for its
        /// transform.
        /// </summary>
        protected int currentRelativeFrame = 0;

        public FlashObject(FlashObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
        {
            this.keyFrame = keyFrame;

            type = FlashObjectType.Object;
            name = content.Name;
            metaName = content.MetaName;
            currentFrame = content.CurrentFrame;

            // Only the exact lowercase strings none, loop and once are accepted; anything else
            // stops construction with an exception.
            switch (content.Animation)
            {
                case "none":
                    animation = FlashAnimationType.None;
                    break;

                case "loop":
                    animation = FlashAnimationType.Loop;
                    break;

                case "once":
                    animation = FlashAnimationType.Once;
                    break;

                default:
                    throw new Exception("Animation type not found while parsing FlashObject: " + content.Animation);
            }

            // Values holds x and y at 0 and 1, two angles in degrees at 2 and 3, and the x and y
            // scale at 4 and 5.
            position = new Vector2(content.Values[0], content.Values[1]);
            scale = new Vector2(content.Values[4], content.Values[5]);
            color = content.Color;

            // Nearly equal angles mean plain rotation, so they are averaged. For example, 30 and
            // 34 give 32 degrees, and 179 and -179 give 180.
            float skew = MathHelper.ToDegrees(MathHelper.WrapAngle(MathHelper.ToRadians(content.Values[3] - content.Values[2])));
            if (Math.Abs(skew) < 10f)
            {
                float prerotation = content.Values[2] + skew / 2f;
                rotation = MathHelper.ToRadians(prerotation);
                flip = SpriteEffects.None;
            }
            else if (Math.Abs(content.Values[2] - content.Values[3]) > 170f)
            {
                rotation = MathHelper.ToRadians(content.Values[2]);
                flip = SpriteEffects.FlipHorizontally;
            }
            else
                throw new Exception("FlashObject is too skewed to be used: " + content.Values[2].ToString() + " " + content.Values[3].ToString());

            this.parent = parent;
        }

        public virtual void SetTweenTarget(FlashObject tweenTo)
        {
            this.tweenTo = tweenTo;
        }

        /// <summary>
        /// Steps are applied in this order: tween, then the parent's scale, then a horizontal
        /// mirror if the parent is flipped, then the parent's rotation, then the parent's position.
        /// Changing the order would place children wrongly under rotated or flipped parents.
        /// </summary>
        public Vector2 GetPosition(int relativeFrame)
        {
            Vector2 returnPosition = position;

            // When the keyframe has a tween, SetTweenTarget must already have been called, because
            // tweenTo is read here and in the other Get methods.
            if (keyFrame.HasTween)
            {
                returnPosition = Vector2.Lerp(position, tweenTo.Position, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                returnPosition *= parent.GetScale(parent.CurrentRelativeFrame);

                if (parent.GetFlip(parent.CurrentRelativeFrame) == SpriteEffects.FlipHorizontally)
                    returnPosition.X = -returnPosition.X;

                float parentRotation = parent.GetRotation(parent.CurrentRelativeFrame);

                if (parentRotation != 0)
                {
                    Funk.RotateVector(ref returnPosition, parentRotation);
                }

                returnPosition += parent.GetPosition(parent.CurrentRelativeFrame);
            }

            return returnPosition;
        }

        public float GetRotation(int relativeFrame)
        {
            float returnRotation = rotation;

            if (keyFrame.HasTween)
            {
                // Auto takes the difference from AngleDiff as it is, while the two forced
                // directions bend it to one sign and add TweenRotateTimes full turns. Any other
                // value leaves the rotation untweened.
                switch (keyFrame.TweenRotate)
                {
                    case FlashTweenRotateType.Auto:
                        returnRotation = Funk.AngleDiff(rotation, tweenTo.Rotation) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;

                    // A negative difference gets a full turn added; for example a difference of
                    // -π/2 becomes 3π/2, one extra turn makes it 7π/2, and at a tween factor of
                    // 0.5 the result is rotation + 7π/4.
                    case FlashTweenRotateType.Clockwise:
                        float cwdiff = Funk.AngleDiff(rotation, tweenTo.Rotation);
                        if (cwdiff < 0)
                        {
                            cwdiff += MathHelper.Pi * 2;
                        }
                        returnRotation = (cwdiff + keyFrame.TweenRotateTimes * MathHelper.Pi * 2) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;

                    // The mirror case: a positive difference loses a full turn, and extra turns
                    // are subtracted.
                    case FlashTweenRotateType.CClockwise:
                        float ccwdiff = Funk.AngleDiff(rotation, tweenTo.Rotation);
                        if (ccwdiff > 0)
                        {
                            ccwdiff -= MathHelper.Pi * 2;
                        }
                        returnRotation = (ccwdiff - keyFrame.TweenRotateTimes * MathHelper.Pi * 2) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;
                }
            }

            if (parent != null)
            {
                returnRotation += parent.GetRotation(parent.CurrentRelativeFrame);
            }

            return returnRotation;
        }

        /// <summary>
        /// The flip works like an exclusive or with the parent's combined flip: two flips cancel to
        /// None, and one flip alone gives FlipHorizontally.
        /// </summary>
        public SpriteEffects GetFlip(int relativeFrame)
        {
            if (parent == null)
                return flip;
            else
            {
                SpriteEffects parentFlip = parent.GetFlip(parent.CurrentRelativeFrame);

                if (parentFlip == flip)
                    return SpriteEffects.None;
                else
                    return SpriteEffects.FlipHorizontally;
            }

        }

        /// <summary>
        /// Scale is only tweened when the keyframe asks for it, and it is multiplied per axis by
        /// the parent's combined scale, so a 2 under a 0.5 parent gives 1.
        /// </summary>
        public Vector2 GetScale(int relativeFrame)
        {
            Vector2 returnScale = scale;

            if (keyFrame.HasTween && keyFrame.TweenScale)
            {
                returnScale = Vector2.Lerp(scale, tweenTo.Scale, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                returnScale *= parent.GetScale(parent.CurrentRelativeFrame);
            }

            return returnScale;
        }

        /// <summary>
        /// The parent tint acts as a per-channel multiplier; for example an own red of 200 under a
        /// parent red of 128 becomes 200 × 0.502, cast to 100. A white, opaque parent leaves the
        /// color unchanged.
        /// </summary>
        public Color GetColor(int relativeFrame)
        {
            Color returnColor = color;

            if (keyFrame.HasTween)
            {
                returnColor = Color.Lerp(color, tweenTo.Color, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                Color parentColor = parent.GetColor(parent.CurrentRelativeFrame);
                float alpha = parentColor.A / 255f;
                float red = parentColor.R / 255f;
                float green = parentColor.G / 255f;
                float blue = parentColor.B / 255f;

                returnColor.A = (byte)(returnColor.A * alpha);
                returnColor.R = (byte)(returnColor.R * red);
                returnColor.G = (byte)(returnColor.G * green);
                returnColor.B = (byte)(returnColor.B * blue);
            }

            return returnColor;
        }

        /// <summary>
        /// The base Draw renders nothing. It only records the frame, which subclasses rely on by
        /// calling it before they draw.
        /// </summary>
        public virtual void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            currentRelativeFrame = relativeFrame;
        }
    }
}
