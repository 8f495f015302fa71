/*
 * Names three animation command kinds: play, stop and reset.
 */
namespace Throng
{
    public enum CustomCommandType
    {
        PlayAnim,
        StopAnim,
        ResetAnim
    }
}
