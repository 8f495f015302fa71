using System;
using Android.Runtime;

namespace Com.Google.Ads {

	/// <summary>
	/// Binding for com/google/ads/AdSize, the size of a banner; it is only passed through to the
	/// mediation adapters.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/AdSize", DoNotGenerateAcw=true)]
	public class AdSize : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/google/ads/AdSize", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AdSize); }
		}

		protected AdSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
