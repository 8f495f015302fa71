using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Arands.Core
{
    /// <summary>
    /// ContentManager that also loads raw files: a texture, sound or song with no .xnb is read
    /// from name.png, name.wav or name.ogg. Loads may run on a loader thread.
    /// </summary>
    public class ContentTracker : ContentManager
    {
        // Raw files loaded here, which the base class does not dispose on Unload.
        readonly List<IDisposable> rawAssets = new List<IDisposable>();
        // Resources made for fresh copies (LoadFromData with copy), which no cache entry holds.
        readonly List<IDisposable> untrackedAssets = new List<IDisposable>();

        public ContentTracker(IServiceProvider services)
            : base(services)
        {
        }

        public override T Load<T>(string assetName)
        {
            string key = assetName.Replace('\\', '/');
            lock (LoadedAssets)
            {
                if (LoadedAssets.TryGetValue(key, out object cached) && cached is T)
                    return (T)cached;
            }
            string extension = RawExtension(typeof(T));
            T asset = extension == null || File.Exists(FullPath(key + ".xnb"))
                ? ReadAsset<T>(key, null)
                : (T)LoadRaw(typeof(T), key, extension);
            lock (LoadedAssets)
                LoadedAssets[key] = asset;
            return asset;
        }

        /// <summary>The shared instance of a data asset.</summary>
        public T LoadFromData<T>(string name)
        {
            return Load<T>(name);
        }

        /// <summary>With copy set, a new instance read from the file, not shared with other callers.</summary>
        public T LoadFromData<T>(string name, bool copy)
        {
            if (!copy)
                return Load<T>(name);
            return ReadAsset<T>(name.Replace('\\', '/'), d => { lock (untrackedAssets) untrackedAssets.Add(d); });
        }

        /// <summary>A texture read from name.png, cached by name.</summary>
        public Texture2D LoadTextureStream(string name)
        {
            string key = name.Replace('\\', '/');
            lock (LoadedAssets)
            {
                if (LoadedAssets.TryGetValue(key, out object cached) && cached is Texture2D)
                    return (Texture2D)cached;
            }
            Texture2D texture = (Texture2D)LoadRaw(typeof(Texture2D), key, ".png");
            lock (LoadedAssets)
                LoadedAssets[key] = texture;
            return texture;
        }

        /// <summary>Disposes what fresh copies created (see LoadFromData).</summary>
        public void DisposeUntrackedAssets()
        {
            lock (untrackedAssets)
            {
                foreach (IDisposable d in untrackedAssets)
                    d.Dispose();
                untrackedAssets.Clear();
            }
        }

        public override void Unload()
        {
            base.Unload();
            lock (rawAssets)
            {
                foreach (IDisposable d in rawAssets)
                    d.Dispose();
                rawAssets.Clear();
            }
        }

        static string RawExtension(Type type)
        {
            if (type == typeof(Texture2D)) return ".png";
            if (type == typeof(SoundEffect)) return ".wav";
            if (type == typeof(Song)) return ".ogg";
            return null;
        }

        string FullPath(string file)
        {
            return Path.Combine(AppContext.BaseDirectory, RootDirectory, file);
        }

        object LoadRaw(Type type, string key, string extension)
        {
            IDisposable asset;
            if (type == typeof(Song))
            {
                // The desktop Song opens its file relative to the working directory.
                string path = Path.GetRelativePath(Environment.CurrentDirectory, FullPath(key + extension));
                asset = Song.FromUri(key, new Uri(path, UriKind.Relative));
            }
            else
            {
                using (Stream stream = TitleContainer.OpenStream(Path.Combine(RootDirectory, key + extension)))
                {
                    if (type == typeof(Texture2D))
                    {
                        GraphicsDevice device = ((IGraphicsDeviceService)ServiceProvider.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice;
                        asset = Texture2D.FromStream(device, stream, DefaultColorProcessors.PremultiplyAlpha);
                    }
                    else
                        asset = SoundEffect.FromStream(stream);
                }
            }
            lock (rawAssets)
                rawAssets.Add(asset);
            return asset;
        }
    }

    /// <summary>
    /// Reading helpers for ContentTypeReaders. Layout: a list or array is an Int32 count then the
    /// items; a nullable string is a Boolean (present) then, if true, the string.
    /// </summary>
    public static class ContentReaderExtensions
    {
        public static List<T> ReadList<T>(this ContentReader input, Func<ContentReader, T> readItem)
        {
            int count = input.ReadInt32();
            List<T> list = new List<T>(count);
            for (int i = 0; i < count; i++)
                list.Add(readItem(input));
            return list;
        }

        public static T[] ReadArray<T>(this ContentReader input, Func<ContentReader, T> readItem)
        {
            T[] array = new T[input.ReadInt32()];
            for (int i = 0; i < array.Length; i++)
                array[i] = readItem(input);
            return array;
        }

        public static string ReadStringNullable(this ContentReader input)
        {
            return input.ReadBoolean() ? input.ReadString() : null;
        }
    }
}
