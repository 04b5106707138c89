/*
 * Names build types; None is 0 and MissileTurret is 6.
 */
namespace Solar2
{
    public enum LifeBuildType
    {
        None,
        Turret,
        Striker,
        Heavy,
        Capital,
        Aura,
        MissileTurret
	}
}
