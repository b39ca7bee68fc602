// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4): prints each event and screen it is given.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void LogEvent(string eventCategory, string eventAction)
	{
		Debug.Log("Analytics event: " + eventCategory + " / " + eventAction);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel)
	{
		Debug.Log("Analytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel);
	}

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("Analytics event: " + eventCategory + " / " + eventAction + " / " + eventLabel + " = " + value);
	}

	public void LogScreen(string title)
	{
		Debug.Log("Analytics screen: " + title);
	}
}
