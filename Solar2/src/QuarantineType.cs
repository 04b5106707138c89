/*
 * Names quarantine options; NoFreeAsteroids is 0 and Nothing is 5.
 */
namespace Solar2
{
    public enum QuarantineType
    {
        NoFreeAsteroids,
        NoFreePlanets,
        NoSolarSystems,
        NoBlackHoles,
        NoNomads,
        Nothing
    }
}
