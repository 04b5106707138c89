/*
 * Callback signature that receives a GameObject target and the Indicator paired with it.
 */
namespace Solar2
{
    public delegate void IndicatorTargetDestroyed(GameObject target, Indicator indicator);
}
