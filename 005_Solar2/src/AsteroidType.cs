namespace Solar2
{
    /// <summary>
    /// What type of asteroid it is.
    /// </summary>
    public enum AsteroidType
    {
        /// <summary>
        /// None comes first so a default-initialised value means no asteroid type.
        /// </summary>
        None,
        Normal,
        AlienArtifact,
        Plasma,
        DarkMatter,
    }
}
