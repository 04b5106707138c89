/*
 * Names object kinds; Body is 0, Ship 1 and Turret 2.
 */
namespace Solar2
{
    public enum ObjectType
    {
        Body,
        Ship,
        Turret
    }
}
