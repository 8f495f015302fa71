// Stand-in for the AdBuddiz Android SDK binding (Com.Purplebrain.Adbuddiz.Sdk): there is never an ad to show.
using Android.App;

namespace Com.Purplebrain.Adbuddiz.Sdk
{
    public sealed class AdBuddizError
    {
    }

    public interface IAdBuddizDelegate
    {
        void DidClick();
        void DidFailToShowAd(AdBuddizError p0);
        void DidHideAd();
        void DidShowAd();
    }

    public static class AdBuddiz
    {
        public static IAdBuddizDelegate Delegate { get; set; }

        public static void CacheAds(Activity activity)
        {
        }

        public static bool IsReadyToShowAd(Activity activity)
        {
            return false;
        }

        public static void ShowAd(Activity activity)
        {
        }

        public static void OnDestroy()
        {
        }
    }
}
