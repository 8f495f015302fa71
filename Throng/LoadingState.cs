/*
 * Six loading-screen phases, including an ad wait and game start.
 */
namespace Throng
{
    enum LoadingState
    {
        FadeIn,
        WaitForAd,
        Loading,
        Wait,
        StartGame,
        FadeOut
    }
}
