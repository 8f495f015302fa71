namespace Throng
{
    /// <summary>
    /// What a trigger does when a player in it presses the info button.
    /// </summary>
    public enum TriggerType
    {
        MessageBox,
        LevelComplete
    }
}
