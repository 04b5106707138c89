namespace Solar2
{
    /// <summary>
    /// Star sprites in the gameplay sheet.
    /// </summary>
    public enum TextureType
    {
        Star1 = (int)GameplaySheet.star_particle,
        StarHalo = (int)GameplaySheet.sun_glow
    }
}
