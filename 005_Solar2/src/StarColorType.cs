/*
 * Star color kinds; None is first, so an unset field defaults to it.
 */
namespace Solar2
{
    public enum StarColorType
    {
        None,
        Yellow,
        Blue,
        Red,
        Neutron,
        Dark
    }
}
