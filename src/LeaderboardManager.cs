/*
 * Maps the Leaderboards enum to platform leaderboard IDs. Only BestDistance is registered, so a
 * lookup for any other value throws KeyNotFoundException.
 */
using System.Collections.Generic;

public class LeaderboardManager
{
    #pragma warning disable 414
    private static Dictionary<Leaderboards, string> leaderboardIDs = new Dictionary<Leaderboards, string>{
        { Leaderboards.BestDistance, "LEADERBOARD_ID_BEST_DISTANCE" }
    };
    #pragma warning restore 414

    public LeaderboardManager()
    {
    }

    /// <summary>
    /// Returns a one-element array holding the BestDistance ID.
    /// </summary>
    public static string[] GetAllLeaderboardIDs()
    {
        string[] ids = new string[1];
        ids[0] = GetLeaderboardID(Leaderboards.BestDistance);
        return ids;
    }

    public static string GetLeaderboardID(Leaderboards leaderboardName)
    {
        return leaderboardIDs[leaderboardName];
    }
}
