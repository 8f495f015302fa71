/*
 * Checks the game's content in two ways. Every XML data file under the project's Content folder,
 * except those under Pipeline, is loaded through LoadFromData as the type picked by the first
 * matching pattern in Rules, and all failures are reported together. Each game content reader also
 * gets an object from Filled, which goes through MonoGame's ContentCompiler, is read back through
 * an in-memory ContentManager, and is compared member by member by AssertSame. Stored decides
 * which members Filled sets and AssertSame compares, and both tests start from NewEngine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Arands.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Throng.Tests
{
    public class ContentTests
    {
        /// <summary>The type the callers load a data file as, by asset name; the first match wins.</summary>
        static readonly (string Pattern, Type Type)[] Rules =
        {
            (@"Char$|^Players/Player\d$", typeof(Character)),        // LoadFromData<Character> (Player, Crate, Bomb, Pickup, enemies...)
            (@"^Screens/|Screen$", typeof(List<ComponentSettings>)),  // GameScreen.ObjectSettingsFile
            (@"^UI/\w+_def$", typeof(Dictionary<string, Rectangle>)), // SpriteSheetUtils.GetUVRect
            (@"^Levels/\w+/LevelSettings", typeof(LevelSettings)),    // MainMenuScreen's level files
            (@"^Levels/", typeof(List<Vector2[]>)),                   // PlatformGroup's CollisionsFile
            (@"^Players/", typeof(BallsPlayerSettings)),
            (@"^Weapons/", typeof(WeaponSettings)),                   // Player's weapon lists
            (@"^Enemies/", typeof(EnemySettings)),                    // LevelScreen's waves
            (@"^Props/", typeof(CrateSettings)),                      // CrateSpawner.CrateSettingsFile
            (@"^Pickups/", typeof(List<PickupSettings>)),             // LevelSettings.PickupListFile
            (@"^Particles/", typeof(ParticleSystemSettings)),         // ComponentParticleEmitter
        };

        [Fact]
        public void EveryDataFileLoadsAsTheTypeItsCallersAskFor()
        {
            NewEngine();
            string dir = AppContext.BaseDirectory;
            // Climbs from the test output folder to the first parent that holds Throng.csproj;
            // above the root GetDirectoryName gives null and Path.Combine throws, so the test
            // fails when no such folder exists.
            while (!File.Exists(Path.Combine(dir, "Throng.csproj")))
                dir = Path.GetDirectoryName(dir);
            string root = Path.Combine(dir, "Content");
            // The generic LoadFromData taking one string is found by its parameter list, then
            // closed over each file's type with MakeGenericMethod.
            MethodInfo load = typeof(ContentTracker).GetMethod("LoadFromData", new[] { typeof(string) });
            List<string> failures = new List<string>();
            foreach (string file in Directory.GetFiles(root, "*.xml", SearchOption.AllDirectories))
            {
                // The asset name is the path relative to Content without its extension, with
                // forward slashes: Content\Levels\A\LevelSettings.xml becomes
                // Levels/A/LevelSettings, which Rules maps to LevelSettings because that pattern
                // comes before the broader ^Levels/ one.
                string name = Path.ChangeExtension(Path.GetRelativePath(root, file), null).Replace('\\', '/');
                if (name.StartsWith("Pipeline/"))
                    continue;
                // With no match FirstOrDefault gives the default tuple, whose Type is null; that
                // file is then recorded as a failure instead of stopping the loop.
                Type type = Rules.FirstOrDefault(r => Regex.IsMatch(name, r.Pattern)).Type;
                try
                {
                    if (type == null)
                        throw new Exception("no rule in ContentTests says what its callers load it as");
                    // Invoke wraps anything LoadFromData throws in a TargetInvocationException,
                    // which is why the catch reports the inner exception's message.
                    load.MakeGenericMethod(type).Invoke(Engine.Instance.Content, new object[] { name });
                }
                catch (Exception e)
                {
                    failures.Add(name + ": " + (e.InnerException ?? e).Message);
                }
            }
            // Joining every failure into one message lets a single run list all the bad files.
            Assert.True(failures.Count == 0, string.Join("\n", failures));
        }

        /// <summary>The settings types no data file holds: they have no writer.</summary>
        static readonly Type[] Unwritten = { typeof(AnimEntitySettings), typeof(ProjectileManagerSettings), typeof(EnemyFireballSettings), typeof(TriggerSettings) };

        /// <summary>
        /// The IsAbstract check comes first, so interfaces, whose BaseType is null, never reach
        /// BaseType. Only classes deriving directly from ContentTypeReader&lt;T&gt; count, and
        /// those whose T is in Unwritten are left out. xUnit runs ReaderReadsWhatItsWriterWrote
        /// once per reader name.
        /// </summary>
        public static IEnumerable<object[]> ReadTypes()
        {
            return typeof(BallsGame).Assembly.GetTypes()
                .Where(t => !t.IsAbstract && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(ContentTypeReader<>))
                .Where(t => !Unwritten.Contains(t.BaseType.GetGenericArguments()[0]))
                .Select(t => new object[] { t.FullName });
        }

        /// <summary>
        /// A settings object with every field set goes through the game's writer (found by MonoGame's
        /// ContentCompiler in the loaded pipeline assembly) and back through the game's reader.
        /// </summary>
        [Theory]
        [MemberData(nameof(ReadTypes))]
        public void ReaderReadsWhatItsWriterWrote(string readerName)
        {
            NewEngine();
            // The settings type is the reader's T, taken from its base class ContentTypeReader<T>.
            Type type = typeof(BallsGame).Assembly.GetType(readerName).BaseType.GetGenericArguments()[0];
            object written = Filled(type, 0);
            MemoryStream stream = new MemoryStream();
            // The compiler takes the writers from the loaded assemblies: load the game's.
            Assert.NotNull(typeof(ThrongPipeline.ComponentSettingsWriter).Assembly);
            // Passing false for compression keeps the output uncompressed, so the next line can
            // find the reader's name in the raw bytes.
            new ContentCompiler().Compile(stream, written, TargetPlatform.DesktopGL, GraphicsProfile.HiDef, false, "", "");
            // The compiled stream has to name this reader in the ThrongContent assembly, the name
            // NewEngine registers for the game assembly, so that reading it back resolves to the
            // game's own reader.
            Assert.Contains(readerName + ", ThrongContent", Encoding.UTF8.GetString(stream.ToArray()));
            StreamContent content = new StreamContent(stream.ToArray());
            // Read<T> is called through reflection because the settings type is only known at run
            // time.
            object read = typeof(StreamContent).GetMethod("Read").MakeGenericMethod(type).Invoke(content, null);
            AssertSame(written, read, type.Name);
        }

        /// <summary>
        /// Each test gets a fresh engine from TestHost, with the game assembly registered under the
        /// name ThrongContent, which the compiled streams carry.
        /// </summary>
        static void NewEngine()
        {
            TestHost.NewEngine();
            Engine.Instance.Assemblies.AddAssembly("ThrongContent", typeof(BallsGame).Assembly);
        }

        /// <summary>
        /// A ContentManager that serves the same compiled bytes for any asset name.
        /// </summary>
        sealed class StreamContent : ContentManager
        {
            readonly byte[] data;

            public StreamContent(byte[] data)
                : base(Engine.Instance.Services)
            {
                this.data = data;
            }

            /// <summary>
            /// A new stream for every open, so each read starts at the first byte.
            /// </summary>
            protected override Stream OpenStream(string assetName)
            {
                return new MemoryStream(data);
            }

            public T Read<T>()
            {
                // The asset name only has to be non-empty; OpenStream ignores it.
                return ReadAsset<T>("written", null);
            }
        }

        /// <summary>What the content serializer stores of a type: its public fields and get/set properties.</summary>
        static IEnumerable<MemberInfo> Stored(Type type)
        {
            // Non-public fields count only with [ContentSerializer]. Readonly fields, indexers,
            // properties lacking a public getter or setter, and members marked
            // [ContentSerializerIgnore] are all left out.
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return type.GetFields(all).Where(f => !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(ContentSerializerAttribute))))
                .Cast<MemberInfo>()
                .Concat(type.GetProperties(all).Where(p => p.GetIndexParameters().Length == 0 && p.GetSetMethod() != null && p.GetGetMethod() != null))
                .Where(m => !m.IsDefined(typeof(ContentSerializerIgnoreAttribute)));
        }

        static Type TypeOf(MemberInfo m)
        {
            return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType;
        }

        static object Get(MemberInfo m, object o)
        {
            return m is FieldInfo f ? f.GetValue(o) : ((PropertyInfo)m).GetValue(o);
        }

        /// <summary>
        /// Shared by every Filled call so that each generated value differs: n = 7 gives the string
        /// "s7", the int 8 and Vector2(7, -7).
        /// </summary>
        static int counter;

        /// <summary>A value of the type that differs from current (the constructor's), with every stored member set.</summary>
        static object Filled(Type t, int depth, object current = null)
        {
            int n = ++counter;
            if (t == typeof(string) || t == typeof(object))
                return "s" + n;
            // Flips the constructor's value, so only a member can be a bool here; an element, key
            // or value has no current, and unboxing null throws.
            if (t == typeof(bool))
                return !(bool)current;
            // The first enum value that differs from current; with no current this is simply the
            // first value.
            if (t.IsEnum)
                return Enum.GetValues(t).Cast<object>().First(v => !v.Equals(current));
            // Keeps numbers between 1 and 100 so they fit every primitive, byte and sbyte
            // included; n = 250 gives 51.
            if (t.IsPrimitive)
                return Convert.ChangeType(n % 100 + 1, t);
            if (t == typeof(Vector2))
                return new Vector2(n, -n);
            if (t == typeof(Vector3))
                return new Vector3(n, -n, 0.5f);
            if (t == typeof(Vector4))
                return new Vector4(n, -n, 0.5f, 0.25f);
            if (t == typeof(Color))
                return new Color(n, 1, 2, 3);
            if (t.IsArray)
            {
                // Arrays and lists get two elements and dictionaries one entry, so both counts and
                // order are checked on the way back.
                Array a = Array.CreateInstance(t.GetElementType(), 2);
                for (int i = 0; i < a.Length; i++)
                    a.SetValue(Filled(t.GetElementType(), depth + 1), i);
                return a;
            }
            // A settings type that contains itself would otherwise recurse forever; the test fails
            // and names the type instead.
            Assert.True(depth < 6, "settings nest too deep to fill: " + t);
            // Needs a public parameterless constructor. The fresh object supplies each member's
            // current value, so generated values differ from the defaults.
            object o = Activator.CreateInstance(t);
            if (o is IDictionary d)
                d.Add(Filled(t.GetGenericArguments()[0], depth + 1), Filled(t.GetGenericArguments()[1], depth + 1));
            else if (o is IList l)
            {
                l.Add(Filled(t.GetGenericArguments()[0], depth + 1));
                l.Add(Filled(t.GetGenericArguments()[0], depth + 1));
            }
            else
            {
                // Any other type from System or Microsoft namespaces has no generator here, so the
                // test fails naming it rather than filling it member by member.
                Assert.False(t.IsPrimitive || t.Namespace == "System" || t.Namespace.StartsWith("Microsoft"), "no value for " + t);
                foreach (MemberInfo m in Stored(t))
                {
                    // Passing the member's current value makes bools and enums differ from the
                    // constructor's, so a reader that skips the member leaves the default and
                    // fails the comparison.
                    object v = Filled(TypeOf(m), depth + 1, Get(m, o));
                    if (m is FieldInfo f)
                        f.SetValue(o, v);
                    else
                        ((PropertyInfo)m).SetValue(o, v);
                }
            }
            return o;
        }

        static void AssertSame(object written, object read, string path)
        {
            // Strings, value types and nulls compare with Equals; path builds up from the type
            // name through .member and [index] steps to show where a difference lies.
            if (written == null || written is string || written.GetType().IsValueType)
            {
                Assert.True(Equals(written, read), path + ": wrote " + written + ", read " + read);
                return;
            }
            // This check also fails when read is null, because IsInstanceOfType(null) is false.
            Assert.True(written.GetType().IsInstanceOfType(read), path + ": wrote a " + written.GetType() + ", read " + read);
            if (written is IDictionary d)
            {
                // Entries are looked up by the written keys, so the read dictionary must hold
                // equal keys, not just the same count.
                Assert.True(d.Count == ((IDictionary)read).Count, path + ": count");
                foreach (object key in d.Keys)
                    AssertSame(d[key], ((IDictionary)read)[key], path + "[" + key + "]");
            }
            else if (written is IList l)
            {
                Assert.True(l.Count == ((IList)read).Count, path + ": count");
                for (int i = 0; i < l.Count; i++)
                    AssertSame(l[i], ((IList)read)[i], path + "[" + i + "]");
            }
            else
            {
                foreach (MemberInfo m in Stored(written.GetType()))
                    AssertSame(Get(m, written), Get(m, read), path + "." + m.Name);
            }
        }
    }
}
