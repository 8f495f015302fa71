/*
 * Contract for objects that expose one XNA Vector2 DecoyPosition.
 */
using Microsoft.Xna.Framework;

namespace Throng
{
    public interface IDecoyPlayer
    {
        Vector2 DecoyPosition { get; }
    }
}
