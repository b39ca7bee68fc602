// Stand-in for the Android Native Plugin's Google Play games services: GooglePlayConnection (sign-in),
// GooglePlayManager (achievements and leaderboards) and their result and data types. Signing in
// succeeds; the achievements and leaderboards held are the game's own (AchievementManager,
// LeaderboardManager); unlocks and best scores are kept for the run; the "show UI" calls print.
using UnityEngine;
using System;
using System.Collections.Generic;

public enum GP_ConnectionResultCode
{
	SUCCESS = 0
}

public class GooglePlayConnectionResult
{
	public GP_ConnectionResultCode code;

	public bool IsSuccess { get { return code == GP_ConnectionResultCode.SUCCESS; } }
}

public class GooglePlayResult
{
	public readonly bool IsSucceeded;
	public readonly string Message;

	public GooglePlayResult(bool succeeded, string message)
	{
		IsSucceeded = succeeded;
		Message = message;
	}

	public bool IsFailed { get { return !IsSucceeded; } }
}

public class GooglePlayConnection
{
	public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };
	public static event Action ActionPlayerDisconnected = delegate { };

	public static GPConnectionState State { get; private set; }

	static GooglePlayConnection instance;
	public static GooglePlayConnection Instance { get { return instance ?? (instance = new GooglePlayConnection()); } }

	/// <summary>
	/// Sign-in succeeds at once with no account picker, unlike the plugin, where connecting goes
	/// through Google Play's sign-in and can fail or be cancelled.
	/// </summary>
	public void Connect()
	{
		if (State == GPConnectionState.STATE_CONNECTED || State == GPConnectionState.STATE_CONNECTING) return;
		State = GPConnectionState.STATE_CONNECTING;
		Debug.Log("Google Play: signed in");
		State = GPConnectionState.STATE_CONNECTED;
		ActionConnectionResultReceived(new GooglePlayConnectionResult { code = GP_ConnectionResultCode.SUCCESS });
	}

	public void Disconnect()
	{
		if (State != GPConnectionState.STATE_CONNECTED) return;
		State = GPConnectionState.STATE_DISCONNECTED;
		Debug.Log("Google Play: signed out");
		ActionPlayerDisconnected();
	}
}

public class GPAchievement
{
	public readonly string Id;
	public string Name;
	public GPAchievementState State = GPAchievementState.STATE_REVEALED;
	public GPAchievementType Type = GPAchievementType.TYPE_STANDARD;

	public GPAchievement(string id)
	{
		Id = id;
		Name = id;
	}

	public string id { get { return Id; } }
}

public class GPScore
{
	public readonly long LongScore;

	public GPScore(long score) { LongScore = score; }
}

public class GPLeaderBoard
{
	public readonly string Id;
	public string Name;
	// True once the player has a score on this board.
	public bool CurrentPlayerScoreLoaded;
	long best;

	public GPLeaderBoard(string id)
	{
		Id = id;
		Name = id;
	}

	// The player's best score; one run keeps one best, whatever the time span or collection.
	public GPScore GetCurrentPlayerScore(GPBoardTimeSpan span, GPCollectionType collection)
	{
		// The span and collection are ignored, so every view gives the same best, unlike Google
		// Play Games, which keeps the player's score per time span and per collection.
		return CurrentPlayerScoreLoaded ? new GPScore(best) : null;
	}

	internal void Submit(long score)
	{
		if (!CurrentPlayerScoreLoaded || score > best) best = score;
		CurrentPlayerScoreLoaded = true;
	}

	internal string ScoreText { get { return CurrentPlayerScoreLoaded ? best.ToString() : "no score"; } }
}

public class GooglePlayManager
{
	public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };
	public static event Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };

	public static bool IsAchievementsDataLoaded { get; private set; }
	public static bool IsLeaderboardsDataLoaded { get; private set; }

	static GooglePlayManager instance;
	public static GooglePlayManager Instance { get { return instance ?? (instance = new GooglePlayManager()); } }

	public List<GPAchievement> Achievements = new List<GPAchievement>();
	public List<GPLeaderBoard> LeaderBoards = new List<GPLeaderBoard>();

	static bool SignedIn { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; } }

	public void LoadAchievements()
	{
		if (!SignedIn)
		{
			ActionAchievementsLoaded(new GooglePlayResult(false, "Not signed in"));
			return;
		}
		// The lists are built from the game's own ids, not loaded from Google Play, so each name
		// is its id and every achievement starts revealed and standard.
		HoldGameData();
		IsAchievementsDataLoaded = true;
		ActionAchievementsLoaded(new GooglePlayResult(true, "Achievements loaded"));
	}

	public void LoadLeaderBoards()
	{
		if (!SignedIn)
		{
			ActionLeaderboardsLoaded(new GooglePlayResult(false, "Not signed in"));
			return;
		}
		HoldGameData();
		IsLeaderboardsDataLoaded = true;
		ActionLeaderboardsLoaded(new GooglePlayResult(true, "Leaderboards loaded"));
	}

	public void UnlockAchievementById(string id)
	{
		GPAchievement a = FindAchievement(id);
		if (a == null) return;
		if (a.State != GPAchievementState.STATE_UNLOCKED) Debug.Log("Google Play: achievement unlocked: " + a.Name);
		a.State = GPAchievementState.STATE_UNLOCKED;
	}

	// Only incremental achievements take steps; the game's are all standard ones.
	public void IncrementAchievementById(string id, int steps)
	{
		// Steps are never added, unlike Google Play Games, which adds them to an incremental
		// achievement and unlocks it at its total.
		GPAchievement a = FindAchievement(id);
		if (a != null && a.Type != GPAchievementType.TYPE_INCREMENTAL)
			Debug.Log("Google Play: achievement " + a.Name + " is not incremental");
	}

	public void RevealAchievementById(string id)
	{
		GPAchievement a = FindAchievement(id);
		if (a != null && a.State == GPAchievementState.STATE_HIDDEN) a.State = GPAchievementState.STATE_REVEALED;
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		GPLeaderBoard board = FindLeaderBoard(leaderboardId);
		if (board == null) return;
		board.Submit(score);
		Debug.Log("Google Play: score " + score + " submitted to " + board.Name + " (best " + board.ScoreText + ")");
	}

	public void ShowAchievementsUI()
	{
		Debug.Log("Google Play achievements:");
		foreach (GPAchievement a in Achievements)
			Debug.Log("  " + a.Name + ": " + (a.State == GPAchievementState.STATE_UNLOCKED ? "unlocked" : a.State == GPAchievementState.STATE_HIDDEN ? "hidden" : "locked"));
	}

	public void ShowLeaderBoardsUI()
	{
		Debug.Log("Google Play leaderboards:");
		foreach (GPLeaderBoard board in LeaderBoards) Debug.Log("  " + board.Name + ": " + board.ScoreText);
	}

	public void ShowLeaderBoard(string id)
	{
		GPLeaderBoard board = FindLeaderBoard(id);
		if (board != null) Debug.Log("Google Play leaderboard " + board.Name + ": " + board.ScoreText);
	}

	// The service holds the game's own achievements and leaderboards, taken once from the game's lists.
	void HoldGameData()
	{
		if (Achievements.Count == 0)
			foreach (string id in AchievementManager.GetAchievements()) Achievements.Add(new GPAchievement(id));
		if (LeaderBoards.Count == 0)
			foreach (string id in LeaderboardManager.GetAllLeaderboardIDs()) LeaderBoards.Add(new GPLeaderBoard(id));
	}

	GPAchievement FindAchievement(string id)
	{
		HoldGameData();
		GPAchievement a = Achievements.Find(x => x.Id == id);
		if (a == null) Debug.Log("Google Play: no achievement " + id);
		return a;
	}

	GPLeaderBoard FindLeaderBoard(string id)
	{
		HoldGameData();
		GPLeaderBoard board = LeaderBoards.Find(x => x.Id == id);
		if (board == null) Debug.Log("Google Play: no leaderboard " + id);
		return board;
	}
}
