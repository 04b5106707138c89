namespace Solar2
{
    /// <summary>
    /// Contains the enum references to the Backgrounds Sheet
    /// </summary>
    public enum BackgroundsSheet
    {	
	/// <summary>
	/// Members follow alphabetical text order, so stars10 sorts before stars2; keep that order when
	/// adding images.
	/// </summary>
	background_title,
	stars1,
	stars10,
	stars11,
	stars12,
	stars13,
	stars14,
	stars15,
	stars16,
	stars2,
	stars3,
	stars4,
	stars5,
	stars6,
	stars7,
	stars8,
	stars9,
	startexture
    }
}
