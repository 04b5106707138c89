/*
 * Names mission fail causes; Abort is 0 and ManualRespawn is 3.
 */
namespace Solar2
{
    public enum MissionFailReason
    {
        Abort,
        PlayerDestroyed,
        PlayerControlChange,
        ManualRespawn
    }
}
