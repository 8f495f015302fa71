/*
 * Playing-screen phases: loading, start, tutorial, play, round wait, and two endings.
 */
namespace Throng
{
    public enum PlayingScreenState
    {
        Loading,
        Starting,
        Tute,
        Playing,
        WaitingForNextRound,
        EndingGameOver,
        EndingRoundComplete
    }
}
