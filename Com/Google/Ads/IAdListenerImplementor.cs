/*
 * Carries five ad-listener callbacks from Java into managed EventHandler delegates. Each callback
 * has its own EventArgs class, which holds the callback's arguments unchanged. The implementor
 * builds the matching EventArgs and invokes the matching handler field. Every handler receives the
 * sender object that was given at construction, not the ad. __IsEmpty tells the owner when all
 * five handler fields have been cleared.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	// event args for com.google.ads.AdListener.onDismissScreen
	public partial class DismissScreenEventArgs : global::System.EventArgs {

		public DismissScreenEventArgs (global::Com.Google.Ads.IAd p0)
		{
			this.p0 = p0;
		}

		global::Com.Google.Ads.IAd p0;
		public global::Com.Google.Ads.IAd P0 {
			get { return p0; }
		}
	}

	// event args for com.google.ads.AdListener.onFailedToReceiveAd
	public partial class FailedToReceiveAdEventArgs : global::System.EventArgs {

		/// <summary>
		/// P0 is the ad and P1 is the error code, in the same order as the Java callback passes
		/// them.
		/// </summary>
		public FailedToReceiveAdEventArgs (global::Com.Google.Ads.IAd p0, global::Com.Google.Ads.AdRequest.ErrorCode p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		global::Com.Google.Ads.IAd p0;
		public global::Com.Google.Ads.IAd P0 {
			get { return p0; }
		}

		global::Com.Google.Ads.AdRequest.ErrorCode p1;
		public global::Com.Google.Ads.AdRequest.ErrorCode P1 {
			get { return p1; }
		}
	}

	// event args for com.google.ads.AdListener.onLeaveApplication
	public partial class LeaveApplicationEventArgs : global::System.EventArgs {

		public LeaveApplicationEventArgs (global::Com.Google.Ads.IAd p0)
		{
			this.p0 = p0;
		}

		global::Com.Google.Ads.IAd p0;
		public global::Com.Google.Ads.IAd P0 {
			get { return p0; }
		}
	}

	// event args for com.google.ads.AdListener.onPresentScreen
	public partial class PresentScreenEventArgs : global::System.EventArgs {

		public PresentScreenEventArgs (global::Com.Google.Ads.IAd p0)
		{
			this.p0 = p0;
		}

		global::Com.Google.Ads.IAd p0;
		public global::Com.Google.Ads.IAd P0 {
			get { return p0; }
		}
	}

	// event args for com.google.ads.AdListener.onReceiveAd
	public partial class ReceiveAdEventArgs : global::System.EventArgs {

		public ReceiveAdEventArgs (global::Com.Google.Ads.IAd p0)
		{
			this.p0 = p0;
		}

		global::Com.Google.Ads.IAd p0;
		public global::Com.Google.Ads.IAd P0 {
			get { return p0; }
		}
	}

	/// <summary>
	/// The Java listener behind InterstitialAd's five ad events. Each Java callback raises the
	/// matching handler with the ad as sender.
	/// </summary>
	[global::Android.Runtime.Register ("mono/com/google/ads/AdListenerImplementor")]
	internal sealed class IAdListenerImplementor : global::Java.Lang.Object, IAdListener {

		object sender;

		/// <summary>
		/// The Java object is created first through its parameterless Java constructor, and this
		/// peer takes ownership of the returned local reference. Creation is finished only after
		/// the managed peer exists, so the Java object and its peer are linked before any callback
		/// can arrive.
		/// </summary>
		public IAdListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/google/ads/AdListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			// sender stays fixed for the object's whole life, and every handler receives it as its
			// first argument.
			this.sender = sender;
		}

#pragma warning disable 0649
		public EventHandler<DismissScreenEventArgs> OnDismissScreenHandler;
#pragma warning restore 0649

		public void OnDismissScreen (global::Com.Google.Ads.IAd p0)
		{
			// Reading the field once into a local means that a handler removed between the null
			// check and the call cannot cause a null dereference. The same pattern is used in
			// every callback below.
			var __h = OnDismissScreenHandler;
			if (__h != null)
				__h (sender, new DismissScreenEventArgs (p0));
		}

#pragma warning disable 0649
		public EventHandler<FailedToReceiveAdEventArgs> OnFailedToReceiveAdHandler;
#pragma warning restore 0649

		/// <summary>
		/// When no handler is set, the callback does nothing. The arguments are passed through
		/// without any checks.
		/// </summary>
		public void OnFailedToReceiveAd (global::Com.Google.Ads.IAd p0, global::Com.Google.Ads.AdRequest.ErrorCode p1)
		{
			var __h = OnFailedToReceiveAdHandler;
			if (__h != null)
				__h (sender, new FailedToReceiveAdEventArgs (p0, p1));
		}

#pragma warning disable 0649
		public EventHandler<LeaveApplicationEventArgs> OnLeaveApplicationHandler;
#pragma warning restore 0649

		public void OnLeaveApplication (global::Com.Google.Ads.IAd p0)
		{
			var __h = OnLeaveApplicationHandler;
			if (__h != null)
				__h (sender, new LeaveApplicationEventArgs (p0));
		}

#pragma warning disable 0649
		public EventHandler<PresentScreenEventArgs> OnPresentScreenHandler;
#pragma warning restore 0649

		public void OnPresentScreen (global::Com.Google.Ads.IAd p0)
		{
			var __h = OnPresentScreenHandler;
			if (__h != null)
				__h (sender, new PresentScreenEventArgs (p0));
		}

#pragma warning disable 0649
		public EventHandler<ReceiveAdEventArgs> OnReceiveAdHandler;
#pragma warning restore 0649

		public void OnReceiveAd (global::Com.Google.Ads.IAd p0)
		{
			var __h = OnReceiveAdHandler;
			if (__h != null)
				__h (sender, new ReceiveAdEventArgs (p0));
		}

		/// <summary>
		/// True when no event has a handler left, so the listener can be unset.
		/// </summary>
		internal static bool __IsEmpty (IAdListenerImplementor value)
		{
			// A single non-null handler makes the result false. For example, when only
			// OnReceiveAdHandler is set, the method returns false.
			return value.OnDismissScreenHandler == null && value.OnFailedToReceiveAdHandler == null && value.OnLeaveApplicationHandler == null && value.OnPresentScreenHandler == null && value.OnReceiveAdHandler == null;
		}
	}
}
