/*
 * Adds to IMediationAdapter an interstitial request and a show call with no arguments. Unlike the
 * banner adapter, it has no view getter and its request takes no AdSize.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationInterstitialAdapter", "", "Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker")]
	public interface IMediationInterstitialAdapter : global::Com.Google.Ads.Mediation.IMediationAdapter, global::Android.Runtime.IJavaObject, global::System.IDisposable {

		/// <summary>
		/// As in the banner adapter, p2 and p4 are typed Java.Lang.Object while the JNI signature
		/// declares MediationServerParameters and NetworkExtras, so callers must pass instances of
		/// those Java types.
		/// </summary>
		[Register ("requestInterstitialAd", "(Lcom/google/ads/mediation/MediationInterstitialListener;Landroid/app/Activity;Lcom/google/ads/mediation/MediationServerParameters;Lcom/google/ads/mediation/MediationAdRequest;Lcom/google/ads/mediation/NetworkExtras;)V", "GetRequestInterstitialAd_Lcom_google_ads_mediation_MediationInterstitialListener_Landroid_app_Activity_Lcom_google_ads_mediation_MediationServerParameters_Lcom_google_ads_mediation_MediationAdRequest_Lcom_google_ads_mediation_NetworkExtras_Handler:Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker, ClassLibrary1")]
		void RequestInterstitialAd (global::Com.Google.Ads.Mediation.IMediationInterstitialListener p0, global::Android.App.Activity p1, global::Java.Lang.Object p2, global::Com.Google.Ads.Mediation.MediationAdRequest p3, global::Java.Lang.Object p4);

		[Register ("showInterstitial", "()V", "GetShowInterstitialHandler:Com.Google.Ads.Mediation.IMediationInterstitialAdapterInvoker, ClassLibrary1")]
		void ShowInterstitial ();
	}
}
