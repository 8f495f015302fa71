/*
 * Wraps the Java class com/google/ads/InterstitialAd so managed code can construct it, load a
 * request, check readiness, show it, stop loading and attach listeners. Each managed member looks
 * up its JNI method ID once, caches it in a static field, and then calls Java either virtually
 * (plain InterstitialAd) or nonvirtually on the bound Java class (managed subclasses). The n_*
 * static methods, reached through their Get*Handler factories, carry calls the other way: Java
 * invokes the registered native callback, which finds the managed wrapper for the Java object and
 * calls the virtual managed member. The C# events share one listener implementor per listener
 * kind, held weakly, and install or clear it through SetAdListener or SetAppEventListener.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	/// <summary>
	///  An interstitial ad that can be displayed full-screen over the application's 
	///  content.
	/// </summary>
	/// <java-name>
	/// com/google/ads/InterstitialAd
	/// </java-name>
	[global::Android.Runtime.Register ("com/google/ads/InterstitialAd", DoNotGenerateAcw=true)]
	public class InterstitialAd : global::Java.Lang.Object, global::Com.Google.Ads.IAd{
		/// <summary>
		/// JNI reference for the Java class, filled on the first read of class_ref; FindClass takes
		/// it by ref so later reads reuse the stored value.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/InterstitialAd", ref java_class_handle);
			}
		}
		/// <summary>
		/// The Java class and managed type used by the dispatch checks below: when GetType() equals
		/// ThresholdType the call goes to Java virtually, otherwise nonvirtually on ThresholdClass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (InterstitialAd); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java reference; transfer says whether this
		/// wrapper takes over that JNI reference or leaves it with the caller.
		/// </summary>
		protected InterstitialAd (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		/// <summary>
		/// Constructor ID for the three-argument form, zero until InterstitialAd itself is first
		/// constructed directly.
		/// </summary>
		static IntPtr id_ctor_Landroid_app_Activity_Ljava_lang_String_Z;
		[Register (".ctor", "(Landroid/app/Activity;Ljava/lang/String;Z)V", "")]
		public unsafe InterstitialAd (global::Android.App.Activity p0, string p1, bool p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already present means a Java instance exists for this object, so a second
			// one is not created.
			if (Handle != IntPtr.Zero)
				return;

			// The string becomes a JNI local reference that must stay valid through both create
			// calls; the finally block frees it even if construction throws.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Slots follow the JNI signature order: Activity, String, boolean.
				JValue* __args = stackalloc JValue [3];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				// A managed subclass is created by its own type, so the Java peer class for that
				// subclass is instantiated rather than the base Java class; the signature string
				// selects the matching Java constructor.
				if (GetType () != typeof (InterstitialAd)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Landroid/app/Activity;Ljava/lang/String;Z)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Landroid/app/Activity;Ljava/lang/String;Z)V", __args);
				}
				else {
					if (id_ctor_Landroid_app_Activity_Ljava_lang_String_Z == IntPtr.Zero)
						id_ctor_Landroid_app_Activity_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/app/Activity;Ljava/lang/String;Z)V");
					// The local reference from StartCreateInstance is handed to SetHandle with
					// TransferLocalRef, so this wrapper owns it; FinishCreateInstance then runs
					// the Java constructor with the same arguments.
					SetHandle (
							JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_app_Activity_Ljava_lang_String_Z, __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_app_Activity_Ljava_lang_String_Z, __args);
				}
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Constructor ID for the two-argument form; the constructor below follows the same steps
		/// as the three-argument one without the boolean.
		/// </summary>
		static IntPtr id_ctor_Landroid_app_Activity_Ljava_lang_String_;
		[Register (".ctor", "(Landroid/app/Activity;Ljava/lang/String;)V", "")]
		public unsafe InterstitialAd (global::Android.App.Activity p0, string p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java instance is already attached to this object.
			if (Handle != IntPtr.Zero)
				return;

			// Freed in the finally block below once both create calls are done or one of them
			// throws.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Two slots, in signature order: Activity, then String.
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				// As above, a subclass is instantiated through its own Java peer type.
				if (GetType () != typeof (InterstitialAd)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Landroid/app/Activity;Ljava/lang/String;)V", __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Landroid/app/Activity;Ljava/lang/String;)V", __args);
				}
				else {
					if (id_ctor_Landroid_app_Activity_Ljava_lang_String_ == IntPtr.Zero)
						id_ctor_Landroid_app_Activity_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/app/Activity;Ljava/lang/String;)V");
					SetHandle (
							JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_app_Activity_Ljava_lang_String_, __args),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_app_Activity_Ljava_lang_String_, __args);
				}
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Lazily built delegate for n_IsReady; the Register attribute on IsReady names
		/// GetIsReadyHandler, which is how Java reaches it.
		/// </summary>
		static Delegate cb_isReady;
#pragma warning disable 0169
		static Delegate GetIsReadyHandler ()
		{
			if (cb_isReady == null)
				cb_isReady = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsReady);
			return cb_isReady;
		}

		/// <summary>
		/// Looks up the managed wrapper for the Java object without taking the reference and
		/// returns its IsReady, so a managed override decides the value Java receives.
		/// </summary>
		static bool n_IsReady (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsReady;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for isReady, signature "()Z": no arguments, boolean result.
		/// </summary>
		static IntPtr id_isReady;
		public virtual bool IsReady {
			[Register ("isReady", "()Z", "GetIsReadyHandler")]
			get {
				if (id_isReady == IntPtr.Zero)
					id_isReady = JNIEnv.GetMethodID (class_ref, "isReady", "()Z");
				// Example: for a class MyAd derived from InterstitialAd, GetType() differs from
				// ThresholdType, so the nonvirtual branch runs and looks the method ID up on every
				// call instead of using id_isReady.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isReady);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isReady", "()Z"));
			}
		}

		/// <summary>
		/// Delegate for n_LoadAd_Lcom_google_ads_AdRequest_, built on first request and reused.
		/// </summary>
		static Delegate cb_loadAd_Lcom_google_ads_AdRequest_;
#pragma warning disable 0169
		static Delegate GetLoadAd_Lcom_google_ads_AdRequest_Handler ()
		{
			if (cb_loadAd_Lcom_google_ads_AdRequest_ == null)
				cb_loadAd_Lcom_google_ads_AdRequest_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LoadAd_Lcom_google_ads_AdRequest_);
			return cb_loadAd_Lcom_google_ads_AdRequest_;
		}

		/// <summary>
		/// Converts both the Java object and the AdRequest reference to managed wrappers, neither
		/// taking ownership, before calling the managed LoadAd.
		/// </summary>
		static void n_LoadAd_Lcom_google_ads_AdRequest_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Ads.AdRequest p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.AdRequest> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LoadAd (p0);
		}
#pragma warning restore 0169

		static IntPtr id_loadAd_Lcom_google_ads_AdRequest_;
		/// <summary>
		/// <para>Loads a new InterstitialAd based on the specified AdRequest.</para>
		/// </summary>
		/// <java-name>
		/// loadAd
		/// </java-name>
		[Register ("loadAd", "(Lcom/google/ads/AdRequest;)V", "GetLoadAd_Lcom_google_ads_AdRequest_Handler")]
		public virtual unsafe void LoadAd (global::Com.Google.Ads.AdRequest p0)
		{
			// The method ID is resolved on the first call and kept for all instances, since it
			// belongs to the class, not to the object.
			if (id_loadAd_Lcom_google_ads_AdRequest_ == IntPtr.Zero)
				id_loadAd_Lcom_google_ads_AdRequest_ = JNIEnv.GetMethodID (class_ref, "loadAd", "(Lcom/google/ads/AdRequest;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			// Nonvirtual dispatch for subclasses calls the Java loadAd of the bound class directly
			// instead of going back through the subclass's overridden Java method.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_loadAd_Lcom_google_ads_AdRequest_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "loadAd", "(Lcom/google/ads/AdRequest;)V"), __args);
		}

		/// <summary>
		/// Delegate for n_SetAdListener_Lcom_google_ads_AdListener_, built once on demand.
		/// </summary>
		static Delegate cb_setAdListener_Lcom_google_ads_AdListener_;
#pragma warning disable 0169
		static Delegate GetSetAdListener_Lcom_google_ads_AdListener_Handler ()
		{
			if (cb_setAdListener_Lcom_google_ads_AdListener_ == null)
				cb_setAdListener_Lcom_google_ads_AdListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAdListener_Lcom_google_ads_AdListener_);
			return cb_setAdListener_Lcom_google_ads_AdListener_;
		}

		/// <summary>
		/// Wraps the Java listener as IAdListener without taking ownership, then passes it to the
		/// managed SetAdListener.
		/// </summary>
		static void n_SetAdListener_Lcom_google_ads_AdListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Ads.IAdListener p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.IAdListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAdListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setAdListener_Lcom_google_ads_AdListener_;
		/// <summary>
		/// <para>Sets the AdListener for this ad.</para>
		/// </summary>
		/// <java-name>
		/// setAdListener
		/// </java-name>
		[Register ("setAdListener", "(Lcom/google/ads/AdListener;)V", "GetSetAdListener_Lcom_google_ads_AdListener_Handler")]
		public virtual unsafe void SetAdListener (global::Com.Google.Ads.IAdListener p0)
		{
			// The ad events below call this to install their shared implementor and call it with
			// null to clear it.
			if (id_setAdListener_Lcom_google_ads_AdListener_ == IntPtr.Zero)
				id_setAdListener_Lcom_google_ads_AdListener_ = JNIEnv.GetMethodID (class_ref, "setAdListener", "(Lcom/google/ads/AdListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setAdListener_Lcom_google_ads_AdListener_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAdListener", "(Lcom/google/ads/AdListener;)V"), __args);
		}

		/// <summary>
		/// Delegate for n_SetAppEventListener_Lcom_google_ads_AppEventListener_, built once on
		/// demand.
		/// </summary>
		static Delegate cb_setAppEventListener_Lcom_google_ads_AppEventListener_;
#pragma warning disable 0169
		static Delegate GetSetAppEventListener_Lcom_google_ads_AppEventListener_Handler ()
		{
			if (cb_setAppEventListener_Lcom_google_ads_AppEventListener_ == null)
				cb_setAppEventListener_Lcom_google_ads_AppEventListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAppEventListener_Lcom_google_ads_AppEventListener_);
			return cb_setAppEventListener_Lcom_google_ads_AppEventListener_;
		}

		/// <summary>
		/// Wraps the Java listener as IAppEventListener and forwards it to the managed override.
		/// </summary>
		static void n_SetAppEventListener_Lcom_google_ads_AppEventListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Google.Ads.IAppEventListener p0 = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.IAppEventListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetAppEventListener (p0);
		}
#pragma warning restore 0169

		static IntPtr id_setAppEventListener_Lcom_google_ads_AppEventListener_;
		/// <summary>
		/// <para>Sets the AppEventListener to be called.</para>
		/// </summary>
		/// <java-name>
		/// setAppEventListener
		/// </java-name>
		[Register ("setAppEventListener", "(Lcom/google/ads/AppEventListener;)V", "GetSetAppEventListener_Lcom_google_ads_AppEventListener_Handler")]
		protected virtual unsafe void SetAppEventListener (global::Com.Google.Ads.IAppEventListener p0)
		{
			// Being protected, this is reachable from outside the class hierarchy only through the
			// AppEvent event below.
			if (id_setAppEventListener_Lcom_google_ads_AppEventListener_ == IntPtr.Zero)
				id_setAppEventListener_Lcom_google_ads_AppEventListener_ = JNIEnv.GetMethodID (class_ref, "setAppEventListener", "(Lcom/google/ads/AppEventListener;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_setAppEventListener_Lcom_google_ads_AppEventListener_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setAppEventListener", "(Lcom/google/ads/AppEventListener;)V"), __args);
		}

		/// <summary>
		/// Delegate for n_Show, created once and reused.
		/// </summary>
		static Delegate cb_show;
#pragma warning disable 0169
		static Delegate GetShowHandler ()
		{
			if (cb_show == null)
				cb_show = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Show);
			return cb_show;
		}

		/// <summary>
		/// Forwards a Java show() call to the managed Show, so a managed override runs.
		/// </summary>
		static void n_Show (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Show ();
		}
#pragma warning restore 0169

		static IntPtr id_show;
		/// <summary>
		/// <para>Attempt to show the ad. </para>
		/// </summary>
		/// <java-name>
		/// show
		/// </java-name>
		[Register ("show", "()V", "GetShowHandler")]
		public virtual void Show ()
		{
			// "()V" takes no arguments and returns nothing, so no argument block is allocated
			// here.
			if (id_show == IntPtr.Zero)
				id_show = JNIEnv.GetMethodID (class_ref, "show", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_show);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "show", "()V"));
		}

		/// <summary>
		/// Delegate for n_StopLoading, created once and reused.
		/// </summary>
		static Delegate cb_stopLoading;
#pragma warning disable 0169
		static Delegate GetStopLoadingHandler ()
		{
			if (cb_stopLoading == null)
				cb_stopLoading = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_StopLoading);
			return cb_stopLoading;
		}

		/// <summary>
		/// Forwards a Java stopLoading() call to the managed StopLoading.
		/// </summary>
		static void n_StopLoading (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Google.Ads.InterstitialAd __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.InterstitialAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.StopLoading ();
		}
#pragma warning restore 0169

		static IntPtr id_stopLoading;
		/// <java-name>
		/// stopLoading
		/// </java-name>
		[Register ("stopLoading", "()V", "GetStopLoadingHandler")]
		public virtual void StopLoading ()
		{
			// The ID is cached on the first call; subclasses take the nonvirtual branch below.
			if (id_stopLoading == IntPtr.Zero)
				id_stopLoading = JNIEnv.GetMethodID (class_ref, "stopLoading", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_stopLoading);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "stopLoading", "()V"));
		}

		/// <summary>
		/// Weak reference to the single IAdListenerImplementor that all five ad events share, since
		/// the Java object has one AdListener slot.
		/// </summary>
		WeakReference weak_implementor_SetAdListener;
		/// <summary>
		/// Adding a handler creates the implementor through __CreateIAdListenerImplementor and
		/// passes it to SetAdListener if none is alive; otherwise the handler is only attached to
		/// the existing implementor.
		/// </summary>
		public event EventHandler<DismissScreenEventArgs> DismissScreen {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						__CreateIAdListenerImplementor,
						SetAdListener,
						(h) => h.OnDismissScreenHandler += value);
			}
			// Detaches the handler; when __IsEmpty reports no handlers remain on the implementor,
			// SetAdListener(null) clears the listener on the Java side.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						global::Com.Google.Ads.IAdListenerImplementor.__IsEmpty,
						v => SetAdListener ((global::Com.Google.Ads.IAdListener) null),
						(h) => h.OnDismissScreenHandler -= value);
			}
		}

		/// <summary>
		/// Shares the implementor with the other ad events: adding ReceiveAd and then
		/// FailedToReceiveAd installs one listener, not two.
		/// </summary>
		public event EventHandler<FailedToReceiveAdEventArgs> FailedToReceiveAd {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						__CreateIAdListenerImplementor,
						SetAdListener,
						(h) => h.OnFailedToReceiveAdHandler += value);
			}
			// Removing this handler keeps the listener installed while any other ad event still
			// has a handler on the implementor.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						global::Com.Google.Ads.IAdListenerImplementor.__IsEmpty,
						v => SetAdListener ((global::Com.Google.Ads.IAdListener) null),
						(h) => h.OnFailedToReceiveAdHandler -= value);
			}
		}

		/// <summary>
		/// Same shared implementor; this handler is attached to its OnLeaveApplicationHandler
		/// field.
		/// </summary>
		public event EventHandler<LeaveApplicationEventArgs> LeaveApplication {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						__CreateIAdListenerImplementor,
						SetAdListener,
						(h) => h.OnLeaveApplicationHandler += value);
			}
			// Clears the Java listener only when the shared implementor is left with no handlers
			// at all.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						global::Com.Google.Ads.IAdListenerImplementor.__IsEmpty,
						v => SetAdListener ((global::Com.Google.Ads.IAdListener) null),
						(h) => h.OnLeaveApplicationHandler -= value);
			}
		}

		/// <summary>
		/// Same shared implementor; this handler is attached to its OnPresentScreenHandler field.
		/// </summary>
		public event EventHandler<PresentScreenEventArgs> PresentScreen {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						__CreateIAdListenerImplementor,
						SetAdListener,
						(h) => h.OnPresentScreenHandler += value);
			}
			// As with the other ad events, removing the last remaining handler calls SetAdListener
			// with null.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						global::Com.Google.Ads.IAdListenerImplementor.__IsEmpty,
						v => SetAdListener ((global::Com.Google.Ads.IAdListener) null),
						(h) => h.OnPresentScreenHandler -= value);
			}
		}

		/// <summary>
		/// Same shared implementor; this handler is attached to its OnReceiveAdHandler field.
		/// </summary>
		public event EventHandler<ReceiveAdEventArgs> ReceiveAd {
			add {
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						__CreateIAdListenerImplementor,
						SetAdListener,
						(h) => h.OnReceiveAdHandler += value);
			}
			// Removing ReceiveAd while, for example, DismissScreen still has a handler leaves the
			// listener in place.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAdListener, global::Com.Google.Ads.IAdListenerImplementor>(
						ref weak_implementor_SetAdListener,
						global::Com.Google.Ads.IAdListenerImplementor.__IsEmpty,
						v => SetAdListener ((global::Com.Google.Ads.IAdListener) null),
						(h) => h.OnReceiveAdHandler -= value);
			}
		}

		/// <summary>
		/// Factory passed to EventHelper; the implementor is given this ad as its sender.
		/// </summary>
		global::Com.Google.Ads.IAdListenerImplementor __CreateIAdListenerImplementor ()
		{
			return new global::Com.Google.Ads.IAdListenerImplementor (this);
		}

		/// <summary>
		/// Weak reference to the implementor used only by AppEvent, separate from the ad listener
		/// one.
		/// </summary>
		WeakReference weak_implementor_SetAppEventListener;
		public event EventHandler<AppEventEventArgs> AppEvent {
			add {
				// The first handler creates the implementor and installs it through the protected
				// SetAppEventListener; later handlers join its Handler field.
				global::Java.Interop.EventHelper.AddEventHandler<global::Com.Google.Ads.IAppEventListener, global::Com.Google.Ads.IAppEventListenerImplementor>(
						ref weak_implementor_SetAppEventListener,
						__CreateIAppEventListenerImplementor,
						SetAppEventListener,
						(h) => h.Handler += value);
			}
			// Once no handler is left on the implementor, the Java app event listener is reset to
			// null.
			remove {
				global::Java.Interop.EventHelper.RemoveEventHandler<global::Com.Google.Ads.IAppEventListener, global::Com.Google.Ads.IAppEventListenerImplementor>(
						ref weak_implementor_SetAppEventListener,
						global::Com.Google.Ads.IAppEventListenerImplementor.__IsEmpty,
						v => SetAppEventListener ((global::Com.Google.Ads.IAppEventListener) null),
						(h) => h.Handler -= value);
			}
		}

		/// <summary>
		/// Factory for the app event implementor, which is given this ad as its sender.
		/// </summary>
		global::Com.Google.Ads.IAppEventListenerImplementor __CreateIAppEventListenerImplementor ()
		{
			return new global::Com.Google.Ads.IAppEventListenerImplementor (this);
		}
	}
}
