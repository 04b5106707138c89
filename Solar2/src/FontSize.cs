/*
 * Names four font sizes; Small is 0 and Header is 3.
 */
namespace Solar2
{
    public enum FontSize
    {
		Small,
		Medium,
		Large,
        Header
	}
}
