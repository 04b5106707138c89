/*
 * Names spawn modes; Off is 0, the enum's default value.
 */
namespace Solar2
{
    public enum SpawnMode
    {
        Off,
        Nearby,
        Shoot,
        PlaceAt,
        ShootAt
    }
}
