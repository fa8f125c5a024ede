/*
 * Sends game analytics events to two sinks: the Unity Analytics wrapper singleton and, when Awake
 * managed to create one, a Google Analytics object cloned from a prefab. Every LogEvent overload
 * takes the same path. It first echoes its arguments to the console if debugging is on. It then
 * stops in the editor unless editor sending is enabled. Otherwise it passes the name and data to
 * the Unity wrapper and sends a category/action/label/value hit to Google Analytics. The purchase
 * helpers build fixed event names and data and route them through these overloads, while
 * transaction tracking goes to the Unity wrapper alone.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Prefab("Prefabs/GameEngineAnalytics")]
public class GameEngineAnalytics : GameEngineSingleton<GameEngineAnalytics>
{
    /// <summary>
    /// Prefab assigned in the inspector; Awake writes build settings into it and clones it, and
    /// when it is null no Google Analytics hits are ever sent.
    /// </summary>
    public GoogleAnalyticsV4 googleAnalyticsPrefab;
    /// <summary>
    /// Component on the clone made in Awake; stays null if the prefab is missing or the clone lacks
    /// the component, and each LogEvent checks it before sending.
    /// </summary>
    protected GoogleAnalyticsV4 googleAnalytics;

    // Standard GameEngineSingleton methods - handle setup and tear down of the GameEngineAnalytics
    // ===============================================================================

    #region StandardMethods

    public void Awake()
    {
        // Instantiate Google Analytics
        if (googleAnalytics == null && googleAnalyticsPrefab != null)
        {
            // Build settings are written onto the prefab before cloning so the new copy starts
            // with them; one tracking ID is shared by the Android, iOS and other-platform slots.
            googleAnalyticsPrefab.bundleVersion      = GameEngine.buildConfiguration.gameVersion;
            googleAnalyticsPrefab.androidTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.IOSTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.otherTrackingCode = GameEngine.buildConfiguration.googleAnalyticsTrackingID;
            googleAnalyticsPrefab.productName    = GameEngine.buildConfiguration.appName;
            googleAnalyticsPrefab.bundleIdentifier = GameEngine.buildConfiguration.bundleID;

            // Instantiate returns an Object, so the as-cast gives null instead of throwing when
            // the result is not a GameObject.
            var obj = GameObject.Instantiate(googleAnalyticsPrefab.gameObject) as GameObject;

            if (obj != null)
            {
                googleAnalytics = obj.GetComponent<GoogleAnalyticsV4>();
            }
        }
    }

    #endregion

    // Public interface to logging events
    // ===============================================================================


    public void LogEvent(string eventName)
    {
        // The console echo depends only on the debug flag and happens even when the editor check
        // below suppresses sending.
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
        }

        // In the editor nothing reaches either service unless sendAnalyticsInEditorMode is true;
        // player builds always send.
        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName);
        if (googleAnalytics != null)
        {
            // With no action available, the hit uses the event name as its category and the fixed
            // action "undefined".
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction("undefined"));
        }
    }

    /// <summary>
    /// Same flow as the name-only overload, except eventData goes to the Unity wrapper; Google
    /// Analytics still gets only the name and "undefined", never the dictionary.
    /// </summary>
    public void LogEvent(string eventName, IDictionary<string, object> eventData)
    {
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            if (eventData != null)
            {
                Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            }
        }

        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction("undefined"));
        }
    }

    //
    // Google Analytics
    // https://github.com/googleanalytics/google-analytics-unity
    //
    // category    - choose a event type e.g. "Game" "User" "Player" etc
    // action      - type of event
    // label       - arbitary string e.g. defender's name
    // value       - a metric for this item - number of lures

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action)
    {
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            // Unlike the two-argument overload there is no null check here; string concatenation
            // turns a null dictionary into an empty string.
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
        }

        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // The caller's action replaces "undefined"; no label or value is attached to this hit.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action));
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, string label)
    {
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Label : " + label);
        }

        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // The label is added to the hit, while eventData again reaches only the Unity wrapper.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventLabel(label));
        }
    }

    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, int value)
    {
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Value : " + value);
        }

        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            // The int goes into the hit as its event value next to the action, with no label.
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventValue(value));
        }
    }

    /// <summary>
    /// Fullest overload: action, label and value all go into the Google Analytics hit.
    /// </summary>
    public void LogEvent(string eventName, IDictionary<string, object> eventData, string action, string label, int value)
    {
        if (GameEngineSingleton<GameEngineDebugSupport>.Instance.debugAnalytics)
        {
            Debug.Log("GameEngineAnalytics: " + eventName);
            Debug.Log("GameEngineAnalytics: Data  : " + eventData);
            Debug.Log("GameEngineAnalytics: Action: " + action);
            Debug.Log("GameEngineAnalytics: Label : " + label);
            Debug.Log("GameEngineAnalytics: Value : " + value);
        }

        if (Application.isEditor && (GameEngineSingleton<GameEngineDebugSupport>.Instance.sendAnalyticsInEditorMode == false))
        {
            return;
        }

        // Log Unity Event
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.LogEvent(eventName, eventData);
        if (googleAnalytics != null)
        {
            googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory(eventName).SetEventAction(action).SetEventLabel(label).SetEventValue(value));
        }
    }

    public void TrackTransaction(
      string productId,
      decimal price,
      string currency,
      string receipt,
      string signature)
    {
        // Skips the debug echo and the editor check, so transactions are sent from the editor too,
        // and they never reach Google Analytics.
        GameEngineSingleton<GameEngineAnalyticsUnity>.Instance.TrackTransaction(productId, price, currency, receipt, signature);
    }

    // Standard Game Analytics Support Methods
    // ===============================================================================

    public void PurchaseSuccess(string product)
    {
        // A null product logs nothing at all.
        if (product == null)
        {
            return;
        }

        // The product name is both the data entry and the action, so product "coins_100" yields
        // category "Purchase Success" and action "coins_100".
        LogEvent("Purchase Success", new Dictionary<string,object> { { "product", product} }, product);
    }

    public void PurchaseFailed(string product, string reason, int errorcode)
    {
        if (product == null)
        {
            return;
        }

        var eventName = "Purchase Failed";
        // A null reason becomes "Unknown", and the error code is stored as a string by
        // concatenation, so errorcode 3 becomes "3".
        var parms = new Dictionary<string, object> { { "product", product }, 
                                                     { "Reason", (reason == null) ? "Unknown" : reason }, 
                                                     { "Errorcode", "" + errorcode} };

        // The reason, or "Unknown", becomes the hit label; the error code appears only in the data
        // sent to the Unity wrapper.
        LogEvent(eventName, parms, "Purchase Failed", reason == null ? "Unknown" : reason);
    }
}
