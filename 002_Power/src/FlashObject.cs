/*
 * Base for every element placed on a key frame, holding a transform and color relative to an
 * optional parent object. The constructor reads position, two angles and scale from the content's
 * Values array; near-equal angles become a rotation and near-opposite angles a horizontal flip.
 * When the key frame tweens, each Get method interpolates toward the tween target by the key
 * frame's tween factor. It then folds in the parent's result at the parent's CurrentRelativeFrame.
 * That frame is set only by Draw, so a parent must draw before its children read their transforms,
 * as a container does before drawing its nested timeline.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Power
{
    public class FlashObject
    {
        // For accessing and debugging
        protected string name;
        protected string metaName;

        /// <summary>
        /// Starting frame within the object's own animation or nested timeline; subclass Draw
        /// offsets it by the relative frame.
        /// </summary>
        protected int currentFrame;

        // Controls how the graphic looks after its animation is finished
        protected FlashAnimationType animation; // as FlashAnimationType

        // Relative to its parent
        protected Vector2 position;
        protected float rotation;
        protected SpriteEffects flip;
        protected Vector2 scale;

        // Color  
        protected Color color;

        // Use for accessing type of object correctly
        protected FlashObjectType type;

        // If null, relative positions are also absolute
        protected FlashObject parent;

        // For tweening. 
        protected FlashObject tweenTo;

        /// <summary>
        /// Owning key frame, which supplies the tween flags and the tween factor.
        /// </summary>
        protected FlashKeyFrame keyFrame;
        /// <summary>
        /// Last relative frame passed to Draw, read by children when they combine transforms with
        /// this object.
        /// </summary>
        protected int currentRelativeFrame;

        public string Name
        {
            get { return name; }
        }

        public string MetaName
        {
            get { return metaName; }
        }

        public int CurrentFrame
        {
            get { return currentFrame; }
        }


        public FlashAnimationType Animation
        {
            get { return animation; }
        }

        public Vector2 Position
        {
            get { return position; }
        }

        public float Rotation
        {
            get { return rotation; }
        }

        public SpriteEffects Flip
        {
            get { return flip; }
        }

        public Vector2 Scale
        {
            get { return scale; }
        }

        public Color Color
        {
            get { return color; }
        }

        public FlashObjectType Type
        {
            get { return type; }
        }

        public FlashObject Parent
        {
            get { return parent; }
        }

        public FlashObject TweenTo
        {
            get { return tweenTo; }
        }

        public FlashKeyFrame KeyFrame
        {
            get { return keyFrame; }
        } 

        public int CurrentRelativeFrame
        {
            get { return currentRelativeFrame; }
        }

        public FlashObject(FlashObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
        {
            this.keyFrame = keyFrame;

            type = FlashObjectType.Object;
            name = content.Name;
            metaName = content.MetaName;
            currentFrame = content.CurrentFrame;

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

            // Values holds x and y, two angles in degrees, then x and y scale.
            position = new Vector2(content.Values[0], content.Values[1]);
            scale = new Vector2(content.Values[4], content.Values[5]);
            color = content.Color;

            // Difference of the two angles, wrapped into -180 to 180 degrees: angles 30 and 36
            // give a skew of 6.
            float skew = MathHelper.ToDegrees(MathHelper.WrapAngle(MathHelper.ToRadians(content.Values[3] - content.Values[2])));
            if (Math.Abs(skew) < 10f)
            {
                // If it's not skewed...
                float rot = content.Values[2] + skew / 2f;
                rotation = MathHelper.ToRadians(rot);
                flip = SpriteEffects.None;
            }
            else if (Math.Abs(content.Values[2] - content.Values[3]) > 170f)
            {
                // If it's close to being flipped...
                rotation = MathHelper.ToRadians(content.Values[2]);
                flip = SpriteEffects.FlipHorizontally;
            }
            else
            {
                throw new Exception("FlashObject is too skewed to be used: " + content.Values[2] + " " + content.Values[3]);
            }

            this.parent = parent;
        }

        public virtual void SetTweenTarget(FlashObject tweenTo)
        {
            this.tweenTo = tweenTo; 
        }

        /// <summary>
        /// I am convinced this is the way they did it: make relative changes, convert at draw time.
        /// </summary>
        public Vector2 GetPosition(int relativeFrame)
        {
            Vector2 outp = position;
            
            if (keyFrame.HasTween)
            {
                // Position and color tween whenever the key frame tweens, while scale also needs
                // TweenScale.
                outp = Vector2.Lerp(position, tweenTo.Position, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                // The flipped would normally act as follows:
                // - flip graphic horizontally (not video game horizontally)
                //     SpriteEffects draws sprites relative to their own origin
                // - flip the position of the graphic appropriately
                outp = outp * parent.GetScale(parent.CurrentRelativeFrame);
                if (parent.GetFlip(parent.CurrentRelativeFrame) == SpriteEffects.FlipHorizontally)
                {
                    outp.X = -outp.X;
                }

                float rot = parent.GetRotation(parent.CurrentRelativeFrame);
                if (rot != 0)
                {
                    Funk.RotateVector(ref outp, rot);
                }

                outp = outp + parent.GetPosition(parent.CurrentRelativeFrame);
            }

            return outp;
        }

        public float GetRotation(int relativeFrame)
        {
            float outp = rotation;
            if (keyFrame.HasTween)
            {
                switch (keyFrame.TweenRotate)
                {
                    case FlashTweenRotateType.Auto:
                        // Auto sweeps AngleDiff's result times the tween factor, starting from
                        // this object's rotation.
                        outp = Funk.AngleDiff(rotation, tweenTo.Rotation) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;
                    case FlashTweenRotateType.Clockwise:
                        float diff = Funk.AngleDiff(rotation, tweenTo.Rotation);
                        if (diff < 0)
                        {
                            // Clockwise forces a non-negative sweep: -π/2 becomes 3π/2, and each
                            // TweenRotateTimes adds a further full turn.
                            diff += MathHelper.TwoPi;
                        }
                        outp = (diff + ((float)keyFrame.TweenRotateTimes * MathHelper.TwoPi)) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;
                    case FlashTweenRotateType.CClockwise:
                        float cdiff = Funk.AngleDiff(rotation, tweenTo.Rotation);
                        if (cdiff > 0)
                        {
                            // Counter-clockwise mirrors this: the sweep is forced non-positive and
                            // extra turns are subtracted.
                            cdiff -= MathHelper.TwoPi;
                        }
                        outp = (cdiff - ((float)keyFrame.TweenRotateTimes * MathHelper.TwoPi)) * keyFrame.GetTweenFactor(relativeFrame) + rotation;
                        break;
                    default:
                        break; 
                }
            }

            if (parent != null)
            {
                // Rotations add down the parent chain, as the parent's rotation is itself already
                // combined with its own parent's.
                outp += parent.GetRotation(parent.CurrentRelativeFrame);
            }

            return outp;
        }

        public SpriteEffects GetFlip(int relativeFrame)
        {
            if (parent == null)
            {
                return flip; 
            }

            // Equal flips cancel, so the result is mirrored only when this object's flip differs
            // from its parent's combined flip.
            if (parent.GetFlip(parent.CurrentRelativeFrame) == flip)
            {
                return SpriteEffects.None;
            }

            return SpriteEffects.FlipHorizontally; 
        }

        public Vector2 GetScale(int relativeFrame)
        {
            Vector2 outp = scale;
            if (keyFrame.HasTween && keyFrame.TweenScale)
            {
                outp = Vector2.Lerp(scale, tweenTo.Scale, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                // Scales multiply component-wise down the parent chain: 0.5 under a parent at 2
                // gives 1.
                outp *= parent.GetScale(parent.CurrentRelativeFrame);
            }

            return outp;
        }

        public Color GetColor(int relativeFrame)
        {
            Color outp = color;
            if (keyFrame.HasTween)
            {
                outp = Color.Lerp(color, tweenTo.Color, keyFrame.GetTweenFactor(relativeFrame));
            }

            if (parent != null)
            {
                Color otherColor = parent.GetColor(parent.CurrentRelativeFrame);
                // Each channel is multiplied by the parent's as a fraction: 200 under a parent
                // channel of 128 gives (byte)(200 × 128 / 255) = 100.
                float alpha = (float)otherColor.A / 255f;
                float red = (float)otherColor.R / 255f;
                float green = (float)otherColor.G / 255f;
                float blue = (float)otherColor.B / 255f;

                outp.A = (byte)((float)outp.A * alpha);
                outp.R = (byte)((float)outp.R * red);
                outp.G = (byte)((float)outp.G * green);
                outp.B = (byte)((float)outp.B * blue);
            }

            return outp;
        }
        
        public virtual void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // Subclasses call this first so their children see the current relative frame.
            currentRelativeFrame = relativeFrame;
        }
    }
}
