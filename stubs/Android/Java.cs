// Stand-in for Xamarin.Android's Java.Lang peers and Java.Interop.EventHelper (no Java VM on desktop).
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>
    /// Managed peer of a Java object. The handle is a token from JNIEnv that maps back to this peer.
    /// </summary>
    public class Object : IJavaObject
    {
        public Object()
        {
            SetHandle(JNIEnv.StartCreateInstance(GetType(), "()V"), JniHandleOwnership.TransferLocalRef);
        }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle { get; private set; }

        protected virtual IntPtr ThresholdClass
        {
            get { return JNIEnv.FindClass("java/lang/Object"); }
        }

        protected virtual Type ThresholdType
        {
            get { return typeof(Object); }
        }

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            if (value != IntPtr.Zero)
                JNIEnv.Register(value, this);
        }

        ~Object()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (Handle != IntPtr.Zero)
            {
                JNIEnv.Unregister(Handle, this);
                Handle = IntPtr.Zero;
            }
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }

        /// <summary>
        /// The managed peer of the handle; a Java object without one is wrapped in a new instance of
        /// T (for an interface, its generated Invoker class).
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            if (handle == IntPtr.Zero)
                return null;
            T peer = JNIEnv.PeerOf(handle) as T;
            if (peer != null)
                return peer;
            Type wrapper = typeof(T).IsInterface ? typeof(T).Assembly.GetType(typeof(T).FullName + "Invoker") : typeof(T);
            return (T)Activator.CreateInstance(wrapper, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null, new object[] { handle, transfer }, null);
        }
    }

    public abstract class Enum : Object
    {
        protected Enum(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public sealed class Class : Object
    {
    }
}

namespace Java.Interop
{
    /// <summary>
    /// Connects C# events to a Java listener object: one implementor per listener slot, created
    /// and set on the first handler, unset and disposed when its last handler goes.
    /// </summary>
    public static class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor,
            Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = implementor == null ? null : implementor.Target as TImplementor;
            if (impl == null)
            {
                impl = creator();
                implementor = new WeakReference(impl);
                setListener(impl);
            }
            add(impl);
        }

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor,
            Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            TImplementor impl = implementor == null ? null : implementor.Target as TImplementor;
            if (impl == null)
                return;
            remove(impl);
            if (empty(impl))
            {
                unsetListener(impl);
                impl.Dispose();
                implementor = null;
            }
        }
    }
}
