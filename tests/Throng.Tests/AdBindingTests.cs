/*
 * Checks that an InterstitialAd built for an activity accepts and drops ReceiveAd and
 * DismissScreen handlers without raising either event, and reports that no ad is ready.
 */
using System;
using Android.App;
using Com.Google.Ads;
using Xunit;

namespace Throng.Tests
{
    public class AdBindingTests
    {
        [Fact]
        public void InterstitialAdTakesAndDropsHandlersThroughTheBindingAndHasNoAdReady()
        {
            InterstitialAd ad = new InterstitialAd(new Activity(), "interstitial-unit");
            // Both handlers count into the same variable, so a raise of either event while
            // handlers are added or removed would leave it above zero.
            int received = 0;
            EventHandler<ReceiveAdEventArgs> onReceive = (s, e) => received++;
            EventHandler<DismissScreenEventArgs> onDismiss = (s, e) => received++;

            ad.ReceiveAd += onReceive;
            ad.DismissScreen += onDismiss;
            ad.ReceiveAd -= onReceive;
            ad.DismissScreen -= onDismiss;

            Assert.False(ad.IsReady);
            Assert.Equal(0, received);
        }
    }
}
