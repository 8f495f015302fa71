/*
 * Declares the Java CustomEventBanner interface, whose one method asks a custom event for a banner
 * ad and hands it an ICustomEventBannerListener for the outcome.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation.Customevent {
	[global::Android.Runtime.Register ("com/google/ads/mediation/customevent/CustomEventBanner", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventBannerInvoker")]
	public interface ICustomEventBanner : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// The JNI signature fixes the argument order as listener, Activity, two strings, AdSize,
		/// then MediationAdRequest, and the managed parameters p0 to p5 follow that order.
		/// </summary>
		[global::Android.Runtime.Register ("requestBannerAd", "(Lcom/google/ads/mediation/customevent/CustomEventBannerListener;Landroid/app/Activity;Ljava/lang/String;Ljava/lang/String;Lcom/google/ads/AdSize;Lcom/google/ads/mediation/MediationAdRequest;)V", "GetRequestBannerAd_Lcom_google_ads_mediation_customevent_CustomEventBannerListener_Landroid_app_Activity_Ljava_lang_String_Ljava_lang_String_Lcom_google_ads_AdSize_Lcom_google_ads_mediation_MediationAdRequest_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerInvoker, ClassLibrary1")]
		void RequestBannerAd (global::Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListener p0, global::Android.App.Activity p1, string p2, string p3, global::Com.Google.Ads.AdSize p4, global::Com.Google.Ads.Mediation.MediationAdRequest p5);
	}
}
