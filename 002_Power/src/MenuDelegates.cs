namespace Power
{
    public delegate void MenuItemSelected();
    public delegate void SliderRatioCallback(float xRatio);

    /// <summary>
    /// Zero is Left, so an unset TextBoxAlign aligns left.
    /// </summary>
    public enum TextBoxAlign
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
