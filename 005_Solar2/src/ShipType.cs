namespace Solar2
{
    /// <summary>
    /// Different types of ships.
    /// </summary>
    public enum ShipType
    {
        /// <summary>
        /// None is the default value.
        /// </summary>
        None,
        Striker,
        Builder,
        Capital,
        Heavy,
        Aura,	
        Missile
    }
}
