/*
 * Binds the Java AppEventListener, whose single callback onAppEvent takes two java.lang.String
 * values, passed to managed code as p0 and p1.
 */
using Android.Runtime;

namespace Com.Google.Ads {
	[Register ("com/google/ads/AppEventListener", "", "Com.Google.Ads.IAppEventListenerInvoker")]
	public interface IAppEventListener : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		[Register ("onAppEvent", "(Ljava/lang/String;Ljava/lang/String;)V", "GetOnAppEvent_Ljava_lang_String_Ljava_lang_String_Handler:Com.Google.Ads.IAppEventListenerInvoker, ClassLibrary1")]
		void OnAppEvent (string p0, string p1);
	}
}
