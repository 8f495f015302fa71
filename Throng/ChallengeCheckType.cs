namespace Throng
{
    /// <summary>
    /// When a challenge is checked. The values come from the challenge list content; the code
    /// names none of them.
    /// </summary>
    public enum ChallengeCheckType
    {
    }
}
