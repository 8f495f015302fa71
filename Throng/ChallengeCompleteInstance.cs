/*
 * Records one challenge completion: which challenge, at what level, by which controller.
 */
namespace Throng
{
    public struct ChallengeCompleteInstance
    {
        public Challenge Challenge;
        public int Level;
        public int ControllerId;
    }
}
