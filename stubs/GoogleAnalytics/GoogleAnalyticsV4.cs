// Stand-in for the Google Analytics V4 plug-in (GoogleAnalyticsV4): one shared instance that
// accepts events and logs them with Debug.Log; nothing is sent anywhere.
using UnityEngine;

public class GoogleAnalyticsV4
{
    private static readonly GoogleAnalyticsV4 instance = new GoogleAnalyticsV4();

    public static GoogleAnalyticsV4 getInstance()
    {
        return instance;
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[GoogleAnalyticsV4] LogEvent " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
    }
}
