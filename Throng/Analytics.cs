
/*
 * Holds one static switch, ForceDisableSending, which other code can set and read. It starts as
 * false.
 */
namespace Throng
{
    public static class Analytics
    {        
        static bool forceDisableSending = false;
        public static bool ForceDisableSending
        {
            set
            {
                forceDisableSending = value;
            }
            get
            {
                return forceDisableSending;
            }
        }

    }
}
