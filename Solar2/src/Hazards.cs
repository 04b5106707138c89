namespace Solar2
{
    /// <summary>
    /// Message and monitor ids of the challenges' hazards.
    /// </summary>
    public static class Hazards
    {
        public const int Unknown = 0;
        public const int Stripper = 0;
    }
}
