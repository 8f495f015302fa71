/*
 * Declares the callbacks a com/google/ads/AdListener receives over an ad's life: received, failed
 * with an error code, screen presented or dismissed, and leaving the application. Each callback
 * passes the IAd that raised it as p0.
 */
using Android.Runtime;

namespace Com.Google.Ads {
	[Register ("com/google/ads/AdListener", "", "Com.Google.Ads.IAdListenerInvoker")]
	public interface IAdListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		[Register ("onDismissScreen", "(Lcom/google/ads/Ad;)V", "GetOnDismissScreen_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, ClassLibrary1")]
		void OnDismissScreen (global::Com.Google.Ads.IAd p0);

		/// <summary>
		/// AdRequest$ErrorCode in the JNI signature is a Java nested class, surfaced here as
		/// AdRequest.ErrorCode, so p1 carries the failure reason.
		/// </summary>
		[Register ("onFailedToReceiveAd", "(Lcom/google/ads/Ad;Lcom/google/ads/AdRequest$ErrorCode;)V", "GetOnFailedToReceiveAd_Lcom_google_ads_Ad_Lcom_google_ads_AdRequest_ErrorCode_Handler:Com.Google.Ads.IAdListenerInvoker, ClassLibrary1")]
		void OnFailedToReceiveAd (global::Com.Google.Ads.IAd p0, Com.Google.Ads.AdRequest.ErrorCode p1);

		[Register ("onLeaveApplication", "(Lcom/google/ads/Ad;)V", "GetOnLeaveApplication_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, ClassLibrary1")]
		void OnLeaveApplication (global::Com.Google.Ads.IAd p0);

		[Register ("onPresentScreen", "(Lcom/google/ads/Ad;)V", "GetOnPresentScreen_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, ClassLibrary1")]
		void OnPresentScreen (global::Com.Google.Ads.IAd p0);

		/// <summary>
		/// Each method here returns void, matching the trailing V in its JNI signature.
		/// </summary>
		[Register ("onReceiveAd", "(Lcom/google/ads/Ad;)V", "GetOnReceiveAd_Lcom_google_ads_Ad_Handler:Com.Google.Ads.IAdListenerInvoker, ClassLibrary1")]
		void OnReceiveAd (global::Com.Google.Ads.IAd p0);
	}
}
