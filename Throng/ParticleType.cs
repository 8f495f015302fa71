namespace Throng
{
    /// <summary>
    /// Level particle effects. The value is the key of the level's particle pool.
    /// </summary>
    public enum ParticleType
    {
        Blood,
        EnemyWalkerDamage,
        AttackCopterDamage,
        ParticleTracker,
        Spawn
    }
}
