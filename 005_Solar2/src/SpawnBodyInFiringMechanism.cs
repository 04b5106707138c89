namespace Solar2
{
    /// <summary>
    /// The results of the firing mechanism.
    /// </summary>
    /// <param name="parent">The parent of the body to spawn.</param>
    /// <returns>The new orbit.</returns>
    public delegate Orbit SpawnBodyInFiringMechanism(Body parent);
}
