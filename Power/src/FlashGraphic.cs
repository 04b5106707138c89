/*
 * Draws one sprite-sheet graphic, choosing a frame of its named animation and placing it with the
 * position, rotation, scale, flip and color that FlashObject builds up through the parent chain.
 * The sheet name is read at construction. The Anim and SpriteSheet are only fetched in
 * InitializeGraphics, which must run before Draw.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;
using SpriteSheetRuntime;

namespace Power
{
    public class FlashGraphic : FlashObject
    {
        public string Sheet { get { return sheet; } }

        private string sheet;
        private Anim anim;
        private SpriteSheet spriteSheet;

        public FlashGraphic(FlashGraphicContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Graphic;
            sheet = content.Sheet;
        }

        public void InitializeGraphics(GraphicsDepthManager graphicsManager)
        {
            // The animation is looked up by this object's own name inside its sheet.
            anim = graphicsManager.GetAnim(sheet, name);
            spriteSheet = graphicsManager.GetSheetOnName(sheet);
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // The base call stores relativeFrame first, so children and the Get methods see the
            // frame this object was drawn at.
            base.Draw(spriteBatch, relativeFrame);

            int frameToDraw = currentFrame;

            // Once plays forward from currentFrame and then holds the last frame, Loop wraps, and
            // None keeps currentFrame; with currentFrame 2, relativeFrame 10 and 8 frames, Once
            // gives 12 clamped to 7 and Loop gives 12 % 8 = 4.
            switch (animation)
            {
                case FlashAnimationType.Once:
                    frameToDraw += relativeFrame;
                    if (frameToDraw >= anim.TotalFrames)
                        frameToDraw = anim.TotalFrames - 1;
                    break;

                case FlashAnimationType.Loop:
                    frameToDraw = (frameToDraw + relativeFrame) % anim.TotalFrames;
                    break;

            }

            Rectangle sourceRect = anim.GetRectangle(frameToDraw);
            SpriteEffects fixedFlip = GetFlip(relativeFrame);
            Color fixedColor = GetColor(relativeFrame);

            // Multiplying the tint by its alpha fraction scales all four channels, so an alpha of
            // 128 roughly halves R, G and B as well.
            spriteBatch.Draw(spriteSheet.Texture,
                GetPosition(relativeFrame),
                sourceRect,
                fixedColor * (fixedColor.A / 255f),
                GetRotation(relativeFrame),
                anim.GetOrigin(frameToDraw, fixedFlip),
                GetScale(relativeFrame),
                fixedFlip,
                0f);
        }
    }
}
