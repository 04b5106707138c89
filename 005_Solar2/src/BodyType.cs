namespace Solar2
{
    /// <summary>
    /// Defines what type of Body something is.
    /// </summary>
    public enum BodyType
    {
        /// <summary>
        /// None is the default value, meaning no body.
        /// </summary>
        None,
        Asteroid,
        Planet,
        Star,
        MultiStar,
        BlackHole
    }
}
