namespace Throng
{
    using Arands.Core;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Dynamics;

    /// <summary>
    /// An enemy. Stores game specific settings about enemies, such as movement speed and AI references.
    /// </summary>
    public class Enemy : ThrongEntity
    {
        /// <summary>
        /// The current enemy being determined when an AI computation method is called.
        /// </summary>
        internal static Enemy currentEnemyForAI = null;
                
        #region Properties

        public static float MaxAbsPosZ = 0.25f;
        protected internal Body bodyBody;
        protected internal float velZ;
        protected internal Geom geomBody;
        /// <summary>
        /// Shared by all enemies. It is not read within this class.
        /// </summary>
        protected static int enemyCollisionGroup = 200;
        protected int thisCollisionGroup;

        public EnemySettings Settings;

        #endregion

        #region Initialization

        public override void ApplySettings(ComponentSettings settings)
        {
            base.ApplySettings(settings);
            Settings = settings as EnemySettings;
        }

        #endregion

        #region Overrides

        public override void Kill()
        {
            // The isAlive guard makes repeated Kill calls harmless. Base Kill is not called.
            if (isAlive)
            {
                // A dead enemy now collides only with Cat1, which is the default category for
                // platforms. It can still rest on level geometry during the 2 second delay before
                // deactivating.
                geomBody.CollidesWith = CollisionCategory.Cat1;

                Deactivate(2f);
                isAlive = false;
            }
        }
        #endregion
    }
}
