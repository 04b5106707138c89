namespace Solar2
{
    /// <summary>
    /// Contains all the different stages of life.
    /// </summary>
    public enum GameStage
    {
        /// <summary>
        /// Null value.
        /// </summary>
        None,
        /// <summary>
        /// Asteroid stage
        /// </summary>
        Asteroid,
        /// <summary>
        /// Small planet stage
        /// </summary>
        SmallPlanet,
        /// <summary>
        /// Large planet stage
        /// </summary>
        LargePlanet,
        /// <summary>
        /// Small star stage
        /// </summary>
        SmallStar,
        /// <summary>
        /// Median star stage
        /// </summary>
        MedianStar,
        /// <summary>
        /// Large star stage
        /// </summary>
        LargeStar,
        /// <summary>
        /// MultiStar stage
        /// </summary>
        MultiStar,
        /// <summary>
        /// Black hole stage
        /// </summary>
        BlackHole,
        /// <summary>
        /// Big crunch stage
        /// </summary>
        BigCrunch,
        /// <summary>
        /// Big bang stage
        /// </summary>
        BigBang,
        /// <summary>
        /// Final System
        /// </summary>
        Final,
    }

}
