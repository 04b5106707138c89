/*
 * A parameterless predicate delegate that returns whether to draw.
 */
namespace Power
{
    public delegate bool ShouldDraw();
}
