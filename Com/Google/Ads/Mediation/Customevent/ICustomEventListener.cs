/*
 * Declares the four callbacks shared by the banner and interstitial custom event listeners, which
 * both extend this interface: failure to receive an ad, a screen presented or dismissed, and
 * leaving the application.
 */
using Android.Runtime;


namespace Com.Google.Ads.Mediation.Customevent {
	[global::Android.Runtime.Register ("com/google/ads/mediation/customevent/CustomEventListener", "", "Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker")]
	public interface ICustomEventListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {

		[global::Android.Runtime.Register ("onDismissScreen", "()V", "GetOnDismissScreenHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, ClassLibrary1")]
		void OnDismissScreen ();

		/// <summary>
		/// This OnFailedToReceiveAd takes no arguments, so unlike the IAdListener and mediation
		/// listener versions it carries no ErrorCode.
		/// </summary>
		[global::Android.Runtime.Register ("onFailedToReceiveAd", "()V", "GetOnFailedToReceiveAdHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, ClassLibrary1")]
		void OnFailedToReceiveAd ();

		[global::Android.Runtime.Register ("onLeaveApplication", "()V", "GetOnLeaveApplicationHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, ClassLibrary1")]
		void OnLeaveApplication ();

		[global::Android.Runtime.Register ("onPresentScreen", "()V", "GetOnPresentScreenHandler:Com.Google.Ads.Mediation.Customevent.ICustomEventListenerInvoker, ClassLibrary1")]
		void OnPresentScreen ();
	}

}
