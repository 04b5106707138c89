namespace Solar2
{
    /// <summary>
    /// What you are quarantined from doing.
    /// </summary>
    public enum QuarantineType
    {
        /// <summary>
        /// Nothing is last, so it is not the default value; a zero-initialised value means
        /// NoFreeAsteroids.
        /// </summary>
        NoFreeAsteroids,
        NoFreePlanets,
        NoSolarSystems,
        NoBlackHoles,
        NoNomads,
        Nothing
    }
}
