/*
 * Names star colors; None is 0, so a default value is None.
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
