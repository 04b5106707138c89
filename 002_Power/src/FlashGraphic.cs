/*
 * A FlashObject drawn as one frame of a named sprite-sheet animation. InitializeGraphics resolves
 * the Anim by sheet and object name, plus the sheet itself, and Draw needs both. Draw chooses the
 * animation frame from the object's starting frame, its play mode and the key frame's relative
 * frame. It then draws with the inherited position, rotation, scale, flip and color, which already
 * include any parent's transform.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PowerRuntime;
using SpriteSheetRuntime;
using TransientRuntime;

namespace Power
{
    public class FlashGraphic : FlashObject
    {
        private string sheet;
        private Anim anim;
        private SpriteSheet spriteSheet;

        public string Sheet
        {
            get { return sheet; }
        }

        public FlashGraphic(FlashGraphicContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Graphic;

            sheet = content.Sheet;
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            anim = graphicsManager.GetAnim(sheet, name);
            spriteSheet = graphicsManager.GetSheetOnName(sheet); 
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            base.Draw(spriteBatch, relativeFrame);

            int totalFrame = currentFrame;
            switch (animation)
            {
                // None keeps showing the starting frame however far into the key frame playback
                // is.
                case FlashAnimationType.None:
                    break;
                case FlashAnimationType.Loop:
                    // Loop wraps: starting at frame 3 of a 10-frame anim, relative frame 12 gives
                    // (3 + 12) % 10 = 5.
                    totalFrame = (totalFrame + relativeFrame) % anim.TotalFrames;
                    break;
                case FlashAnimationType.Once:
                    // Once holds on the last frame: 3 + 12 = 15 is clamped to 9 for a 10-frame
                    // anim.
                    totalFrame += relativeFrame;
                    if (totalFrame >= anim.TotalFrames)
                    {
                        totalFrame = anim.TotalFrames - 1;
                    }
                    break;
                default:
                    break;
            }

            Rectangle source = anim.GetRectangle(totalFrame);
            SpriteEffects spriteEffects = GetFlip(relativeFrame);
            Color modColor = GetColor(relativeFrame);
            // The whole color, alpha included, is multiplied by its own alpha fraction, so A = 128
            // scales every channel by about 0.5.
            spriteBatch.Draw(spriteSheet.Texture, GetPosition(relativeFrame), source,
                modColor * ((float)modColor.A / 255f), // alpha appears to be unaffected by lerp, so we do it manually
                GetRotation(relativeFrame), Funk.FlippedOrigin(spriteEffects, anim.GetOrigin(totalFrame), source),
                GetScale(relativeFrame), spriteEffects, 0f);
        }
    }
}
