/*
 * Names ship kinds; None is 0 and Missile is 6.
 */
namespace Solar2
{
    public enum ShipType
    {
        None,
        Striker,
        Builder,
        Capital,
        Heavy,
        Aura,
        Missile
    }
}
