/*
 * Gives projectiles their screen, holder, collision group and weapon id, and accepts projectiles
 * through ProjectileAvailable.
 */
namespace Throng
{
    public interface IProjectileManager
    {
        LevelScreen Screen { get; }
        Player Holder { get; set; }
        int CollisionGroup { get; set; }
        int WeaponId { get; set; }

        void ProjectileAvailable(IProjectile projectile);
    }
}
