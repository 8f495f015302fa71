// Stand-in for Android's Bundle, Log, View and ConnectivityManager: Log writes to stderr, the network state is this machine's.
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    /// <summary>
    /// Writes log lines in logcat's "priority/tag: message" form to the standard error stream.
    /// </summary>
    public static class Log
    {
        public static int Info(string tag, string msg)
        {
            return Write('I', tag, msg);
        }

        public static int Debug(string tag, string msg)
        {
            return Write('D', tag, msg);
        }

        static int Write(char priority, string tag, string msg)
        {
            string line = priority + "/" + tag + ": " + msg;
            Console.Error.WriteLine(line);
            return line.Length;
        }
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
    }
}

namespace Android.Net
{
    /// <summary>
    /// One NetworkInfo per network interface of this machine (loopback left out).
    /// </summary>
    public class ConnectivityManager : Java.Lang.Object
    {
        public NetworkInfo[] GetAllNetworkInfo()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => new NetworkInfo(n))
                .ToArray();
        }
    }

    public class NetworkInfo : Java.Lang.Object
    {
        readonly NetworkInterface network;

        internal NetworkInfo(NetworkInterface network)
        {
            this.network = network;
        }

        /// <summary>
        /// Connected when the interface is up and has an address beyond the link-local range.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return network.OperationalStatus == OperationalStatus.Up
                    && network.GetIPProperties().UnicastAddresses.Any(a =>
                        (a.Address.AddressFamily == AddressFamily.InterNetwork && !a.Address.ToString().StartsWith("169.254."))
                        || (a.Address.AddressFamily == AddressFamily.InterNetworkV6 && !a.Address.IsIPv6LinkLocal));
            }
        }
    }
}
