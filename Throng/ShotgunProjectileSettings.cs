/*
 * Gives shotgun projectiles their own settings type and ClassName with no extra fields, so the
 * inherited ProjectileSettings.Read parses the whole record.
 */
using Microsoft.Xna.Framework.Content;

namespace Throng
{
    // At the moment, the shotgun
    // projectile behaves like a normal projectile.
    public class ShotgunProjectileSettings : ProjectileSettings
    {
        public ShotgunProjectileSettings()
        {
            ClassName = "Throng.ShotgunProjectile";
        }
    }

    public class ShotgunProjectileSettingsReader : ContentTypeReader<ShotgunProjectileSettings>
    {
        /// <summary>
        /// Any instance passed in is overwritten field by field rather than replaced.
        /// </summary>
        protected override ShotgunProjectileSettings Read(ContentReader input, ShotgunProjectileSettings existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new ShotgunProjectileSettings();
            }
            existingInstance.Read(input);
            return existingInstance;
        }
    }
}
