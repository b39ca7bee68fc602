using UnityEngine;

public class CALVAVEX_Analytics_Android_iOS : CALVAVEX_Analytics
{
	GoogleAnalyticsV4 gAnalytics = null;

	protected override void L_Initialise(string ID)
	{
		// Looks up an existing GoogleAnalyticsV4 object in the scene. Without one the connection
		// fails, so events are dropped.
		if (gAnalytics == null) {
			gAnalytics = FindObjectOfType<GoogleAnalyticsV4>();
		}
		if (gAnalytics == null)
			C_ConnectionFailed("No GoogleAnalyticsV4 object in the scene");
		else
			C_ConnectionSuccessful();
	}

	protected override void L_LogEvent(string category, string action, string label = null, long? value = null)
	{
		// When label is null, value is ignored.
		if (label == null)
			gAnalytics.LogEvent(category, action);
		else if (value == null)
			gAnalytics.LogEvent(category, action, label);
		else
			gAnalytics.LogEvent(category, action, label, value.Value);
	}

	protected override void L_LogScreen(string screen)
	{
		gAnalytics.LogScreen(screen);
	}
}
