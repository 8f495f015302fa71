namespace Throng
{
    /// <summary>
    /// Enemy bullet kinds. Each value indexes one of the three bullet pools the level builds, so
    /// the values must stay 0 to 2.
    /// </summary>
    public enum EnemyBulletType
    {
        NormalSmall,
        Nasty,
        Bomb
    }
}
