/*
 * Player actions, each given a sequential ushort index from Left as 0 to ShowInfo as 13, covering
 * movement, weapons, taunts and info.
 */
using System;
using Microsoft.Xna.Framework.Input;

namespace Throng
{
    [Flags]
    public enum PlayerInput : ushort
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
        Jump = 4,
        Bomb = 5,
        ShootA = 6,
        Rope =7,
        WeaponNext = 8,
        WeaponPrev = 9,

        Taunt1=10,
        Taunt2 = 11,
        Taunt3 = 12,

        ShowInfo = 13,
    }

}
