/*
 * Tutorial steps: move, shoot, switch to bomb, shoot the bomb, end.
 */
namespace Throng
{
    public enum TuteState
    {
        Move,
        Shoot,
        SwitchToBomb,
        ShootBomb,
        EndTute
    }
}
