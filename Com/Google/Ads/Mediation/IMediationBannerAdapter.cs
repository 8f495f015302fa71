/*
 * Adds to IMediationAdapter a banner request and a BannerView getter that returns an
 * android.view.View. The request takes an IMediationBannerListener, and each of that listener's
 * callbacks receives an IMediationBannerAdapter.
 */
using Android.Runtime;

namespace Com.Google.Ads.Mediation {
	[Register ("com/google/ads/mediation/MediationBannerAdapter", "", "Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker")]
	public interface IMediationBannerAdapter : global::Com.Google.Ads.Mediation.IMediationAdapter, global::Android.Runtime.IJavaObject, global::System.IDisposable {

		global::Android.Views.View BannerView {
			[Register ("getBannerView", "()Landroid/view/View;", "GetGetBannerViewHandler:Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker, ClassLibrary1")]
		 get ;
		}

		/// <summary>
		/// p2 and p5 are typed Java.Lang.Object, but the JNI signature declares
		/// MediationServerParameters and NetworkExtras, so the objects passed must be instances of
		/// those Java types.
		/// </summary>
		[Register ("requestBannerAd", "(Lcom/google/ads/mediation/MediationBannerListener;Landroid/app/Activity;Lcom/google/ads/mediation/MediationServerParameters;Lcom/google/ads/AdSize;Lcom/google/ads/mediation/MediationAdRequest;Lcom/google/ads/mediation/NetworkExtras;)V", "GetRequestBannerAd_Lcom_google_ads_mediation_MediationBannerListener_Landroid_app_Activity_Lcom_google_ads_mediation_MediationServerParameters_Lcom_google_ads_AdSize_Lcom_google_ads_mediation_MediationAdRequest_Lcom_google_ads_mediation_NetworkExtras_Handler:Com.Google.Ads.Mediation.IMediationBannerAdapterInvoker, ClassLibrary1")]
		void RequestBannerAd (global::Com.Google.Ads.Mediation.IMediationBannerListener p0, global::Android.App.Activity p1, global::Java.Lang.Object p2, global::Com.Google.Ads.AdSize p3, global::Com.Google.Ads.Mediation.MediationAdRequest p4, global::Java.Lang.Object p5);
	}
}
