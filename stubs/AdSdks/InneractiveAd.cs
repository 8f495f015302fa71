// Stand-in for the Inneractive Android SDK's InneractiveAd class: there is never an interstitial to display.
using Android.Content;

namespace Com.Inneractive.Api.Ads
{
    public static class InneractiveAd
    {
        /// <summary>
        /// Returns whether an ad was shown; never, so the listener is not called.
        /// </summary>
        public static bool DisplayInterstitialAd(Context context, Android.Views.View layout, string appId, IInneractiveAdListener listener)
        {
            return false;
        }
    }
}
