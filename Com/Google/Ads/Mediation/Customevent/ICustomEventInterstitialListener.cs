/*
 * Extends ICustomEventListener with an interstitial OnReceivedAd that, per its ()V signature,
 * takes no arguments, unlike the banner listener's version, which passes a View.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation.Customevent {
	[global::Android.Runtime.Register ("com/google/ads/mediation/customevent/CustomEventInterstitialListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialListenerInvoker")]
	public interface ICustomEventInterstitialListener : global::Com.Google.Ads.Mediation.Customevent.ICustomEventListener, global::Android.Runtime.IJavaObject, global::System.IDisposable {
		[global::Android.Runtime.Register ("onReceivedAd", "()V", "GetOnReceivedAdHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventInterstitialListenerInvoker, ClassLibrary1")]
		void OnReceivedAd ();
	}
}
