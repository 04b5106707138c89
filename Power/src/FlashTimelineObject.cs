/*
 * Wraps a nested timeline so it can be placed, tweened and animated like one object in its parent
 * timeline. InitializeContent builds the timeline from the library by this object's name, and it
 * must run before InitializeGraphics or Draw, which both use that timeline.
 */
using Microsoft.Xna.Framework.Graphics;
using PowerRuntime;

namespace Power
{
    public class FlashTimelineObject : FlashObject
    {
        public FlashTimeline Timeline { get { return timeline; } }

        private FlashTimeline timeline;

        public FlashTimelineObject(FlashTimelineObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Container;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Passing this as parent makes every object in the nested timeline transform relative
            // to this container.
            timeline = new FlashTimeline(timelineLibrary.GetTimelineContent(name), this);
            timeline.InitializeContent(polygonLibrary, timelineLibrary);
        }

        public void InitializeGraphics(GraphicsDepthManager graphicsManager)
        {
            timeline.InitializeGraphics(graphicsManager);
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // The base call records relativeFrame before the nested timeline draws, because its
            // children read this container's transform at that frame.
            base.Draw(spriteBatch, relativeFrame);

            int frameToDraw = currentFrame;

            // The rules match FlashGraphic, but against the nested timeline's length: with
            // currentFrame 0, relativeFrame 5 and 4 frames, Once draws frame 3 and Loop draws
            // frame 1.
            switch (animation)
            {
                case FlashAnimationType.Once:
                    frameToDraw += relativeFrame;
                    if (frameToDraw >= timeline.TotalFrames)
                        frameToDraw = timeline.TotalFrames - 1;
                    break;

                case FlashAnimationType.Loop:
                    frameToDraw = (frameToDraw + relativeFrame) % timeline.TotalFrames;
                    break;

            }

            timeline.Draw(spriteBatch, frameToDraw);
        }
    }
}
