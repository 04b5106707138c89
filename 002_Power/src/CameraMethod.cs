namespace Power
{
    /// <summary>
    /// Explicit numbers fix each value, so renumbering changes any stored or cast value.
    /// </summary>
    public enum CameraMethod
    {
        NoCamera = 0,
        Camera = 1,
        HalfCamera = 2,
    }
}
