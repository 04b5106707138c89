/*
 * Lists body kinds; None is zero, the default of an unset field.
 */
namespace Solar2 {
	public enum BodyType
	{
		None,
		Asteroid,
		Planet,
		Star,
		MultiStar,
		BlackHole
	}
}
