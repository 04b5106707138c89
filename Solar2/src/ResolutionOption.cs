/*
 * Lists selectable resolutions with width by height in each name, starting with RAutomatic, which
 * as value zero is the enum's default.
 */
namespace Solar2
{
    public enum ResolutionOption
    {
        RAutomatic,
        R2560x1600,
        R2560x1440,
        R1920x1200,
        R1920x1080,
        R1680x1050,
        R1600x1200,
        R1600x900,
        R1440x900,
        R1366x768,
        R1360x768,
        R1280x1024,
        R1280x960,
        R1280x800,
        R1280x768,
        R1280x720,
        R1280x600,
        R1152x864,
        R1024x768,
        R1024x600,
        R640x480
    }
}
