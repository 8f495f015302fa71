namespace Throng
{
    /// <summary>
    /// How an enemy ball behaves: Normal only chases, Bomb explodes on death and on touching a
    /// player, Sniper shoots at players.
    /// </summary>
    public enum EnemyBehaviourType
    {
        Normal,
        Bomb,
        Sniper
    }
}
