// Stand-in for the Google Universal Analytics plugin (GoogleUniversalAnalytics, Analytics): there is no
// analytics server here, so every hit is written to the log.
using UnityEngine;

public class GoogleUniversalAnalytics
{
    public void sendEventHit(string eventCategory, string eventAction, string eventLabel, int eventValue)
    {
        Debug.Log("Analytics event: " + eventCategory + " | " + eventAction + " | " + eventLabel + " | " + eventValue);
    }

    public void sendAppScreenHit(string screenName)
    {
        Debug.Log("Analytics screen: " + screenName);
    }
}

public static class Analytics
{
    /// <summary>The tracker.</summary>
    public static GoogleUniversalAnalytics gua = new GoogleUniversalAnalytics();
}
