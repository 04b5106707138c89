namespace Power
{
    /// <summary>
    /// The kind of input that is currently active. Xbox is a physical gamepad; Controller is
    /// keyboard or gamepad in place of a pointer. Pointer and WindowsPhone are other names for
    /// Touch, and Joystick for Xbox.
    /// </summary>
    public enum InputActive { None = 0, Mouse = 1, Touch = 2, GamePad = 3, Keyboard = 4, Xbox = 5, Controller = 6, Pointer = Touch, WindowsPhone = Touch, Joystick = Xbox }
}
