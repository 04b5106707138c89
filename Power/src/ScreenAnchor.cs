/*
 * Positions a root container at a screen edge, corner or centre chosen by ScreenAlign, moved
 * inward by an optional buffer. It draws its children through a scale-and-translate matrix. Mouse
 * positions are mapped back through the same anchor and scale before input, so hit tests match
 * what is drawn. SetScreen must supply the screen size first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Power {
    public class ScreenAnchor : Container {
        private int ScreenWidth = 0, ScreenHeight = 0;
        public Align ScreenAlign = Align.TopLeft;
        public float InterfaceScale = 1;
        public int InwardScreenBufferX = 0;
        public int InwardScreenBufferY = 0;
        public bool ApplyScaleToInwardBuffer = false;

        public ScreenAnchor() { }
        public void SetScreen(int width, int height) {
            ScreenWidth = width;
            ScreenHeight = height;
        }

        public Vector2 AnchorPosition() {
            int bufferX = InwardScreenBufferX;
            int bufferY = InwardScreenBufferY;
            if (ApplyScaleToInwardBuffer) {
                // With a buffer of 10 and a scale of 1.5, the inward buffer becomes 15.
                bufferX = (int)(InwardScreenBufferX * InterfaceScale);
                bufferY = (int)(InwardScreenBufferY * InterfaceScale);
            }
            // On an 800 by 600 screen with BottomRight and a buffer of 10, the anchor is (790,
            // 590).
            Vector2 start = GenericAlignment(ScreenAlign, ScreenWidth, ScreenHeight, 0, 0);
            start += GenericInwardBuffer(ScreenAlign, bufferX, bufferY);
            return start;
        }

        /// <summary>
        /// Well, more like clientToContainerPosition.
        /// </summary>
        public Vector2 ScreenToContainerPosition(Vector2 screenPosition) {
            // Inverts DrawingMatrix: subtract the anchor, then divide by the scale, which is
            // skipped when the scale is zero or negative.
            Vector2 result = screenPosition - AnchorPosition();
            if (InterfaceScale > 0) {
                result /= InterfaceScale;
            }
            return result;
        }

        public Vector2 ContainerToScreenPosition(Vector2 containerPosition) {
            containerPosition *= InterfaceScale;
            return containerPosition + AnchorPosition();
        }

        public override void InterfaceInput(InputState inputState, Vector2 screenMousePosition, ref bool anyClicked, ref bool anyOver) {
            base.InterfaceInput(inputState, ScreenToContainerPosition(screenMousePosition), ref anyClicked, ref anyOver);
        }

        public override void  Draw(SpriteBatch spriteBatch) {
            Matrix drawing = DrawingMatrix(AnchorPosition(), InterfaceScale);
            // Begins its own batch with the matrix, so no other batch may be open on this
            // SpriteBatch.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, drawing);
            // Passing false keeps this method from calling itself; only the children are drawn.
            DrawAll(spriteBatch, false);
            spriteBatch.End();
        }
    }
}
