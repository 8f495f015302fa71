/*
 * Describes challenges as content data. A Challenge holds its category, check type, text, image
 * name and a list of float targets, while a ChallengeInstance pairs a category with a level.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Throng
{
    public class ChallengeInstance
    {
        public ChallengeCategory Category;
        public int Level;

        /// <summary>
        /// Excluded from content serialization, so it is false on every loaded instance.
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsComplete;
    }

    public class Challenge
    {
        public ChallengeCategory Category;
        public ChallengeCheckType CheckType;
        public string TextShort;
        public string Description;
        public List<float> Targets;
        public string ImageName;

        [ContentSerializerIgnore]
        public int Id;

        [ContentSerializerIgnore]
        public Texture2D[] Images;

        [ContentSerializerIgnore]
        public GetChallengeStatus GetStatus;

        public delegate bool GetChallengeStatus(
            PlayerProfile statsAll, PlayerLevelStatistics statsNew, float testValue);
    }
}
