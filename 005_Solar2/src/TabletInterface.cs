/*
 * Draws and hit-tests the touch controls laid over the game view. Three text buttons sit along the
 * top centre (show/hide interface, menu, abort). When the setting is on, a virtual thumbstick
 * appears on one side and two round buttons on the other. The static SetViewport and SetGamepad
 * place and size these from the viewport and dpi, and until SetGamepad runs both stick centres are
 * the zero vector. Input code passes screen coordinates to the Tapped* and gamepad methods, which
 * set eased highlight alphas and the knob position. Update advances those easings and the button
 * cooldowns, and Draw renders them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    public class TabletInterface : IDrawableObject
    {
        public static Vector2 InterfacePosition = new Vector2(100, 100);
        public static float InterfaceScale = 1;

        /// <summary>
        /// Screen-space centres of the two possible thumbstick spots. SetGamepad fills them; until
        /// then they stay at the zero vector.
        /// </summary>
        private static Vector2 leftGamepadPosition = Vector2.Zero;
        private static Vector2 rightGamepadPosition = Vector2.Zero;

        /// <summary>
        /// Viewport width captured by SetGamepad. It is used to mirror the round buttons to the
        /// right edge.
        /// </summary>
        private static float screenWidth = 1280;

        /// <summary>
        /// Thumbstick radius in pixels. The default of 10 holds until SetGamepad runs.
        /// </summary>
        private static float gamepadSize = 10;

        /// <summary>
        /// Size of the round buttons as a fraction of the stick. It applies to their drawing, their
        /// hit radius and the DrawMiniCircle offsets.
        /// </summary>
        private static float otherButtonsRelativeSize = 0.55f;

        public World world;

        public TextBox showInterfaceBox;
        public TextBox menuBox;
        public TextBox abortBox;

        /// <summary>
        /// Highlight alphas for the three text boxes' hit areas. They start at 0, so nothing is
        /// highlighted.
        /// </summary>
        public DynamicEasedFloat interfaceAlpha = new DynamicEasedFloat(10);
        public DynamicEasedFloat menuAlpha = new DynamicEasedFloat(10);
        public DynamicEasedFloat abortAlpha = new DynamicEasedFloat(10);

        private bool relativeGamepadActive;
        private Vector2 relativeStartPosition = Vector2.Zero;
        /// <summary>
        /// Knob position in screen space, eased toward its target so it can glide back to the
        /// centre on release.
        /// </summary>
        private DynamicEasedVector relativeMousePosition = new DynamicEasedVector(10);

        /// <summary>
        /// Brightness of the two round buttons. Their resting value is 1, and a counted press
        /// briefly raises it to 3.
        /// </summary>
        public DynamicEasedFloat upperButtonAlpha = new DynamicEasedFloat(6);
        public DynamicEasedFloat lowerButtonAlpha = new DynamicEasedFloat(6);

        /// <summary>
        /// Checked by TappedGamepadButton. In this class they are advanced only in Update.
        /// </summary>
        public Timer upperButtonCooldown = new Timer(0.07f, 1);
        public Timer lowerButtonCooldown = new Timer(0.07f, 1);

        public TabletInterface(World world)
        {
            this.world = world;

            var defaultScale = new Vector2(0.8f, 1);
            var textColor = new Color(50, 50, 50);
            var fnt = world.epsilon.Main.FontsContent["venus_14"];

            // Positions are in interface units relative to the top-centre anchor from
            // TransformMatrix. This box sits 140 left of centre and the abort box 140 right of it.
            // Its text is set in Draw each frame.
            showInterfaceBox = new TextBox(fnt, null, defaultScale, 0, TextBoxAlign.FromHAlign)
            {
                Position = new Vector2(-140, 0),
                Color = textColor,
            };

            menuBox = new TextBox(fnt, Strung.Get("interface_menu"), defaultScale * 1.2f, 0, TextBoxAlign.FromVAlign)
            {
                Position = new Vector2(0, 0),
                Color = new Color(70, 70, 70),
            };

            abortBox = new TextBox(fnt, Strung.Get("interface_abort"), defaultScale, 0, TextBoxAlign.None)
            {
                Position = new Vector2(140, 0),
                Color = new Color(60, 10, 10),
            };

            // Highlights start hidden, and button brightness starts at its resting 1.
            interfaceAlpha.AbsoluteValue = 0;
            menuAlpha.AbsoluteValue = 0;
            abortAlpha.AbsoluteValue = 0;

            lowerButtonAlpha.AbsoluteValue = 1;
            upperButtonAlpha.AbsoluteValue = 1;

            // Snaps the knob to the stick centre for the current side.
            ResetGamepad();
        }

        public static void SetViewport(Viewport viewport)
        {
            InterfacePosition.X = 0;
            InterfacePosition.Y = 25;

            // Example: a 1280-wide viewport gives scale 0.7 and a 1920-wide one 1.05. The text row
            // sits 25 pixels below the top in both cases.
            InterfaceScale = viewport.Width / 1280.0f * 0.7f;
        }

        /// <summary>
        /// Example: dpi 160 on a 1280x720 viewport gives a radius of 120, under the cap of 180, and
        /// an edge offset of 1.25 * 120 = 150. The stick centres are then (150, 360) and (1130,
        /// 360).
        /// </summary>
        public static void SetGamepad(Viewport viewport, float dpi)
        {
            float middle = viewport.Height * 0.5f;

            // Three quarters of the dpi value, capped at a quarter of the viewport height.
            gamepadSize = dpi * 0.75f;
            if (gamepadSize > viewport.Height * 0.25f)
            {
                gamepadSize = viewport.Height * 0.25f;
            };

            float rightOffset = (gamepadSize * 0.25f) + gamepadSize;

            screenWidth = viewport.Width;

            leftGamepadPosition = new Vector2(rightOffset, middle);
            rightGamepadPosition = new Vector2(viewport.Width - rightOffset, middle);

        }

        #region Tapped

        /// <summary>
        /// With alphaOnHit, the highlight follows the touch: target 1 over the box and 0 elsewhere.
        /// Otherwise, when totallyTapped and hit, it flashes to full and fades out. The hit result
        /// is returned either way.
        /// </summary>
        public bool TappedOverMenu(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            bool hit = Tapped(screenMousePosition, this.menuBox);
            if (alphaOnHit)
            {
                this.menuAlpha.Value = hit ? 1 : 0;
            }
            else if (totallyTapped)
            {
                if (hit)
                {
                    this.menuAlpha.AbsoluteValue = 1;
                    this.menuAlpha.Value = 0;
                }
            }
            return hit;
        }

        public bool TappedOverAbort(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            // Without an active mission the abort box is not drawn. It then never reports a hit
            // and its highlight is left unchanged.
            if (world.God.Missions.HasActiveMission == false)
            {
                return false;
            }

            bool hit = Tapped(screenMousePosition, this.abortBox);
            if (alphaOnHit)
            {
                this.abortAlpha.Value = hit ? 1 : 0;
            }
            else if (totallyTapped)
            {
                if (hit)
                {
                    this.abortAlpha.AbsoluteValue = 1;
                    this.abortAlpha.Value = 0;
                }
            }

            return hit;
        }

        public bool TappedOverInterface(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            bool hit = Tapped(screenMousePosition, this.showInterfaceBox);
            if (alphaOnHit)
            {
                this.interfaceAlpha.Value = hit ? 1 : 0;
            }
            else if (totallyTapped)
            {
                if (hit)
                {
                    this.interfaceAlpha.AbsoluteValue = 1;
                    this.interfaceAlpha.Value = 0;
                }
            }

            return hit;
        }

        /// <summary>
        /// Uses the inflated screen-space area from BoxHitArea rather than the text's own bounds.
        /// The point is truncated to whole pixels first.
        /// </summary>
        private bool Tapped(Vector2 screenMousePosition, TextBox whichBox)
        {
            return BoxHitArea(whichBox).Contains((int)screenMousePosition.X, (int)screenMousePosition.Y);
        }
        #endregion

        #region Gamepad
        /// <summary>
        /// Returns true only for a touch within 0.66 stick radii of the button centre (0.55 * 1.2)
        /// whose cooldown has finished. A counted press flashes the brightness to 3, and it then
        /// eases back to 1.
        /// </summary>
        public bool TappedGamepadButton(Vector2 screenMousePosition, bool upper)
        {
            var position = GetVirtualButtonPos(upper);

            var margin = gamepadSize * (otherButtonsRelativeSize * 1.2f);

            if (Vector2.Distance(screenMousePosition, position) < margin)
            {
                if (upper)
                {
                    // A refused hit also calls Reset on the cooldown and returns false without
                    // flashing the button.
                    if (!upperButtonCooldown.Finished)
                    {
                        upperButtonCooldown.Reset();
                        return false;
                    }
                    upperButtonAlpha.AbsoluteValue = 3;
                    upperButtonAlpha.Value = 1;
                    upperButtonCooldown.Reset();
                }
                else
                {
                    if (!lowerButtonCooldown.Finished)
                    {
                        lowerButtonCooldown.Reset();
                        return false;
                    }
                    lowerButtonAlpha.AbsoluteValue = 3;
                    lowerButtonAlpha.Value = 1;
                    lowerButtonCooldown.Reset();
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the current touches into this frame's stick deflection and moves the knob. Only
        /// the first touch within 1.3 radii of the active side's centre is used.
        /// </summary>
        public Vector2 DownRelativeGamepad(List<Vector2> allTouchPositions)
        {
            bool isGamepadLeft = this.isGamepadLeft();

            var gamepadPos = isGamepadLeft ? leftGamepadPosition : rightGamepadPosition;
            bool hasValue = false;

            var relative = Vector2.Zero;
            float length = 1;

            foreach (var touchPos in allTouchPositions)
            {
                relative = touchPos - gamepadPos;
                length = relative.Length();

                if (length <= gamepadSize * 1.3f)
                {
                    var normalized = relative;
                    Funk.SafeNormalize(ref normalized);
                    // The knob is placed immediately and kept within one radius of the centre,
                    // even when the touch is up to 1.3 radii out.
                    this.relativeMousePosition.AbsoluteValue = gamepadPos + normalized * MathHelper.Clamp(length, 0, gamepadSize);
                    hasValue = true;
                    break;
                }
            }

            // With no touch in range, the knob eases back to the centre and the deflection is
            // zero. After the loop, length belongs to the last touch examined, which is the
            // in-range one whenever hasValue is set.
            if (length > gamepadSize * 1.3f || !hasValue)
            {
                this.relativeGamepadActive = false;
                this.relativeMousePosition.Value = this.isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
                return Vector2.Zero;
            }

            // A touch exactly on the centre gives no direction, so zero is returned.
            if (length == 0)
            {
                this.relativeGamepadActive = true;
                return Vector2.Zero;
            }

            // From 0.6 to 1.3 radii, the output is a unit vector, so full deflection starts
            // well inside the rim.
            if (length <= gamepadSize * 1.3f && length >= gamepadSize * 0.6f)
            {
                this.relativeGamepadActive = true;

                Funk.SafeNormalize(ref relative);

                return relative;
            }

            // Inside 0.6 radii, the vector is negated and divided by a negative value. The result
            // points the same way as the touch, and its length depends on (0.6r - length).
            this.relativeGamepadActive = true;
            relative = -relative;

            // Example with radius 100: a touch 15 out gives 15 / 45 = 0.33, a touch 30 out gives
            // length 1, and one 50 out gives 5.
            relative /= (length - gamepadSize * 0.6f);

            return relative;
        }

        /// <summary>
        /// Eases the knob back to the centre instead of snapping it as ResetGamepad does.
        /// </summary>
        public void NoRelativeGamepad()
        {
            this.relativeGamepadActive = false;
            this.relativeMousePosition.Value = this.isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
        }

        public void ResetGamepad()
        {
            this.relativeGamepadActive = false;
            this.relativeMousePosition.AbsoluteValue = this.isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
        }
        #endregion

        #region Private helpers
        /// <summary>
        /// The same Main setting picks the stick's side, and isGamepadLeft treats Off like the
        /// right side.
        /// </summary>
        private bool isVirtualGamepad()
        {
            return (world.epsilon.Main as Main).GetVirtualGamepad() != VirtualThumbStickSetting.Off;
        }

        private bool isGamepadLeft()
        {
            return (world.epsilon.Main as Main).GetVirtualGamepad() == VirtualThumbStickSetting.Left;
        }

        /// <summary>
        /// Buttons sit 0.7 radii above or below the stick's centre height. Only the Y of the
        /// starting centre survives, because X is set 1.1 radii (0.55 + 0.55) from the left edge,
        /// or from the right edge when the stick is on the left. Example: radius 120, height 720,
        /// stick on the right gives upper (132, 276) and lower (132, 444).
        /// </summary>
        private Vector2 GetVirtualButtonPos(bool upper)
        {
            var position = isGamepadLeft() ? rightGamepadPosition : leftGamepadPosition;
            position += upper ? new Vector2(0, -gamepadSize * 0.7f) : new Vector2(0, gamepadSize * 0.7f);

            float xPos = (gamepadSize * 0.55f) + (gamepadSize * otherButtonsRelativeSize);
            if (isGamepadLeft() == false)
            {
                position.X = xPos;
            }
            else
            {
                position.X = screenWidth - xPos;
            }

            return position;
        }

        /// <summary>
        /// Inflates the box by 40 horizontally and 50 vertically on each side, transforms the
        /// top-left corner, then scales the size by InterfaceScale. This matches the matrix, which
        /// only scales uniformly and translates. Example, on a 1280-wide viewport: a 100x20 box at
        /// (0,0) becomes (612, -10) and is 126 wide by 84 tall.
        /// </summary>
        private Rectangle BoxHitArea(TextBox whichBox)
        {
            Matrix transformMatrix = TransformMatrix();

            Rectangle firstBox = whichBox.BoundingRectangle();
            firstBox.Inflate(40, 50);

            Vector2 localPosition = Vector2.Transform(new Vector2(firstBox.X, firstBox.Y), transformMatrix);
            Rectangle localRect = new Rectangle(
                (int)localPosition.X,
                (int)localPosition.Y,
                (int)(firstBox.Width * InterfaceScale),
                (int)(firstBox.Height * InterfaceScale));

            return localRect;
        }

        /// <summary>
        /// Anchors at the viewport's top centre, moved down by InterfacePosition.Y. Drawing and
        /// BoxHitArea both use it, so the text and its hit area stay aligned.
        /// </summary>
        private Matrix TransformMatrix()
        {
            Vector2 position;

            Viewport viewport = world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport;
            Rectangle rect = viewport.Bounds;

            position = new Vector2(rect.Center.X, world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport.Bounds.Top);
            position.Y += InterfacePosition.Y;
            position.X += InterfacePosition.X;

            return Matrix.Identity *
                    Matrix.CreateScale(InterfaceScale, InterfaceScale, 0)
                    * Matrix.CreateTranslation(new Vector3(position, 0));
        }
        #endregion

        /// <summary>
        /// Advances every easing and both cooldowns. Nothing here checks the pause state.
        /// </summary>
        public void Update(float elapsed)
        {
            this.menuAlpha.Update(elapsed);
            this.interfaceAlpha.Update(elapsed);
            this.abortAlpha.Update(elapsed);

            this.upperButtonAlpha.Update(elapsed);
            this.lowerButtonAlpha.Update(elapsed);

            this.relativeMousePosition.Update(elapsed);

            this.upperButtonCooldown.Update(elapsed);
            this.lowerButtonCooldown.Update(elapsed);
        }

        /// <summary>
        /// The first batch has no transform, since the stick, the buttons and the BoxHitArea
        /// rectangles are already in screen space. The second batch uses TransformMatrix for the
        /// text boxes themselves.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            if (world.epsilon.isPaused)
            {
                return;
            }

            Matrix transformMatrix = TransformMatrix();

            bool isVirtualGamepad = this.isVirtualGamepad();
            bool isGamepadLeft = this.isGamepadLeft();
            Vector2 gamepadPosition = isGamepadLeft ? leftGamepadPosition : rightGamepadPosition;

            #region Virtual gamepad

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            // The stick and buttons appear only when the virtual gamepad setting is not Off and
            // the player has a Control.
            if (isVirtualGamepad && world.Player.Control != null)
            {
                // Distance and angle from the centre to the knob. The blank texture is stretched
                // into a line between the two.
                var relative = relativeMousePosition.Value - gamepadPosition;
                var distance = relative.Length();
                var rotation = (float)Math.Atan2(relative.Y, relative.X);

                //Draw the line
                var lineScale = distance / PowerMain.BlankTexture.Width;
                var lineScaleY = 2f;
                // The origin at the middle of the left edge makes the rotated line start at the
                // stick centre. The X scale of distance / width makes it reach the knob, and the Y
                // scale of 2 makes it two texture heights thick.
                var lineOrigin = new Vector2(0, PowerMain.BlankTexture.Height / 2);

                var backCircleRect = spriteSheet.GetAnimRect(22);
                // Both frames are scaled so their width equals the stick diameter, 2 *
                // gamepadSize. The buttons reuse these scales multiplied by
                // otherButtonsRelativeSize.
                var backCircleScale = (gamepadSize * 2) / backCircleRect.Width;
                spriteBatch.Draw(
                    spriteSheet.Texture,
                    gamepadPosition,
                    backCircleRect,
                    Color.White * 0.04f,
                    0,
                    new Vector2(backCircleRect.Width * 0.5f, backCircleRect.Height * 0.5f),
                    backCircleScale,
                    SpriteEffects.None,
                    1);

                var backCircleRect2 = spriteSheet.GetAnimRect(67);
                var backCircleScale2 = (gamepadSize * 2) / backCircleRect2.Width;
                spriteBatch.Draw(
                    spriteSheet.Texture,
                    gamepadPosition,
                    backCircleRect2,
                    Color.White * 0.05f,
                    0,
                    new Vector2(backCircleRect2.Width * 0.5f, backCircleRect2.Height * 0.5f),
                    backCircleScale2,
                    SpriteEffects.None,
                    1);

                spriteBatch.Draw(
                    PowerMain.BlankTexture,
                    gamepadPosition,
                    null,
                    Color.White * 0.15f,
                    rotation,
                    lineOrigin,
                    new Vector2(lineScale, lineScaleY),
                    SpriteEffects.None,
                    1);

                var smallCircleRect = spriteSheet.GetAnimRect(22);
                // The knob is drawn 0.3 times the stick diameter wide.
                var smallCircleScale = (gamepadSize * 2 * 0.3f) / smallCircleRect.Width;
                spriteBatch.Draw(
                    spriteSheet.Texture,
                    relativeMousePosition.Value,
                    smallCircleRect,
                    Color.White * 0.3f,
                    0,
                    new Vector2(smallCircleRect.Width * 0.5f, smallCircleRect.Height * 0.5f),
                    smallCircleScale,
                    SpriteEffects.None,
                    1);

                //other buttons

                //upper button
                spriteBatch.Draw(
                    spriteSheet.Texture,
                    GetVirtualButtonPos(true),
                    backCircleRect,
                    Color.White * 0.04f * upperButtonAlpha.Value,
                    0,
                    new Vector2(backCircleRect.Width * 0.5f, backCircleRect.Height * 0.5f),
                    backCircleScale * otherButtonsRelativeSize,
                    SpriteEffects.None,
                    1);

                spriteBatch.Draw(
                    spriteSheet.Texture,
                    GetVirtualButtonPos(true),
                    backCircleRect2,
                    Color.White * 0.05f * upperButtonAlpha.Value,
                    0,
                    new Vector2(backCircleRect2.Width * 0.5f, backCircleRect2.Height * 0.5f),
                    backCircleScale2 * otherButtonsRelativeSize,
                    SpriteEffects.None,
                    1);

                //lower button
                spriteBatch.Draw(
                    spriteSheet.Texture,
                    GetVirtualButtonPos(false),
                    backCircleRect,
                    Color.White * 0.04f * lowerButtonAlpha.Value,
                    0,
                    new Vector2(backCircleRect.Width * 0.5f, backCircleRect.Height * 0.5f),
                    backCircleScale * otherButtonsRelativeSize,
                    SpriteEffects.None,
                    1);

                spriteBatch.Draw(
                    spriteSheet.Texture,
                    GetVirtualButtonPos(false),
                    backCircleRect2,
                    Color.White * 0.05f * lowerButtonAlpha.Value,
                    0,
                    new Vector2(backCircleRect2.Width * 0.5f, backCircleRect2.Height * 0.5f),
                    backCircleScale2 * otherButtonsRelativeSize,
                    SpriteEffects.None,
                    1);

                //upper button
                DrawMiniCircle(spriteBatch, spriteSheet, GetVirtualButtonPos(true), upperButtonAlpha.Value, 0, 0, 0.4f);

                //lower button
                DrawMiniCircle(spriteBatch, spriteSheet, GetVirtualButtonPos(false), lowerButtonAlpha.Value, 0.3f, 0.3f, 0.2f);
                // With the call above, the lower button gets four dots at diagonal offsets of ±0.3
                // and scale 0.2. The upper button has a single centred dot at scale 0.4.
                DrawMiniCircle(spriteBatch, spriteSheet, GetVirtualButtonPos(false), lowerButtonAlpha.Value, -0.3f, 0.3f, 0.2f);
                DrawMiniCircle(spriteBatch,spriteSheet, GetVirtualButtonPos(false), lowerButtonAlpha.Value, -0.3f, -0.3f, 0.2f);
                DrawMiniCircle(spriteBatch, spriteSheet, GetVirtualButtonPos(false), lowerButtonAlpha.Value, 0.3f, -0.3f, 0.2f);
                
            }
            #endregion

            // Each highlight fills its box's hit area at 12% of the accent colour times that box's
            // alpha. The abort highlight appears only while a mission is active, matching
            // TappedOverAbort.
            if (world.God.Missions.HasActiveMission)
            {
                spriteBatch.Draw(PowerMain.BlankTexture, 
                    BoxHitArea(abortBox), 
                    MenuScreen.SolarYellow * 0.12f * abortAlpha.Value);
            }

            spriteBatch.Draw(PowerMain.BlankTexture, 
                BoxHitArea(showInterfaceBox),
                MenuScreen.SolarYellow * 0.12f * interfaceAlpha.Value);

            spriteBatch.Draw(PowerMain.BlankTexture,
                BoxHitArea(menuBox),
                MenuScreen.SolarYellow * 0.12f * menuAlpha.Value);

            spriteBatch.End();

            //
            // Now the real boxes
            //

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);

            if (world.God.Missions.HasActiveMission)
            {
                abortBox.Draw(spriteBatch);
            }

            // The label follows LeftInterface.InterfaceVisible. SetAlign runs after the text is
            // assigned so that alignment is computed for the new text.
            var showInfoText = !this.world.LeftInterface.InterfaceVisible ? Strung.Get("interface_showinterface") : Strung.Get("interface_hideinterface");
            showInterfaceBox.Text = showInfoText;
            showInterfaceBox.SetAlign();
            showInterfaceBox.Draw(spriteBatch);

            menuBox.Draw(spriteBatch);

            spriteBatch.End();
        }

        /// <summary>
        /// Offsets and size are fractions of the button size, gamepadSize * 0.55. Example:
        /// relativeScale 0.2 draws a dot 0.22 radii wide (2 * 0.55 * 0.2), and an offset of 0.3
        /// moves it 0.165 radii.
        /// </summary>
        public void DrawMiniCircle(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet, Vector2 pos, float alphaFactor, float relativeX, float relativeY, float relativeScale)
        {
            var smallCircleRect = spriteSheet.GetAnimRect(22);
            var smallCircleScale = (gamepadSize * 2) / smallCircleRect.Width;
            var finalSmallCircleScale = smallCircleScale * otherButtonsRelativeSize * relativeScale;

            pos += new Vector2(relativeX * gamepadSize * otherButtonsRelativeSize, relativeY * gamepadSize * otherButtonsRelativeSize);

            spriteBatch.Draw(
                spriteSheet.Texture,
                pos, 
                smallCircleRect,
                Color.White * 0.1f * alphaFactor,
                0,
                new Vector2(smallCircleRect.Width * 0.5f, smallCircleRect.Height * 0.5f),
                finalSmallCircleScale,
                SpriteEffects.None,
                1);
        }
    }
}
