/*
 * Declares the base Java MediationAdapter interface that the banner and interstitial adapter
 * interfaces extend: two java.lang.Class getters and a destroy call.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationAdapter", "", "Com.Google.Ads.Mediation.IMediationAdapterInvoker")]
	public interface IMediationAdapter : global::Android.Runtime.IJavaObject, global::System.IDisposable {
		 global::Java.Lang.Class AdditionalParametersType {
			// Register sits on the get accessor, so reading this property calls the Java getter
			// and returns a java.lang.Class.
			[Register ("getAdditionalParametersType", "()Ljava/lang/Class;", "GetGetAdditionalParametersTypeHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, ClassLibrary1")]
			get;
		}

		 global::Java.Lang.Class ServerParametersType {
			[Register ("getServerParametersType", "()Ljava/lang/Class;", "GetGetServerParametersTypeHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, ClassLibrary1")]
			get;
		}

		[Register ("destroy", "()V", "GetDestroyHandler:Com.Google.Ads.Mediation.IMediationAdapterInvoker, ClassLibrary1")]
		void Destroy ();
	}
}
