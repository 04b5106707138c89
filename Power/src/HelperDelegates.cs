/*
 * Delegate signatures for easing curves, plain and timed script callbacks, per-frame state updates
 * and timer ticks.
 */
namespace Power
{
    public delegate float EaseFunction(float currentTime, float startValue, float changeFactor, float totalTime);
    public delegate void ScriptEvent();
    public delegate void ScriptUpdateEvent(float elapsed, float elementTime);
    public delegate void StateDelegate(float elapsed);
    public delegate float TimerTick(float tickTime);
}
