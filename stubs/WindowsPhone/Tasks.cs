// Stand-in for Windows Phone's Microsoft.Phone.Tasks launchers: there is no phone browser or store on desktop, so Show does nothing.
using System;

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        OtherApps
    }

    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        public void Show()
        {
        }
    }

    public class MarketplaceReviewTask
    {
        public void Show()
        {
        }
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }
        public string ContentIdentifier { get; set; }

        public void Show()
        {
        }
    }
}
