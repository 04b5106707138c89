namespace Solar2
{
    /// <summary>
    /// Contains reference names to the different sheets
    /// </summary>
    public static class Sheets
    {
        /// <summary>
        /// Sheet names match the BackgroundsSheet, GameplaySheet and MenuSheet enums.
        /// </summary>
        public const string gameplay = "gameplay";
        public const string backgrounds = "backgrounds";
        public const string menus = "menus";
    }
}
