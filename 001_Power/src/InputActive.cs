namespace Power
{
    /// <summary>
    /// The kind of input that is currently active
    /// </summary>
    public enum InputActive { None = 0, Mouse = 1, Touch = 2, GamePad = 3, Keyboard = 4 }
}
