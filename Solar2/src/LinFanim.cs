namespace Solar2
{
    /// <summary>
    /// Sprites of the on-screen gamepad in the gameplay sheet.
    /// </summary>
    public enum LinFanim
    {
        GamepadCircle = (int)GameplaySheet.dynamic_base,
        GamepadCircle2 = (int)GameplaySheet.special_alienartifact_glow
    }
}
