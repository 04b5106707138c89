namespace Power
{
    /// <summary>
    /// Explicit numbers; NoSpriteBatch sits after the blend modes at 3.
    /// </summary>
    public enum DrawMethod
    {
        NoBlend = 0,
        AlphaBlend = 1,
        AdditiveBlend = 2,
        NoSpriteBatch = 3,
    }
}
