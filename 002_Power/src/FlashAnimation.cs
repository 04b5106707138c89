/*
 * Wraps a root FlashTimeline built from loaded content and drives it with an AnimationController.
 * The constructor builds the timeline with no parent and indexes both libraries with
 * BuildDictionary. It then lets the timeline resolve polygons and nested timelines, and starts a
 * simple animation over the timeline's frame count at the given fps. InitializeGraphics resolves
 * the sprite data that drawing graphics relies on. Update only advances the controller, and Draw
 * hands the controller's current frame to the timeline.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio; 
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using PowerRuntime;
using SpriteSheetRuntime; 

namespace Power
{
    // I am still convinced this class doesn't need to exist...
    public class FlashAnimation : IDrawableObject
    {
        // Hold our data
        protected FlashTimeline timeline;
        protected FlashTimelineLibraryContent timelineLibrary;
        protected PolygonLibraryContent polygonLibrary;

        // Controller
        public AnimationController controller;
        private int fps;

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
            // True once the controller reaches the last frame index: for a 30-frame timeline,
            // frame 29 or later.
            get { return controller.currentFrame >= timeline.TotalFrames - 1; }
        }

        public FlashAnimation(FlashAnimationContent content, int fps)
        {
            timeline = new FlashTimeline(content.Timeline, null);
            timelineLibrary = content.TimelineLibrary;
            polygonLibrary = content.PolygonLibrary;
            // Dictionaries are built before InitializeContent, which looks up polygons and nested
            // timelines in these libraries.
            timelineLibrary.BuildDictionary();
            polygonLibrary.BuildDictionary();
            timeline.InitializeContent(polygonLibrary, timelineLibrary);

            this.fps = fps;
            controller = new AnimationController();
            controller.NewSimpleAnimation(timeline.TotalFrames, false, fps);
        }

        public void Reset()
        {
            controller.Reset();
            // Restarts with the fps given to the constructor.
            controller.NewSimpleAnimation(timeline.TotalFrames, false, fps);
        }
 
        public string[] GetSheetsUsed()
        {
            return timeline.SheetsUsed; 
        }

        public void InitializeGraphics(GraphicsManager graphicsManager)
        {
            timeline.InitializeGraphics(graphicsManager); 
        }

        public void Update(float elapsed)
        {
            controller.Update(elapsed);
        }

        public void Draw(SpriteBatch spriteBatch, SpriteSheetRuntime.SpriteSheet spriteSheet)
        {
            // The sprite sheet argument is not used here; each graphic draws from the sheet it
            // resolved in InitializeGraphics.
            timeline.Draw(spriteBatch, controller.currentFrame);
        }
    }
}
