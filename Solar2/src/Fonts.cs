/*
 * Holds font asset names; only venus_10's value carries an extra '_1' suffix beyond its field
 * name.
 */
namespace Solar2
{
    public static class Fonts
    {
        public const string venus_10 = "venus_10_1";
        public const string venus_12 = "venus_12";
        public const string venus_14 = "venus_14";
        public const string venus_30 = "venus_30";
    }
}
