// Stand-in for Google Analytics v4 for Unity: the tracker records the event hits it would send.
using System.Collections.Generic;

public class GoogleAnalyticsV4 : UnityEngine.MonoBehaviour
{
    public string bundleVersion, androidTrackingCode, IOSTrackingCode, otherTrackingCode, productName, bundleIdentifier;
    [System.NonSerialized] public List<EventHitBuilder> hits = new List<EventHitBuilder>();

    // The tracker lives across scene loads.
    void Awake() => DontDestroyOnLoad(gameObject);

    /// <summary>
    /// Keeps the builder object itself and sends nothing, unlike the plug-in, so Set calls made on
    /// that builder later change the recorded hit.
    /// </summary>
    public void LogEvent(EventHitBuilder builder) => hits.Add(builder);
}

public class EventHitBuilder
{
    string category = "", action = "", label = "";
    long value;
    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }
    public string GetEventCategory() => category;
    public string GetEventAction() => action;
    public string GetEventLabel() => label;
    public long GetEventValue() => value;
}
