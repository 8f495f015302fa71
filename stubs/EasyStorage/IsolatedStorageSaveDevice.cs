// Stand-in for EasyStorage (XNA save-file library): saves and loads real files under the user's application data, one folder per container (root overridable with THRONG_SAVE_DIR).
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Each container is a subfolder of the save root, which Save creates when needed; Save
    /// replaces any earlier file whole, Load opens it read-only, and each stream is closed once the
    /// caller's action returns.
    /// </summary>
    public delegate void FileAction(Stream stream);

    public interface ISaveDevice
    {
        void Save(string containerName, string fileName, FileAction saveAction);
        void Load(string containerName, string fileName, FileAction loadAction);
        bool FileExists(string containerName, string fileName);
    }

    public class IsolatedStorageSaveDevice : ISaveDevice
    {
        readonly string root;

        public IsolatedStorageSaveDevice()
        {
            root = Environment.GetEnvironmentVariable("THRONG_SAVE_DIR");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Throng");
            }
        }

        string GetPath(string containerName, string fileName)
        {
            return Path.Combine(root, containerName, fileName);
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string path = GetPath(containerName, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (Stream stream = File.Create(path))
            {
                saveAction(stream);
            }
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing, as the callers expect.
        /// </summary>
        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            using (Stream stream = File.Open(GetPath(containerName, fileName), FileMode.Open, FileAccess.Read))
            {
                loadAction(stream);
            }
        }

        public bool FileExists(string containerName, string fileName)
        {
            return File.Exists(GetPath(containerName, fileName));
        }
    }
}
