/*
 * Five spawn settings with Off first, so Off is the default value of zero.
 */
namespace Solar2
{
    public enum SpawnMode
    {
        Off,
        PerPress,
        HoldDown,
        PerPressShoot,
        HoldDownShoot
    }
}
