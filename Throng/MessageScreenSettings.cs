using System.Collections.Generic;
using Arands.Core;
using Microsoft.Xna.Framework.Content;

namespace Throng
{
    /// <summary>
    /// Contains all data required for settings of a message screen.
    /// </summary>
    public class MessageScreenSettings
    {
        /// <summary>
        /// The name of the screen
        /// </summary>
        public string Name;

        [ContentSerializer(Optional = true)]
        public OverlayImageSettings Background;

        [ContentSerializer(Optional = true)]
        public OverlayTextSettings Title;

        [ContentSerializer(Optional = true)]
        public List<OverlayTextSettings> Messages;

        [ContentSerializer(Optional = true)]
        public List<OverlayTextSettings> Buttons;

        [ContentSerializer(Optional = true)]
        public List<OverlayImageSettings> Images;

        [ContentSerializer(Optional = true)]
        public List<ObjectiveSettings> Objectives;

        /// <summary>
        /// Whether the player may leave, e.g. instructions screen
        /// or not, e.g. level start or end results screen.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public bool CanNavigateBack = true;
    }

    /// <summary>
    /// Optional defaults to true, so an objective counts as optional unless stated otherwise.
    /// </summary>
    public class ObjectiveSettings
    {
        public string Text;
        public bool Optional = true;
    }
}
