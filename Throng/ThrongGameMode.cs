namespace Throng
{
    /// <summary>
    /// The kind of game being played. The value is the key of GameStatus.LevelLists and is saved
    /// as an int in GameStatus.bin, so the numbers must stay as they are.
    /// </summary>
    public enum ThrongGameMode
    {
        NotSet,
        Campaign,
        DeathMatch
    }
}
