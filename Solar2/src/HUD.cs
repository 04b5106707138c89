namespace Solar2
{
    /// <summary>
    /// Timings of the mission message display.
    /// </summary>
    public static class HUD
    {
        /// <summary>
        /// Seconds a short timed message (run, fail, success) stays up.
        /// </summary>
        public const float MessageTimeTiny = 8f;
    }
}
