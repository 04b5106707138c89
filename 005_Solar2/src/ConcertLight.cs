/*
 * Animates one coloured light sprite that sits on the edge of the player's body at a fixed angle
 * around it. Four eased values drive the colour, sweep angle, size and brightness pulse. Four
 * timers give those values new targets from their tick callbacks. The Set methods pass one number
 * to both a timer and its matching easing. Update must run each frame before Draw so the eased
 * values and timers advance.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using GlitchEngine;
using GlitchEngine.Graphics;
using GlitchEngine.Xml;
using InputManager = GlitchEngine.InputManager;
using SpriteSheetRuntime;
using Power;

namespace Solar2
{
    class ConcertLight
    {
        EasedColor color;
        public EasedFloat rotationRange, scale, beat;
        public Timer colorTimer, rotationTimer, scaleTimer, beatTimer;

        /// <summary>
        /// Angle in radians around the player where the light sits. Draw also uses it as the base
        /// of the sprite's rotation.
        /// </summary>
        float rotationRelativeToPlayer;

        float colorSpeed, rotationSpeed, scaleSpeed;

        /// <summary>
        /// Selects what each rotation tick does. 0 and 1 alternate the target between rotationLower
        /// and rotationUpper, 2 assigns a random Value, and 3 assigns a random AbsoluteValue.
        /// </summary>
        int rotationHelper;
        float rotationLower, rotationUpper;

        public ConcertLight(float rotationRelativeToPlayer)
        {
            float time = 2;
            EaseFunction ef = Ease.quadEaseInOut;
            color = new EasedColor(time, ef);
            
            time = 2;
            ef = Ease.quadEaseOut;
            rotationRange = new EasedFloat(time, ef);

            time = 2;
            ef = Ease.quadEaseInOut;
            scale = new EasedFloat(time, ef);

            time = 0.375f;
            ef = Ease.quadEaseIn;
            beat = new EasedFloat(time, ef);

            // rotationLower stays 0 until SetRotation changes it, so the default sweep runs
            // between 0 and 1. Because rotationHelper also starts at 0, the first rotation tick
            // targets 0.
            rotationUpper = 1;

            this.rotationRelativeToPlayer = rotationRelativeToPlayer;
            
            color.AbsoluteValue = Funk.RandColor(100);
            // 0.5 is the middle of the sweep in Draw, so the light starts at
            // rotationRelativeToPlayer minus π/2.
            rotationRange.AbsoluteValue = 0.5f;

            colorTimer = new Timer(ColorTimerTick, 10);
            rotationTimer = new Timer(RotationTimerTick, 10);
            scaleTimer = new Timer(ScaleTimerTick, 10);
            // float.MaxValue is the same interval that SetColor(Color) and SetScale() pass to
            // Reset when they pin a value instead of changing it on each tick.
            beatTimer = new Timer(BeatTimerTick, float.MaxValue);
        }

        /// <summary>
        /// The start end goes to AbsoluteValue and the other end to Value. rotationHelper is set so
        /// the next tick targets the start end again. For example, startOnUpper gives helper 1,
        /// whose tick targets rotationUpper and flips the helper to 0.
        /// </summary>
        public void SetRotation(float rotationSpeed, float lowerValue, float upperValue, bool startOnUpper)
        {
            this.rotationSpeed = rotationSpeed;
            rotationRange.TransitionTime = rotationSpeed;
            rotationTimer.Reset(rotationSpeed);

            rotationLower = lowerValue;
            rotationUpper = upperValue;

            if (startOnUpper)
            {
                rotationHelper = 1;
                rotationRange.AbsoluteValue = rotationUpper;
                rotationRange.Value = rotationLower;
            }
            else
            {
                rotationHelper = 0;
                rotationRange.AbsoluteValue = rotationLower;
                rotationRange.Value = rotationUpper;
            }
        }

        /// <summary>
        /// absolute true picks helper 3, where each tick assigns a random AbsoluteValue. false
        /// picks helper 2, where each tick assigns a random Value.
        /// </summary>
        public void SetRotation(float rotationSpeed, bool absolute)
        {
            this.rotationSpeed = rotationSpeed;
            rotationRange.TransitionTime = rotationSpeed;
            rotationTimer.Reset(rotationSpeed);

            if (absolute)
            {
                rotationHelper = 3;
                rotationRange.AbsoluteValue = Funk.RandFloat();
            }
            else
            {
                rotationHelper = 2;
                rotationRange.Value = Funk.RandFloat();
            }
        }

        /// <summary>
        /// Pins one colour: float.MaxValue goes to both the transition time and the timer, and the
        /// colour is assigned through AbsoluteValue.
        /// </summary>
        public void SetColor(Color absoluteColor)
        {
            colorSpeed = float.MaxValue;
            color.TransitionTime = colorSpeed;
            colorTimer.Reset(colorSpeed);
            color.AbsoluteValue = absoluteColor;
        }

        /// <summary>
        /// Restarts random colour cycling at the given speed and assigns the first random colour
        /// through Value at once.
        /// </summary>
        public void SetColor(float colorSpeed)
        {
            this.colorSpeed = colorSpeed;
            color.TransitionTime = colorSpeed;
            colorTimer.Reset(colorSpeed);
            color.Value = Funk.RandColor(100);
        }

        /// <summary>
        /// 0.7 becomes a drawn size of 1.14 through the lerp in Draw.
        /// </summary>
        public void SetScale()
        {
            scale.Value = 0.7f;
            scaleTimer.Reset(float.MaxValue);
        }
        /// <summary>
        /// Only re-times the scale easing and timer. The current target stays until ScaleTimerTick
        /// picks a random one.
        /// </summary>
        public void SetScale(float scaleSpeed)
        {
            this.scaleSpeed = scaleSpeed;
            scale.TransitionTime = scaleSpeed;
            scaleTimer.Reset(scaleSpeed);
        }

        float ColorTimerTick(float totalTime)
        {
            color.Value = Funk.RandColor(100);
            return totalTime;
        }

        /// <summary>
        /// Acts on rotationHelper as SetRotation left it. Any other value leaves the sweep
        /// untouched.
        /// </summary>
        float RotationTimerTick(float totalTime)
        {
            switch (rotationHelper)
            {
                case 0:
                    rotationRange.Value = rotationLower;
                    rotationHelper = 1;
                    break;
                case 1:
                    rotationRange.Value = rotationUpper;
                    rotationHelper = 0;
                    break;
                case 2:
                    rotationRange.Value = Funk.RandFloat();
                    break;
                case 3:
                    rotationRange.AbsoluteValue = Funk.RandFloat();
                    break;
            }
            return totalTime;
        }

        float ScaleTimerTick(float totalTime)
        {
            scale.Value = Funk.RandFloat();
            return totalTime;
        }

        /// <summary>
        /// Restarts the pulse from 0 toward 1, which Draw maps to opacity 0.5 rising toward 0.7.
        /// </summary>
        float BeatTimerTick(float totalTime)
        {
            beat.AbsoluteValue = 0;
            beat.Value = 1;
            return totalTime;
        }

        /// <summary>
        /// Eased values advance before the timers fire, so a value set by a tick in this call is
        /// not advanced until the next call.
        /// </summary>
        public void Update(float elapsed)
        {
            color.Update(elapsed);
            rotationRange.Update(elapsed);
            scale.Update(elapsed);
            beat.Update(elapsed);

            colorTimer.Update(elapsed);
            rotationTimer.Update(elapsed);
            scaleTimer.Update(elapsed);
            beatTimer.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Body player)
        {
            float radius = player.radius;
            // Planets size the light's orbit through GetRadius with their scale. Any other body
            // type uses its radius field.
            if (player.bodyType == BodyType.Planet)
            {
                radius = (player as Planet).GetRadius(player.scale);
            }
            Vector2 position = player.position + Funk.Polar(rotationRelativeToPlayer, radius);
            // The sweep spans 0.6π centred on the outward angle minus π/2. Value 0 gives angle −
            // 0.8π, 0.5 gives angle − 0.5π, and 1 gives angle − 0.2π.
            float rotation = rotationRelativeToPlayer - MathHelper.PiOver2 + rotationRange.Value * MathHelper.Pi * 0.6f - 0.6f * MathHelper.PiOver2;
            float scaleRange = MathHelper.Lerp(1, 1.2f, scale.Value);
            // scale.Value 0.5 gives size 1.1. beat.Value 0 gives opacity 0.5 and 1 gives 0.7.
            // Multiplying the colour by opacity scales every channel, alpha included.
            float opacity = MathHelper.Lerp(0.5f, 0.7f, beat.Value);

            spriteBatch.Draw(spriteSheet.Texture, position, spriteSheet.GetAnimRect((int)SpriteAnimations.SunLight),
                color.Value * opacity, rotation, spriteSheet.GetAnimOrigin((int)SpriteAnimations.SunLight), scaleRange, SpriteEffects.None, 1);
        }
    }
}
