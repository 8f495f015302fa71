/*
 * Names three credits phases: fading in, scrolling and fading out.
 */
namespace Throng
{
    enum CreditState
    {
        FadeIn,
        Scroll,
        FadeOut
    }
}
