/*
 * Binds the Java CustomEventInterstitial interface, which pairs a request method taking a
 * listener, an Activity, two strings and a MediationAdRequest with a separate show method that
 * takes no arguments.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation.Customevent {
	[global::Android.Runtime.Register ("com/google/ads/mediation/customevent/CustomEventInterstitial", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker")]
	public interface ICustomEventInterstitial : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// Unlike the banner request, this signature has no AdSize argument, so p4 is the
		/// MediationAdRequest.
		/// </summary>
		[global::Android.Runtime.Register ("requestInterstitialAd", "(Lcom/google/ads/mediation/customevent/CustomEventInterstitialListener;Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Lcom/google/ads/mediation/MediationAdRequest;)V", "GetRequestInterstitialAd_Lcom_google_ads_mediation_customevent_CustomEventInterstitialListener_Landroid_app_Activity_Ljava_lang_String_Ljava_lang_String_Lcom_google_ads_mediation_MediationAdRequest_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker, ClassLibrary1")]
		void RequestInterstitialAd (global::Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialListener p0, global::Android.App.Activity p1, string p2, string p3, global::Com.Google.Ads.Mediation.MediationAdRequest p4);

		/// <summary>
		/// The ()V signature means no arguments and no return value, so nothing about the shown ad
		/// comes back from this call itself.
		/// </summary>
		[global::Android.Runtime.Register ("showInterstitial", "()V", "GetShowInterstitialHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialInvoker, ClassLibrary1")]
		void ShowInterstitial ();
	}
}
