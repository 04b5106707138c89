namespace Power
{
    public delegate void MenuItemSelected();
    public delegate void SliderRatioCallback(SliderBox sliderBox, float absoluteValue, float ratio);

    /// <summary>
    /// Zero is Left, so an unset TextBoxAlign aligns left. The values equal Align.TopLeft,
    /// TopCenter and TopRight, so a TextBoxAlign casts to the Align that draws the same.
    /// </summary>
    public enum TextBoxAlign
    {
        Left = 0,
        Center = 1,
        Right = 2,
    }
}
