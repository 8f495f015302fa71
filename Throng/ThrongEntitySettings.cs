namespace Throng
{
    using Arands.Diagnostics;
    using FarseerGames.FarseerPhysics.Collisions;
    using FarseerGames.FarseerPhysics.Dynamics;
    using FarseerGames.FarseerPhysics.Factories;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;

    /// <summary>
    /// Gameplay settings for a generic entity, whether player, npc or enemy.
    /// </summary>
    public class ThrongEntitySettings
    {
        /// <summary>
        /// Not read anywhere in this class.
        /// </summary>
        private string CharacterName;
    }
}
