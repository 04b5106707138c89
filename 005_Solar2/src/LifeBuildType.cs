namespace Solar2
{
    /// <summary>
    /// Which type of life you're building with your minions.
    /// </summary>
    public enum LifeBuildType
    {
        /// <summary>
        /// None means nothing is being built.
        /// </summary>
        None,
        Turret,
        Striker,
        Heavy,
        Capital,
        Aura,	
        MissileTurret
    }
}
