/*
 * Names background sheet entries in string sort order, so stars10 comes before stars2.
 */
namespace Solar2 {
	public enum BackgroundsSheet : int {
		background_title,
		stars1,
		stars10,
		stars11,
		stars12,
		stars13,
		stars14,
		stars15,
		stars16,
		stars2,
		stars3,
		stars4,
		stars5,
		stars6,
		stars7,
		stars8,
		stars9,
		startexture,
	}
}
