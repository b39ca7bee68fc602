/*
 * Three leaderboard scopes numbered 0 to 2, from Daily to AllTime.
 */
using UnityEngine;

public enum LeaderboardScope {
	Daily,
	Weekly,
	AllTime,
}
