namespace Throng
{
    /// <summary>
    /// How a death-match round ends: when one player is left standing (no respawns, counted in
    /// Status.DeathMatchRounds), when a player reaches DeathMatchKillLimit, or when
    /// DeathMatchTimeLimit minutes have passed.
    /// </summary>
    public enum DeathMatchScenarioType
    {
        Rounds,
        KillLimit,
        TimeLimit
    }
}
