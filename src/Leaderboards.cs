/*
 * A single leaderboard identifier, BestDistance, which is therefore 0.
 */
using UnityEngine;

public enum Leaderboards {
	BestDistance,
}
