/*
 * Holds the three sheet names as constants: gameplay, backgrounds and menus.
 */
namespace Solar2
{
    public static class Sheets
    {
        public const string gameplay = "gameplay";
        public const string backgrounds = "backgrounds";
        public const string menus = "menus";
    }
}
