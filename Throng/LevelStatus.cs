/*
 * Per-level record holding the name, settings file, path, preview image and the played, unlocked
 * and available flags. GameStatus serializes each level through Write and Read, so the two methods
 * must keep the same field order.
 */
using System.IO;

namespace Throng
{
    /// <summary>
    /// Updated by player load / save for whether race levels are unlocked and completed
    /// </summary>
    public class LevelStatus
    {
        public string LevelName;
        public string LevelSettingsFile = "LevelSettings";

        public string LevelPath;
        public string LevelImageFile;

        public bool Played;
        public bool Unlocked;

        public bool Available;

        /// <summary>
        /// BinaryWriter writes each string length-prefixed and throws on null. LevelName, LevelPath
        /// and LevelImageFile have no defaults, so they must be set before writing.
        /// </summary>
        internal void Write(BinaryWriter w)
        {
            w.Write(LevelName);
            w.Write(LevelPath);
            w.Write(LevelImageFile);
            w.Write(LevelSettingsFile);
            w.Write(Played);
            w.Write(Unlocked);
            w.Write(Available);
        }

        /// <summary>
        /// Reads in Write's order. LevelSettingsFile comes fourth here even though it is declared
        /// second.
        /// </summary>
        internal void Read(BinaryReader r)
        {
            this.LevelName = r.ReadString();
            this.LevelPath = r.ReadString();
            this.LevelImageFile = r.ReadString();
            this.LevelSettingsFile = r.ReadString();
            this.Played = r.ReadBoolean();
            this.Unlocked = r.ReadBoolean();
            this.Available = r.ReadBoolean();
        }
    }
}
