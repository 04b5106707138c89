/*
 * Names life stages; None (0) is a separate value from NoLife (1).
 */
namespace Solar2
{
    public enum LifeStage
    {
        None,
        NoLife,
        Small,
        Medium,
        Large
    }
}
