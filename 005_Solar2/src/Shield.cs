/*
 * Energy shield state and its look for a body: a value that drains under Damage, may fall as far
 * as 15% of the maximum below zero, and recharges at 2% of the maximum per second while active.
 * Update handles recharge and the fade and spin of four ring graphics and a flash graphic, and
 * must run each frame for the eased alpha and colour to move. Damage reports whether a hit was
 * absorbed, and Draw shows more rings the fuller the shield is.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Power;
using SpriteSheetRuntime;

namespace Solar2
{
    public class Shield
    {
        /// <summary>
        /// When off, there is no recharge or absorption and the graphics ease out, whatever the
        /// stored value.
        /// </summary>
        public bool ShieldActive = false;

        /// <summary>
        /// May be negative after a heavy hit; a negative value is a depleted shield waiting to
        /// recharge back past zero.
        /// </summary>
        float shield = 0.0f;
        float maxShield = 0.0f;

        DynamicGraphic[] shieldGraphics;
        DynamicGraphic shieldFlash;
        DynamicEasedFloat shieldAlpha;
        DynamicEasedFloat shieldFlashAlpha;
        EasedColor shieldColor;

        public bool HasShield
        {
            get { return ShieldActive && shield > 0.0f; }
        }
        public float ShieldRatio
        {
            get { return shield / maxShield; }
        }
        public float ShieldValue
        {
            get { return shield; }
        }
        /// <summary>
        /// The four rings each start at a random angle and spin at a base speed varied by ±10%;
        /// rings 1 and 3 turn the other way and are flipped vertically.
        /// </summary>
        public Shield()
        {
            shieldAlpha = new DynamicEasedFloat(20);
            shieldFlashAlpha = new DynamicEasedFloat(20);
            shieldColor = new EasedColor(1, Ease.quadEaseInOut);
            shieldGraphics = new DynamicGraphic[4];

            shieldGraphics[0] = new DynamicGraphic(6, Funk.RandAngle(), Color.White);
            shieldGraphics[1] = new DynamicGraphic(6, Funk.RandAngle(), Color.White);
            shieldGraphics[2] = new DynamicGraphic(6, Funk.RandAngle(), Color.White);
            shieldGraphics[3] = new DynamicGraphic(6, Funk.RandAngle(), Color.White);
            shieldGraphics[0].rotationSpeed = 11.45f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[1].rotationSpeed = -17.12f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[1].SetFlip(SpriteEffects.FlipVertically);
            shieldGraphics[2].rotationSpeed = 22.63f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[3].rotationSpeed = -28.69f * Funk.RandFloat(0.9f, 1.1f);
            shieldGraphics[3].SetFlip(SpriteEffects.FlipVertically);

            shieldFlash = new DynamicGraphic(7, 0.0f, Color.White);
            shieldFlash.SetAlpha(0.0f);

            shieldColor.AbsoluteValue = Color.White;
        }
        public void StartShield(float shield, float maxShield)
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
        /// <summary>
        /// The maximum is 20 plus 15 per XP level beyond the first; with five levels that is 4 × 15
        /// + 20 = 80, and the shield is filled to it.
        /// </summary>
        public void SetFullStrength()
        {
            maxShield =
                (GameStats.Life_XPLevels.Length - 1) * 15 +
                20;
            shield = maxShield;
        }
        /// <summary>
        /// Snaps both alphas to zero and turns the shield off but leaves the stored value;
        /// StartShield sets value and maximum again.
        /// </summary>
        public void ResetShield()
        {
            shieldAlpha.AbsoluteValue = 0.0f;
            shieldFlashAlpha.AbsoluteValue = 0.0f;
            ShieldActive = false;
        }

        public void Update(float elapsed, Body parent, World world)
        {
            if (ShieldActive)
            {
                // Sampled before recharge so the frame that crosses from negative to positive
                // plays the power-up cue and flash once.
                bool recharging = shield < 0;

                // With no world the shield does not recharge. Example: a maximum of 100 refills 2
                // per second, so from the −15 floor it reaches zero in 7.5 s.
                if (world != null)
                    shield += maxShield * 0.02f * elapsed;

                if (recharging && shield > 0)
                {
                    world.AudioXACT.PlayBasicCue("shield_powerup", parent.emitter, world.Camera);
                    FlashShield(0.7f);
                }

                if (shield > maxShield) shield = maxShield;

                // The ring alpha target runs from 0.5 when empty to 1.0 when full, and is zero
                // while depleted.
                shieldAlpha.Value = !(ShieldRatio < 0) ? ShieldRatio * 0.5f + 0.5f : 0.0f;

                // Rings always keep 10% of their speed plus up to 90% scaled by charge, so a full
                // shield spins at the full base rate.
                for (int i = 0; i < shieldGraphics.Length; i++)
                    shieldGraphics[i].rotation +=
                            (shieldGraphics[i].rotationSpeed * 0.9f * ShieldRatio 
                            + shieldGraphics[i].rotationSpeed * (0.1f))
                        * elapsed;
            }
            else
            {
                shieldAlpha.Value = 0.0f;
                shieldFlashAlpha.Value = 0.0f;
            }

            // The eased values advance even when inactive, so the rings fade out instead of
            // vanishing.
            shieldAlpha.Update(elapsed);
            shieldFlashAlpha.Update(elapsed);
            shieldColor.Update(elapsed);
            shieldFlash.SetAlpha(shieldFlashAlpha.Value);

            for (int i=0; i<shieldGraphics.Length; i++)
            {
                shieldGraphics[i].SetAlpha(shieldAlpha.Value * 0.8f);
                shieldGraphics[i].SetColor(shieldColor.Value);
            }
        }
        /// <summary>
        /// Returns true when the shield was above zero before the hit; the whole hit then counts as
        /// absorbed even if it drives the value negative. Example: maximum 100, shield 10, hit 50
        /// gives −40, clamped to −15, returns true and plays the power-down cue. A hit on an
        /// already negative shield only pushes it toward the floor and returns false.
        /// </summary>
        public bool Damage(float amount, float rotation, Body parent, World world)
        {
            if (!ShieldActive)
                return false;

            bool givingProtection = shield > 0;

            shield -= amount;
            if (shield < -maxShield * 0.15f)
                shield = -maxShield * 0.15f;

            if (givingProtection)
            {
                FlashShield(1.0f);
                if (shield < 0)
                    world.AudioXACT.PlayBasicCue("shield_powerdown", parent.emitter, world.Camera);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Jumps the flash alpha to amount and lets Update ease it back to zero.
        /// </summary>
        public void FlashShield(float amount)
        {
            shieldFlashAlpha.AbsoluteValue = amount;
            shieldFlashAlpha.Value = 0.0f;
        }
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet, Vector2 localPosition, float localScale)
        {
            if (shieldFlash.alpha > 0.0f)
                shieldFlash.Draw(spriteBatch, spritesheet, localPosition, localScale);

            // Rings are drawn only while the charge is positive and the eased alpha is visible.
            if (shieldAlpha.Value > 0.0f && shield > 0.0f)
            {
                // The loop bound sets the ring count: any positive ratio draws at least 2 rings,
                // above about 0.37 draws 3 and above about 0.74 draws 4; full gives 3.7, drawing
                // indices 0 to 3.
                float arcLength = (shield / maxShield) * 2.7f + 1;

                for (int i = 0; i < arcLength; i++)
                    shieldGraphics[i].Draw(spriteBatch, spritesheet, localPosition, localScale);
            }
        }
    }
}
