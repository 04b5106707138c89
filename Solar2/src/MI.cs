namespace Solar2
{
    /// <summary>
    /// Mission ids: Get is the entity icon of a mission's opening message, Monitor the event id
    /// its monitors report.
    /// </summary>
    public static class MI
    {
        public const int Get = (int)MenuSheet.entity_normal;
        public const int Monitor = 0;
    }
}
