namespace Solar2
{
    /// <summary>
    /// A secondary value in addition to BodyType to determine exactly what type of body something is. Usually when you need BodyType + Size.
    /// </summary>
    public enum LifeStage
    {
        /// <summary>
        /// None means unset, while NoLife is a real stage with no life on the body.
        /// </summary>
        None,
        NoLife,
        Small,
        Medium,
        Large
    }
}
