namespace Solar2
{
    /// <summary>
    /// Used to spawn the player in and add the player black hole back to the solar system after the player respawns.
    /// </summary>
    public delegate void RespawnPlayerFunction();
}
