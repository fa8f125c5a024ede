// Stand-in for Prime31's Google In-App Billing plug-in: no billing service, purchases are unpaid unless a test sets the answer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId, orderId, originalJson, signature, purchaseToken;
        public long purchaseTime;
    }

    public class GoogleSkuInfo
    {
        public string productId, title, price, priceCurrencyCode;
        public long priceAmountMicros;
    }

    public static class GoogleIAB
    {
        static readonly string[] responseMessages = { "OK", "User canceled", "Service unavailable", "Billing unavailable",
            "Item unavailable", "Developer error", "Error", "Item already owned", "Item not owned" };
        static int? nextPurchaseResponse;
        static int orderCounter;
        static Dictionary<string, GooglePurchase> owned = new Dictionary<string, GooglePurchase>();

        // Test hook: the answer to the next purchaseProduct only (0 = success, else Google's response code).
        public static void SetNextPurchaseResponse(int responseCode) => nextPurchaseResponse = responseCode;

        // Host hook: fresh start (no hook set, no event subscribers).
        public static void Reset()
        {
            nextPurchaseResponse = null;
            orderCounter = 0;
            owned.Clear();
            GoogleIABManager.ClearSubscribers();
        }

        /// <summary>
        /// Ignores the key and raises billingSupportedEvent before returning, unlike the plug-in,
        /// which answers later from the billing service and may raise billingNotSupportedEvent
        /// instead; nothing here ever raises that event.
        /// </summary>
        public static void init(string publicKey) => GoogleIABManager.billingSupported();

        /// <summary>
        /// Empty: the setting is dropped, and purchases made here carry an empty signature.
        /// </summary>
        public static void setAutoVerifySignatures(bool shouldVerify) { }

        public static void queryInventory(string[] skus)
        {
            var infos = (skus ?? new string[0]).Select(s => new GoogleSkuInfo { productId = s, title = s, price = "", priceCurrencyCode = "" }).ToList();
            // Always succeeds and lists no purchases, not even unconsumed ones held in owned,
            // unlike the plug-in, which reports what the account owns.
            GoogleIABManager.queryInventorySucceeded(new List<GooglePurchase>(), infos);
        }

        public static void purchaseProduct(string sku)
        {
            int code = nextPurchaseResponse ?? 1;
            nextPurchaseResponse = null;
            // A success for a sku that is still owned replaces the earlier purchase, where Google
            // answers Item already owned. The event fires before the call returns, not later as in
            // the plug-in.
            if (code == 0) GoogleIABManager.purchaseSucceeded(owned[sku] = MakePurchase(sku));
            else GoogleIABManager.purchaseFailed(code > 0 && code < responseMessages.Length ? responseMessages[code] : "Unknown error", code);
        }

        // Only what a successful purchase gave, and not yet consumed, can be consumed.
        public static void consumeProduct(string sku)
        {
            if (owned.Remove(sku, out GooglePurchase purchase)) GoogleIABManager.consumePurchaseSucceeded(purchase);
            else GoogleIABManager.consumePurchaseFailed(responseMessages[8]);
        }

        static GooglePurchase MakePurchase(string sku)
        {
            var p = new GooglePurchase { productId = sku, orderId = "GPA.0000-" + (++orderCounter), purchaseToken = Guid.NewGuid().ToString("N"),
                purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), signature = "" };
            p.originalJson = "{\"orderId\":\"" + p.orderId + "\",\"productId\":\"" + sku + "\",\"purchaseTime\":" + p.purchaseTime
                + ",\"purchaseState\":0,\"purchaseToken\":\"" + p.purchaseToken + "\"}";
            return p;
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void billingSupported() => billingSupportedEvent?.Invoke();
        internal static void queryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) => queryInventorySucceededEvent?.Invoke(p, s);
        internal static void purchaseSucceeded(GooglePurchase p) => purchaseSucceededEvent?.Invoke(p);
        internal static void purchaseFailed(string error, int response) => purchaseFailedEvent?.Invoke(error, response);
        internal static void consumePurchaseSucceeded(GooglePurchase p) => consumePurchaseSucceededEvent?.Invoke(p);
        internal static void consumePurchaseFailed(string error) => consumePurchaseFailedEvent?.Invoke(error);

        internal static void ClearSubscribers()
        {
            billingSupportedEvent = null; billingNotSupportedEvent = null; queryInventorySucceededEvent = null;
            queryInventoryFailedEvent = null; purchaseCompleteAwaitingVerificationEvent = null; purchaseSucceededEvent = null;
            purchaseFailedEvent = null; consumePurchaseSucceededEvent = null; consumePurchaseFailedEvent = null;
        }
    }

    public static class Utils
    {
        // Logs the object; a list is written element by element with each element's public fields.
        public static void logObject(object obj)
        {
            if (obj is IEnumerable list && !(obj is string))
            {
                var items = list.Cast<object>().Select(Describe).ToList();
                UnityEngine.Debug.Log(obj.GetType().Name.Split('`')[0] + " (" + items.Count + ")" + string.Concat(items.Select(i => "\n  " + i)));
            }
            else UnityEngine.Debug.Log(Describe(obj));
        }

        static string Describe(object o)
        {
            if (o == null) return "null";
            var fields = o.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (o is string || o.GetType().IsPrimitive || fields.Length == 0) return o.ToString();
            return o.GetType().Name + " { " + string.Join(", ", fields.Select(f => f.Name + ": " + (f.GetValue(o) ?? "null"))) + " }";
        }
    }
}
