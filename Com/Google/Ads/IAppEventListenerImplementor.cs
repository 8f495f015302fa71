/*
 * Passes the Java app-event callback to a single managed EventHandler. OnAppEvent wraps its two
 * strings, in their callback order, into an AppEventEventArgs. It then invokes Handler with the
 * sender that was fixed at construction. When Handler is null, the call does nothing.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	// event args for com.google.ads.AppEventListener.onAppEvent
	public partial class AppEventEventArgs : global::System.EventArgs {

		public AppEventEventArgs (string p0, string p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		string p0;
		public string P0 {
			get { return p0; }
		}

		string p1;
		public string P1 {
			get { return p1; }
		}
	}

	/// <summary>
	/// The Java listener behind InterstitialAd's AppEvent event: the event name and its data
	/// arrive as two strings.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/google/ads/AppEventListenerImplementor")]
	internal sealed class IAppEventListenerImplementor : global::Java.Lang.Object, IAppEventListener {

		object sender;

		public IAppEventListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/google/ads/AppEventListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			this.sender = sender;
		}

#pragma warning disable 0649
		public EventHandler<AppEventEventArgs> Handler;
#pragma warning restore 0649

		public void OnAppEvent (string p0, string p1)
		{
			// The local copy stops a concurrent unsubscribe from nulling the field between the
			// check and the call.
			var __h = Handler;
			if (__h != null)
				__h (sender, new AppEventEventArgs (p0, p1));
		}

		internal static bool __IsEmpty (IAppEventListenerImplementor value)
		{
			// Returns true only when Handler is null.
			return value.Handler == null;
		}
	}
}
