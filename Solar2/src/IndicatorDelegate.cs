/*
 * Callback type that receives a GameObject target and an Indicator and returns nothing.
 */
namespace Solar2
{
    public delegate void IndicatorTargetDestroyed(GameObject target, Indicator indicator);
}
