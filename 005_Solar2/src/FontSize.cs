namespace Solar2
{
    /// <summary>
    /// How large a font is.
    /// </summary>
    public enum FontSize
    {
        /// <summary>
        /// Ordered from smallest to largest.
        /// </summary>
        Small,
        Medium,
        Large,
        Header
    }
}
