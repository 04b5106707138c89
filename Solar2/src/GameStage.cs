/*
 * Names game stages; None is 0, Asteroid 1 and Final 11.
 */
namespace Solar2
{
    public enum GameStage
    {
        None,
		Asteroid,
		SmallPlanet,
		LargePlanet,
		SmallStar,
		MedianStar,
		LargeStar,
		MultiStar,
		BlackHole,
		BigCrunch,
		BigBang,
		Final
	}
}
