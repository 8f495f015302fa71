/*
 * Defines one-bit collision categories for world objects, plus named unions of those bits that
 * group the categories each kind of object meets, with separate sets for deathmatch play.
 */
using System;

namespace Throng
{
    [Flags]
    public enum CollisionCats
    {
        Terrain = 1 << 0,
        Player = 1 << 1,
        PlayerBullet = 1 << 2,
        Enemy = 1 << 3,
        EnemyBullet = 1 << 4,
        Debris = 1 << 5,
        Pickup = 1 << 6,
        Sensor = 1 << 19,

        /// <summary>
        /// Each union ORs single bits, so CollideWithEnemyBullet is Terrain | Player, which is 1 |
        /// 2 = 3.
        /// </summary>
        CollideWithPlayer = Terrain | Player | EnemyBullet | Enemy,
        CollideWithDeadPlayer = Terrain,
        CollideWithPlayerBullet = Terrain | Enemy,
        CollideWithEnemy = Terrain | PlayerBullet | Player,
        CollideWithDeadEnemy = Terrain,
        CollideWithEnemyBullet = Terrain | Player,
        CollideWithPlayerDeathMatch = Terrain | Player | PlayerBullet | Enemy,
        CollideWithPlayerBulletDeathMatch = Terrain | Player,
    }
}
