using Arands.Core;
using Arands.Core.Settings;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Throng
{
    /// <summary>
    /// Records that a controller reached a challenge level.
    /// </summary>
    public struct ChallengeCompleteInstance
    {
        public Challenge Challenge;
        public int Level;
        public int ControllerId;
    }
}
