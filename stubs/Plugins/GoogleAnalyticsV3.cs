// Stand-in for the analytics plug-in: each hit is written as one line to standard output, and
// nothing is sent anywhere.
using System;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    public static GoogleAnalyticsV3 instance;

    void Awake()
    {
        instance = this;
    }

    public void LogScreen(string title)
    {
        Console.WriteLine("analytics: screen " + title);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Console.WriteLine("analytics: event " + builder);
    }
}

public class EventHitBuilder
{
    string category, action, label;
    long? value;

    public EventHitBuilder SetEventCategory(string eventCategory) { category = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { action = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { label = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { value = eventValue; return this; }

    public override string ToString()
    {
        return category + "/" + action + (label != null ? "/" + label : "") + (value.HasValue ? " = " + value : "");
    }
}
