/*
 * Declares nine callbacks of the Java InneractiveAdListener, none of which take arguments: ad
 * received (normal or default), failed, clicked, expanded and expand closed, resized and resize
 * closed, and screen dismissed. Every method has the ()V signature, so no ad object, view or error
 * detail is passed, and an implementation learns only which event occurred.
 */
using Android.Runtime;

namespace Com.Inneractive.Api.Ads {
	[global::Android.Runtime.Register ("com/inneractive/api/ads/InneractiveAdListener", "", "Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker")]
	public interface IInneractiveAdListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		/// <summary>
		/// Connector strings use the same handler-naming pattern with no argument suffix, since
		/// none of these methods takes arguments.
		/// </summary>
		[global::Android.Runtime.Register ("onIaAdClicked", "()V", "GetOnIaAdClickedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdClicked ();

		/// <summary>
		/// Expand and resize each have a matching Closed callback, giving an open and a close event
		/// for each state.
		/// </summary>
		[global::Android.Runtime.Register ("onIaAdExpand", "()V", "GetOnIaAdExpandHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdExpand ();

		[global::Android.Runtime.Register ("onIaAdExpandClosed", "()V", "GetOnIaAdExpandClosedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdExpandClosed ();

		[global::Android.Runtime.Register ("onIaAdFailed", "()V", "GetOnIaAdFailedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdFailed ();

		[global::Android.Runtime.Register ("onIaAdReceived", "()V", "GetOnIaAdReceivedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdReceived ();

		[global::Android.Runtime.Register ("onIaAdResize", "()V", "GetOnIaAdResizeHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdResize ();

		[global::Android.Runtime.Register ("onIaAdResizeClosed", "()V", "GetOnIaAdResizeClosedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdResizeClosed ();

		/// <summary>
		/// A default ad has its own callback, separate from OnIaAdReceived.
		/// </summary>
		[global::Android.Runtime.Register ("onIaDefaultAdReceived", "()V", "GetOnIaDefaultAdReceivedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaDefaultAdReceived ();

		[global::Android.Runtime.Register ("onIaDismissScreen", "()V", "GetOnIaDismissScreenHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaDismissScreen ();
	}
}
