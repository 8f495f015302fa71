/*
 * Seven intro phases: two fade-in and fade-out rounds, a timed wait, a button wait and an extra
 * fade-out.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Throng
{
    enum IntroState
    {
        FadeIn1,
        Wait,
        FadeOut1,
        FadeIn2,
        WaitForButton,
        FadeOut2,
        FadeOut3
    }
}
