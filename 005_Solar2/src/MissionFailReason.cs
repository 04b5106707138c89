namespace Solar2
{
    /// <summary>
    /// What you did to fail a mission.
    /// </summary>
    public enum MissionFailReason
    {
        /// <summary>
        /// Abort is the default value.
        /// </summary>
        Abort,
        PlayerDestroyed,
        PlayerControlChange,
        ManualRespawn
    }
}
