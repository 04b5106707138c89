namespace Solar2
{
    /// <summary>
    /// What type of Linked Object this is.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Body is the default value.
        /// </summary>
        Body,
        Ship,
        Turret
    }
}
