/*
 * Wraps an existing Java object that implements the InneractiveAdListener interface so .NET code
 * can call it through IInneractiveAdListener. It also supplies the static entry points through
 * which Java calls reach a managed implementation. The constructor checks the handle's class, then
 * keeps a global reference to the object's runtime class. Each outgoing method looks up its Java
 * method ID on that class on first use, caches it, and calls it with no arguments. Each incoming
 * path pairs a lazily created static delegate with an n_ method that finds the managed object for
 * the Java handle and forwards the call, and Dispose releases the class reference.
 */
using System;
using Android.Runtime;

namespace Com.Inneractive.Api.Ads {
	[global::Android.Runtime.RegisterAttribute ("com/inneractive/api/ads/InneractiveAdListener", DoNotGenerateAcw=true)]
	internal class IInneractiveAdListenerInvoker : global::Java.Lang.Object, global::Com.Inneractive.Api.Ads.IInneractiveAdListener {
		/// <summary>
		/// Resolved once when the type initializes and used only by Validate, as the interface
		/// class that handles are tested against.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/inneractive/api/ads/InneractiveAdListener");

		/// <summary>
		/// Global reference to the wrapped object's actual runtime class, owned by this instance;
		/// method IDs are looked up against it, and Dispose releases it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed object for a Java handle, applying the given ownership transfer to
		/// that handle.
		/// </summary>
		public static new global::Com.Inneractive.Api.Ads.IInneractiveAdListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (handle, transfer);
		}

		/// <summary>
		/// Runs before the base constructor sees the handle. If the object does not implement the
		/// interface, it raises InvalidCastException naming the object's Java class, and no wrapper
		/// is built.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.inneractive.api.ads.InneractiveAdListener"));
			return handle;
		}

		/// <summary>
		/// The global reference is deleted and the field zeroed, so a second Dispose call skips the
		/// delete; the base dispose runs last.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass yields a local reference. It is promoted to a global one so it outlives
		/// the current JNI frame, and the local one is then deleted right away.
		/// </summary>
		public IInneractiveAdListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Gives the base class the runtime class captured in the constructor.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return this.class_ref; }
		}

		/// <summary>
		/// Reports this invoker type to the base class alongside ThresholdClass.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof (IInneractiveAdListenerInvoker); }
		}

#pragma warning disable 0169
		/// <summary>
		/// Cached delegate for the Java-to-.NET onIaAdClicked path; it stays null until the getter
		/// first runs.
		/// </summary>
		static Delegate cb_onIaAdClicked;
		/// <summary>
		/// Creates the wrapped delegate on the first call and returns that same instance
		/// afterwards. The cast fixes its shape to two pointers: the JNI environment and the Java
		/// object.
		/// </summary>
		static Delegate GetOnIaAdClickedHandler ()
		{
			if (cb_onIaAdClicked == null)
				cb_onIaAdClicked = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdClicked);
			return cb_onIaAdClicked;
		}

		/// <summary>
		/// Looks up the managed object bound to the Java handle without taking ownership of the
		/// reference (DoNotTransfer), then calls its OnIaAdClicked; each n_ method below follows
		/// the same steps.
		/// </summary>
		static void n_OnIaAdClicked (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdClicked ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for onIaAdClicked, which stays zero until the first call.
		/// </summary>
		IntPtr id_onIaAdClicked;
		/// <summary>
		/// On the first call only, looks up the ID by name with signature "()V" (no arguments, void
		/// result), then invokes it on the wrapped Java object; the other outgoing methods repeat
		/// this.
		/// </summary>
		public void OnIaAdClicked ()
		{
			if (id_onIaAdClicked == IntPtr.Zero)
				id_onIaAdClicked = JNIEnv.GetMethodID (class_ref, "onIaAdClicked", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdClicked);
		}

#pragma warning disable 0169
		/// <summary>
		/// Same lazy delegate cache as cb_onIaAdClicked, here for onIaAdExpand.
		/// </summary>
		static Delegate cb_onIaAdExpand;
		static Delegate GetOnIaAdExpandHandler ()
		{
			if (cb_onIaAdExpand == null)
				cb_onIaAdExpand = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdExpand);
			return cb_onIaAdExpand;
		}

		static void n_OnIaAdExpand (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdExpand ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdExpand;
		public void OnIaAdExpand ()
		{
			if (id_onIaAdExpand == IntPtr.Zero)
				id_onIaAdExpand = JNIEnv.GetMethodID (class_ref, "onIaAdExpand", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdExpand);
		}

#pragma warning disable 0169
		static Delegate cb_onIaAdExpandClosed;
		static Delegate GetOnIaAdExpandClosedHandler ()
		{
			if (cb_onIaAdExpandClosed == null)
				cb_onIaAdExpandClosed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdExpandClosed);
			return cb_onIaAdExpandClosed;
		}

		static void n_OnIaAdExpandClosed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdExpandClosed ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdExpandClosed;
		public void OnIaAdExpandClosed ()
		{
			if (id_onIaAdExpandClosed == IntPtr.Zero)
				id_onIaAdExpandClosed = JNIEnv.GetMethodID (class_ref, "onIaAdExpandClosed", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdExpandClosed);
		}

#pragma warning disable 0169
		static Delegate cb_onIaAdFailed;
		static Delegate GetOnIaAdFailedHandler ()
		{
			if (cb_onIaAdFailed == null)
				cb_onIaAdFailed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdFailed);
			return cb_onIaAdFailed;
		}

		static void n_OnIaAdFailed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdFailed ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdFailed;
		/// <summary>
		/// Forwards to the Java onIaAdFailed with no arguments, so no failure detail passes through
		/// this call.
		/// </summary>
		public void OnIaAdFailed ()
		{
			if (id_onIaAdFailed == IntPtr.Zero)
				id_onIaAdFailed = JNIEnv.GetMethodID (class_ref, "onIaAdFailed", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdFailed);
		}

#pragma warning disable 0169
		static Delegate cb_onIaAdReceived;
		static Delegate GetOnIaAdReceivedHandler ()
		{
			if (cb_onIaAdReceived == null)
				cb_onIaAdReceived = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdReceived);
			return cb_onIaAdReceived;
		}

		static void n_OnIaAdReceived (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdReceived ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdReceived;
		public void OnIaAdReceived ()
		{
			if (id_onIaAdReceived == IntPtr.Zero)
				id_onIaAdReceived = JNIEnv.GetMethodID (class_ref, "onIaAdReceived", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdReceived);
		}

#pragma warning disable 0169
		static Delegate cb_onIaAdResize;
		static Delegate GetOnIaAdResizeHandler ()
		{
			if (cb_onIaAdResize == null)
				cb_onIaAdResize = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdResize);
			return cb_onIaAdResize;
		}

		static void n_OnIaAdResize (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdResize ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdResize;
		public void OnIaAdResize ()
		{
			if (id_onIaAdResize == IntPtr.Zero)
				id_onIaAdResize = JNIEnv.GetMethodID (class_ref, "onIaAdResize", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdResize);
		}

#pragma warning disable 0169
		static Delegate cb_onIaAdResizeClosed;
		static Delegate GetOnIaAdResizeClosedHandler ()
		{
			if (cb_onIaAdResizeClosed == null)
				cb_onIaAdResizeClosed = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaAdResizeClosed);
			return cb_onIaAdResizeClosed;
		}

		static void n_OnIaAdResizeClosed (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaAdResizeClosed ();
		}
#pragma warning restore 0169

		IntPtr id_onIaAdResizeClosed;
		public void OnIaAdResizeClosed ()
		{
			if (id_onIaAdResizeClosed == IntPtr.Zero)
				id_onIaAdResizeClosed = JNIEnv.GetMethodID (class_ref, "onIaAdResizeClosed", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaAdResizeClosed);
		}

#pragma warning disable 0169
		static Delegate cb_onIaDefaultAdReceived;
		static Delegate GetOnIaDefaultAdReceivedHandler ()
		{
			if (cb_onIaDefaultAdReceived == null)
				cb_onIaDefaultAdReceived = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaDefaultAdReceived);
			return cb_onIaDefaultAdReceived;
		}

		static void n_OnIaDefaultAdReceived (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaDefaultAdReceived ();
		}
#pragma warning restore 0169

		IntPtr id_onIaDefaultAdReceived;
		public void OnIaDefaultAdReceived ()
		{
			if (id_onIaDefaultAdReceived == IntPtr.Zero)
				id_onIaDefaultAdReceived = JNIEnv.GetMethodID (class_ref, "onIaDefaultAdReceived", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaDefaultAdReceived);
		}

#pragma warning disable 0169
		/// <summary>
		/// Last of the nine delegate caches, for onIaDismissScreen, built the same way as the
		/// others.
		/// </summary>
		static Delegate cb_onIaDismissScreen;
		static Delegate GetOnIaDismissScreenHandler ()
		{
			if (cb_onIaDismissScreen == null)
				cb_onIaDismissScreen = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnIaDismissScreen);
			return cb_onIaDismissScreen;
		}

		static void n_OnIaDismissScreen (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Inneractive.Api.Ads.IInneractiveAdListener __this = global::Java.Lang.Object.GetObject<global::Com.Inneractive.Api.Ads.IInneractiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnIaDismissScreen ();
		}
#pragma warning restore 0169

		IntPtr id_onIaDismissScreen;
		/// <summary>
		/// Like the other methods, this resolves its ID against class_ref, which holds a class only
		/// between the constructor and Dispose.
		/// </summary>
		public void OnIaDismissScreen ()
		{
			if (id_onIaDismissScreen == IntPtr.Zero)
				id_onIaDismissScreen = JNIEnv.GetMethodID (class_ref, "onIaDismissScreen", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_onIaDismissScreen);
		}

	}
}
