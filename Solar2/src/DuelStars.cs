namespace Solar2
{
    /// <summary>
    /// Distances of the star duel missions.
    /// </summary>
    public static class DuelStars
    {
        /// <summary>
        /// Radius cleared and quarantined around an enemy star system.
        /// </summary>
        public const float QuarantineMinDistance = 3000f;
    }
}
