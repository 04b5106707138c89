namespace Power
{
    /// <summary>
    /// Explicit numbers; NoSpriteBatch sits after the blend modes at 3. Normal and Sprite are
    /// other names for AlphaBlend, Linear (linear dodge) for AdditiveBlend.
    /// </summary>
    public enum DrawMethod
    {
        NoBlend = 0,
        AlphaBlend = 1,
        AdditiveBlend = 2,
        NoSpriteBatch = 3,
        Normal = AlphaBlend,
        Sprite = AlphaBlend,
        Linear = AdditiveBlend,
    }
}
