// Stand-in for Android's Android.Content (Context, Intent, receivers, resources): read from the files copied beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        static string packageName;
        static Res.Resources resources;

        /// <summary>
        /// The package named in Properties/AndroidManifest.xml beside the program.
        /// </summary>
        public string PackageName
        {
            get
            {
                if (packageName == null)
                {
                    string manifest = Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml");
                    packageName = XDocument.Load(manifest).Root.Attribute("package").Value;
                }
                return packageName;
            }
        }

        /// <summary>
        /// The application's resources, shared by all its contexts.
        /// </summary>
        public Res.Resources Resources
        {
            get
            {
                if (resources == null)
                    resources = new Res.Resources(GetType().Assembly);
                return resources;
            }
        }

        /// <summary>
        /// This stub gives a new ConnectivityManager for "connectivity" and null for every other
        /// name, whereas Android also returns its other system services.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            return name == "connectivity" ? new Android.Net.ConnectivityManager() : null;
        }
    }

    [Flags]
    public enum ActivityFlags
    {
        MultipleTask = 0x08000000,
    }

    public class Intent : Java.Lang.Object
    {
        readonly Dictionary<string, object> extras = new Dictionary<string, object>();
        ActivityFlags flags;

        public string Action { get; private set; }

        public Intent SetAction(string action)
        {
            Action = action;
            return this;
        }

        public Intent AddFlags(ActivityFlags flags)
        {
            this.flags |= flags;
            return this;
        }

        public Intent PutExtra(string name, string value)
        {
            extras[name] = value;
            return this;
        }

        public bool GetBooleanExtra(string name, bool defaultValue)
        {
            object value;
            // PutExtra stores only strings, so this always returns defaultValue, unlike Android's
            // Intent, which returns a boolean stored under the name.
            return extras.TryGetValue(name, out value) && value is bool ? (bool)value : defaultValue;
        }

        public string GetStringExtra(string name)
        {
            object value;
            return extras.TryGetValue(name, out value) ? value as string : null;
        }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions)
        {
            Actions = actions;
        }

        public string[] Actions { get; }
    }
}

namespace Android.Content.PM
{
    public enum ScreenOrientation
    {
        Landscape = 0,
        Portrait = 1,
    }

    [Flags]
    public enum ConfigChanges
    {
        Keyboard = 0x10,
        KeyboardHidden = 0x20,
        Orientation = 0x80,
        ScreenSize = 0x400,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }
}

namespace Android.Content.Res
{
    /// <summary>
    /// Resource ids come from the generated designer class named by the assembly's
    /// ResourceDesignerAttribute (Resource.String.Name is the id of string "Name"); the texts come
    /// from Resources/values/strings.xml beside the program.
    /// </summary>
    public class Resources : Java.Lang.Object
    {
        readonly Assembly assembly;
        readonly string designer;
        readonly Dictionary<int, string> stringNames;
        readonly Dictionary<string, string> strings;

        internal Resources(Assembly assembly)
        {
            this.assembly = assembly;
            designer = assembly.GetCustomAttribute<ResourceDesignerAttribute>().FullName;
            stringNames = IdFields("string").ToDictionary(f => (int)f.GetValue(null), f => f.Name);
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "values", "strings.xml");
            strings = XDocument.Load(path).Root.Elements("string")
                .ToDictionary(e => e.Attribute("name").Value, e => Unescape(e.Value));
        }

        FieldInfo[] IdFields(string type)
        {
            // Resource type "string" is the nested class Resource.String.
            Type ids = assembly.GetType(designer + "+" + char.ToUpperInvariant(type[0]) + type.Substring(1));
            return ids == null ? new FieldInfo[0] : ids.GetFields(BindingFlags.Public | BindingFlags.Static);
        }

        static string Unescape(string text)
        {
            // Only \n becomes a newline; any other escape gives the bare character, so \t yields
            // t, where Android's resource compiler gives a tab.
            return Regex.Replace(text, @"\\(.)", m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value);
        }

        /// <summary>
        /// The id of the named resource, or 0 when there is none.
        /// </summary>
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            FieldInfo field = IdFields(defType).FirstOrDefault(f => f.Name == name);
            return field == null ? 0 : (int)field.GetValue(null);
        }

        public string GetString(int id)
        {
            // An unknown id throws KeyNotFoundException here, not Android's
            // Resources.NotFoundException.
            return strings[stringNames[id]];
        }
    }
}
