namespace Throng
{
    /// <summary>
    /// The kind of a challenge. The values come from the challenge list content; the code names
    /// none of them.
    /// </summary>
    public enum ChallengeCategory
    {
    }
}
