/*
 * Extends ICustomEventListener with two banner-only callbacks: a click, and a received ad that
 * hands over an android.view.View.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation.Customevent {
	[global::Android.Runtime.Register ("com/google/ads/mediation/customevent/CustomEventBannerListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker")]
	public interface ICustomEventBannerListener : global::Com.Google.Ads.Mediation.Customevent.ICustomEventListener, global::Android.Runtime.IJavaObject, global::System.IDisposable {
		[global::Android.Runtime.Register ("onClick", "()V", "GetOnClickHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker, ClassLibrary1")]
		void OnClick ();

		/// <summary>
		/// Unlike the interstitial listener's OnReceivedAd, this one takes the View as p0, per its
		/// (Landroid/view/View;)V signature.
		/// </summary>
		[global::Android.Runtime.Register ("onReceivedAd", "(Landroid/view/View;)V", "GetOnReceivedAd_Landroid_view_View_Handler:Com.Google.Ads.Mediation.Customevent.ICustomEventBannerListenerInvoker, ClassLibrary1")]
		void OnReceivedAd (global::Android.Views.View p0);
	}
}
