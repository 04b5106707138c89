namespace Solar2
{
    /// <summary>
    /// Defines what type of color rules to follow in the star engine.
    /// </summary>
    public enum StarColorMode
    {
        /// <summary>
        /// Normal is the default value.
        /// </summary>
        Normal,
        RandomSlow,
        RandomFast,
        Speed
    }
}
