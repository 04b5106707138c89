namespace Solar2
{
    /// <summary>
    /// Is the objective complete.
    /// </summary>
    public enum ObjectiveCompletionLevel
    {
        /// <summary>
        /// Incomplete is the default value.
        /// </summary>
        Incomplete,
        Complete
    }
}
