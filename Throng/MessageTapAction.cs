/*
 * Actions tied to tapping a message, from None to marketplace, ratings, web page, sharing, email
 * or download targets.
 */
namespace Throng
{
    public enum MessageTapAction
    {
        None,
        ShowMarketplaceApp,
        ShowMarketplaceMusic,
        ShowRatingsPage,
        ShowFullVersion,
        ShowWebPage,
        ShareStatus,
        SendEmail,
        DownloadRingtone,
        DownloadWallpaper
    }
}
