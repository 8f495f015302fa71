using System;
using Android.Runtime;

namespace Com.Google.Ads.Searchads {

	/// <summary>
	/// The base class SearchAdRequest names: com/google/ads/AdRequest as seen from the searchads
	/// package. SearchAdRequest supplies its own class reference and constructor.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/ads/AdRequest", DoNotGenerateAcw=true)]
	public class AdRequest : global::Com.Google.Ads.AdRequest {

		protected AdRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
