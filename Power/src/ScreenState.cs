/*
 * Four screen lifecycle states. PowerMain gives input and covering only to screens in TransitionOn
 * or Active.
 */
namespace Power
{
    public enum ScreenState
    {
        TransitionOn = 0,
        Active = 1,
        TransitionOff = 2,
        Hidden = 3,
    }
}
