/*
 * A reusable sprite particle. Init resets all of its state, so one instance can be reused for many
 * lifetimes. Update moves and rotates it, then either steps a looped animation or fades color and
 * scale over a fixed lifetime. Draw renders the current frame at the particle's position. Finished
 * becomes true when the lifetime runs out or when the animation controller calls
 * AnimationSegmentFinished.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Power {

    public class ParticleCPU {

        public ParticleAnimationType type;
        public Anim anim;
        public AnimationController controller;
        public Color startColor, endColor;
        public Vector2 position, velocity;
        public float rotation, rotationSpeed, time, totalTime;
        public Vector2 startScale, endScale;
        /// <summary>
        /// Starts true so an instance that has not been through Init counts as finished, and Update
        /// skips it.
        /// </summary>
        public bool Finished = true;
        public Vector2? customOrigin = null;
        public SpriteEffects mirror;
        public IRelativePosition relativePosition = null;

        public Color color;
        public Vector2 scale;
        public Rectangle animRect;
        private bool lerpColors = false;
        private bool lerpScale = false;

        /// <summary>
        /// The other overload is given a zero origin, and customOrigin is cleared afterwards so
        /// Draw falls back to the animation's own origin. This reset must come after the call.
        /// </summary>
        public virtual void Init(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, SpriteEffects mirror) {
            Init(anim, fps, type, relativePosition, position, velocity, rotation, rotationSpeed, time, startColor, endColor, startScale, endScale, Vector2.Zero, mirror);
            customOrigin = null;
        }

        public virtual void Init(Anim anim, int fps, ParticleAnimationType type, IRelativePosition relativePosition, Vector2 position, Vector2 velocity, float rotation, float rotationSpeed, float time, Color startColor, Color endColor, Vector2 startScale, Vector2 endScale, Vector2 customOrigin, SpriteEffects mirror) {
            Finished = false;

            this.anim = anim;
            this.type = type;
            this.relativePosition = relativePosition;
            this.position = position;
            this.velocity = velocity;
            this.rotation = rotation;
            this.rotationSpeed = rotationSpeed;
            this.startColor = startColor;
            this.endColor = endColor;
            this.startScale = startScale;
            this.endScale = endScale;
            this.customOrigin = customOrigin;
            this.mirror = mirror;

            // When start and end match, Update skips the Lerp and the values set below stay in
            // place.
            lerpColors = startColor != endColor;
            lerpScale = startScale != endScale;

            color = startColor;
            scale = startScale;

            // With no animation, animRect keeps whatever it held from an earlier use.
            if(anim != null) {
                animRect = anim.GetRectangle();
            }

            // None lives for the given time. NonLooped lives for the length of its frames and
            // ignores time. Looped sets no lifetime and ends only through the controller callback.
            switch(type) {
                case ParticleAnimationType.None: {
                    this.time = 0;
                    totalTime = time;
                    break;
                }
                case ParticleAnimationType.Looped: {
                    // The controller is built once and kept across reuses. Reset clears the
                    // previous animation state.
                    if(controller == null) {
                        controller = new AnimationController(AnimationSegmentFinished, null);
                    }
                    controller.Reset();
                    controller.NewSimpleAnimation(anim.TotalFrames, true, fps);
                    break;
                }

                case ParticleAnimationType.NonLooped: {
                    if(controller == null) {
                        controller = new AnimationController(AnimationSegmentFinished, null);
                    }
                    controller.Reset();
                    controller.NewSimpleAnimation(anim.TotalFrames, false, fps);
                    this.time = 0;
                    // For example, 12 frames at 24 fps gives a lifetime of 0.5 seconds.
                    totalTime = (float)anim.TotalFrames / (float)fps;
                    break;
                }
            }
        }

        public virtual void Update(float elapsed) {
            if(Finished) return;
            position += velocity * elapsed;
            rotation += rotationSpeed * elapsed;
            if(type == ParticleAnimationType.Looped) {
                controller.Update(elapsed);
                animRect = anim.GetRectangle(controller.currentFrame);

            }
            else {

                //Time
                time += elapsed;
                // timeStep is the fraction of the lifetime used so far. With totalTime 0.5, time
                // 0.6 gives 1.2, which finishes the particle; exactly 1 still updates.
                float timeStep = time / totalTime;
                if(timeStep > 1) {
                    // Dropping the reference stops the particle from following that object.
                    relativePosition = null;
                    Finished = true;
                }
                else {

                    //Color
                    if(lerpColors) color = Color.Lerp(startColor, endColor, timeStep);

                    //Scale
                    if(lerpScale) Vector2.Lerp(ref startScale, ref endScale, timeStep, out scale);

                    //Animation
                    if(type == ParticleAnimationType.NonLooped) {
                        // The controller may also end the particle early through
                        // AnimationSegmentFinished.
                        if(anim != null) {
                            controller.Update(elapsed);
                            animRect = anim.GetRectangle(controller.currentFrame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A hook for subclasses. ParticleCPUSystem.ReturnParticle calls it before putting the
        /// particle back in the pool.
        /// </summary>
        public virtual void Removed() {

        }
        public virtual void Draw(SpriteBatch spriteBatch) {

            Vector2 pos = position;
            // The offset is added only at draw time, so position stays relative to the followed
            // object.
            if(relativePosition != null) pos += relativePosition.RelativePosition;
            // When the particle is animated, the origin follows the controller's current frame. Otherwise frame 0 or
            // the animation's default origin is used.
            if(controller != null && type != ParticleAnimationType.None) {
                if(customOrigin != null) {
                    spriteBatch.Draw(anim.SpriteSheet.Texture, pos, animRect, color, rotation, anim.GetOrigin(controller.currentFrame, mirror, customOrigin.Value), scale, mirror, 1);
                }
                else {
                    spriteBatch.Draw(anim.SpriteSheet.Texture, pos, animRect, color, rotation, anim.GetOrigin(controller.currentFrame, mirror), scale, mirror, 1);
                }
            }
            else {
                if(customOrigin != null) {
                    spriteBatch.Draw(anim.SpriteSheet.Texture, pos, animRect, color, rotation, anim.GetOrigin(0, mirror, customOrigin.Value), scale, mirror, 1);
                }
                else {
                    spriteBatch.Draw(anim.SpriteSheet.Texture, pos, animRect, color, rotation, anim.GetOrigin(mirror), scale, mirror, 1);
                }
            }
        }

        /// <summary>
        /// Registered with the controller in Init and called when the animation segment ends.
        /// </summary>
        public void AnimationSegmentFinished(int segmentIndex, AnimationController controller) {
            relativePosition = null;
            Finished = true;
        }

        /// <summary>
        /// Needs a prior Looped or NonLooped Init, since the controller is only created there.
        /// </summary>
        public void EndLoop() {
            controller.EndSegment();
        }
    }
}
