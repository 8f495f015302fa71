/*
 * Wraps a Google Play billing service for a single in-app item, the full-version unlock. Init must
 * run first: it connects and, once connected, queries existing purchases and reports the full
 * version's state through OnPurchaseStateChange. Purchases and receipt checks work only while a
 * service exists, and OnDestroy drops it.
 */
using Android.App;
using Android.Content;

using System;
using System.Threading.Tasks;
using play.billing.v3;


namespace Throng
{
    public static class BillingHelper
    {
        public static Action<string, bool> OnPurchaseStateChange;

        public static readonly string FULL_VERSION = "com.gnomic.squareoff.fullversion";
        
        static BillingService GooglePlayService;
        /// <summary>
        /// Each request sent post-increments this, so requests get distinct ids starting from 1.
        /// </summary>
        public static int requestId = 1;

        public static string sig = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

        public static bool FullVersionReceiptExists()
        {
            return GooglePlayService != null && GooglePlayService.CurrentInventory.HasPurchase(FULL_VERSION);
        }
        public static void PurchaseFullVersion()
        {
            RequestPurchase(FULL_VERSION);
        }

        public static bool RequestPurchase(string itemName)
        {
            // Returns false without sending anything if Init has not run, OnDestroy has cleared
            // the service, or the connection is down.
            if (GooglePlayService == null || !GooglePlayService.Connected)
                return false;

            Buy request = new Buy(itemName, requestId++, "inapp", "");
            GooglePlayService.SendRequest(request).ContinueWith((t) =>
            {
                // The handler fires only on success and always with true. A failed purchase
                // reports nothing.
                if (t.Result.Success && OnPurchaseStateChange != null)
                {
                    OnPurchaseStateChange(itemName, true);
                }
            });
            return true;
        }

        public static void Init(Activity context)
        {
            // The activity is passed as the listener through an "as" cast, which yields null when
            // it does not implement IPlayListener.
            GooglePlayService = new BillingService(context, context as IPlayListener, sig);            
            Task<bool> result = GooglePlayService.Connect();

            result.ContinueWith((t) =>
            {
                if (t.Result)
                {
                    GooglePlayService.SendRequest(new GetPurchases("inapp", requestId++)).ContinueWith((t2) =>
                        {
                            if (t2.Result.Success && OnPurchaseStateChange != null)
                            {
                                // Reports the receipt state found by the query, so the handler can
                                // receive false here.
                                OnPurchaseStateChange(FULL_VERSION, FullVersionReceiptExists());
                            }
                    }
                    );
                }
            }
            );
        }

        public static void OnDestroy()
        {
            GooglePlayService = null;
        }

        public static bool HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if(GooglePlayService == null)
                return false;

            return GooglePlayService.HandleActivityResult(requestCode, (int)resultCode, data);
        }
    }
}
