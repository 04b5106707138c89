namespace Solar2
{
    /// <summary>
    /// Effect sprites in the gameplay sheet.
    /// </summary>
    public enum AnimNum
    {
        /// <summary>
        /// The beam of a concert light.
        /// </summary>
        solid2 = (int)GameplaySheet.concert_light
    }
}
