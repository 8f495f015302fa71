using Android.Runtime;

namespace Com.Inneractive.Api.Ads {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']"
	[Register ("com/inneractive/api/ads/InneractiveAdListener", "", "Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker")]
	public partial interface IInneractiveAdListener : IJavaObject {
		
		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdClicked' and count(parameter)=0]"
		[Register ("onIaAdClicked", "()V", "GetOnIaAdClickedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdClicked ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdExpand' and count(parameter)=0]"
		[Register ("onIaAdExpand", "()V", "GetOnIaAdExpandHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdExpand ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdExpandClosed' and count(parameter)=0]"
		[Register ("onIaAdExpandClosed", "()V", "GetOnIaAdExpandClosedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdExpandClosed ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdFailed' and count(parameter)=0]"
		[Register ("onIaAdFailed", "()V", "GetOnIaAdFailedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdFailed ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdReceived' and count(parameter)=0]"
		[Register ("onIaAdReceived", "()V", "GetOnIaAdReceivedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdReceived ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdResize' and count(parameter)=0]"
		[Register ("onIaAdResize", "()V", "GetOnIaAdResizeHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdResize ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaAdResizeClosed' and count(parameter)=0]"
		[Register ("onIaAdResizeClosed", "()V", "GetOnIaAdResizeClosedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaAdResizeClosed ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaDefaultAdReceived' and count(parameter)=0]"
		[Register ("onIaDefaultAdReceived", "()V", "GetOnIaDefaultAdReceivedHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaDefaultAdReceived ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.inneractive.api.ads']/interface[@name='InneractiveAdListener']/method[@name='onIaDismissScreen' and count(parameter)=0]"
		[Register ("onIaDismissScreen", "()V", "GetOnIaDismissScreenHandler:Com.Inneractive.Api.Ads.IInneractiveAdListenerInvoker, ClassLibrary1")]
		void OnIaDismissScreen ();

	}
}
