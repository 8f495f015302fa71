// Description: Stores the network connectivity status. Also has periodical refreshing.

namespace Throng
{
    using System;
    using System.Threading;
    using Android.Net;
    using Microsoft.Xna.Framework;

    public static class ConnectionStatus
    {
        /// <summary>
        /// Running total of the dt values passed to Update, in the same unit as RefreshInterval.
        /// </summary>
        private static double totalTime;
        private static double lastRefreshTime;
        public static double RefreshInterval { get; set; }
        private static bool isConnected;
        
        public static bool IsConnected
        {
            get { return isConnected; }
        }

        public static bool GetIsConnected()
        {
            return isConnected;
        }

        /// <summary>
        /// Becomes true only after a scan finishes without an exception, so a false IsConnected
        /// before then means no result yet.
        /// </summary>
        public static bool HasChecked { get; set; }

        static ConnectionStatus()
        {
            RefreshInterval = 120;
            // Starting one interval in the past makes the first Update refresh at once: with dt
            // 0.016, 0.016 - 120 >= -120 holds.
            lastRefreshTime = -RefreshInterval;
            HasChecked = false;
        }

        public static void Update(float dt)
        {
            totalTime += dt;
            // After a refresh at totalTime 0, the next one comes once totalTime reaches 120.
            if (totalTime - RefreshInterval >= lastRefreshTime)
            {
                RefreshStatus();
            }
        }

        public static void RefreshStatus()
        {
            // The time is recorded before the work is queued, so later Updates do not queue again
            // while a scan is still running.
            lastRefreshTime = totalTime;
            // The scan runs on a pool thread so Update does not wait on it; isConnected and
            // HasChecked are written from that thread.
            ThreadPool.QueueUserWorkItem(UpdateConnectionWorker);
        }

        
        private static void UpdateConnectionWorker(object state)
        {
            RefreshStatusSynchronous();
        }

        public static void RefreshStatusSynchronous()
        {
            // Any exception leaves isConnected and HasChecked as they were.
            try
            {
                ConnectivityManager connectivityManager = (ConnectivityManager)Game.Activity.GetSystemService("connectivity");
                NetworkInfo[] allNetworksInfo = connectivityManager.GetAllNetworkInfo();
                // Any single network that reports connected is enough. Null entries are skipped.
                // The flag is written once, after the scan, so readers never see a passing false.
                bool connected = false;
                foreach (NetworkInfo ni in allNetworksInfo)
                {
                    if (ni != null && ni.IsConnected)
                    {
                        connected = true;
                        break;
                    }
                }
                isConnected = connected;
                HasChecked = true;
            }
            catch (Exception)
            {
            }
        }
    }
}
