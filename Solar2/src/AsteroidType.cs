/*
 * Lists asteroid kinds; None is zero, the default of an unset value.
 */
namespace Solar2
{
	public enum AsteroidType
	{
		None,
		Normal,
		AlienArtifact,
		Plasma,
		DarkMatter
	}
}
