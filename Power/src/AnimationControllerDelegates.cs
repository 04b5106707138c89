/*
 * Declares the two callback signatures an AnimationController raises: one for an event on a
 * segment frame, and one when a segment finishes.
 */
using Microsoft.Xna.Framework;
using SpriteSheetRuntime;

namespace Power
{
    public delegate void AnimationSegmentEvent(int segmentIndex, int frame, AnimationController controller);
    public delegate void AnimationSegmentFinished(int segmentIndex, AnimationController controller);

}
