namespace Throng
{
    /// <summary>
    /// The boss's current attack. It is only stored; no pattern is named yet.
    /// </summary>
    public enum AttackPattern
    {
    }
}
