namespace Throng
{
    /// <summary>
    /// How a wave entry is pooled: Generic entities share a pool per class name, SharedEntity
    /// enemies are kept per wave.
    /// </summary>
    public enum EnemyInstanceType
    {
        Generic,
        SharedEntity
    }
}
