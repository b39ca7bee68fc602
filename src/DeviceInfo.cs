using UnityEngine;

// Static class to get information about the device the game is currently running on.
public static class DeviceInfo
{
	public static string Platform
	{
		get;
		private set;
	}
	
	public static string OS
	{
		get;
		private set;
	}
	
	public static float ScreenRatio
	{
		get;
		private set;
	}
	
	public static bool IsLandscapeDisplay
	{
		get;
		private set;
	}
	
	public static float FPS
	{
		get
		{
			return NGUIfps.FPS;
		}
	}
	
	private static bool dataInitialised = false;
	
	// Must be called at least once every time the application runs. Safe to call multiple times.
	public static void InitData()
	{	
		if (dataInitialised)
		{
			return;
		}
		
		dataInitialised = true;
		
#if UNITY_EDITOR
		Platform = "DESKTOP";
#endif
		
#if GOOGLE_PLAY || PRIREZA
		Platform = "GOOGLE";
#endif
		
#if AMAZON
		Platform = "AMAZON";
#endif
		
#if UNITY_EDITOR
		OS = "UNKNOWN";
#endif
		
#if UNITY_ANDROID
		OS = "ANDROID";
#endif

#if UNITY_IOS
		OS = "IOS";
#endif
		
#if UNITY_WEBGL
		OS = "WEBGL";
#endif


		ScreenRatio = (float)Screen.height / (float)Screen.width;
		IsLandscapeDisplay = ScreenRatio < 1.0f;
		
		if (IsLandscapeDisplay)
			ScreenRatio = 1.0f / ScreenRatio;
	}
}
