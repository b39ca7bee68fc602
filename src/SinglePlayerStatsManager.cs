/*
 * Keeps single-player run statistics in static properties backed by PlayerPrefs. Awake calls
 * Reset, which clears the current run distance and reloads saved deaths, best distance and total
 * distance, each falling back to an older key when the newer one reads zero. RecordScores, called
 * when a run ends, counts a death, rounds the distance and adds it to the totals, saving each
 * change at once.
 */
using UnityEngine;

#pragma warning disable 414

public class SinglePlayerStatsManager : MonoSingleton<SinglePlayerStatsManager>
{
    private static SinglePlayerStatsManager Instance;
    
    [SerializeField]
    private bool clearDataOnStartup;
    
    public static float Deaths { get; private set; }
    public static float Distance { get; private set; }
    public static float DistanceHighscore { get; private set; }
    public static float TotalDistance { get; private set; }
    
    protected override void Awake()
    {
        base.Awake();
        
        Reset();
        
        Instance = this;
    }
    
    public static void Reset()
    {
        Distance = 0;
        // PlayerPrefs returns 0 for a missing key, so a zero sends each value to its older key;
        // the older death count was stored as an int.
        Deaths = PlayerPrefs.GetFloat("stats_deaths_total");

        if(Deaths == 0)
        {
            Deaths = PlayerPrefs.GetInt("stats_total_deaths");
        }

        DistanceHighscore = PlayerPrefs.GetFloat("stats_distance_highscore");

        if(DistanceHighscore == 0)
        {
            DistanceHighscore = PlayerPrefs.GetFloat("distance");
        }

        TotalDistance = PlayerPrefs.GetFloat("stats_distance_total");

        if(TotalDistance == 0)
        {
            TotalDistance = PlayerPrefs.GetFloat("totaldistance");   
        }
    }
    
    public static void RecordScores(float distance)
    {
    	EndLevelMenu.processedEndRun = false;
        Deaths++;
        PlayerPrefs.SetFloat("stats_deaths_total", Deaths);

        // Rounds down to a multiple of 10; e.g. 1237 becomes 1230.
        Distance = Mathf.Floor(distance * 0.1f) * 10;
    	TotalDistance += Distance;
        PlayerPrefs.SetFloat("stats_distance_total", TotalDistance);
        
        // The best distance is saved only when beaten; a tie leaves it unchanged.
        if(Distance > DistanceHighscore)
        {
            DistanceHighscore = Distance;
            PlayerPrefs.SetFloat("stats_distance_highscore", DistanceHighscore);
        }
    }
}
