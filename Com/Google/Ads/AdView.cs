/*
 * Gives managed code a handle on a Java banner view so it can call the view's destroy method
 * through JNI. The Java class handle and the method ID are looked up on first use and then kept in
 * static fields. The registered handler lets a Java-side call to destroy reach a managed Destroy,
 * including one that a subclass overrides.
 */
using System;
using Android.Runtime;

namespace Com.Google.Ads {

	/// <summary>
	/// Binding for the banner view com/google/ads/AdView. Destroy releases the Java side of the
	/// banner; Dispose only releases this managed peer.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/AdView", DoNotGenerateAcw=true)]
	public class AdView : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// The cache field is passed by ref so the result of the class lookup can be kept
				// for later calls.
				return JNIEnv.FindClass ("com/google/ads/AdView", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdView); }
		}

		protected AdView (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static Delegate cb_destroy;
#pragma warning disable 0169
		static Delegate GetDestroyHandler ()
		{
			if (cb_destroy == null)
				cb_destroy = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Destroy);
			return cb_destroy;
		}

		static void n_Destroy (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the managed peer for the Java object without taking ownership of the Java
			// reference.
			global::Com.Google.Ads.AdView __this = global::Java.Lang.Object.GetObject<global::Com.Google.Ads.AdView> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Destroy ();
		}
#pragma warning restore 0169

		static IntPtr id_destroy;
		[Register ("destroy", "()V", "GetDestroyHandler")]
		public virtual void Destroy ()
		{
			if (id_destroy == IntPtr.Zero)
				id_destroy = JNIEnv.GetMethodID (class_ref, "destroy", "()V");
			// For an instance of exactly AdView this is a virtual call. For a managed subclass it
			// calls the Java base method nonvirtually, so the call cannot loop back through
			// n_Destroy into the subclass's own override.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_destroy);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "destroy", "()V"));
		}
	}
}
