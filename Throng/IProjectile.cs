/*
 * Projectiles carry their manager and fire from a ref position and impulse.
 */
using Microsoft.Xna.Framework;

namespace Throng
{
    public interface IProjectile
    {
        IProjectileManager Manager { get; set; }
        void Fire(ref Vector2 initialPos, ref Vector2 initialImpulse);
    }
}
