/*
 * Connects to Google Play Games through the plugin's GooglePlayConnection and GooglePlayManager,
 * and fills the base class's shared static achievement and leaderboard dictionaries from what the
 * plugin loads. L_SetUpCallbacks subscribes the handlers below to plugin events, and L_Initialise
 * then starts a connection unless the player has opted out of automatic sign-in. After a
 * successful connection the handlers form a chain: one data set is loaded, and its handler either
 * loads the other or, once the plugin reports that set as already loaded, calls
 * C_ConnectionSuccessful. The "GPG_AutoSignin" preference is set to 1 on success and to 0 on
 * failure, logout or disconnect.
 */
using UnityEngine;

/// <summary>
/// CALVAVEX achievements for android/GPS devices
/// </summary>
public class CALVAVEX_ScoresAndAchievements_Android : CALVAVEX_ScoresAndAchievements
{
	#region Plugin functions
	/// <summary>
	/// forceLogin is true from Login and from the reconnect in ShowAchievements and
	/// ShowAllLeaderboards, so those calls skip the opt-out check. The preference defaults to 1, so
	/// a first run signs in silently.
	/// </summary>
	protected override void L_Initialise(bool forceLogin)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: Initialisation - Polling Play services");

		// Example: Logout writes 0, so a later Init(false) returns here without connecting, while
		// Login(true) still goes on to connect.
		if(!forceLogin && PlayerPrefs.GetInt("GPG_AutoSignin", 1) == 0)
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Aborting authentication - Player doesn't want to be automatically logged in to GPGS (Player can still attempt to manually login)");
			return;
		}

		// Connect is only called from the disconnected or unconfigured states, so a connection
		// that is already connecting or connected is left alone.
		if(GooglePlayConnection.State == GPConnectionState.STATE_DISCONNECTED || GooglePlayConnection.State == GPConnectionState.STATE_UNCONFIGURED)
		{
			GooglePlayConnection.Instance.Connect();
		}
	}
	
	/// <summary>
	/// These handlers drive the data loading and the base C_ callbacks; nothing reaches the
	/// caller's connection or logout callback without them.
	/// </summary>
	protected override void L_SetUpCallbacks()
	{
		GooglePlayConnection.ActionConnectionResultReceived += GameServicesAuthenticationSuccess;
		GooglePlayConnection.ActionPlayerDisconnected += GameServicesLogout;
		GooglePlayManager.ActionAchievementsLoaded += GetAchievementData;
		GooglePlayManager.ActionLeaderboardsLoaded += GetLeaderboardData;
	}
	
	/// <summary>
	/// Only the fully connected state counts, so while the plugin is still connecting the base
	/// methods treat the player as offline.
	/// </summary>
	protected override bool L_IsConnected()
	{
		return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
	}
	
	/// <summary>
	/// Writing 0 here means the next silent Init skips connecting until the player signs in
	/// explicitly.
	/// </summary>
	protected override void L_Logout()
	{
		GooglePlayConnection.Instance.Disconnect();
		
		PlayerPrefs.SetInt("GPG_AutoSignin", 0);
	}
	
	protected override void L_ShowAchievements()
	{
		GooglePlayManager.Instance.ShowAchievementsUI();
	}
	
	/// <summary>
	/// The base class has already marked the achievement unlocked locally before this call.
	/// </summary>
	protected override void L_UnlockAchievement(AchievementData achievement)
	{		
		if(achievement.isIncremental)
		{
			// Incremental achievements are unlocked by passing int.MaxValue as the step count, so
			// a single call covers whatever steps remain.
			GooglePlayManager.Instance.IncrementAchievementById(achievement.ID, int.MaxValue);
		}
		else
		{
			GooglePlayManager.Instance.UnlockAchievementById(achievement.ID);
		}
	}
	
	/// <summary>
	/// Only the plugin is told; the local isHidden flag is refreshed the next time achievements are
	/// loaded.
	/// </summary>
	protected override void L_RevealAchievement(AchievementData achievement)
	{
		GooglePlayManager.Instance.RevealAchievementById(achievement.ID);
	}
	
	protected override void L_ShowAllLeaderboards()
	{
		GooglePlayManager.Instance.ShowLeaderBoardsUI();
	}
	
	/// <summary>
	/// The scope argument is not passed on, so the plugin's own leaderboard view is shown.
	/// </summary>
	protected override void L_ShowLeaderboard(string leaderboard, LeaderboardScope scope)
	{
		// I'm assuming time/social settings are global - this matches what's submitted from the submission method
		GooglePlayManager.Instance.ShowLeaderBoard(leaderboard);
	}
	
	/// <summary>
	/// The base class updates its cached score after this call, and only if the new score is
	/// better.
	/// </summary>
	protected override void L_SubmitScore(string leaderboard, long newScore)
	{
		// submitts global updates for all time
		GooglePlayManager.Instance.SubmitScore(leaderboard, newScore);
	}
	#endregion
	
	#region Callbacks
	/// <summary>
	/// On success, leaderboards load first if they are missing, otherwise achievements. If both are
	/// already loaded, the login completes at once.
	/// </summary>
	private void GameServicesAuthenticationSuccess(GooglePlayConnectionResult result)
	{
		if(result.IsSuccess)
		{			
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.All)
				Debug.Log("CALVAVEX Achievements: Authentication Success - Loaded achievements and leaderboards");
			
			PlayerPrefs.SetInt("GPG_AutoSignin", 1);

			// access achievement and leaderboard data
			// load the leaderboards first, else the achievements if they aren't loaded yet,
			// else the login is complete
			if(!GooglePlayManager.IsLeaderboardsDataLoaded)
				GooglePlayManager.Instance.LoadLeaderBoards();
			else if(!GooglePlayManager.IsAchievementsDataLoaded)
				GooglePlayManager.Instance.LoadAchievements();
			else
				C_ConnectionSuccessful();
		}
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: GPG Login Failed - User cancelled.\nError: " + result.code);
			
			// Clearing the preference here means a failed or cancelled sign-in is not retried
			// silently on the next Init.
			PlayerPrefs.SetInt("GPG_AutoSignin", 0);

			// Enum.GetName turns the result code into its member name, or null if the value is not
			// a defined member.
			C_ConnectionFailed(System.Enum.GetName(typeof(GP_ConnectionResultCode), result.code));
		}
	}
	
	/// <summary>
	/// Raised by the plugin on disconnect; C_LoggedOut runs and then clears the pending logout
	/// callback.
	/// </summary>
	private void GameServicesLogout()
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Achievements: GPG signedout");
		
		PlayerPrefs.SetInt("GPG_AutoSignin", 0);
		
		C_LoggedOut();
	}
	
	/// <summary>
	/// Existing entries are re-initialised in place, so AchievementData references held elsewhere
	/// remain valid. Unlocked and hidden both come from a single state value, so an achievement
	/// that is revealed but locked gets both flags false.
	/// </summary>
	private void GetAchievementData(GooglePlayResult result)
	{
		if(result.IsFailed)
		{
			// only achievements failed to load - carry on with the leaderboards
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Failed to load achievements. Error: " + result.Message + ".\nAttempting to load leaderboards");

			// A failed achievement load does not fail the connection; the chain carries on through
			// the leaderboards.
			GooglePlayManager.Instance.LoadLeaderBoards();
		}
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: GPG Achievements Loaded - " + GooglePlayManager.Instance.Achievements.Count + " achievements found");
			
			for(int a = 0 ; a < GooglePlayManager.Instance.Achievements.Count ; a ++)
			{
				// check that CALVAVEX achievements have the particular acheivement in the dictionary
				if(achievements.ContainsKey(GooglePlayManager.Instance.Achievements[a].Id))
				{
						// achievement already exists, initialise with revised data from Google Play storefront
						achievements[GooglePlayManager.Instance.Achievements[a].Id]
							.InitialiseAchievement(
								GooglePlayManager.Instance.Achievements[a].id,
								GooglePlayManager.Instance.Achievements[a].State == GPAchievementState.STATE_UNLOCKED,
								GooglePlayManager.Instance.Achievements[a].State == GPAchievementState.STATE_HIDDEN,
								GooglePlayManager.Instance.Achievements[a].Type == GPAchievementType.TYPE_INCREMENTAL);
				}
				else
				{
					// add unaccounted achievements to dictionary
					achievements.Add(
						GooglePlayManager.Instance.Achievements[a].Id, 
						new AchievementData(
							GooglePlayManager.Instance.Achievements[a].id,
							GooglePlayManager.Instance.Achievements[a].State == GPAchievementState.STATE_UNLOCKED,
							GooglePlayManager.Instance.Achievements[a].State == GPAchievementState.STATE_HIDDEN,
							GooglePlayManager.Instance.Achievements[a].Type == GPAchievementType.TYPE_INCREMENTAL));
					
					// Only newly added achievements are logged.
					if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
						Debug.Log("CALVAVEX Achievements: GPG Login - Achievement Initialised " + GooglePlayManager.Instance.Achievements[a].Name + 
							", unlocked? " + (GooglePlayManager.Instance.Achievements[a].State == GPAchievementState.STATE_UNLOCKED));
				}
			}
		
			// load leaderboard data if not already loaded
			if(!GooglePlayManager.IsLeaderboardsDataLoaded)
				GooglePlayManager.Instance.LoadLeaderBoards();
			else
				C_ConnectionSuccessful();
		}
	}
	
	/// <summary>
	/// A failed leaderboard load ends the connection attempt as failed. New leaderboards are always
	/// added with positiveIsBetter true, so SubmitScore treats a higher score as better for them,
	/// and their score starts at int.MinValue.
	/// </summary>
	private void GetLeaderboardData(GooglePlayResult result)
	{
		if(result.IsFailed)
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: Failed to load Leaderboards. Error: " + result.Message);
			
			C_ConnectionFailed(result.Message);
		}
		else
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: GPG Leaderboards Loaded - " + GooglePlayManager.Instance.LeaderBoards.Count + " leaderboards found");
			
			for(int a = 0 ; a < GooglePlayManager.Instance.LeaderBoards.Count ; a ++)
			{
				if(!leaderboards.ContainsKey(GooglePlayManager.Instance.LeaderBoards[a].Id))
				{
					// add unaccounted leaderboards to dictionary
					leaderboards.Add(
						GooglePlayManager.Instance.LeaderBoards[a].Id, 
						new LeaderboardData(
							GooglePlayManager.Instance.LeaderBoards[a].Id,
							true));
					
					if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
						Debug.Log("CALVAVEX Achievements: GPG Login - Leaderboards Initialised " + GooglePlayManager.Instance.LeaderBoards[a].Name);
				}
				
				// SetScore does no comparison, so the plugin's all-time global score replaces the
				// cached value. Example: a cache of 500 after SubmitScore becomes 400 if the
				// plugin reports 400.
				if(GooglePlayManager.Instance.LeaderBoards[a].CurrentPlayerScoreLoaded)
				{
						leaderboards[GooglePlayManager.Instance.LeaderBoards[a].Id]
							.SetScore((int)GooglePlayManager.Instance.LeaderBoards[a].GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL).LongScore);
				}
				else
				{
					// A leaderboard with no loaded player score keeps its previous value; a new
					// one keeps int.MinValue, which GetScore then returns.
					if(CALVAVEXWrappersCore.LogLevel >= LogLevel.All)
						Debug.Log("CALVAVEX Achievements: GPG Leaderboards - Failed to get data for " + GooglePlayManager.Instance.LeaderBoards[a].Id);
				}
			}
		
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
				Debug.Log("CALVAVEX Achievements: GPG Data initialised sucessdfully");

			// load achievement data if not already loaded
			if(!GooglePlayManager.IsAchievementsDataLoaded)
				GooglePlayManager.Instance.LoadAchievements();
			else
				C_ConnectionSuccessful();
		}
	}
	#endregion
}
