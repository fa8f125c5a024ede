/*
 * Passes custom events and purchase transactions straight to Unity Analytics with no checks of its
 * own; GameEngineAnalytics applies its editor and debug settings before events but forwards
 * transactions unchecked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class GameEngineAnalyticsUnity : GameEngineSingleton<GameEngineAnalyticsUnity>
{
    private void Awake()
    {
    }

    private void Start()
    {
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
    }

    public void LogEvent(string eventName)
    {
        UnityEngine.Analytics.Analytics.CustomEvent(eventName);
    }

    public void TrackTransaction(
        string productId,
        decimal price,
        string currency,
        string receipt,
        string signature)
    {
        UnityEngine.Analytics.Analytics.Transaction(productId, price, currency, receipt, signature);
    }
}
