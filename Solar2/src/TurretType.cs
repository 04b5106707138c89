/*
 * Names turret types; None is 0, Basic 1 and Missile 2.
 */
namespace Solar2
{
    public enum TurretType
    {
        None,
        Basic,
        Missile
	}
}
