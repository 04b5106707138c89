/*
 * Tracks a body's shield strength and animates four spinning layers plus a flash. StartShield
 * enables it, and Update recharges it, clamps it to the maximum and eases alpha, colour and spin
 * from the current ratio. Damage lowers strength down to a floor below zero, so a broken shield
 * stays off until recharge lifts it back above zero. Draw shows more layers as the ratio rises.
 */
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework;
using Power;

namespace Solar2
{
    public class Shield
    {
        public bool ShieldActive = false;

        DynamicGraphic[] shieldGraphics;
        DynamicGraphic shieldFlash;
        float shield = 0;
        float maxShield = 0;
        DynamicEasedFloat shieldAlpha = new DynamicEasedFloat(20);
        DynamicEasedFloat shieldFlashAlpha = new DynamicEasedFloat(20);
        EasedColor shieldColor = new EasedColor(1, Ease.quadEaseInOut);

        public bool HasShield { get { return ShieldActive && shield > 0; } }
        /// <summary>
        /// Ranges from -0.15 up to 1 once Update has clamped the value; with maxShield still 0 the
        /// float division yields NaN or infinity.
        /// </summary>
        public float ShieldRatio { get { return shield / maxShield; } }
        public float ShieldValue { get { return shield; } }

        public Shield()
        {
            // Four layers with alternating spin direction, rising base speeds varied by ±10%, and
            // the reversed ones mirrored; the flash starts invisible.
            shieldGraphics = new DynamicGraphic[4];
            shieldGraphics[0] = new DynamicGraphic(6, Funk.RandAngle(),Color.White);
            shieldGraphics[1] = new DynamicGraphic(6, Funk.RandAngle(),Color.White);
            shieldGraphics[2] = new DynamicGraphic(6, Funk.RandAngle(),Color.White);
            shieldGraphics[3] = new DynamicGraphic(6, Funk.RandAngle(),Color.White);
            shieldGraphics[0].rotationSpeed = 11.45f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[1].rotationSpeed = -17.12f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[1].SetFlip(SpriteEffects.FlipHorizontally);
            shieldGraphics[2].rotationSpeed = 22.63f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[3].rotationSpeed = -28.69f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[3].SetFlip(SpriteEffects.FlipHorizontally);
            shieldFlash = new DynamicGraphic(7, 0, Color.White);
            shieldFlash.SetAlpha(0);
            shieldColor.AbsoluteValue = Color.White;
        }

        public void StartShield(float shield,float maxShield)
        {
            this.shield = shield;
            this.maxShield = maxShield;
            ShieldActive = true;
        }

        public void SetShield(float shield)
        {
            this.shield = shield;
        }

        public float GetShield()
        {
            return shield;
        }

        public void SetColor(Color color)
        {
            shieldColor.Value = color;
        }

        public void SetMaxShield(float maxShield)
        {
            this.maxShield = maxShield;
        }

        public void SetFullStrength()
        {
            // Maximum grows 15 per XP level beyond the first; with five levels this is 4 × 15 + 20
            // = 80.
            maxShield = (GameStats.Life_XPLevels.Length - 1) * 15 + 20f;
            shield = maxShield;
        }

        /// <summary>
        /// Only the fades and the active flag are reset; shield and maxShield keep their values.
        /// </summary>
        public void ResetShield()
        {
            // disable shield and clear shield values
            shieldAlpha.AbsoluteValue = 0;
            shieldFlashAlpha.AbsoluteValue = 0;
            ShieldActive = false;
        }

        public void Update(float elapsed, Body parent, World world)
        {
            if (ShieldActive)
            {
                var lastShield = shield;
                

                // With maxShield 80 this adds 1.6 per second, so climbing back from the floor of
                // -12 takes 7.5 seconds.
                if (world != null)
                    shield += maxShield * 0.02f * elapsed; // recharge shields at 2% rate per second

                // Strength only rises when world is non-null, so world is always set when this
                // crossing is seen.
                if (lastShield < 0 && shield > 0)
                {
                    world.Audio.PlayBasicCue("shield_powerup", parent.emitter, world.Camera);
                    FlashShield(0.7f);
                }

                if (shield > maxShield)
                    shield = maxShield;

                // A zero or positive ratio maps to alpha 0.5 to 1; for example, 0.4 gives 0.7.
                shieldAlpha.Value = ShieldRatio < 0 ? 0 : ShieldRatio * 0.5f + 0.5f;
                for (int i = 0; i < shieldGraphics.Length; i++)
                {
                    // Spin speed runs from 10% of the base rate when empty to 100% when full.
                    shieldGraphics[i].rotation += (shieldGraphics[i].rotationSpeed * 0.9f * ShieldRatio +
                        shieldGraphics[i].rotationSpeed * 0.1f) * elapsed;
                }

            }
            else
            {
                // make sure shield set to 0
                shieldAlpha.Value = 0;
                shieldFlashAlpha.Value = 0;
            }

            // Easings advance in both branches, so fades continue after the shield is turned off.
            shieldAlpha.Update(elapsed);
            shieldFlashAlpha.Update(elapsed);
            shieldColor.Update(elapsed);

            shieldFlash.SetAlpha(shieldFlashAlpha.Value);
            for (int i = 0; i < shieldGraphics.Length; i++)
            {
                shieldGraphics[i].SetAlpha(shieldAlpha.Value * 0.8f);
                shieldGraphics[i].SetColor(shieldColor.Value);
            }
        }

        // do damage to the shield and return if it's been hit or not
        public bool Damage(float amount, float rotation, Body parent, World world)
        {
            if (!ShieldActive)
                return false;

            var lastShield = shield;
            shield -= amount;

            const float MIN_DIP = 0.15f;
            // The floor is 15% of the maximum below zero. With max 80 and shield 5, a hit of 30
            // leaves -12.
            if (shield < -maxShield * MIN_DIP)
                shield = -maxShield * MIN_DIP;

            // A hit counts as absorbed only if the shield was up before it, even when the hit
            // drives it negative; hits on a broken shield return false.
            if (lastShield > 0)
            {
                FlashShield(1);
                if (shield < 0)
                    world.Audio.PlayBasicCue("shield_powerdown", parent.emitter, world.Camera);

                return true;
            }

            return false;
        }

        public void FlashShield(float amount)
        {
            // The flash alpha gets amount as its absolute value and 0 as its value; Update
            // advances this easing and applies it to the flash graphic.
            shieldFlashAlpha.AbsoluteValue = amount;
            shieldFlashAlpha.Value = 0;
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            if (shieldFlash.alpha > 0)
                shieldFlash.Draw(spriteBatch, spritesheet, localPosition, localScale);

            if (shieldAlpha.Value > 0 && shield > 0)
            {
                // The loop draws every index below spread. A full shield gives 3.7, so all four
                // layers show; a ratio of 0.5 gives 2.35, so three layers show; any positive ratio
                // draws at least two.
                var spread = ShieldRatio * 2.7f + 1;
                for (int i = 0; i < spread; i++)
                {
                    shieldGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
                }
            }
        }
    }
}
