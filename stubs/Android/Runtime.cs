// Stand-in for Xamarin.Android's Android.Runtime (no Java VM on desktop): JNI handles are tokens and no Java call has an effect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
        {
            Name = name;
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // Library assemblies would have their resource ids rewritten here; the program is one
        // assembly, so the ids in Resource.Designer.cs are already final.
        public static void UpdateIdValues()
        {
        }
    }

    /// <summary>
    /// A JNI argument: the object handle or the primitive value, as the jvalue union holds it.
    /// </summary>
    public struct JValue
    {
        readonly IntPtr value;

        public JValue(IJavaObject value)
        {
            this.value = value == null ? IntPtr.Zero : value.Handle;
        }

        public JValue(IntPtr value)
        {
            this.value = value;
        }

        public JValue(bool value)
        {
            this.value = value ? 1 : 0;
        }

        public JValue(int value)
        {
            this.value = value;
        }
    }

    public static class JNINativeWrapper
    {
        // Android wraps the callback so exceptions do not cross into Java; nothing calls it from Java here.
        public static Delegate CreateDelegate(Delegate dlg)
        {
            return dlg;
        }
    }

    public static class TypeManager
    {
        // No Java object without a managed peer is ever handed over, so no package lookup is consulted.
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
        }

        /// <summary>
        /// Finds "javaType:Managed.Type" in the mappings and returns the managed type name, or null.
        /// </summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            string prefix = javaType + ":";
            string mapping = mappings.FirstOrDefault(m => m.StartsWith(prefix, StringComparison.Ordinal));
            return mapping == null ? null : mapping.Substring(prefix.Length);
        }
    }

    /// <summary>
    /// The JNI calls the bindings make. Classes, members and objects are numbered tokens; an object
    /// token records its Java class and its managed peer (or the text of a Java string). Java
    /// methods do nothing: void calls return, boolean calls answer false, object calls answer null.
    /// </summary>
    public static class JNIEnv
    {
        sealed class JavaRef
        {
            public string ClassName;
            public WeakReference Peer;
            public string Text;
        }

        static long lastToken;
        static readonly object sync = new object();
        static readonly Dictionary<string, IntPtr> classes = new Dictionary<string, IntPtr>();
        static readonly Dictionary<IntPtr, string> classNames = new Dictionary<IntPtr, string>();
        static readonly Dictionary<IntPtr, JavaRef> objects = new Dictionary<IntPtr, JavaRef>();
        static ILookup<string, Type> registeredTypes;

        static IntPtr NewToken()
        {
            return (IntPtr)Interlocked.Increment(ref lastToken);
        }

        static IntPtr NewObject(string className, string text = null)
        {
            IntPtr handle = NewToken();
            lock (sync)
            {
                objects[handle] = new JavaRef { ClassName = className, Text = text };
            }
            return handle;
        }

        static JavaRef Ref(IntPtr handle)
        {
            lock (sync)
            {
                return objects[handle];
            }
        }

        /// <summary>
        /// The Java class name of a managed type: its own [Register] name, else a generated one.
        /// </summary>
        static string JavaName(Type type)
        {
            RegisterAttribute register = type.GetCustomAttribute<RegisterAttribute>(false);
            return register != null ? register.Name : type.FullName.Replace('.', '/');
        }

        static IEnumerable<Type> TypesNamed(string className)
        {
            if (registeredTypes == null)
            {
                registeredTypes = typeof(JNIEnv).Assembly.GetTypes()
                    .Where(t => t.GetCustomAttribute<RegisterAttribute>(false) != null)
                    .ToLookup(t => t.GetCustomAttribute<RegisterAttribute>(false).Name);
            }
            return registeredTypes[className];
        }

        internal static void Register(IntPtr handle, Java.Lang.Object peer)
        {
            lock (sync)
            {
                JavaRef r;
                if (!objects.TryGetValue(handle, out r))
                {
                    r = new JavaRef { ClassName = JavaName(peer.GetType()) };
                    objects[handle] = r;
                }
                // A second wrapper of the same Java object (an Invoker) does not replace its peer.
                if (r.Peer == null || !r.Peer.IsAlive)
                    r.Peer = new WeakReference(peer);
            }
        }

        internal static void Unregister(IntPtr handle, Java.Lang.Object peer)
        {
            lock (sync)
            {
                JavaRef r;
                // A finalized peer no longer shows in its weak reference.
                if (objects.TryGetValue(handle, out r) && r.Peer != null && (r.Peer.Target == peer || !r.Peer.IsAlive))
                    objects.Remove(handle);
            }
        }

        internal static object PeerOf(IntPtr handle)
        {
            lock (sync)
            {
                JavaRef r;
                return objects.TryGetValue(handle, out r) && r.Peer != null ? r.Peer.Target : null;
            }
        }

        public static IntPtr FindClass(string classname)
        {
            lock (sync)
            {
                IntPtr cls;
                if (!classes.TryGetValue(classname, out cls))
                {
                    cls = NewToken();
                    classes[classname] = cls;
                    classNames[cls] = classname;
                }
                return cls;
            }
        }

        public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle)
        {
            if (cachedJniClassHandle == IntPtr.Zero)
                cachedJniClassHandle = FindClass(classname);
            return cachedJniClassHandle;
        }

        public static IntPtr GetMethodID(IntPtr kls, string name, string signature)
        {
            return NewToken();
        }

        public static IntPtr GetStaticMethodID(IntPtr kls, string name, string signature)
        {
            return NewToken();
        }

        public static IntPtr GetStaticFieldID(IntPtr kls, string name, string signature)
        {
            return NewToken();
        }

        public static IntPtr GetStaticObjectField(IntPtr kls, IntPtr fieldID)
        {
            return IntPtr.Zero;
        }

        public static IntPtr NewString(string text)
        {
            return text == null ? IntPtr.Zero : NewObject("java/lang/String", text);
        }

        public static string GetString(IntPtr value, JniHandleOwnership transfer)
        {
            if (value == IntPtr.Zero)
                return null;
            string text = Ref(value).Text;
            if (transfer != JniHandleOwnership.DoNotTransfer)
                DeleteLocalRef(value);
            return text;
        }

        /// <summary>
        /// A reference is the object token itself; deleting it frees objects that have no managed
        /// peer (strings), while a peer keeps its token until it is disposed.
        /// </summary>
        public static void DeleteLocalRef(IntPtr jobject)
        {
            lock (sync)
            {
                JavaRef r;
                if (objects.TryGetValue(jobject, out r) && r.Peer == null)
                    objects.Remove(jobject);
            }
        }

        public static IntPtr NewGlobalRef(IntPtr jobject)
        {
            return jobject;
        }

        public static void DeleteGlobalRef(IntPtr jobject)
        {
            DeleteLocalRef(jobject);
        }

        public static IntPtr GetObjectClass(IntPtr jobject)
        {
            return FindClass(Ref(jobject).ClassName);
        }

        public static string GetClassNameFromInstance(IntPtr jobject)
        {
            return Ref(jobject).ClassName.Replace('/', '.');
        }

        /// <summary>
        /// True when the object's managed peer (or the type registered for its Java class) is, or
        /// implements, a type registered under the class name.
        /// </summary>
        public static bool IsInstanceOf(IntPtr obj, IntPtr clazz)
        {
            string className;
            lock (sync)
            {
                className = classNames[clazz];
            }
            object peer = PeerOf(obj);
            Type actual = peer != null ? peer.GetType() : TypesNamed(Ref(obj).ClassName).FirstOrDefault();
            return actual != null && TypesNamed(className).Any(t => t.IsAssignableFrom(actual));
        }

        public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* constructorParameters)
        {
            return NewObject(JavaName(type));
        }

        public static unsafe IntPtr StartCreateInstance(IntPtr jniClass, IntPtr constructorId, JValue* constructorParameters)
        {
            string className;
            lock (sync)
            {
                className = classNames[jniClass];
            }
            return NewObject(className);
        }

        public static unsafe IntPtr StartCreateInstance(Type type, string jniCtorSignature, params JValue[] constructorParameters)
        {
            return StartCreateInstance(type, jniCtorSignature, (JValue*)null);
        }

        public static unsafe IntPtr StartCreateInstance(IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters)
        {
            return StartCreateInstance(jniClass, constructorId, (JValue*)null);
        }

        public static IntPtr StartCreateInstance(string jniClassName, string jniCtorSignature, params JValue[] constructorParameters)
        {
            return NewObject(jniClassName);
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* constructorParameters)
        {
        }

        public static unsafe void FinishCreateInstance(IntPtr instance, IntPtr jniClass, IntPtr constructorId, JValue* constructorParameters)
        {
        }

        public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, params JValue[] constructorParameters)
        {
        }

        public static void FinishCreateInstance(IntPtr instance, IntPtr jniClass, IntPtr constructorId, params JValue[] constructorParameters)
        {
        }

        public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod)
        {
        }

        public static unsafe void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms)
        {
        }

        public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
        }

        public static unsafe void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
        }

        public static bool CallBooleanMethod(IntPtr jobject, IntPtr jmethod)
        {
            return false;
        }

        public static bool CallNonvirtualBooleanMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod)
        {
            return false;
        }

        public static IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod)
        {
            return IntPtr.Zero;
        }

        public static unsafe IntPtr CallStaticObjectMethod(IntPtr jclass, IntPtr jmethod, JValue* parms)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// Java hands back no arrays here (object calls answer null), so there is never one to copy.
        /// </summary>
        public static Array GetArray(IntPtr array_ptr, JniHandleOwnership transfer, Type element_type)
        {
            return null;
        }
    }
}
