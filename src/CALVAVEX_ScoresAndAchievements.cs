using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CALVAVEX achievements - acts as a wrapper around the Google Play Services plugin (poly style) and any future
/// (multi platfrom) plugins we'd want to implement, e.g. game center, steam, etc.
/// 
/// To create a CALVAVEX persistent component (presistant across loading screens), refer to <see cref="CALVAVEXWrappersCore"/>
/// 
/// Note:
/// Currently doesn't cover the online multiplayer portion of GPG, only achievements and leaderboards
/// </summary>
public class CALVAVEX_ScoresAndAchievements : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// The instance held witnin this game object
	/// </summary>
	protected static CALVAVEX_ScoresAndAchievements Instance;
	
	/// <summary>
	/// Dictionary of achievements, key is the ID
	/// </summary>
	protected static Dictionary<string, AchievementData> achievements;
	
	/// <summary>
	/// Dictionary of leaderboards, key is the ID
	/// </summary>
	protected static Dictionary<string, LeaderboardData> leaderboards;
	
	/// <summary>
	/// Callback for connection result (login) to GPS
	/// </summary>
	private System.Action<bool> onConnectionResult;
	
	/// <summary>
	/// Callback for when loggout results
	/// </summary>
	private System.Action onLogoutResults;
	#endregion
	
	#region Properties
	/// <summary>
	/// Whether given component has been initialised
	/// </summary>
	public static bool IsInitialised { get; private set; }
	#endregion
	
	#region Methods
	#region Core functions
	/// <summary>
	/// Initialises the CALVAVEX achievements (creates a CALVAVEX achievements persistent component and connects to the game services), call this at game start
	/// </summary>
	/// <param name="connectionResults">Callback that returns result of connection success/failuire</param>
	public static void Init(System.Action<bool> connectionResults = null)
	{
		// Silent variant: no login popup is forced, so a player who logged out earlier stays
		// logged out until Login is called.
		Init(false, connectionResults);
	}
	/// <summary>
	/// Explcitly logins to GPG - shows login popop if not already logged in
	/// </summary>
	/// <param name="connectionResults">Callback that returns result of connection success/failuire</param>
	public static void Login(System.Action<bool> connectionResults = null)
	{
		// Forces the connection attempt even if the player previously opted out of automatic
		// sign-in.
		Init(true, connectionResults);
	}
	/// <summary>
	/// Initialises the CALVAVEX achievements (creates a CALVAVEX achievements persistent component and connects to the game services), call this at game start
	/// </summary>
	/// <param name="connectionResults">Callback that returns result of connection success/failuire</param>
	/// <param name="forceConnect">Whether the login screen should forcefully appear to the player (or silently connect)</param>
	private static void Init(bool forceConnect, System.Action<bool> connectionResults = null)
	{
		// create instance
		if(Instance == null)
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_ScoresAndAchievements_Android>();
		
		// setup connection variables
		Instance.onConnectionResult = connectionResults;
		
		// create dictionaries, once: a later sign-in (Login after Logout) finds the plugin's data
		// already loaded and does not fill them again
		if(achievements == null)
			achievements = new Dictionary<string, AchievementData>();
		if(leaderboards == null)
			leaderboards = new Dictionary<string, LeaderboardData>();
		
		// initialise the plugin
		if(Instance == null)
		{
			// Only reached if the component factory returned null; the callback still fires with
			// false so callers waiting on it are not left hanging.
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.All)
				Debug.Log("CALVAVEX Achievements: Instantiation failed");
			IsInitialised = false;
			if(connectionResults != null)
				connectionResults(false);
			return;
		}
		// Callbacks are hooked before initialising so a synchronous connection result is not
		// missed. This runs on every Init, so each repeat call subscribes the handlers again.
		Instance.L_SetUpCallbacks();
		Instance.L_Initialise(forceConnect);
		// Set before the connection completes; it means the wrapper exists, not that the player is
		// signed in.
		IsInitialised = true;
	}
	/// <summary>
	/// Returns whether or not the player is currently signed into the plugin
	/// </summary>
	public static bool IsConnected()
	{
		// Before Init has run there is no Instance, and so no connection.
		return Instance != null && Instance.L_IsConnected();
	}
	/// <summary>
	/// Disconnects and signs the user out of G+
	/// </summary>
	public static void Logout(System.Action logoutCallback  = null)
	{
		// With no connection the callback still runs straight away, so callers can treat it as
		// "logged out" in both paths.
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Logout Error - Already loged out");
			if(logoutCallback != null)
				logoutCallback();
			return;
		}
		
		// Stored before L_Logout because the plugin reports the disconnect through C_LoggedOut,
		// which consumes and clears this.
		Instance.onLogoutResults = logoutCallback;
		Instance.L_Logout();
	}
	#endregion
	
	#region Achievements
	/// <summary>
	/// Calls the overlay that shows the achievements section
	/// </summary>
	/// <returns>
	/// Whether achievements were shown - returns false if not connected, in which case it will then attempt to connect.
	/// Will call <see cref="IsConnected()"/> after initialisation and then call <see cref="ShowAchievements()"/> if connection succeeds.
	/// Therefore it is safe to disregard the return false case as it won't be called again after connection
	/// </returns>
	public static bool ShowAchievements()
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Show Achievements - No Connection");
			// Retries with a forced login; on success C_ReconnectForAchievements calls this method
			// again, this time connected.
			Init(true, C_ReconnectForAchievements);
			return false;
		}
		
		// create view
		Instance.L_ShowAchievements();
		return true;
	}
	/// <summary>
	/// Unlocks (or partially unlocks) an achievement, if not already unlocked
	/// </summary>
	/// <param name="achievement">The ID of the achievement</param>
	public static void UnlockAchievement(string achievement)
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Unlock Achievement - No Connection");
			return;
		}
		
		// Unknown IDs are only logged; the dictionary is filled from the plugin's loaded list, so
		// calls made before loading finishes are ignored.
		if(achievements.ContainsKey(achievement))
		{
			if(achievements[achievement].isUnlocked)
			{
				if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
					Debug.Log("CALVAVEX Achievements: Unlock Achievement - Achievement already unlocked: " + achievement);
			}
			else
			{
				// Local state is marked unlocked before the plugin call, so a repeated call is
				// skipped even if the remote unlock fails.
				achievements[achievement].Unlock();
				Instance.L_UnlockAchievement(achievements[achievement]);
			}
		}
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Unlock Achievement Warning - No achievement defined: " + achievement);
		}
	}
	/// <summary>
	/// Reveals an achievement - reveals an acheivement if it's hidden - doesn't actually unlock it for player
	/// </summary>
	/// <param name="achievement">The ID of the achievement</param>
	public static void RevealAchievement(string achievement)
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Reveal Achievement - No Connection");
			return;
		}
		
		if(achievements.ContainsKey(achievement))
			Instance.L_RevealAchievement(achievements[achievement]);
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Reveal Achievement Warning - No achievement defined: " + achievement);
		}
	}
	/// <summary>
	/// Returns whether an achievement has been unlocked or not
	/// </summary>
	/// <param name="achievement">The ID of the achievement</param>
	public static bool IsAchievementUnlocked(string achievement)
	{
		// Answers from the local copy only and returns false for unknown IDs, including before
		// data has loaded.
		if(achievements.ContainsKey(achievement))
			return achievements[achievement].isUnlocked;
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Is Achievement Unlocked Warning - No achievement defined: " + achievement);
		}
		return false;
	}
	/// <summary>
	/// Returns whether an achievement is hidden or not - i.e. needs to be revealled as it isn't an incremental achievement
	/// </summary>
	/// <param name="achievement">The ID of the achievement</param>
	/// <returns></returns>
	public static bool IsAchievementHidden(string achievement)
	{
		if(achievements.ContainsKey(achievement))
			return !achievements[achievement].isUnlocked && achievements[achievement].isHidden;
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Is Achievement Hidden Warning - No achievement defined: " + achievement);
		}
		return false;
	}
	#endregion
	
	#region Leaderboards
	/// <summary>
	/// Shows the built in leaderboard ui of the plugin for each configured leaderboard
	/// </summary>
	public static void ShowAllLeaderboards()
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Leaderboards: Show All Leaderboards - No Connection");
			// A single-leaderboard request that needs a reconnect ends up showing all leaderboards
			// instead.
			Init(true, C_ReconnectForLeaderboards);
			return;
		}
		
		// create view
		Instance.L_ShowAllLeaderboards();
	}
	/// <summary>
	/// Shows the built in leaderboard ui of the plugin for a single specified leaderboard
	/// </summary>
	/// <param name="leaderboard">The leaderboard ID</param>
	/// <param name="scope">What scope the leaderboard should be presented as, i.e. all time, this week, etc.</param>
	public static void ShowLeaderboard(string leaderboard, LeaderboardScope scope)
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Leaderboards: Show Leaderboard - No Connection");
			Init(true, C_ReconnectForLeaderboards);
			return;
		}
		
		if(leaderboards.ContainsKey(leaderboard))
			Instance.L_ShowLeaderboard(leaderboard, scope);
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Show Leaderboard Warning - No Leaderboard defined: " + leaderboard);
		}
	}
	/// <summary>
	/// Submits a score for a given leaderboard - only covers submitting a score for all time and for the current account the player is the
	/// most recent user the game accessed the plugin with - this won't reflect it on the internal <see cref="CALVAVEX_ScoresAndAchievements"/> class
	/// if a new value is posted since the last one - that happens the next time the game initialises the plugin
	/// </summary>
	/// <param name="leaderboard">The leaderboard ID</param>
	/// <param name="newScore">The new score</param>
	public static void SubmitScore(string leaderboard, long newScore)
	{
		if(!IsConnected())
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Leaderboards: Submit Score - No Connection");
			return;
		}
		
		if(leaderboards.ContainsKey(leaderboard))
		{
			Instance.L_SubmitScore(leaderboard, newScore);
			// Only a better score replaces the cached one. E.g. positiveIsBetter with cached 120:
			// submitting 150 updates it, 90 does not. The plugin receives every submission
			// regardless.
			if(leaderboards[leaderboard].positiveIsBetter ? leaderboards[leaderboard].score < newScore : leaderboards[leaderboard].score > newScore)
				leaderboards[leaderboard].SetScore(newScore);
		}
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Achievements: Submit Score Warning - No Leaderboard defined: " + leaderboard);
		}
	}
	/// <summary>
	/// Gets the score for a given leaderboard
	/// </summary>
	/// <param name="leaderboard">The leaderboard ID</param>
	public static long GetScore(string leaderboard)
	{
		// -1 is returned both when disconnected and when the ID is unknown, so it cannot be told
		// apart from a real score of -1.
		if(IsConnected() && leaderboards.ContainsKey(leaderboard))
			return leaderboards[leaderboard].score;
		else
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Leaderboard: Get Score - No leaderboard defined: " + leaderboard);
		return -1;
	}
	#endregion
	#endregion
	
	#region Callbacks
	protected void C_ConnectionSuccessful()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Connection Successful");
		
		if(onConnectionResult != null)
			onConnectionResult(true);
		
		// Cleared after invoking so a later plugin event cannot fire a stale callback twice.
		onConnectionResult = null;
	}
	protected void C_ConnectionFailed(string error)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.All)
			Debug.Log("CALVAVEX Achievements: Connection Failed - " + error);
		
		if(onConnectionResult != null)
			onConnectionResult(false);
		
		onConnectionResult = null;
	}
	
	/// <summary>
	/// Invoked from the platform subclass when the plugin reports a disconnect.
	/// </summary>
	protected void C_LoggedOut()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Logged out");
		
		if(onLogoutResults != null)
			onLogoutResults();
		
		onLogoutResults = null;
	}
	
	/// <summary>
	/// Passed as the connection callback from ShowAchievements; only a successful connection
	/// re-opens the view.
	/// </summary>
	private static void C_ReconnectForAchievements(bool success)
	{
		if(success)
			ShowAchievements();
	}
	private static void C_ReconnectForLeaderboards(bool success)
	{
		if(success)
			ShowAllLeaderboards();
	}
	#endregion
	
	#region Plugin functions
	/// <summary>
	/// Initialisation method - used by children containing sepcific plugin initialisation
	/// </summary>
	/// <param name="forceLogin">Whether the login screen should forcefully appear to the player (or silently connect)</param>
	protected virtual void L_Initialise(bool forceLogin)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Initialised - No Plugin");
	}
	protected virtual void L_SetUpCallbacks()
	{}
	protected virtual bool L_IsConnected()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Is Connected? - No Plugin");
		// With no plugin the player is always reported as not connected, so every public call
		// bails out early.
		return false;
	}
	protected virtual void L_Logout()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Logout - No Plugin");
	}
	
	protected virtual void L_ShowAchievements()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Show Achievements - No Plugin");
	}
	protected virtual void L_UnlockAchievement(AchievementData achievement)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Unlock Achievement - No Plugin");
	}
	protected virtual void L_RevealAchievement(AchievementData achievement)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Reveal Achievement - No Plugin");
	}
	
	protected virtual void L_ShowAllLeaderboards()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Leaderboards: Show All Leaderboards - No Plugin");
	}
	protected virtual void L_ShowLeaderboard(string leaderboard, LeaderboardScope scope)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Leaderboards: Show Leaderboard - No Plugin");
	}
	protected virtual void L_SubmitScore(string leaderboard, long newScore)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Leaderboards: Submit Score - No Plugin");
	}
	#endregion
}

/// <summary>
/// Holds data for an achievement
/// </summary>
public class AchievementData
{
	/// <summary>
	/// The ID of the achievement
	/// </summary>
	public string ID { get; private set; }
	/// <summary>
	/// Whether the achievement has been unlocked or not
	/// </summary>
	public bool isUnlocked { get; private set; }
	/// <summary>
	/// Whether the achievement is hidden or not - i.e. needs to be revealled as it isn't an incremental achievement
	/// </summary>
	public bool isHidden { get; private set; }
	/// <summary>
	/// Whether the achivement is an incremental achievement
	/// </summary>
	public bool isIncremental { get; private set; }
	
	#region Methods
	/// <summary>
	/// Constructor.  Initialises acheivement
	/// </summary>
	/// <param name="ID">The ID of the achievement</param>
	/// <param name="unlocked">Whether the achievement has been unlocked or not</param>
	/// <param name="hidden">Whether the achievement is hidden or not - i.e. needs to be revealled as it isn't an incremental achievement</param>
	/// <param name="incremental">Whether the achivement is an incremental achievement</param>
	public AchievementData(string ID, bool unlocked, bool hidden, bool incremental = false)
	{
		InitialiseAchievement(ID, unlocked, hidden, incremental);
	}
	
	/// <summary>
	/// Initialises acheivement
	/// </summary>
	/// <param name="ID">The ID of the achievement</param>
	/// <param name="unlocked">Whether the achievement has been unlocked or not</param>
	/// <param name="hidden">Whether the achievement is hidden or not - i.e. needs to be revealled as it isn't an incremental achievement</param>
	/// <param name="incremental">Whether the achivement is an incremental achievement</param>
	public void InitialiseAchievement(string ID, bool unlocked, bool hidden, bool incremental = false)
	{
		this.ID = ID;
		this.isHidden = hidden;
		this.isUnlocked = unlocked;
		this.isIncremental = incremental;
	}
	
	/// <summary>
	/// Unlocks this acheivement
	/// </summary>
	public void Unlock()
	{
		isUnlocked = true;
	}
	
	/// <summary>
	/// Sets the hidden state of this achievement - i.e. if achievement needs to be revealed or not
	/// </summary>
	/// <param name="hidden">Whether the achievement is hidden or not - i.e. needs to be revealled as it isn't an incremental achievement</param>
	public void SetHideState(bool hidden)
	{
		isHidden = hidden;
	}
	#endregion
}

/// <summary>
/// Holds data for a leaderboard
/// </summary>
public class LeaderboardData
{
	/// <summary>
	/// The ID of the leaderboard
	/// </summary>
	public string ID { get; private set; }
	/// <summary>
	/// The score - will be the same for the account the player most recently signed into the system in
	/// </summary>
	public long score { get; private set; }
	/// <summary>
	/// Whether or not a larger number is better - e.g. for points or negative for a 'best time' type leaderboard
	/// </summary>
	public bool positiveIsBetter { get; private set; }

	#region Methods
	/// <summary>
	/// Constructor.  Initialises leaderboard
	/// </summary>
	/// <param name="ID">The ID of the leaderboard</param>
	/// <param name="positiveIsBetter">Whether or not a larger number is better - e.g. for points or negative for a 'best time' type leaderboard</param>
	public LeaderboardData(string ID, bool positiveIsBetter)
	{
		InitialiseLeaderboard(ID, positiveIsBetter);
	}
	
	/// <summary>
	/// Initialises a leaderboard
	/// </summary>
	/// <param name="ID">The ID of the leaderboard</param>
	/// <param name="positiveIsBetter">Whether or not a larger number is better - e.g. for points or negative for a 'best time' type leaderboard</param>
	public void InitialiseLeaderboard(string ID, bool positiveIsBetter)
	{
		this.ID = ID;
		
		this.positiveIsBetter = positiveIsBetter;
		// sets score to worst possible scores, so that any score will overwrite it
		score = positiveIsBetter ? int.MinValue : int.MaxValue;
	}

	/// <summary>
	/// Sets the score - sorting of better/worse is handled in <see cref="CALVAVEX_ScoresAndAchievements.SubmitScore(string, long)"/>
	/// </summary>
	/// <param name="newScore"></param>
	public void SetScore(long newScore)
	{
		score = newScore;
	}
	#endregion
}
