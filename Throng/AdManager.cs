#define CROSS_PROMO
#define HOUSE_ADS
#define INNERACTIVE
#define ADBUDDIZ
#define ADMOB
#define STAT_LOG

using System;
using System.Collections.Generic;
using Arands.Core;

namespace Throng
{
    public class AdManager : Java.Lang.Object
    {
        const string INNERACTIVE_APPLICATION_ID = "YOUR_INNERACTIVE_APP_ID";
        const string ADMOB_INTERSTITIAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";
        static AdManager instance;

        // List of providers to cycle through, cross off ones that fail, stop when a success
        List<AdProvider> providers = new List<AdProvider>{
                AdProvider.AdBuddiz,
                AdProvider.AdMob,
                AdProvider.RevMob,
                AdProvider.Inneractive,
                AdProvider.House,
            };
        int[] failedCounts = new int[5];
        const int failLimit = 5;

        public System.Action FullscreenAdDismissed;
        public int AdRefreshCount;

        public static AdManager Instance {
            get {
                if (instance == null)
                    instance = new AdManager();
                return instance;
            }
            set {
                instance = value;
            }
        }

        AdManager()
        {
        }

        public void GameActivated()
        {
        }

        void OnFullscreenAdDismissed()
        {
            if (FullscreenAdDismissed != null)
                FullscreenAdDismissed();

            RefreshFullscreenAd();
        }

        public void SetProviders(string providerNamesList)
        {
            if (string.IsNullOrEmpty(providerNamesList))
                return;

            providers.Clear();

            string[] pnames = providerNamesList.Split(',');
            foreach (string s in pnames)
            {
                if (string.IsNullOrEmpty(s))
                    continue;

                AdProvider pr;
                if (System.Enum.TryParse(s, out pr))
                {
                    providers.Add(pr);
                }
            }

            if (AdRefreshCount == 0)
                RefreshFullscreenAd();
        }

        Android.App.Activity mainActivity;

        Com.Google.Ads.AdView adView;
        Com.Google.Ads.InterstitialAd adMobInterstitial;

        InneractiveListener inneractiveListener;
        bool adMobInterstitialReady;
        bool isShowingAdMobInterstitial;

        public void CreateAds(Android.App.Activity activity)
        {
            this.mainActivity = activity;

            adMobInterstitial = new Com.Google.Ads.InterstitialAd(activity, ADMOB_INTERSTITIAL_ID);
            adMobInterstitial.DismissScreen += new EventHandler<Com.Google.Ads.DismissScreenEventArgs>(interstitial_DismissScreen);
            adMobInterstitial.LeaveApplication += new EventHandler<Com.Google.Ads.LeaveApplicationEventArgs>(interstitial_LeaveApplication);
            adMobInterstitial.ReceiveAd += new EventHandler<Com.Google.Ads.ReceiveAdEventArgs>(adMobInterstitial_ReceiveAd);

            inneractiveListener = new InneractiveListener(this);

            Com.Purplebrain.Adbuddiz.Sdk.AdBuddiz.CacheAds(mainActivity);
            Com.Purplebrain.Adbuddiz.Sdk.AdBuddiz.Delegate = new AdBuddizDelegate(this);
        }

        // Event Listeners
        void adMobInterstitial_ReceiveAd(object sender, Com.Google.Ads.ReceiveAdEventArgs e)
        {
            adMobInterstitialReady = e.P0.IsReady;
        }

        void interstitial_LeaveApplication(object sender, Com.Google.Ads.LeaveApplicationEventArgs e)
        {
            OnFullscreenAdDismissed();
            RefreshFullscreenAd();
        }

        void interstitial_DismissScreen(object sender, Com.Google.Ads.DismissScreenEventArgs e)
        {
            OnFullscreenAdDismissed();
            RefreshFullscreenAd();
        }

        public bool ShowAdMobInterstitial()
        {
            if (adMobInterstitial != null && adMobInterstitialReady)
            {
                adMobInterstitialReady = false;
                adMobInterstitial.Show();
                isShowingAdMobInterstitial = true;
                OnlineScores.LogStat(OnlineScores.CustomStat.AdShownAdmob);
                return true;
            }
            OnlineScores.LogStat(OnlineScores.CustomStat.AdFailedAdmob);
            return false;
        }

        internal void OnFullScreenAdDismissed()
        {
            if (FullscreenAdDismissed != null)
                FullscreenAdDismissed();
        }

        public bool ShowFullscreenAd()
        {
            isShowingAdMobInterstitial = false;

            while (providers.Count > 0 && providers[0] != AdProvider.House)
            {
                switch (providers[0])
                {
                    case AdProvider.AdMob:
                        if (ShowAdMobInterstitial())
                            return true;
                        else
                            MoveToNextProvider();
                        break;
                    case AdProvider.RevMob:
                        MoveToNextProvider();
                        break;
                    case AdProvider.Inneractive:
                        if (ShowInneractive())
                            return true;
                        else
                            MoveToNextProvider();
                        break;
                    case AdProvider.AdBuddiz:
                        if (ShowAdBuddiz())
                            return true;
                        else
                            MoveToNextProvider();
                        break;
                }
            }

            ShowHouse();
            if (providers.Count > 0)
                MoveToNextProvider();

            return true;
        }

        public bool ForceNextProvider()
        {
            OnlineScores.LogStat(OnlineScores.CustomStat.AdForcedNext);
            MoveToNextProvider();
            return ShowFullscreenAd();
        }

        void MoveToNextProvider()
        {
            AdProvider pr = providers[0];
            providers.RemoveAt(0);
            failedCounts[(int)pr]++;
            if (pr == AdProvider.House || failedCounts[(int)pr] < failLimit)
                providers.Add(pr);
        }

        public void RefreshFullscreenAd()
        {
            AdRefreshCount++;
            // Once the ads exist, the interstitial is loaded ahead whenever AdMob is in the list,
            // so it is ready when its turn comes.
            if (adMobInterstitial != null && providers.Contains(AdProvider.AdMob))
                RefreshAdMobInterstitial();
        }

        bool ShowHouse()
        {
            var screen = Engine.Instance.GameScreens.GetScreen<FullVersionScreen>();
            screen.Activate();
            screen.OnCancelAction = OnFullscreenAdDismissed;
            OnlineScores.LogStat(OnlineScores.CustomStat.AdShownHouse);
            return true;
        }

        bool ShowInneractive()
        {
            bool ret = false;
#if INNERACTIVE
            ret = Com.Inneractive.Api.Ads.InneractiveAd.DisplayInterstitialAd(mainActivity, null, INNERACTIVE_APPLICATION_ID, inneractiveListener);
            if (ret == true)
                OnlineScores.LogStat(OnlineScores.CustomStat.AdShownInneractive);
            else
                OnlineScores.LogStat(OnlineScores.CustomStat.AdFailedInneractive);
#endif
            return ret;
        }

        bool ShowAdBuddiz()
        {
#if ADBUDDIZ
            if (Com.Purplebrain.Adbuddiz.Sdk.AdBuddiz.IsReadyToShowAd(mainActivity))
            {
                Com.Purplebrain.Adbuddiz.Sdk.AdBuddiz.ShowAd(mainActivity);
                OnlineScores.LogStat(OnlineScores.CustomStat.AdShownBuddiz);
                return true;
            }
            else
            {
                OnlineScores.LogStat(OnlineScores.CustomStat.AdFailedBuddiz);
                return false;
            }
#else
            return false;
#endif
        }

        void RefreshAdMobInterstitial()
        {
            mainActivity.RunOnUiThread(() =>
            {
                adMobInterstitialReady = false;
                Com.Google.Ads.AdRequest ar = new Com.Google.Ads.AdRequest();
                adMobInterstitial.LoadAd(ar);
            });
        }

        void adMobInterstitial_WillLeaveApplication(object sender, EventArgs e)
        {
            OnFullScreenAdDismissed();
            RefreshAdMobInterstitial();
        }

        void adMobInterstitial_DidDismissScreen(object sender, EventArgs e)
        {
            OnFullScreenAdDismissed();
            RefreshAdMobInterstitial();
        }

        public void OnDestroy()
        {
            if (adMobInterstitial != null)
            {
                adMobInterstitial.Dispose();
                adMobInterstitial = null;
            }
            if (adView != null)
            {
                adView.Destroy();
                adView = null;
            }
            if (inneractiveListener != null)
            {
                inneractiveListener.Dispose();
                inneractiveListener = null;
            }
#if ADBUDDIZ
            Com.Purplebrain.Adbuddiz.Sdk.AdBuddiz.OnDestroy();
#endif
        }

        class InneractiveListener : Java.Lang.Object, Com.Inneractive.Api.Ads.IInneractiveAdListener
        {
            AdManager adManager;
            public InneractiveListener(AdManager mgr)
            {
                adManager = mgr;
            }

            public void OnIaAdClicked()
            {
                adManager.OnFullscreenAdDismissed();
            }

            public void OnIaDismissScreen()
            {
                adManager.OnFullscreenAdDismissed();
            }

            public void OnIaAdExpand()
            {
            }

            public void OnIaAdExpandClosed()
            {
            }

            public void OnIaAdFailed()
            {
            }

            public void OnIaAdReceived()
            {
            }

            public void OnIaAdResize()
            {
            }

            public void OnIaAdResizeClosed()
            {
            }

            public void OnIaDefaultAdReceived()
            {
            }
        }

        class AdBuddizDelegate : Java.Lang.Object, Com.Purplebrain.Adbuddiz.Sdk.IAdBuddizDelegate
        {
            AdManager adManager;

            public AdBuddizDelegate(AdManager mgr)
            {
                adManager = mgr;
            }

            public void DidClick()
            {
                adManager.OnFullscreenAdDismissed();
            }

            public void DidFailToShowAd(Com.Purplebrain.Adbuddiz.Sdk.AdBuddizError p0)
            {
                if (adManager.providers.Count > 0 && adManager.providers[0] == AdProvider.AdBuddiz)
                    adManager.MoveToNextProvider();
                adManager.OnFullscreenAdDismissed();
            }

            public void DidHideAd()
            {
                adManager.OnFullscreenAdDismissed();
            }

            public void DidShowAd()
            {
            }
        }
    }
}
