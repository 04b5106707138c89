/*
 * Declares a single Shifted callback, with no arguments or result, for implementers.
 */
namespace Power
{
    public interface ITile
    {
        void Shifted();
    }
}
