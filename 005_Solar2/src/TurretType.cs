namespace Solar2
{
    /// <summary>
    /// Different types of turrets.
    /// </summary>
    public enum TurretType
    {
        /// <summary>
        /// None is the default value.
        /// </summary>
        None,
        Basic,
        Missile,
    }
}
