namespace Solar2
{
    /// <summary>
    /// Interface sprites in the menus sheet.
    /// </summary>
    public enum Sprites
    {
        /// <summary>
        /// Backing drawn behind a mission's indicator icon.
        /// </summary>
        quadIndicator = (int)MenuSheet.indicator_ball
    }
}
