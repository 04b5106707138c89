/*
 * Integer constants naming three sheets: gameplay, backgrounds and menus.
 */
namespace Solar2
{
    public static class Sheet
    {
        public const int gameplay = 1;
        public const int backgrounds = 2;
        public const int menus = 3;
    }
}
