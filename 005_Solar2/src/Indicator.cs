/*
 * Draws a HUD marker near the player's screen position that points toward a game object or a fixed
 * world point, in one of four styles. An IndicatorManager hands out pooled instances, and an
 * Activate method sets the style, target, color and scale, then resets the fade and blink state.
 * Each frame Update works out the heading, the screen distance and the world distance from the
 * player, and Draw uses them to place the sprite on a ring or just short of an on-screen target.
 * Remove starts a fade-out. Once alpha is nearly zero, Update hands the instance back to the
 * manager's pool, so a reference held by a caller may later belong to another target.
 */
using System;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SpriteSheetRuntime;

namespace Solar2
{
    /// <summary>
    /// Called from Update when a tracked object is found inactive, just before the indicator starts
    /// fading out; it receives the object and this indicator.
    /// </summary>
    public delegate void IndicatorTargetDestroyed(GameObject target, Indicator indicator);

    public class Indicator : IDrawableObject
    {
        /// <summary>
        /// Selects which sprites Draw uses: Mission draws a ring plus an icon, BlackHole a ring,
        /// Simple a rotated arrow, and SimpleDistance only the pair of distance arrows; None is the
        /// default before any Activate call.
        /// </summary>
        private enum IndicatorType
        {
            None,
            Simple,
            Mission,
            BlackHole,
            SimpleDistance,
        }

        public IndicatorManager manager;

        /// <summary>
        /// Remove and the point-target SetTarget both clear this, so for a given object the
        /// callback can fire only once.
        /// </summary>
        private IndicatorTargetDestroyed targetDestroyedCallback;

        private GameObject target;
        /// <summary>
        /// Read only while target is null; Remove copies the object's last position here, so the
        /// fading marker keeps pointing at where the object was.
        /// </summary>
        private Vector2 targetPosition = Vector2.Zero;

        private float rotation;
        private float scale = 1;
        private Color color = Color.White;

        /// <summary>
        /// World distance over which the spread of the distance arrows grows to its 8-pixel
        /// maximum; see Draw.
        /// </summary>
        private float arrowMaxDist = 15000;

        /// <summary>
        /// Last known player position in world space; it is kept while the player has no controlled
        /// object, so the marker doesn't jump.
        /// </summary>
        private Vector2 latestPlayerPos;
        private Vector2 centerPos;
        /// <summary>
        /// Pixel distance on screen from the player to the target.
        /// </summary>
        private float interfaceTargetDistance;
        /// <summary>
        /// Eased radius, measured from centerPos, at which the sprite is drawn.
        /// </summary>
        private DynamicEasedFloat actualIndicatorDistance = new DynamicEasedFloat(10);
        private EasedFloat alpha = new EasedFloat(0.5f, Ease.quadEaseIn);
        private float interfaceAlpha = 1;


        private const float blinkTime = 0.25f;
        private const int blinkTicks = 6;
        /// <summary>
        /// Each time this timer reports a tick, Update flips isVisible, which makes a newly
        /// activated marker blink; Reset(0, 0) turns the blinking off.
        /// </summary>
        private Timer blinkTimer = new Timer(blinkTime, blinkTicks);
        private bool isVisible;

        private bool isRemoving;


        /// <summary>
        /// World-space distance from the player to the target; it is float.MaxValue until the first
        /// Update after activation.
        /// </summary>
        public float Distance;
        private IndicatorType type;

        /// <summary>
        /// Sprite sheet animation index of the mission icon drawn inside the ring.
        /// </summary>
        private int iconAnimIndex = -1;

        public Indicator(IndicatorManager manager)
        {
            this.manager = manager;
        }

        public void ActivateSimple(GameObject target, Color color, float scale, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            type = IndicatorType.Simple;

            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            ResetVars();
        }

        public void ActivateSimple(Vector2 targetPosition, Color color, float scale)
        {
            type = IndicatorType.Simple;

            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            ResetVars();
        }

        public void ActivateMission(GameObject target, Color color, float scale, int iconAnimIndex, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            type = IndicatorType.Mission;

            this.iconAnimIndex = iconAnimIndex;
            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            arrowMaxDist = 15000;
            ResetVars();

            // Runs after ResetVars so that mission markers show steadily, without the activation
            // blink that ResetVars starts.
            ForceTicks(false);
        }

        public void ActivateMission(Vector2 targetPosition, Color color, float scale, int iconAnimIndex)
        {
            type = IndicatorType.Mission;

            this.iconAnimIndex = iconAnimIndex;
            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            arrowMaxDist = 15000;
            ResetVars();

            ForceTicks(false);
        }


        /// <summary>
        /// Black hole markers use a fixed red color for their arrows, a smaller scale and a 5000
        /// arrow range, and have no destroyed callback.
        /// </summary>
        public void ActivateBlackHole(GameObject target)
        {
            type = IndicatorType.BlackHole;

            SetTarget(target, null);
            scale = 0.6f;
            color = Color.Red;
            arrowMaxDist = 5000;
            ResetVars();
        }

        public void ActivateSimpleDistance(GameObject target, Color color, float scale, float arrowMaxDist, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            type = IndicatorType.SimpleDistance;

            SetTarget(target, targetDestroyedCallback);
            this.color = color;
            this.scale = scale;
            this.arrowMaxDist = arrowMaxDist;
            ResetVars();
        }

        public void ActivateSimpleDistance(Vector2 targetPosition, Color color, float scale, float arrowMaxDist)
        {
            type = IndicatorType.SimpleDistance;

            SetTarget(targetPosition);
            this.color = color;
            this.scale = scale;
            this.arrowMaxDist = arrowMaxDist;
            ResetVars();
        }

        /// <summary>
        /// True restarts the blink sequence and false stops it; either way the marker becomes
        /// visible at once, so stopping mid-blink never leaves it hidden.
        /// </summary>
        public void ForceTicks(bool doTicks)
        {
            if (doTicks)
                blinkTimer.Reset(blinkTime, blinkTicks);
            else
                blinkTimer.Reset(0, 0);
            isVisible = true;
        }

        /// <summary>
        /// Each Activate method calls this last, because a pooled indicator must drop its previous
        /// fade, distance and removal state.
        /// </summary>
        private void ResetVars()
        {
            Distance = float.MaxValue;

            isRemoving = false;
            
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;

            // Starting the draw radius at 0 makes the marker move out from the player's position
            // toward its place.
            actualIndicatorDistance.AbsoluteValue = 0;

            // Seeds the player position from the camera, so the first Update has a center even
            // when no player object is controlled.
            latestPlayerPos = manager.world.Camera.CameraCenter();

            ForceTicks(true);
        }

        /// <summary>
        /// Tracks a live object; the stored point is cleared because GetTargetPosition ignores it
        /// while target is set.
        /// </summary>
        public void SetTarget(GameObject target, IndicatorTargetDestroyed targetDestroyedCallback)
        {
            this.target = target;
            this.targetDestroyedCallback = targetDestroyedCallback;
            targetPosition = Vector2.Zero;
        }

        public void SetTarget(Vector2 targetPosition)
        {
            this.target = null;
            this.targetDestroyedCallback = null;
            this.targetPosition = targetPosition;
        }

        public bool HasTarget()
        {
            return !(target == null);
        }

        public Vector2 GetTargetPosition()
        {
            return target == null ? targetPosition : target.position;
        }

        /// <summary>
        /// Starts a fade-out instead of freeing the indicator at once, and repeated calls are
        /// ignored. Update returns it to the pool later, once alpha falls below 0.01.
        /// </summary>
        public void Remove()
        {
            if (isRemoving)
                return;
            if (target != null)
                targetPosition = target.position;
            target = null;
            targetDestroyedCallback = null;
            isRemoving = true;
            alpha.Value = 0;
        }

        private void ActualRemove()
        {
            manager.ReturnObject(this);
        }


        /// <summary>
        /// interfaceAlpha is the manager's show/hide fade for all indicators.
        /// </summary>
        public void Update(float elapsed, float interfaceAlpha)
        {
            this.interfaceAlpha = interfaceAlpha;

            // A dead target ends this frame's update before any easing or geometry. On the next
            // frame target is null, so the copied position is used and the fade-out proceeds.
            if (target != null && !target.isActive)
            {
                if (targetDestroyedCallback != null)
                    targetDestroyedCallback(target, this);
                Remove();

                return;
            }


            alpha.Update(elapsed);
            actualIndicatorDistance.Update(elapsed);
            if (blinkTimer.Update(elapsed))
                isVisible = !isVisible;

            // ActualRemove returns this object to the pool, but the rest of this frame's Update
            // still runs on it.
            if (isRemoving && alpha.Value < 0.01f)
                ActualRemove();

            if (manager.world.Player.Control != null)
                latestPlayerPos = manager.world.Player.Control.position;
            centerPos = manager.world.Camera.ToScreen(latestPlayerPos);


            // The heading and the on-screen length come from screen coordinates, while Distance is
            // in world units. For example, a target 300 px right of and 400 px above the player
            // gives interfaceTargetDistance 500.
            Vector2 diff = manager.world.Camera.ToScreen(GetTargetPosition()) - centerPos;
            interfaceTargetDistance = diff.Length();
            rotation = (float)Math.Atan2(diff.Y, diff.X);
            Distance = (GetTargetPosition() - latestPlayerPos).Length();

            // Markers for off-screen targets sit on a ring of 190 px scaled by the camera zoom
            // factor.
            float defaultDistance = 190 * WorldCamera.ZoomFactor;

            // A target that passes the OnScreen test with margin -120 pulls the marker to 100 px
            // short of it. A target 500 px away gives a radius of 400, and one 150 px away gives
            // 50.
            if (manager.world.Camera.OnScreen(GetTargetPosition(), -120))
            {
                actualIndicatorDistance.Value = interfaceTargetDistance - 100;
            }
            else
            {
                actualIndicatorDistance.Value = defaultDistance;
            }

            // Direction arrows vanish when the target is close.
            if (!isRemoving)
                if (type == IndicatorType.Simple || type == IndicatorType.SimpleDistance)
                {
                    // Below 100 px the arrow-only styles fade out, so they hide as they close in
                    // on an on-screen target.
                    if (actualIndicatorDistance.Value < 100)
                    {
                        if (alpha.AbsoluteValue != 0)
                            alpha.Value = 0;
                    }
                    else
                    {
                        if (alpha.AbsoluteValue != 1)
                            alpha.Value = 1;
                    }
                }
            
        }

        /// <summary>
        /// Uses centerPos, rotation, Distance and the eased radius from the last Update, so Update
        /// must run after activation before these values mean anything.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spritesheet)
        {
            if (manager.world.epsilon.isPaused || !isVisible)
                return;

            float distScale = scale * IndicatorManager.InterfaceScale;
            // Screen position of the marker: centerPos plus a vector of length
            // actualIndicatorDistance along the heading.
            Vector2 drawPos = centerPos + Funk.Polar(rotation, actualIndicatorDistance.Value);
            bool drawDistanceArrows = false;
            float arrowDrawMinDist = 500;
            float arrowDrawAlpha = 1;

            switch (type)
            {
                case IndicatorType.Mission:
                    {
                        // The ring gets 40% of the combined alpha, and the icon gets 2.5 times
                        // that, which reaches full opacity once both fades are complete.
                        float Alpha = 0.4f * alpha.Value * interfaceAlpha;
                        arrowDrawAlpha = Alpha;
                        drawDistanceArrows = true;
                        Anim outerAnim = spritesheet.GetAnim(11);
                        Anim innerAnim = spritesheet.GetAnim(iconAnimIndex);
                        spriteBatch.Draw(
                            spritesheet.Texture,
                            drawPos,
                            outerAnim.GetRectangle(),
                            color * Alpha,
                            0,
                            outerAnim.GetOrigin(),
                            distScale * 0.6f,
                            SpriteEffects.None,
                            1);
                        spriteBatch.Draw(
                            spritesheet.Texture,
                            drawPos,
                            innerAnim.GetRectangle(),
                            color * Alpha * 2.5f,
                            0,
                            innerAnim.GetOrigin(),
                            distScale * 0.5f,
                            SpriteEffects.None,
                            1);
                        break;
                    }
                case IndicatorType.BlackHole:
                    {
                        float Alpha = 0.6f * alpha.Value * interfaceAlpha;
                        arrowDrawAlpha = Alpha;
                        drawDistanceArrows = true;
                        Anim outerAnim = spritesheet.GetAnim(12);
                        spriteBatch.Draw(
                            spritesheet.Texture,
                            drawPos,
                            outerAnim.GetRectangle(),
                            Color.White * Alpha,
                            0,
                            outerAnim.GetOrigin(),
                            distScale * 0.6f,
                            SpriteEffects.None,
                            1);
                        break;
                    }
                case IndicatorType.Simple:
                    {
                        float Alpha = 0.4f * alpha.Value * interfaceAlpha;
                        Anim arrowAnim = spritesheet.GetAnim(25);
                        // The quarter turn added to the heading turns the arrow sprite to face the
                        // target.
                        spriteBatch.Draw(
                            spritesheet.Texture,
                            drawPos,
                            arrowAnim.GetRectangle(),
                            color * Alpha,
                            rotation + (float)Math.PI / 2,
                            arrowAnim.GetOrigin(),
                            distScale,
                            SpriteEffects.None,
                            1);
                        break;
                    }
                case IndicatorType.SimpleDistance:
                    {
                        float Alpha = 0.4f * alpha.Value * interfaceAlpha;
                        arrowDrawAlpha = Alpha;
                        drawDistanceArrows = true;
                        break;
                    }
            }

            if (drawDistanceArrows)
            {
                // Distance arrows.
                Anim arrowAnim = spritesheet.GetAnim(10);
                // Spread of the two distance arrows: the world distance beyond 500, as a fraction
                // of arrowMaxDist, clamped to [-0.05, 1], times 8 px. With arrowMaxDist 15000, a
                // Distance of 8000 gives 7500/15000 = 0.5, so 4 px. At 20000 the spread caps at 8
                // px, and at 100 it is about -0.21 px.
                float glowDistance = MathHelper.Clamp((Distance - arrowDrawMinDist) / arrowMaxDist, -0.05f, 1) * 8;
                // The two offsets are (0, +glowDistance) and (0, -glowDistance), each rotated by
                // the heading, so the arrows move apart evenly about drawPos.
                Vector2 glowPos = new Vector2(0, glowDistance);
                Funk.RotateVector(ref glowPos, rotation);
                Vector2 invGlowPos = new Vector2(0, -glowDistance);
                Funk.RotateVector(ref invGlowPos, rotation);
                Rectangle arrowRect = arrowAnim.GetRectangle();

                spriteBatch.Draw(
                    spritesheet.Texture,
                    drawPos + glowPos,
                    arrowRect,
                    color * arrowDrawAlpha,
                    rotation + (float)Math.PI / 2,
                    arrowAnim.GetOrigin(),
                    distScale * 0.4f,
                    SpriteEffects.None,
                    1);

                // Mirror copy, flipped horizontally with its origin flipped to match, so the pair
                // stays symmetric around drawPos.
                spriteBatch.Draw(
                    spritesheet.Texture,
                    drawPos + invGlowPos,
                    arrowRect,
                    color * arrowDrawAlpha,
                    rotation + (float)Math.PI / 2,
                    Funk.FlippedOrigin(SpriteEffects.FlipHorizontally, arrowAnim.GetOrigin(), arrowRect),
                    distScale * 0.4f,
                    SpriteEffects.FlipHorizontally,
                    1);
            }
        }
    }
}
