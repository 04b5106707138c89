/*
 * Runs a touch overlay drawn over the game: three text buttons at the top of the safe area, a
 * column of spawn buttons rising from its bottom-left corner, and, when enabled, an on-screen
 * joystick with two side buttons on the opposite side of the screen. Input code passes screen
 * positions to the tap and joystick methods, which report hits and start highlight flashes or move
 * the joystick knob. Update then eases those highlights, the knob and the button cooldowns as time
 * passes, and Draw renders everything in four sprite batches. SpawnModeChanged and InitSpawnMode
 * rebuild the list of active spawn buttons that both the hit tests and Draw walk. SetViewport and
 * SetGamepad must run before hit tests or drawing use screen-correct positions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Power;
using SpriteSheetRuntime;
using Microsoft.Xna.Framework.Graphics;
using static Solar2.MenuScreen;

namespace Solar2
{
    /// <summary>
    /// Layout values are static, so every instance shares the positions and scales last set by
    /// SetViewport and SetGamepad, while highlights, cooldowns and spawn state belong to each
    /// instance.
    /// </summary>
    public class TabletInterface : IDrawableObject
    {
        /// <summary>
        /// Size of the two side buttons and their dots relative to the main joystick circle; with
        /// gamepadSize 100 a side button is drawn 110 pixels across instead of 200.
        /// </summary>
        const float otherButtonsRelativeSize = 0.55f;
        /// <summary>
        /// Multiplies gamepadSize to give the radius within which a touch still counts as on the
        /// joystick: gamepadSize 40 gives 52 pixels.
        /// </summary>
        const float gamepadOvershoot = 1f + 0.3f; // 0.3f is the 30% transition zone of how far it goes outside of a circle to be treated as an edge

        /// <summary>
        /// Offset added to the safe-area top-center origin of the top buttons; SetViewport resets
        /// it to zero.
        /// </summary>
        public static Vector2 InterfacePosition = new Vector2(100, 100);
        /// <summary>
        /// Scale of the spawn column, used both for its hit areas and for drawing it.
        /// </summary>
        public static float InterfaceScale = 1f;
        /// <summary>
        /// Scale of the top buttons, taken from screen DPI rather than resolution in SetViewport.
        /// </summary>
        static float topButtonsScale = 1f;
        /// <summary>
        /// Joystick centers in screen pixels; both stay at zero until SetGamepad runs.
        /// </summary>
        static Vector2 leftGamepadPosition = Vector2.Zero;
        static Vector2 rightGamepadPosition = Vector2.Zero;
        /// <summary>
        /// Joystick radius in pixels; the default of 8 is used only until SetGamepad replaces it.
        /// </summary>
        static float gamepadSize = 32f / 4;

        public TextBox showInterfaceBox;
        public TextBox menuBox;
        public TextBox abortBox;

        /// <summary>
        /// Highlight strength of each top button; Draw multiplies it by 0.2 into a yellow fill over
        /// the button's hit area.
        /// </summary>
        public DynamicEasedFloat interfaceAlpha = new DynamicEasedFloat(10.0f);
        public DynamicEasedFloat menuAlpha = new DynamicEasedFloat(10.0f);
        public DynamicEasedFloat abortAlpha = new DynamicEasedFloat(10.0f);

        bool relativeGamepadActive = false;
        Vector2 relativeStartPosition = Vector2.Zero;
        /// <summary>
        /// Knob position drawn over the joystick; DownRelativeGamepad snaps it onto the touch,
        /// clamped to the circle, and the reset paths return it to the circle center.
        /// </summary>
        DynamicEasedVector relativeMousePosition = new DynamicEasedVector(10.0f);

        /// <summary>
        /// Brightness multipliers of the two side buttons: they rest at 1 and a press snaps them to
        /// 3, so Draw shows a button up to three times as bright while it eases back.
        /// </summary>
        public DynamicEasedFloat upperButtonAlpha = new DynamicEasedFloat(6.0f);
        public DynamicEasedFloat lowerButtonAlpha = new DynamicEasedFloat(6.0f);

        /// <summary>
        /// Minimum gap of 0.07 seconds between accepted presses of each side button;
        /// TappedGamepadButton enforces it.
        /// </summary>
        public Timer upperButtonCooldown = new Timer(0.07f);
        public Timer lowerButtonCooldown = new Timer(0.07f);

        public World world;

        /// <summary>
        /// Builds the text boxes and their alphas from the world's font cache; field initializers,
        /// including the spawn lists declared further down, have already run, so the loop below can
        /// fill them.
        /// </summary>
        public TabletInterface(World world)
        {
            this.world = world;

            // Horizontal squeeze shared by the top buttons.
            var scaleVector = new Vector2(0.8f, 1f);

            // Gets no text here; Draw sets it every frame to the show or hide label depending on
            // the left interface's visibility.
            this.showInterfaceBox = new TextBox(world.epsilon.Main.FontsContent["venus_14"])
            {
                Position = new Vector2(-325, 0),
                TextColor = new Microsoft.Xna.Framework.Color(50, 50, 50),
                ScaleVector = scaleVector,
                TextAlign = Align.Center,
                Width = 220,
                Height = (int)(500*0.145f)
            };

            // Menu button always shows up in left-right middle
            this.menuBox = new TextBox(world.epsilon.Main.FontsContent["venus_14"])
            {
                Text = Strung.Get("interface_menu"),
                Position = new Vector2(0 - 90, 0),
                TextColor = new Microsoft.Xna.Framework.Color(60, 60, 60),
                ScaleVector = scaleVector * gamepadOvershoot,
                TextAlign = Align.Center,
                Width = 200,
                Height = (int)(500 * 0.145f)
            };

            // Positions are offsets from the safe area's top center before topButtonsScale is
            // applied: the interface toggle sits 325 to the left, the menu 90 to the left and
            // abort 105 to the right.
            this.abortBox = new TextBox(world.epsilon.Main.FontsContent["venus_14"])
            {
                Text = Strung.Get("interface_abort"),
                Position = new Vector2(0 + 105, 0),
                TextColor = new Microsoft.Xna.Framework.Color(70, 20, 20),
                ScaleVector = scaleVector,
                TextAlign = Align.Center,
                Width = 220,
                Height = (int)(500 * 0.145f)
            };

            // Top-button highlights start invisible so nothing flashes on the first frame.
            interfaceAlpha.AbsoluteValue = 0;
            menuAlpha.AbsoluteValue = 0;
            abortAlpha.AbsoluteValue = 0;

            // Side buttons start at their resting brightness of 1.
            this.lowerButtonAlpha.AbsoluteValue = 1f;
            this.upperButtonAlpha.AbsoluteValue = 1f;

            // Six spawn boxes: index 0 is the mode title and 1 to 5 are the body choices, the same
            // numbers SpawnBodyTypeSelected returns.
            for (int i = 0; i < 6; i++)
            {
                TextBox newBox = new TextBox(world.epsilon.Main.FontsContent["venus_14"])
                {
                    Position = new Vector2(0, 0),
                    TextColor = new Microsoft.Xna.Framework.Color(180, 180, 180),
                    ScaleVector = new Vector2(0.8f, 1f),
                    TextAlign = Align.Center,
                    Width = 210,
                    Height = (int)(500 * 0.09f)
                };

                if(i == 0)
                {
                    // First one is a title, and we highlight it
                    newBox.TextColor = MenuScreen.MenuSelected;
                    newBox.ScaleVector = new Vector2(0.6f, 0.8f);
                }


                // allSpawnButtons and spawnButtonAlphas are parallel lists, so an index into one
                // addresses the matching entry of the other.
                this.allSpawnButtons.Add(
                    newBox);

                var alpha = new DynamicEasedFloat(10.0f);
                alpha.AbsoluteValue = 0f;
                spawnButtonAlphas.Add(alpha);
            }

            // Set up our texts
            this.allSpawnButtons[0].SetText(Strung.Get("god_spawntitle0"));
            this.allSpawnButtons[1].SetText(Strung.Get("god_spawntitle1"));
            this.allSpawnButtons[2].SetText(Strung.Get("god_spawntitle2"));
            this.allSpawnButtons[3].SetText(Strung.Get("god_spawntitle3"));
            this.allSpawnButtons[4].SetText(Strung.Get("god_spawntitle4"));
            this.allSpawnButtons[5].SetText(Strung.Get("god_spawntitle5"));

            // Puts the knob on the joystick center; this reads the static positions, which are
            // still zero if SetGamepad has not run yet.
            ResetVirtualGamepad();
        }

        /// <summary>
        /// Static, so the recomputed scales apply to every instance at once.
        /// </summary>
        public static void SetViewport(Rectangle viewport, float interfaceScaleMultiplier, float dpi)
        {
            InterfacePosition.X = 0;
            InterfacePosition.Y = 0;
            // Example: dpi 370 gives a scale of 1 and dpi 185 gives 0.5.
            topButtonsScale = dpi / 370f; // We want to be at least 0.27 cm of width, independent of resolution

            // The base height of the screen is 720
            var yFactor = MathHelper.Clamp((float)viewport.Height / 720f * interfaceScaleMultiplier, 0, viewport.Height/720f);
            // The base width of the screen is 1280
            var xFactor = MathHelper.Clamp((float)viewport.Width / 1280f * interfaceScaleMultiplier, 0, viewport.Width/1280f);

            // Each factor is the viewport size over the 1280 by 720 base times the multiplier,
            // clamped so the multiplier can shrink but never enlarge past the native ratio, and
            // the smaller factor wins so the column fits both ways. Example: 1920 by 1080 with
            // multiplier 0.5 gives 0.75; with multiplier 2 both factors clamp to 1.5; 1280 by 1080
            // with multiplier 1 gives min(1, 1.5) = 1.
            InterfaceScale = MathHelper.Min(xFactor, yFactor);
        }

        /// <summary>
        /// Static: sizes the joystick from DPI and places the left and right centers at half the
        /// viewport height, inset from the safe-area edges.
        /// </summary>
        public static void SetGamepad(Rectangle viewport, float dpi)
        {
            var yFactor = ((float)viewport.Height * (1f / 2f));
            // This *should* be 1 cm in size. We clamp to be smaller
            gamepadSize = dpi * (1f/2f);
            // Cap at a quarter of the viewport height. Example: dpi 400 gives 200, but on a
            // 720-high viewport the cap of 180 applies.
            if (gamepadSize > viewport.Height * (1f / 4f))
                gamepadSize = viewport.Height * (1f / 4f);

            // 20% of the gamepadsize, to make it a bit offset from the x, so its touchable with a thumb!
            var xFactor = gamepadSize * (0.2f) + gamepadSize;
            // Example: gamepadSize 180 gives an inset of 216 pixels from the safe-area edge, or
            // 180 when either side inset is nonzero.
            if (PowerMain.SafeLeft > 0 || PowerMain.SafeRight > 0)
                xFactor = gamepadSize; // or on the safearea we can get even closer

            // Both centers are always computed; the GetVirtualGamepad setting decides which one
            // holds the joystick and which the side buttons.
            leftGamepadPosition = new Vector2(PowerMain.SafeArea.Left + xFactor, yFactor);
            rightGamepadPosition = new Vector2(PowerMain.SafeArea.Right - xFactor, yFactor);
        }

        /// <summary>
        /// Hit-tests the menu button at topButtonsScale. With alphaOnHit the highlight target
        /// follows the touch like a hover; otherwise a completed tap on the button flashes it. The
        /// hit result is returned either way.
        /// </summary>
        public bool TappedOverMenu(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            var hit = Tapped(screenMousePosition, menuBox, topButtonsScale);

            if (alphaOnHit)
            {
                menuAlpha.Value = hit ? 1f : 0f;
            }
            else if (totallyTapped && hit)
            {
                // AbsoluteValue jumps the eased value and Value sets where Update eases it next,
                // so this pair makes a flash that fades out; the other buttons use the same pair.
                menuAlpha.AbsoluteValue = 1f;
                menuAlpha.Value = 0f;
            }

            return hit;
        }

        /// <summary>
        /// Same as TappedOverMenu for the abort button, but with no active mission it reports no
        /// hit and leaves the highlight untouched, matching Draw, which hides the button then.
        /// </summary>
        public bool TappedOverAbort(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            if(!world.God.Missions.HasActiveMission)
            {
                return false;
            }

            var hit = Tapped(screenMousePosition, abortBox, topButtonsScale);

            if (alphaOnHit)
            {
                abortAlpha.Value = hit ? 1f : 0f;
            }
            else if (totallyTapped && hit)
            {
                abortAlpha.AbsoluteValue = 1f;
                abortAlpha.Value = 0f;
            }

            return hit;
        }

        /// <summary>
        /// Same pattern for the show/hide interface toggle.
        /// </summary>
        public bool TappedOverInterface(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped)
        {
            var hit = Tapped(screenMousePosition, showInterfaceBox, topButtonsScale);

            if (alphaOnHit)
            {
                interfaceAlpha.Value = hit ? 1f : 0f;
            }
            else if(totallyTapped && hit)
            {
                interfaceAlpha.AbsoluteValue = 1f;
                interfaceAlpha.Value = 0f;
            }

            return hit;
        }

        /// <summary>
        /// One highlight per spawn box, indexed like allSpawnButtons.
        /// </summary>
        List<DynamicEasedFloat> spawnButtonAlphas = new List<DynamicEasedFloat>();

        /// <summary>
        /// Checks the active spawn buttons in list order and stops at the first whose scaled
        /// rectangle holds the point; pressed receives the allSpawnButtons index (0 for the title),
        /// not the position in the active list, and stays -1 when nothing is hit.
        /// </summary>
        public bool TryTappedOverSpawn(Vector2 screenMousePosition, bool alphaOnHit, bool totallyTapped, out int pressed)
        {
            pressed = -1;
            for (int i = 0; i < activeSpawnButtonIndices.Count; i++)
            {
                var box = allSpawnButtons[activeSpawnButtonIndices[i]];
                // InterfaceScale matches the scale Draw uses for the spawn column, so the tested
                // area is the drawn one.
                var hit = BoxHitAreaSpawn(box, InterfaceScale);

                if (hit.Contains((int)screenMousePosition.X, (int)screenMousePosition.Y))
                {
                    // Any hit flashes the button, title included.
                    spawnButtonAlphas[activeSpawnButtonIndices[i]].AbsoluteValue = 1f;
                    spawnButtonAlphas[activeSpawnButtonIndices[i]].Value = 0f;
                    
                    // In the place and shoot-at modes a tap on a body button also selects it for
                    // placement; tapping the title only flashes.
                    if(SpawnModeSelect())
                    {
                        if(activeSpawnButtonIndices[i] != 0)
                        {
                            spawnPlaceButtonIndice = (activeSpawnButtonIndices[i]);
                        }
                    }

                    pressed = activeSpawnButtonIndices[i];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Coordinates are truncated to whole pixels before the containment test, so 10.9 counts as
        /// 10.
        /// </summary>
        bool Tapped(Vector2 screenMousePosition, TextBox whichBox, float scaling)
        {
            var hit = BoxHitArea(whichBox, scaling);

            return hit.Contains((int)screenMousePosition.X, (int)screenMousePosition.Y);
        }

        /// <summary>
        /// Tells input handling whether a touch belongs to the joystick: side buttons first, then
        /// the circle with overshoot. The button checks go through TappedGamepadButton, so a touch
        /// landing on a button here also flashes it and starts its cooldown.
        /// </summary>
        public bool OverVirtualGamepad(Vector2 point)
        {
            if (!UseVirtualGamepad())
                return false;

            // Order: Need to check the buttons first, since we check the button: We check the ALLOWED buttons. If the game would not register the press, then we shouldnt eat it from being send onwards
            if (TappedGamepadButton(point, true))
                return true;
            else if (TappedGamepadButton(point, false))
                return true;

            // Example: gamepadSize 100 claims touches up to 130 pixels from this center.
            var circleCenter = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;

            // Last: If its inside the circle of the gamepad inkl 30% overshoot, we do eat the press
            var toCenter = point - circleCenter;
            var dist = toCenter.Length();

            if (dist <= gamepadSize*gamepadOvershoot)
            {
                return true;
            }

            return false;
            
        }

        /// <summary>
        /// A touch counts within 0.66 × gamepadSize of the button center, 66 pixels for size 100;
        /// the two button centers are 1.4 × gamepadSize apart, so their zones cannot overlap.
        /// </summary>
        public bool TappedGamepadButton(Vector2 screenMousePosition, bool upper)
        {
            var upperVirtualButtonPos = GetVirtualButtonPos(upper);
            var radiusSq = gamepadSize * 0.66f;

            if(Vector2.Distance(screenMousePosition, upperVirtualButtonPos) < radiusSq)
            {
                if(upper)
                {
                    // A touch within 0.07 seconds of the last accepted or refused one is refused
                    // and restarts the timer, so repeated touches keep being refused until there
                    // is a full 0.07-second pause.
                    if (!upperButtonCooldown.Completed)
                    {
                        upperButtonCooldown.Reset();
                        return false; // Not hit because of cooldown
                    }

                    // Hit: snap brightness to 3, let it ease back to its resting 1, then start the
                    // cooldown.
                    upperButtonAlpha.AbsoluteValue = 3f;
                    upperButtonAlpha.Value = 1f;
                    upperButtonCooldown.Reset();
                }
                else
                {
                    if (!lowerButtonCooldown.Completed)
                    {
                        lowerButtonCooldown.Reset();
                        return false; // Not hit because of cooldown
                    }

                    lowerButtonAlpha.AbsoluteValue = 3f;
                    lowerButtonAlpha.Value = 1f;
                    lowerButtonCooldown.Reset();
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the current touches into a steering vector and moves the drawn knob. The first
        /// touch within the overshoot radius is used; the result is zero, a unit vector or a scaled
        /// vector depending on its distance from the center.
        /// </summary>
        public Vector2 DownRelativeGamepad(List<Vector2> allTouchPositions)
        {
            var circleCenter = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
            bool foundPos = false;
            // Actually, we dont want a start position. We want a center position.
            Vector2 orientation = Vector2.Zero;
            float dist = 1f;

            // Only the first qualifying touch steers; an empty list leaves foundPos false.
            foreach (var p in allTouchPositions)
            {
                orientation = p - circleCenter;

                dist = orientation.Length();

                if (dist <= gamepadSize * gamepadOvershoot) // We detected a near enough press!
                {
                    var group = orientation;                                                                       
                    Funk.SafeNormalize(ref group); // We cannot use an orientation with 0 length. A point in the exact center means we use a "dead" zone to the left

                    // The knob follows the touch but stays on the disk: with size 40, a touch 50
                    // pixels away along +X puts it at center + (40, 0).
                    relativeMousePosition.AbsoluteValue = circleCenter + group * MathHelper.Clamp((float)dist, 0f, gamepadSize);

                    foundPos = true;
                    break;
                }
            }

            // Automatically stop everything if we touch NO point anymore (or the touch release keeps not beeing noticed by the OS)
            if (dist > gamepadSize * gamepadOvershoot || !foundPos)
            {
                // Gohome
                relativeGamepadActive = false;
                // Reached with an empty touch list or none near enough; the knob eases back to the
                // center rather than jumping.
                relativeMousePosition.Value = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
                return Vector2.Zero;
            }
            else if (dist == 0)
            {
                // Still active, but deadzone
                relativeGamepadActive = true;
                return Vector2.Zero; // Dead Zone
            }
            else if (dist <= gamepadSize * gamepadOvershoot && dist >= gamepadSize * 0.6f)
            {                
                // Still active, but in the "soaring" zone we still normalize
                relativeGamepadActive = true;

                // Example: gamepadSize 40 makes this band 24 to 52 pixels; a touch at (30, 0) from
                // the center returns (1, 0).
                Funk.SafeNormalize(ref orientation);

                return orientation;
            }
            else
            {
                // Deadzone is not flat zero. Instead, we create a transition from (-1 to 1 depending on distance from circle) to (0 to 1) for distance at the circle to the transition.
                // This means: Just outside the circle, its near endless (=2.4f atm) fast. Directly in the circle we adjust from the YellowDots to have a continuous transition to zero

                // Still active, but in the soaring zone we normalize and bring it down to zero, by making it useable lower then 0
                // This means - in the soar area, the mouse can keep turning in directin (but not get closer), and smoothly brings down
                relativeGamepadActive = true;
                
                // This branch is reached only for 0 < dist < 0.6 × gamepadSize, where the divisor
                // below is negative, so the result points the same way as the touch offset.
                orientation = -orientation;   // Reverse of the circle mouse click position, to get a nice transition.
                // The reversed vector is divided by how far the touch is inside the 0.6 ×
                // gamepadSize ring. Example: gamepadSize 40 puts the ring at 24, so a touch at
                // dist 12 gives a length of 12/12 = 1, and one at dist 20 gives 20/4 = 5. The
                // output grows steeply as the thumb nears the ring from inside.
                orientation /= dist - gamepadSize * 0.6f;

                return orientation;
            }
        }

        /// <summary>
        /// Releases the joystick and lets the knob ease back to the center, as DownRelativeGamepad
        /// does when no touch is near.
        /// </summary>
        public void NoRelativeGamepad()
        {
            relativeGamepadActive = false;
            relativeMousePosition.Value = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
        }

        /// <summary>
        /// Like NoRelativeGamepad but sets the knob's position outright instead of easing it, so it
        /// appears at the center immediately.
        /// </summary>
        public void ResetVirtualGamepad()
        {
            this.relativeGamepadActive = false;
            this.relativeMousePosition.AbsoluteValue = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;
        }

        /// <summary>
        /// GetVirtualGamepad returns 0 when the joystick is off; 1 puts it on the left, and any
        /// other nonzero value on the right.
        /// </summary>
        public bool UseVirtualGamepad() => (((world.epsilon.Main as Main).GetVirtualGamepad() != 0));

        private bool isGamepadLeft() => ((world.epsilon.Main as Main).GetVirtualGamepad() == 1);

        /// <summary>
        /// Example: gamepadSize 100 with the joystick on the left puts the upper button at the
        /// right center plus (30, -70) and the lower one at plus (30, 70); with the joystick on the
        /// right the x shift is -30 instead.
        /// </summary>
        Vector2 GetVirtualButtonPos(bool upper)
        {
            // The buttons sit on the opposite side of the gamepad circle
            var pos = isGamepadLeft() ? rightGamepadPosition : leftGamepadPosition;

            pos += upper ? new Vector2(0, -gamepadSize*.7f) : new Vector2(0, gamepadSize*.7f);

            if (isGamepadLeft())
            {
                pos += new Vector2(gamepadSize * .3f, 0);
            }
            else
            {
                pos -= new Vector2(gamepadSize * .3f, 0);
            }

            return pos;
        }

        /// <summary>
        /// Maps a top button's local hit rectangle to screen pixels with the same matrix Draw uses
        /// for the top buttons. Only the corner goes through the matrix; width and height are
        /// scaled directly, which agrees because the matrix only scales and translates. Example:
        /// corner x -325, scaling 0.5 and a safe-area center x of 640 give a screen x of 477.
        /// </summary>
        Rectangle BoxHitArea(TextBox whichBox, float scaling)
        {
            Matrix trans = TransformMatrix(scaling);

            Rectangle derivedArea = whichBox.DerivedHitArea();

            Vector2 tl = Vector2.Transform(new Vector2(derivedArea.X, derivedArea.Y), trans);

            return new Rectangle((int)tl.X, (int)tl.Y,
                (int)(derivedArea.Width * scaling),
                (int)(derivedArea.Height * scaling));
        }

        /// <summary>
        /// Same mapping for spawn buttons, using the matrix anchored at the safe area's
        /// bottom-left.
        /// </summary>
        Rectangle BoxHitAreaSpawn(TextBox whichBox, float scaling)
        {
            Matrix trans = TransformMatrixSpawn(scaling);

            Rectangle derivedArea = whichBox.DerivedHitArea();

            Vector2 tl = Vector2.Transform(new Vector2(derivedArea.X, derivedArea.Y), trans);

            return new Rectangle((int)tl.X, (int)tl.Y,
                (int)(derivedArea.Width * scaling),
                (int)(derivedArea.Height * scaling));
        }

        /// <summary>
        /// Scale first, then translate to the safe area's top center plus InterfacePosition, so a
        /// local point p lands at p × scaling + origin.
        /// </summary>
        Matrix TransformMatrix(float scaling)
        {
            var origin = new Vector2(PowerMain.SafeArea.Center.X, PowerMain.SafeArea.Top);
            origin.Y += InterfacePosition.Y;
            origin.X += InterfacePosition.X;

            var tran = Matrix.Identity * Matrix.CreateScale(scaling, scaling, 0) * Matrix.CreateTranslation(new Vector3(origin, 0));
            return tran;
        }

        /// <summary>
        /// Spawn boxes have negative local y, so after this transform they rise from the safe
        /// area's bottom edge; InterfacePosition is not applied here.
        /// </summary>
        Matrix TransformMatrixSpawn(float scaling)
        {
            var origin = new Vector2(PowerMain.SafeArea.Left, PowerMain.SafeArea.Bottom);

            var tran = Matrix.Identity * Matrix.CreateScale(scaling, scaling, 0) * Matrix.CreateTranslation(new Vector3(origin, 0));
            return tran;
        }

        /// <summary>
        /// All six spawn boxes, built once; only those listed in activeSpawnButtonIndices are
        /// hit-tested and drawn.
        /// </summary>
        List<TextBox> allSpawnButtons = new List<TextBox>();
        /// <summary>
        /// Indices into allSpawnButtons in layout order from the bottom: the title first, then the
        /// bodies from 5 down to 1.
        /// </summary>
        List<int> activeSpawnButtonIndices = new List<int>();

        /// <summary>
        /// 0 to 4 while the spawn menu shows; SpawnModeChanged sets -1 to hide it, which Update and
        /// Draw check.
        /// </summary>
        int spawnMode = 0;
        bool spawnUseDarkMode = false;
        /// <summary>
        /// allSpawnButtons index of the body chosen for placement; the code in this class never
        /// sets it to 0, the title.
        /// </summary>
        int spawnPlaceButtonIndice = 1;

        /// <summary>
        /// Mode titles, looked up once when the instance is created and indexed by mode 0 to 4.
        /// </summary>
        string[] spawnModeOptions = new string[]
        {
            Strung.Get("god_spawnmode0"),
            Strung.Get("god_spawnmode1"),
            Strung.Get("god_spawnmode2"),
            Strung.Get("god_spawnmode3"),
            Strung.Get("god_spawnmode4")
        };

        /// <summary>
        /// Rebuilds the active spawn list and its layout for a mode. The mode and dark-matter flag
        /// are stored first; a mode outside 0 to 4 leaves the list empty, so no spawn buttons are
        /// hit or drawn.
        /// </summary>
        public void InitSpawnMode(int mode, bool useDarkMatter)
        {
            this.spawnMode = mode;
            this.spawnUseDarkMode = useDarkMatter;

            activeSpawnButtonIndices.Clear();

            if (mode < 0 || mode > 4)
                return;

            // Mode 0 shows only the title.
            activeSpawnButtonIndices.Add(0);

            if (mode == 1 || mode == 2)
            {
                activeSpawnButtonIndices.Add(5);
                activeSpawnButtonIndices.Add(4);
                activeSpawnButtonIndices.Add(3);

                // Body 2 is listed only when the dark-matter flag is set.
                if(useDarkMatter)
                    activeSpawnButtonIndices.Add(2);

                activeSpawnButtonIndices.Add(1);
            }
            else if (mode == 3 || mode == 4)
            {
                activeSpawnButtonIndices.Add(5);
                activeSpawnButtonIndices.Add(4);
                activeSpawnButtonIndices.Add(3);
                
                if(useDarkMatter)
                    activeSpawnButtonIndices.Add(2);

                activeSpawnButtonIndices.Add(1);

                // If the placement choice is no longer listed, such as 2 after dark matter is
                // turned off, it falls back to body 1.
                if (!activeSpawnButtonIndices.Contains(this.spawnPlaceButtonIndice))
                {
                    this.spawnPlaceButtonIndice = 1;
                }
            }

            this.allSpawnButtons[0].SetText(this.spawnModeOptions[mode]);

            // Column anchor in local units: 10 from the left edge, or flush when the safe area has
            // a left inset, and 15 below the bottom line before the first step up.
            Vector2 start = new Vector2(10, 15);
         
            if (PowerMain.SafeLeft > 0)
                start.X = 0;

            for (int i = 0; i < activeSpawnButtonIndices.Count; i++)
            {
                var box = allSpawnButtons[activeSpawnButtonIndices[i]];
                // Entry i sits (i+1) × (Height+15) above the start. Example with Height 45: the
                // title at y -45, the next at -105, then -165.
                var pos = new Vector2(0, 0) + (-1 * ((float)(i+1) * new Vector2(0, box.Height+15)) + start);
                box.Position = pos;
            }
        }

        /// <summary>
        /// Only applies cached data
        /// </summary>
        public void SpawnModeChanged()
        {
            // A hidden menu sets spawnMode to -1 and leaves the active list as it was; Update and
            // Draw skip the spawn buttons while it is negative.
            if(!World.ShowSpawnMenu)
            {
                this.spawnMode = -1;
                return;
            }

            // The dark-matter body is offered when god mode is unlocked in the save or the
            // pause-menu flag is on.
            var useDarkMode = Main.CurrentSaveGame.godModeUnlocked || PauseMenuScreen.hackOn;

            // The enum values map to modes 0 to 4 in this order.
            switch (World.SpawnMode)
            {
                case SpawnMode.Off:
                    InitSpawnMode(0, useDarkMode);
                    break;
                case SpawnMode.Nearby:
                    InitSpawnMode(1, useDarkMode);

                    break;
                case SpawnMode.Shoot:
                    InitSpawnMode(2, useDarkMode);
                    break;
                case SpawnMode.PlaceAt:
                    InitSpawnMode(3, useDarkMode);
                    break;
                case SpawnMode.ShootAt:
                    InitSpawnMode(4, useDarkMode);
                    break;
            }
        }

        /// <summary>
        /// Steps spawnMode with wrap-around, 4 up to 0 and 0 down to 4, writes it to
        /// World.SpawnMode and reapplies it through SpawnModeChanged, which sets -1 again if the
        /// menu is hidden.
        /// </summary>
        public void SpawnModeToggle(bool up)
        {
            if (up)
            {
                this.spawnMode++;

                if (this.spawnMode > 4)
                    this.spawnMode = 0;
            }
            else
            {
                this.spawnMode--;

                if (this.spawnMode < 0)
                    this.spawnMode = 4;
            }

            // The int is cast straight to SpawnMode, so this depends on the enum's numeric order
            // matching the mapping in SpawnModeChanged.
            World.SpawnMode = (SpawnMode)this.spawnMode;

            SpawnModeChanged();
        }

        /// <summary>
        /// Moves the placement choice to the next or previous body in the active list, wrapping and
        /// never landing on the title at position 0. Example: list [0, 5, 4, 3, 1] with body 1
        /// chosen at position 4: up wraps to position 1, body 5; down from body 5 wraps to position
        /// 4, body 1.
        /// </summary>
        public void SpawnPlaceOptionCycle(bool up)
        {
            // find out current index

            int currentIndice = -1;

            for (int i = 0; i < activeSpawnButtonIndices.Count; i++)
            {
                if (this.spawnPlaceButtonIndice == activeSpawnButtonIndices[i])
                {
                    currentIndice = i;
                    break;
                }
            }

            // Nothing changes if the current choice is not listed, as in mode 0 where only the
            // title is.
            if (currentIndice < 0)
                return;

            if (up)
            {
                currentIndice++;
                if (!(currentIndice < activeSpawnButtonIndices.Count))
                {
                    currentIndice = 1; // skip 0
                }

                this.spawnPlaceButtonIndice = (activeSpawnButtonIndices[currentIndice]);
            }
            else
            {
                currentIndice--;
                if (!(currentIndice > 0))
                {
                    currentIndice = activeSpawnButtonIndices.Count-1; // skip 0
                }

                this.spawnPlaceButtonIndice = (activeSpawnButtonIndices[currentIndice]);
            }
        }

        /// <summary>
        /// True in the Nearby and Shoot modes; reads World.SpawnMode rather than the local
        /// spawnMode.
        /// </summary>
        public bool SpawnOnButtonPress()
        {
            return (World.SpawnMode == SpawnMode.Nearby || World.SpawnMode == SpawnMode.Shoot);
        }

        /// <summary>
        /// True in modes 3 and 4, PlaceAt and ShootAt by the mapping in SpawnModeChanged, where
        /// tapping a body selects it; uses the local spawnMode, which is -1 while the menu is
        /// hidden.
        /// </summary>
        public bool SpawnModeSelect()
        {
            return (this.spawnMode == 3 || this.spawnMode == 4);
        }

        /// <summary>
        /// Passes the chosen body 1 to 5 through and returns -1 for anything else.
        /// </summary>
        public int SpawnBodyTypeSelected()
        {
            switch(this.spawnPlaceButtonIndice)
            {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                case 4:
                    return 4;
                case 5:
                    return 5;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Flashes body buttons by their allSpawnButtons index whether or not they are in the
        /// active list; the flashes only ease while spawnMode is not negative.
        /// </summary>
        public void SpawnExtraFlash(bool spawn1, bool spawn2, bool spawn3, bool spawn4, bool spawn5)
        {
            if (spawn1)
            {
                this.spawnButtonAlphas[1].AbsoluteValue = 1f;
                this.spawnButtonAlphas[1].Value = 0f;
            }
            if (spawn2)
            {
                this.spawnButtonAlphas[2].AbsoluteValue = 1f;
                this.spawnButtonAlphas[2].Value = 0f;
            }
            if (spawn3)
            {
                this.spawnButtonAlphas[3].AbsoluteValue = 1f;
                this.spawnButtonAlphas[3].Value = 0f;
            }
            if (spawn4)
            {
                this.spawnButtonAlphas[4].AbsoluteValue = 1f;
                this.spawnButtonAlphas[4].Value = 0f;
            }
            if (spawn5)
            {
                this.spawnButtonAlphas[5].AbsoluteValue = 1f;
                this.spawnButtonAlphas[5].Value = 0f;
            }
        }


        #region Updates / Draw

        /// <summary>
        /// Advances every eased value and timer by the elapsed time; flashes fade, the knob moves
        /// and cooldowns expire only through these calls.
        /// </summary>
        public void Update(float elapsed)
        {
            // No intput updates here anymore, since it gets a bit messy with input when touch is enabled

            menuAlpha.Update(elapsed);
            interfaceAlpha.Update(elapsed);
            abortAlpha.Update(elapsed);
            upperButtonAlpha.Update(elapsed);
            lowerButtonAlpha.Update(elapsed);
            relativeMousePosition.Update(elapsed);
            upperButtonCooldown.Update(elapsed);
            lowerButtonCooldown.Update(elapsed);

            // Spawn highlights freeze while the menu is hidden and resume from the same value when
            // it returns.
            if (!(this.spawnMode < 0))
            {
                for (int i = 0; i < spawnButtonAlphas.Count; i++)
                {
                    spawnButtonAlphas[i].Update(elapsed);
                }
            }
        }

        /// <summary>
        /// Draws in four batches: the joystick, the highlight fills in screen pixels, the top
        /// button texts under TransformMatrix and the spawn texts under TransformMatrixSpawn. The
        /// fills use the same hit-area methods as the tap tests, so what lights up is what can be
        /// tapped.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            // Nothing is drawn while the game is paused.
            if (world.epsilon.isPaused)
                return;

            bool useGamepad = UseVirtualGamepad();
            
            var circlePos = isGamepadLeft() ? leftGamepadPosition : rightGamepadPosition;

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            {
                // The joystick appears only when it is enabled and the player has a control set.
                if(useGamepad && world.Player.Control != null)
                {
                    var orientation = relativeMousePosition.Value - circlePos;
                    var dist = orientation.Length();
                    var orientAngle = (float)Math.Atan2(orientation.Y, orientation.X);

                    // The bar is the blank texture stretched to the knob distance and rotated by
                    // the knob angle around its left middle, so it runs from the center to the
                    // knob; its thickness is twice the texture height.
                    var barYScale = dist / PowerMain.BlankTexture.Width;
                    var barYThick = 2f;
                    Vector2 barOrigin = new Vector2(0, PowerMain.BlankTexture.Height / 2);

                    // -- Always draw the mouse at startup whatsoever

                    var both = spriteSheet.GetAnim((int)LinFanim.GamepadCircle);
                    var both2 = spriteSheet.GetAnim((int)LinFanim.GamepadCircle2);

                    // And the Gamepad itself

                    {
                        // Circle of gamepad
                        var rec = both.GetRectangle();
                        // Scale so the sprite's diameter equals 2 × gamepadSize.
                        var scale = gamepadSize * 2 / rec.Width;

                        spriteBatch.Draw(spriteSheet.Texture,
                            circlePos,
                            rec,
                            (Color.White) * (0.03f),
                            0,
                            new Vector2(rec.Width * 0.5f, rec.Height * 0.5f),
                            scale,
                            0,
                            1);

                        // Circle of gamepad 2
                        var rec2 = both2.GetRectangle();
                        var scale2 = gamepadSize * 2 / rec2.Width;

                        spriteBatch.Draw(spriteSheet.Texture,
                            circlePos,
                            rec2,
                            (Color.White) * (0.04f),
                            0,
                            new Vector2(rec2.Width * 0.5f, rec2.Height * 0.5f),
                            scale2,
                            0,
                            1);

                        spriteBatch.Draw(PowerMain.BlankTexture,
                            circlePos,
                            null,
                            Color.White * (0.12f),
                            orientAngle,
                            barOrigin,
                            new Vector2(barYScale, barYThick),
                            0,
                            1);
                    }

                    // Small circle at joystick to show where mouse is at
                    {
                        // Circle of gamepad
                        var rec = both.GetRectangle();
                        // The knob is drawn at 30% of the circle's diameter.
                        var scale = (gamepadSize * 2 * 0.3f) / rec.Width;

                        spriteBatch.Draw(spriteSheet.Texture,
                            relativeMousePosition.Value,
                            rec,
                            (Color.White) * (0.2f),
                            0,
                            new Vector2(rec.Width * 0.5f, rec.Height * 0.5f),
                            scale,
                            0,
                            1);
                    }

                    // And the other buttons

                    {
                        // Circle of gamepad
                        var rec = both.GetRectangle();
                        var scale = gamepadSize * 2 / rec.Width;

                        // Side buttons use the same sprites at 0.55 of the size, with opacity
                        // times their alpha, which is 1 at rest and up to 3 right after a press.
                        spriteBatch.Draw(spriteSheet.Texture,
                            GetVirtualButtonPos(true),
                            rec,
                            (Color.White) * (0.03f) * upperButtonAlpha.Value,
                            0,
                            new Vector2(rec.Width * 0.5f, rec.Height * 0.5f),
                            scale * otherButtonsRelativeSize,
                            0,
                            1);

                        // Circle of gamepad 2
                        var rec2 = both2.GetRectangle();
                        var scale2 = gamepadSize * 2 / rec2.Width;

                        spriteBatch.Draw(spriteSheet.Texture,
                            GetVirtualButtonPos(true),
                            rec2,
                            (Color.White) * (0.04f) * upperButtonAlpha.Value,
                            0,
                            new Vector2(rec2.Width * 0.5f, rec2.Height * 0.5f),
                            scale2 * otherButtonsRelativeSize,
                            0,
                            1);

                        spriteBatch.Draw(spriteSheet.Texture,
                            GetVirtualButtonPos(false),
                            rec,
                            (Color.White) * (0.03f) * lowerButtonAlpha.Value,
                            0,
                            new Vector2(rec.Width * 0.5f, rec.Height * 0.5f),
                            scale * otherButtonsRelativeSize,
                            0,
                            1);

                        // Circle of gamepad 2
                        spriteBatch.Draw(spriteSheet.Texture,
                            GetVirtualButtonPos(false),
                            rec2,
                            (Color.White) * (0.04f) * lowerButtonAlpha.Value,
                            0,
                            new Vector2(rec2.Width * 0.5f, rec2.Height * 0.5f),
                            scale2 * otherButtonsRelativeSize,
                            0,
                            1);
                    }

                    // Lil dots
                    {
                        // One center dot marks the upper button and four dots at ±0.3 offsets mark
                        // the lower one.
                        DrawMiniCircle(spriteBatch, spriteSheet,
                            GetVirtualButtonPos(true),
                            upperButtonAlpha.Value,
                            0, 0, 0.4f);


                        DrawMiniCircle(spriteBatch, spriteSheet,
                            GetVirtualButtonPos(false),
                            lowerButtonAlpha.Value,
                            0.3f, 0.3f, 0.2f);

                        DrawMiniCircle(spriteBatch, spriteSheet,
                            GetVirtualButtonPos(false),
                            lowerButtonAlpha.Value,
                            -0.3f, 0.3f, 0.2f);

                        DrawMiniCircle(spriteBatch, spriteSheet,
                            GetVirtualButtonPos(false),
                            lowerButtonAlpha.Value,
                            -0.3f, -0.3f, 0.2f);

                        DrawMiniCircle(spriteBatch, spriteSheet,
                            GetVirtualButtonPos(false),
                            lowerButtonAlpha.Value,
                            0.3f, -0.3f, 0.2f);
                    }
                }
            }
            spriteBatch.End();

            // Flash button boxies

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            {
                // Flash a visual abort button if a mission is active
                if (world.God.Missions.HasActiveMission)
                {
                    // Flash fill over the abort button's hit area; at zero alpha it is fully
                    // transparent.
                    spriteBatch.Draw(PowerMain.BlankTexture,
                        BoxHitArea(this.abortBox, topButtonsScale),
                        SolarYellow * (0.2f * (abortAlpha.Value) + 0f));
                }


                spriteBatch.Draw(PowerMain.BlankTexture,
                    BoxHitArea(this.showInterfaceBox, topButtonsScale),
                    SolarYellow * (0.2f * (interfaceAlpha.Value) + 0f));

                spriteBatch.Draw(PowerMain.BlankTexture,
                    BoxHitArea(menuBox, topButtonsScale),
                    SolarYellow * (0.2f * (menuAlpha.Value) + 0f));

                // Flash for spawn mode buttons

                if(!(this.spawnMode < 0))
                {
                    for (int i = 0; i < activeSpawnButtonIndices.Count; i++)
                    {
                        var box = allSpawnButtons[activeSpawnButtonIndices[i]];
                        var alpha = spawnButtonAlphas[activeSpawnButtonIndices[i]];

                        // Spawn fills keep a base of 0.1 so the buttons stay faintly visible; the
                        // title uses the menu highlight color and the bodies yellow.
                        spriteBatch.Draw(PowerMain.BlankTexture,
                            BoxHitAreaSpawn(box, InterfaceScale),
                            (activeSpawnButtonIndices[i] == 0 ? MenuHighlight : SolarYellow) * (0.2f * (alpha.Value) + 0.1f));

                        // We have to draw a lil extra square around placeat & shootat
                        if (this.SpawnModeSelect())
                        {
                            // In the selecting modes the chosen body also gets an outline in the
                            // menu highlight color.
                            if(this.spawnPlaceButtonIndice == activeSpawnButtonIndices[i])
                                world.epsilon.Main.DrawLineSquare(spriteBatch, BoxHitAreaSpawn(box, InterfaceScale), 2, 2, 
                                    MenuHighlight);
                        }
                    }
                }
            

            }
            spriteBatch.End();


            // Top buttons with their transform matrix

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, transformMatrix: TransformMatrix(topButtonsScale));
            {
                if (world.God.Missions.HasActiveMission)
                {
                    abortBox.Draw(spriteBatch);
                }

                // The toggle's label is refreshed every frame to match the left interface's
                // visibility.
                showInterfaceBox.SetText(world.LeftInterface.InterfaceVisible ? Strung.Get("interface_hideinterface") : Strung.Get("interface_showinterface"));
                showInterfaceBox.Draw(spriteBatch);
                menuBox.Draw(spriteBatch);
            }
            spriteBatch.End();


            // Spawn texts use InterfaceScale, the same scale BoxHitAreaSpawn uses.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, transformMatrix: TransformMatrixSpawn(InterfaceScale));
            {
                if (!(this.spawnMode < 0))
                {
                    for (int i = 0; i < activeSpawnButtonIndices.Count; i++)
                    {
                        var box = allSpawnButtons[activeSpawnButtonIndices[i]];
                        box.Draw(spriteBatch);
                    }
                }
            }
            spriteBatch.End();
        }

        /// <summary>
        /// Draws a small dot near a side button. relativeX and relativeY are fractions of the
        /// button's radius (gamepadSize × 0.55) and relativeScale shrinks the sprite from the
        /// button's size. Example: gamepadSize 100, offsets 0.3 and scale 0.2 put a dot 16.5 pixels
        /// right and down, 22 pixels across.
        /// </summary>
        public void DrawMiniCircle(SpriteBatch spriteBatch, SpriteSheet spriteSheet, Vector2 pos, float alphaFactor, float relativeX, float relativeY, float relativeScale)
        {
            var lil = spriteSheet.GetAnim((int)LinFanim.GamepadCircle);
            // Circle of gamepad
            var lil2rec = lil.GetRectangle();
            var scalelil = gamepadSize * 2 / lil2rec.Width;

            var finalScale = scalelil * otherButtonsRelativeSize * relativeScale;
            pos += new Vector2(relativeX * gamepadSize * otherButtonsRelativeSize, relativeY * gamepadSize * otherButtonsRelativeSize);

            spriteBatch.Draw(spriteSheet.Texture,
                pos,
                lil2rec,
                (Color.White) * (0.08f) * alphaFactor,
                0,
                new Vector2(lil2rec.Width * 0.5f, lil2rec.Height * 0.5f),
                finalScale,
                0,
                1);
        }

        #endregion
    }
}
