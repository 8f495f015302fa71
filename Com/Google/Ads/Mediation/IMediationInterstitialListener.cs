/*
 * Declares the events an interstitial mediation adapter reports: a received ad, a failure with an
 * error code, a screen presented or dismissed, and leaving the application. It mirrors
 * IMediationBannerListener without OnClick, and every callback takes the
 * IMediationInterstitialAdapter as p0.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationInterstitialListener", "", "Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker")]
	public interface IMediationInterstitialListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// Each connector string names a handler getter on IMediationInterstitialListenerInvoker in
		/// the ClassLibrary1 assembly, which the runtime uses to route Java calls to managed
		/// implementations.
		/// </summary>
		[Register ("onDismissScreen", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnDismissScreen_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, ClassLibrary1")]
		void OnDismissScreen (global::Com.Google.Ads.Mediation.IMediationInterstitialAdapter p0);

		/// <summary>
		/// The second argument is the Java nested class AdRequest$ErrorCode, mapped to
		/// AdRequest.ErrorCode, and no other callback here takes more than one argument.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_mediation_MediationInterstitialAdapter_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, ClassLibrary1")]
		void OnFailedToReceiveAd (global::Com.Google.Ads.Mediation.IMediationInterstitialAdapter p0, Com.Google.Ads.AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnLeaveApplication_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, ClassLibrary1")]
		void OnLeaveApplication (global::Com.Google.Ads.Mediation.IMediationInterstitialAdapter p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnPresentScreen_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, ClassLibrary1")]
		void OnPresentScreen (global::Com.Google.Ads.Mediation.IMediationInterstitialAdapter p0);

		/// <summary>
		/// Only the adapter is passed, with no view or ad object, per the
		/// (Lcom/google/ads/mediation/MediationInterstitialAdapter;)V signature.
		/// </summary>
		[Register ("onReceivedAd", "(Lcom/google/ads/mediation/MediationInterstitialAdapter;)V", "GetOnReceivedAd_Lcom_google_ads_mediation_MediationInterstitialAdapter_Handler:Com.Google.Ads.Mediation.IMediationInterstitialListenerInvoker, ClassLibrary1")]
		void OnReceivedAd (global::Com.Google.Ads.Mediation.IMediationInterstitialAdapter p0);
	}
}
