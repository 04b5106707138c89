namespace Power
{
    /// <summary>
    /// Explicit numbers fix each value, so renumbering changes any stored or cast value.
    /// Gameplay is another name for Camera, the world camera.
    /// </summary>
    public enum CameraMethod
    {
        NoCamera = 0,
        Camera = 1,
        HalfCamera = 2,
        Gameplay = Camera,
    }
}
