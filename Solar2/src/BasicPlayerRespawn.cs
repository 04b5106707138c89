/*
 * Lists respawn options; Asteroid is zero, so it is the default value.
 */
namespace Solar2
{
	public enum BasicPlayerRespawn
	{
		Asteroid,
		DarkMatter,
		Planet,
		Star,
		BinaryStar,
		NeutronStar,
		BlackHole
	}
}
