// Stands in for Google Analytics for Unity: GoogleAnalyticsV4, the tracker component; each hit is printed as one line.
using UnityEngine;

/// <summary>
/// The tracker. Its object is created once (from a prefab, in the menu) and used from every
/// scene, so it stays across scene loads; instance is the live one.
/// </summary>
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    private void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LogScreen(string title)
    {
        Debug.Log("[Analytics] screen: " + title);
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Debug.Log("[Analytics] event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " = " + value);
    }
}
