public static class Settings
{
	public const string IAP_Remove_Ads = "iap_remove_ads";

	/// <summary>
	///if true, a shorter trail is used, for a faster game
	/// </summary>
	public static bool ShortTrailMode = true;

	//gameplay variables
	public static float MoveSpeed = 4.0f;

	public static bool hasCancelledLogin = false;
	public static bool AudioOn = true;
	public static bool hasSeenTutorialDialog = false;
	public static bool HumbleBundle = false;
	public static bool Premium = false;
	public static int RateCount = 0;

	/// <summary>
	/// if true, ads are allowed to be shown in the game
	/// </summary>
	public static bool AdsEnabled {
		get {
			return CALVAVEX_Ads.CanShowAds;
		}
	}

	/// <summary>
	/// If ads are enabled and the game is not purchased, ads will be shown
	/// </summary>
	public static bool ShowAds {
		get {
			return AdsEnabled && !Premium && !HumbleBundle;
		}
	}

	public static TrailType PlayerTrail = TrailType.Random;
	public static Characters PlayerCharacter = Characters.Random;
	public static Themes selectedTheme = Themes.Random;
	public static GameMode GameMode = GameMode.SinglePlayer;
	public static Characters[] MultiplayerCharacters = new Characters[InputManager.SupportedPlayers];

	public static void SaveData()
	{
		UnityEngine.Debug.Log("*********************** SAVING DATA ***************** " + Premium);
		UnityEngine.PlayerPrefs.SetInt("settings_cancelled_login", hasCancelledLogin ? 1 : 0);
		UnityEngine.PlayerPrefs.SetInt("settings_audio", AudioOn ? 1 : 0);
		UnityEngine.PlayerPrefs.SetInt("settings_shortTrail", ShortTrailMode ? 1 : 0);
		UnityEngine.PlayerPrefs.SetInt("settings_hasSeenTutorialDialog", hasSeenTutorialDialog ? 1 : 0);
		if (Premium)
			UnityEngine.PlayerPrefs.SetInt("purchases_premium", 1);
		UnityEngine.PlayerPrefs.SetInt("purchases_rate_count", RateCount);
		if (HumbleBundle)
			UnityEngine.PlayerPrefs.SetInt("humble_edition", 1);
		UnityEngine.PlayerPrefs.SetInt("settings_trail", (int) PlayerTrail);
		UnityEngine.PlayerPrefs.SetInt("settings_character", (int) PlayerCharacter);
		UnityEngine.PlayerPrefs.SetInt("settings_selected_theme", (int) selectedTheme);
		UnityEngine.PlayerPrefs.SetInt("settings_gamemode", (int) GameMode);
	}

	public static void LoadData()
	{
		hasCancelledLogin = UnityEngine.PlayerPrefs.GetInt("settings_cancelled_login", 0) == 1;
		AudioOn = UnityEngine.PlayerPrefs.GetInt("settings_audio", 0) == 1;
		ShortTrailMode = UnityEngine.PlayerPrefs.GetInt("settings_shortTrail", 0) == 1;
		hasSeenTutorialDialog = UnityEngine.PlayerPrefs.GetInt("settings_hasSeenTutorialDialog", 0) == 1;
		Premium = UnityEngine.PlayerPrefs.GetInt("purchases_premium", 0) == 1;
		RateCount = UnityEngine.PlayerPrefs.GetInt("purchases_rate_count", 0);
		HumbleBundle = UnityEngine.PlayerPrefs.GetInt("humble_edition", 0) == 1;
		PlayerTrail = (TrailType) UnityEngine.PlayerPrefs.GetInt("settings_trail", 0);
		PlayerCharacter = (Characters) UnityEngine.PlayerPrefs.GetInt("settings_character", 0);
		selectedTheme = (Themes) UnityEngine.PlayerPrefs.GetInt("settings_selected_theme", 0);
		GameMode = (GameMode) UnityEngine.PlayerPrefs.GetInt("settings_gamemode", 0);
#if UNITY_IOS && !UNITY_EDITOR
	XPartyPlugin.XPartyReReadPlayerData();
#endif
		UnityEngine.Debug.Log("Loaded in Data Premium = " + Premium);
	}
}
