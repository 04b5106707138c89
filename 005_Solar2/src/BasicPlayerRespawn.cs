namespace Solar2
{
    /// <summary>
    /// This is used for body spawning on respawns and in the mission editor.
    /// </summary>
    public enum BasicPlayerRespawn
    {
        /// <summary>
        /// The order runs from smallest body to largest and is separate from BodyType.
        /// </summary>
        Asteroid,
        DarkMatter,
        Planet,
        Star,
        BinaryStar,
        NeutronStar,
        BlackHole
    }
}
