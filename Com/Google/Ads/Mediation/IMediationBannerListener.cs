/*
 * Declares the six events a banner mediation adapter reports: a click, a received ad, a failure
 * with an error code, a screen presented or dismissed, and leaving the application. Each callback
 * takes the IMediationBannerAdapter as p0, so one listener can tell which adapter raised the
 * event.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationBannerListener", "", "Com.Google.Ads.Mediation.IMediationBannerListenerInvoker")]
	public interface IMediationBannerListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// Every JNI signature in this interface begins with
		/// Lcom/google/ads/mediation/MediationBannerAdapter;, which is why p0 is always the managed
		/// IMediationBannerAdapter.
		/// </summary>
		[Register ("onClick", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnClick_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnClick (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0);

		[Register ("onDismissScreen", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnDismissScreen_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnDismissScreen (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0);

		/// <summary>
		/// Only this callback has a second argument: the Java nested class AdRequest$ErrorCode,
		/// surfaced as AdRequest.ErrorCode.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/mediation/MediationBannerAdapter;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_mediation_MediationBannerAdapter_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnFailedToReceiveAd (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0, Com.Google.Ads.AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnLeaveApplication_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnLeaveApplication (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnPresentScreen_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnPresentScreen (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0);

		/// <summary>
		/// Receives the adapter rather than a View, and the banner can be read from the adapter's
		/// BannerView property.
		/// </summary>
		[Register ("onReceivedAd", "(Lcom/google/ads/mediation/MediationBannerAdapter;)V", "GetOnReceivedAd_Lcom_google_ads_mediation_MediationBannerAdapter_Handler:Com.Google.Ads.Mediation.IMediationBannerListenerInvoker, ClassLibrary1")]
		void OnReceivedAd (global::Com.Google.Ads.Mediation.IMediationBannerAdapter p0);
	}
}
