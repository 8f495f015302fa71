/*
 * Bridges listener callbacks from Java into .NET events. The constructor creates a Java peer
 * instance of the registered class. Each On... method, when called on that peer, raises the
 * matching public EventHandler field with the stored sender. Fields start null, so a callback with
 * nothing attached does nothing.
 */
using System;
using Android.Runtime;

namespace Com.Inneractive.Api.Ads {
	[global::Android.Runtime.Register ("mono/com/inneractive/api/ads/InneractiveAdListenerImplementor")]
	internal sealed class IInneractiveAdListenerImplementor : global::Java.Lang.Object, global::Com.Inneractive.Api.Ads.IInneractiveAdListener {
		object sender;
		public EventHandler OnIaAdClickedHandler;
		public EventHandler OnIaAdExpandHandler;
		public EventHandler OnIaAdExpandClosedHandler;
		public EventHandler OnIaAdFailedHandler;
		public EventHandler OnIaAdReceivedHandler;
		public EventHandler OnIaAdResizeHandler;
		public EventHandler OnIaAdResizeClosedHandler;
		public EventHandler OnIaDefaultAdReceivedHandler;
		public EventHandler OnIaDismissScreenHandler;
		/// <summary>
		/// Returns true only when all nine handler fields are null, meaning no subscriber remains;
		/// attaching just OnIaAdFailedHandler, for example, makes it return false.
		/// </summary>
		internal static bool __IsEmpty (IInneractiveAdListenerImplementor value)
		{
			return value.OnIaAdClickedHandler == null && value.OnIaAdExpandHandler == null && value.OnIaAdExpandClosedHandler == null && value.OnIaAdFailedHandler == null && value.OnIaAdReceivedHandler == null && value.OnIaAdResizeHandler == null && value.OnIaAdResizeClosedHandler == null && value.OnIaDefaultAdReceivedHandler == null && value.OnIaDismissScreenHandler == null;
		}

		/// <summary>
		/// Construction happens in two steps. StartCreateInstance creates the Java object for the
		/// no-argument "()V" constructor and returns a local reference, which the base takes over
		/// (TransferLocalRef). FinishCreateInstance then runs that constructor on the now-bound
		/// handle.
		/// </summary>
		public IInneractiveAdListenerImplementor (object sender)
			: base (
				global::Android.Runtime.JNIEnv.StartCreateInstance ("mono/com/inneractive/api/ads/InneractiveAdListenerImplementor", "()V"),
				JniHandleOwnership.TransferLocalRef)
		{
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((global::Java.Lang.Object) this).Handle, "()V");
			// The sender is stored after the Java object exists and is passed unchanged to every
			// handler invocation.
			this.sender = sender;
		}

		public void OnIaAdClicked ()
		{
			// Each callback builds a fresh EventArgs, and the ?. operator skips a null handler
			// field instead of throwing; every method below follows the same pattern.
			OnIaAdClickedHandler?.Invoke (this.sender, new EventArgs ());
		}



		public void OnIaAdExpand ()
		{
			OnIaAdExpandHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaAdExpandClosed ()
		{
			OnIaAdExpandClosedHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaAdFailed ()
		{
			OnIaAdFailedHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaAdReceived ()
		{
			OnIaAdReceivedHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaAdResize ()
		{
			OnIaAdResizeHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaAdResizeClosed ()
		{
			OnIaAdResizeClosedHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaDefaultAdReceived ()
		{
			OnIaDefaultAdReceivedHandler?.Invoke (this.sender, new EventArgs ());
		}


		public void OnIaDismissScreen ()
		{
			OnIaDismissScreenHandler?.Invoke (this.sender, new EventArgs ());
		}

	}
}
