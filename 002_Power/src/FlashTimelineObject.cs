/*
 * A container object that plays a nested timeline fetched from the timeline library by the
 * object's own name. InitializeContent builds that timeline with this object as parent, so nested
 * objects are placed relative to it, and InitializeGraphics forwards to it. Draw stores the
 * relative frame first, then maps it to a nested frame with the same None, Loop and Once rules
 * that graphics use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PowerRuntime;

namespace Power
{
    public class FlashTimelineObject : FlashObject
    {
        private FlashTimeline timeline;

        public FlashTimeline Timeline
        {
            get { return timeline; }
        }

        public FlashTimelineObject(FlashTimelineObjectContent content, FlashKeyFrame keyFrame, FlashObject parent)
            : base(content, keyFrame, parent)
        {
            type = FlashObjectType.Container;
        }

        public void InitializeContent(PolygonLibraryContent polygonLibrary, FlashTimelineLibraryContent timelineLibrary)
        {
            // Built here rather than in the constructor because it needs the library; containers
            // inside it recurse the same way.
            timeline = new FlashTimeline(timelineLibrary.GetTimelineContent(name), this);
            timeline.InitializeContent(polygonLibrary, timelineLibrary); 
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            timeline.InitializeGraphics(graphicsManager);
        }

        public override void Draw(SpriteBatch spriteBatch, int relativeFrame)
        {
            // Must come before timeline.Draw, because children read this object's
            // CurrentRelativeFrame when combining transforms.
            base.Draw(spriteBatch, relativeFrame);

            int totalFrame = currentFrame;
            switch (animation)
            {
                case FlashAnimationType.None:
                    break;
                case FlashAnimationType.Loop:
                    // Example with start frame 2, relative frame 9 and an 8-frame nested timeline:
                    // Loop gives 11 % 8 = 3, Once clamps to 7 and None stays at 2.
                    totalFrame = (totalFrame + relativeFrame) % timeline.TotalFrames;
                    break;
                case FlashAnimationType.Once:
                    totalFrame += relativeFrame;
                    if (totalFrame >= timeline.TotalFrames)
                    {
                        totalFrame = timeline.TotalFrames - 1;
                    }
                    break;
                default:
                    break;
            }

            timeline.Draw(spriteBatch, totalFrame);
        }
    }
}
