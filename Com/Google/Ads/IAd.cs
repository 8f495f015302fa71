/*
 * Declares the managed face of the Java interface com/google/ads/Ad: an ad that can be loaded with
 * an AdRequest, stopped, queried for readiness and given a listener for its events.
 */
using Android.Runtime;

namespace Com.Google.Ads {
	[Register ("com/google/ads/Ad", "", "Com.Google.Ads.IAdInvoker")]
	public interface IAd : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// The JNI signature ()Z marks a Java method with no arguments that returns a boolean.
		/// </summary>
		bool IsReady { [Register ("isReady", "()Z", "GetIsReadyHandler:Com.Google.Ads.IAdInvoker, ClassLibrary1")] get; }

		[Register ("loadAd", "(Lcom/google/ads/AdRequest;)V", "GetLoadAd_Lcom_google_ads_AdRequest_Handler:Com.Google.Ads.IAdInvoker, ClassLibrary1")]
		void LoadAd (global::Com.Google.Ads.AdRequest p0);

		[Register ("setAdListener", "(Lcom/google/ads/AdListener;)V", "GetSetAdListener_Lcom_google_ads_AdListener_Handler:Com.Google.Ads.IAdInvoker, ClassLibrary1")]
		void SetAdListener (global::Com.Google.Ads.IAdListener p0);

		[Register ("stopLoading", "()V", "GetStopLoadingHandler:Com.Google.Ads.IAdInvoker, ClassLibrary1")]
		void StopLoading ();
	}
}
