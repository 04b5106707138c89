/*
 * Shows short notification panels stacked near the top-right corner of the screen. RightInterface
 * owns a fixed pool of RightPopup instances. AddObjectivePopup and AddBasicPopup take one from the
 * pool and Activate it, or return null when none is free. Each frame RightInterface.Update gives
 * every pooled entry its target slot. The popup then fades in, counts down, fades out and hands
 * itself back through RightInterface.RemoveInstantPopup. Draw renders every entry in one sprite
 * batch, whose matrix scales the layout and anchors it to the viewport's right edge.
 */
using Power;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Solar2
{
    /// <summary>
    /// One pooled panel with an optional icon, a yellow headline and a second line of text. It is
    /// reused across activations, so Activate resets the per-showing state each time.
    /// </summary>
    public class RightPopup : IDrawableObject
    {
        private RightInterface manager;

        private SpriteFont font;

        private int iconIndex;

        public TextBox OverBox;
        public TextBox UnderBox;

        private float time;
        private float totalTime;

        /// <summary>
        /// Opacity of the whole panel. Activate snaps it to 0 and targets 1, and BeginFadeOut
        /// targets 0. Update returns the popup to the pool once a fade-out has nearly reached 0.
        /// </summary>
        private EasedFloat alpha = new EasedFloat(1, Ease.quadEaseInOut);

        /// <summary>
        /// Eased toward the slot position passed to each Update, so when a popup's slot changes the
        /// panel slides there instead of jumping.
        /// </summary>
        private DynamicEasedVector localPosition = new DynamicEasedVector(15);

        private Color color;
        private Color solarYellow = MenuScreen.SolarYellow;

        private bool fadingOut;

        public RightPopup(RightInterface manager, SpriteFont font)
        {
            this.manager = manager;
            this.font = font;

            // A transition time of 1 matches the 1 that Update subtracts from totalTime before
            // starting the fade-out.
            alpha.TransitionTime = 1;

            OverBox = new TextBox(font, null, new Vector2(0.8f, 1), 280, TextBoxAlign.FromVAlign)
            {
                Position = new Vector2(70, 10),
            };

            UnderBox = new TextBox(font, null, new Vector2(0.8f, 1), 280, TextBoxAlign.FromVAlign)
            {
                Position = new Vector2(70, 36),
            };

            // -1 means no icon, and Draw skips the icon in that case.
            iconIndex = -1;
        }

        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime)
        {
            Activate(iconIndex, overMessage, underMessage, totalTime, Color.White, Color.White);
        }

        /// <summary>
        /// Restarts the timer and the fade-in. A totalTime of zero or less disables the timed fade,
        /// so the popup stays until BeginFadeOut is called.
        /// </summary>
        public void Activate(int iconIndex, string overMessage, string underMessage, float totalTime, Color underTextColor, Color backgroundColor)
        {
            this.totalTime = totalTime;
            this.iconIndex = iconIndex;

            time = 0;

            color = backgroundColor;

            OverBox.Text = overMessage;
            UnderBox.Text = underMessage;

            OverBox.SetAlign(TextBoxAlign.FromVAlign);
            UnderBox.SetAlign(TextBoxAlign.FromVAlign);

            OverBox.Color = solarYellow;
            UnderBox.Color = underTextColor;

            // Setting AbsoluteValue first snaps the fade to invisible and Value then sets the
            // target. A reused popup therefore fades in from 0 rather than from whatever alpha it
            // had before.
            alpha.AbsoluteValue = 0;
            alpha.Value = 1;

            fadingOut = false;
        }

        /// <summary>
        /// Only starts the fade. Update returns the popup to the pool later, once alpha has dropped
        /// below 0.01.
        /// </summary>
        public void BeginFadeOut()
        {
            fadingOut = true;
            alpha.Value = 0;
        }

        public void Update(float elapsed, Vector2 pos)
        {
            localPosition.Value = pos;

            alpha.Update(elapsed);
            localPosition.Update(elapsed);

            // Example: with totalTime 10, the fade starts on the first frame where time exceeds 9.
            // The fadingOut check stops BeginFadeOut being triggered again on every later frame.
            if (totalTime > 0)
            {
                time += elapsed;
                if (time > totalTime - 1 && !fadingOut)
                {
                    BeginFadeOut();
                }
            }

            // The 0.01 threshold ends the popup once the fade is effectively invisible instead of
            // waiting for an exact zero.
            if (fadingOut && alpha.Value < 0.01f)
            {
                manager.RemoveInstantPopup(this);
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spritesheet)
        {
            Vector2 localPos = localPosition.Value;

            // Truncating keeps the eased position on whole pixels for the background, text and
            // icon.
            localPos.X = (int)localPos.X;
            localPos.Y = (int)localPos.Y;

            // The background is a 360x64 rectangle, the same size as
            // RightInterface.BackgroundSize, drawn in white at a tenth of the panel's alpha.
            spriteBatch.Draw(
                PowerMain.BlankTexture,
                new Rectangle((int)localPos.X, (int)localPos.Y, 360, 64),
                Color.White * alpha.Value * 0.10f);

            UnderBox.SetAlign(TextBoxAlign.FromVAlign);
            OverBox.SetAlign(TextBoxAlign.FromVAlign);

            OverBox.Draw(spriteBatch, localPos, alpha.Value);
            UnderBox.Draw(spriteBatch, localPos, alpha.Value);

            if (iconIndex != -1)
            {
                // The icon is drawn at the panel's top-left using the frame's own origin. The text
                // boxes start 70 units to the right of it.
                spriteBatch.Draw(
                    spritesheet.Texture,
                    localPos,
                    spritesheet.GetAnimRect(iconIndex),
                    Color.White * alpha.Value,
                    0,
                    spritesheet.GetAnimOrigin(iconIndex),
                    1,
                    SpriteEffects.None,
                    1);
            }
        }
    }

    /// <summary>
    /// Owns the popup pool and the placement and scale shared by all popups.
    /// </summary>
    public class RightInterface : IDrawableObject
    {
        /// <summary>
        /// Static and shared by all instances. SetViewport overwrites both the position and the
        /// scale.
        /// </summary>
        public static Vector2 InterfacePosition = new Vector2(100, 100);
        public static float InterfaceScale = 1;

        /// <summary>
        /// Its width shifts the anchor left, so the panel's right edge, not its left, sits at the
        /// margin.
        /// </summary>
        public static readonly Vector2 BackgroundSize = new Vector2(360, 64);

        private GenericPool<RightPopup> popupPool;

        public World world;

        public RightInterface(World world)
        {
            this.world = world;

            // The pool holds nine popups. Once all are in use, both Add methods return null
            // instead of creating more.
            var popups = new RightPopup[9];
            for (int i = 0; i < popups.Length; i++)
			{
			    popups[i] = new RightPopup(this, world.epsilon.Main.FontsContent["venus_12"]);
			}

            popupPool = new GenericPool<RightPopup>(popups);
        }

        /// <summary>
        /// Example: a 1920-wide viewport gives 1920 / 1280 * 0.8 = 1.2, so the popups keep the same
        /// share of the screen width.
        /// </summary>
        public static void SetViewport(Viewport viewport)
        {
            InterfacePosition.X = 20;
            InterfacePosition.Y = 20;

            InterfaceScale = viewport.Width / 1280.0f * 0.8f;
        }

        /// <summary>
        /// Returns the activated popup, or null when the pool is empty, so callers must handle
        /// null.
        /// </summary>
        public RightPopup AddObjectivePopup(string objName, ObjectiveCompletionLevel level)
        {
            if (popupPool.IsPoolEmpty())
            {
                return null;
            }

            Color backgroundColor = Color.White;
            Color underTextColor;
            string underMessageText = string.Empty;

            switch (level)
            {
                case ObjectiveCompletionLevel.Complete:
                    backgroundColor = Color.LightGreen;
                    underMessageText = Strung.Get("menu_complete");
                    break;
                case ObjectiveCompletionLevel.Incomplete:
                    backgroundColor = Color.Red;
                    underMessageText = Strung.Get("menu_incomplete");
                    break;
                // Any other level keeps a white background and an empty second line.
                default:
                    break;
            }

            // The second line takes the background tint, moved 10% toward white.
            underTextColor = Color.Lerp(backgroundColor, Color.White, 0.1f);

            var item = popupPool.GetNextItem();
            // Objective popups always run for 10, so their fade-out starts after 9.
            item.Activate(
                ObjectiveData.GetIcon(objName),
                Strung.Get(ObjectiveData.GetName(objName)),
                underMessageText,
                10,
                underTextColor,
                backgroundColor);


            return item;
        }

        public RightPopup AddBasicPopup(int iconIndex, string overMessage, string underMessage, float totalTime)
        {
            if (popupPool.IsPoolEmpty())
            {
                return null;
            }

            var item = popupPool.GetNextItem();
            item.Activate(
                iconIndex,
                overMessage,
                underMessage,
                totalTime);

            return item;
        }

        public void RemoveInstantPopup(RightPopup popup)
        {
            popupPool.ReturnItem(popup);
        }

        public void Update(float elapsed)
        {
            // Each slot is 70 units tall, the 64-unit panel plus a gap. Entry i is sent to y = i *
            // 70 (0, 70, 140, ...).
            float popupOffset = 60 + 10;

            for (int i = 0; i < popupPool.Count; i++)
            {
                popupPool[i].Update(elapsed, new Vector2(0, i * popupOffset));
            }
        }

        /// <summary>
        /// Scales first, then translates. Example, for a 1280-wide viewport at the origin with
        /// scale 0.8: x = 1280 - 20 - 360 * 0.8 = 972 and y = 20. A full 360-wide panel therefore
        /// ends 20 pixels from the right edge.
        /// </summary>
        private Matrix TransformMatrix()
        {
            Vector2 position;

            Viewport viewport = world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport;
            Rectangle rect = viewport.Bounds;

            position = new Vector2(rect.Right, world.epsilon.Main.SpriteBatch.GraphicsDevice.Viewport.Bounds.Top);
            position.Y += InterfacePosition.Y;
            position.X -= InterfacePosition.X;
            position.X -= BackgroundSize.X * InterfaceScale;

            return Matrix.Identity *
                Matrix.CreateScale(InterfaceScale, InterfaceScale, 0)
                * Matrix.CreateTranslation(new Vector3(position, 0));
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // The pause check is only in Draw; Update does not consult it.
            if (world.epsilon.isPaused)
            {
                return;
            }

            Matrix transformMatrix = TransformMatrix();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, transformMatrix);

            for (int i = 0; i < popupPool.Count; i++)
            {
                popupPool[i].Draw(spriteBatch, spriteSheet);
            }

            spriteBatch.End();
        }
    }
}
