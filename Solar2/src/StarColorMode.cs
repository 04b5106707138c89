/*
 * Names star color modes; Normal is 0, the enum's default value.
 */
namespace Solar2
{
    public enum StarColorMode
    {
        Normal,
        RandomSlow,
        RandomFast,
        Speed
    }
}
