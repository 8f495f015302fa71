// Stand-in for the play.billing.v3 Google Play in-app billing binding: connects, owns nothing and no purchase is paid; only a test may mark an item owned (MarkOwnedForTest).
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace play.billing.v3
{
    public interface IPlayListener
    {
        void Connected();
        void Disconnected();
    }

    public static class Security
    {
        public static bool ExpectSignature { get; set; }
    }

    public abstract class Request
    {
    }

    public class Buy : Request
    {
        public Buy(string sku, int requestId, string itemType = "inapp", string developerPayload = "")
        {
        }
    }

    public class GetPurchases : Request
    {
        public GetPurchases(string itemType, int requestId)
        {
        }
    }

    public class Response
    {
        public readonly bool Success;

        public Response(bool success)
        {
            Success = success;
        }
    }

    public class Inventory
    {
        readonly HashSet<string> purchases = new HashSet<string>();

        public bool HasPurchase(string sku)
        {
            lock (purchases)
            {
                return purchases.Contains(sku);
            }
        }

        internal void SetPurchases(IEnumerable<string> skus)
        {
            lock (purchases)
            {
                purchases.Clear();
                purchases.UnionWith(skus);
            }
        }
    }

    public class BillingService
    {
        static readonly HashSet<string> owned = new HashSet<string>();

        readonly IPlayListener listener;

        public BillingService(Activity activity, IPlayListener listener, string publicKey)
        {
            this.listener = listener;
            CurrentInventory = new Inventory();
        }

        /// <summary>
        /// Test hook: the store records the item as bought (or, with isOwned false, as not bought
        /// again), so the next GetPurchases request puts it in CurrentInventory or leaves it out.
        /// Nothing else ever marks an item owned.
        /// </summary>
        public static void MarkOwnedForTest(string sku, bool isOwned = true)
        {
            lock (owned)
            {
                if (isOwned)
                    owned.Add(sku);
                else
                    owned.Remove(sku);
            }
        }

        public bool Connected { get; private set; }

        public Inventory CurrentInventory { get; private set; }

        public Task<bool> Connect()
        {
            Connected = true;
            if (listener != null)
            {
                listener.Connected();
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// GetPurchases succeeds and fills the inventory with the owned items; a Buy does not
        /// succeed, as the player does not pay.
        /// </summary>
        public Task<Response> SendRequest(Request request)
        {
            if (request is GetPurchases)
            {
                lock (owned)
                {
                    CurrentInventory.SetPurchases(owned);
                }
                return Task.FromResult(new Response(true));
            }
            return Task.FromResult(new Response(false));
        }

        /// <summary>
        /// No purchase screen is ever started, so no activity result belongs to this service.
        /// </summary>
        public bool HandleActivityResult(int requestCode, int resultCode, Intent data)
        {
            return false;
        }
    }
}
