/*
 * Two-level objective state; Incomplete is 0, the enum's default value.
 */
namespace Solar2
{
    public enum ObjectiveCompletionLevel
    {
        Incomplete,
        Complete
    }
}
