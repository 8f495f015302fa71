/*
 * Enabled or Disabled, or enabled only in the free or full version.
 */
namespace Throng
{
    public enum MessageStatus
    {
        Enabled,
        EnabledInFreeVersion,
        EnabledInFullVersion,
        Disabled
    }
}
