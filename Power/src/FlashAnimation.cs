/*
 * Wraps a root FlashTimeline built from loaded content and uses an AnimationController to decide
 * which frame is drawn. The constructor builds the timeline, builds the dictionaries of both
 * libraries, and then passes the libraries to the timeline. InitializeGraphics is a separate call
 * that hands a GraphicsDepthManager down the timeline. Update advances the controller by elapsed
 * time, and Draw renders the timeline at the controller's current frame.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using PowerRuntime;
using SpriteSheetRuntime;

namespace Power
{
    public class FlashAnimation : IDrawableObject
    {
		protected FlashTimeline timeline;
		protected FlashTimelineLibraryContent timelineLibrary;
		protected PolygonLibraryContent polygonLibrary;
		private int framesPerSecond;

		public AnimationController controller;

		public FlashTimeline Timeline
		{
			get { return timeline; }
		}

		public FlashTimelineLibraryContent TimelineLibrary
		{
			get { return timelineLibrary; }
		}

		public PolygonLibraryContent PolygonLibrary
		{
			get { return polygonLibrary; }
		}

		public int CurrentFrame
		{
			get { return controller.currentFrame; }
		}

		public bool AnimationFinished
		{
			// True once the current frame reaches the last frame index; with TotalFrames 30, this
			// is frame 29 or later.
			get { return controller.currentFrame >= timeline.TotalFrames - 1; }
		}

		public FlashAnimation(FlashAnimationContent content, int fps)
		{
			// The root timeline is created with a null parent.
			timeline = new FlashTimeline(content.Timeline, null);

			timelineLibrary = content.TimelineLibrary;
			polygonLibrary = content.PolygonLibrary;

			// Both dictionaries are built before the libraries are handed to the timeline in the
			// next step.
			timelineLibrary.BuildDictionary();
			polygonLibrary.BuildDictionary();
			timeline.InitializeContent(polygonLibrary, timelineLibrary);

			// The rate is stored so Reset can rebuild the same animation.
			framesPerSecond = fps;
			controller = new AnimationController();
			controller.NewSimpleAnimation(timeline.TotalFrames, false, fps);
		}

		public void Reset()
		{
			controller.Reset();
			// After the controller is cleared, it is restarted with the timeline's frame count and
			// the stored rate.
			controller.NewSimpleAnimation(timeline.TotalFrames, false, framesPerSecond);
		}

		public string[] GetSheetsUsed()
		{
			return timeline.SheetsUsed;
		}

		public void InitializeGraphics(GraphicsDepthManager graphicsManager)
		{
			timeline.InitializeGraphics(graphicsManager);
		}

        public void Update(float elapsed)
        {
			controller.Update(elapsed);
		}

        public void Draw(SpriteBatch spriteBatch, SpriteSheet spriteSheet)
        {
            timeline.Draw(spriteBatch, controller.currentFrame);
        }
    }
}
