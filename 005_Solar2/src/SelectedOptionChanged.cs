/*
 * Callback signature that hands listeners the newly selected option as an int.
 */
namespace Solar2
{
    public delegate void SelectedOptionChanged(int newSelectedOption);
}
