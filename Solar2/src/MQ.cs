namespace Solar2
{
    /// <summary>
    /// Message ids for the mission message queue; Left is the id of the plain mission messages.
    /// </summary>
    public static class MQ
    {
        public const int Left = 0;
    }
}
