// Stands in for Unity Analytics: custom events and transactions are recorded for the host to read.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }

    public static class Analytics
    {
        public static List<(string name, Dictionary<string, object> data)> events = new List<(string, Dictionary<string, object>)>();
        public static List<(string productId, decimal amount, string currency, string receipt, string signature)> transactions = new List<(string, decimal, string, string, string)>();

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            events.Add((customEventName, eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData)));
            // Always Ok, with no check of the event name, the number of entries or their size, all
            // of which Unity's checks.
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency, string receiptPurchaseData, string signature)
        {
            transactions.Add((productId, amount, currency, receiptPurchaseData, signature));
            return AnalyticsResult.Ok;
        }
    }
}
