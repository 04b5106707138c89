namespace Solar2
{
    /// <summary>
    /// Entity icons of mission messages, by how strongly the message speaks; each is the index of
    /// an entity face in the menus sheet.
    /// </summary>
    public static class MissionMessagePriority
    {
        public const int Mission = (int)MenuSheet.entity_happy;
        public const int Default = (int)MenuSheet.entity_intrigued;
        public const int Important = (int)MenuSheet.entity_lightglare;
        public const int High = (int)MenuSheet.entity_normal;
        public const int Higher = (int)MenuSheet.entity_notimpressed;
        public const int Highest = (int)MenuSheet.entity_sad;
        public const int Forced = (int)MenuSheet.entity_veryhappy;
    }
}
