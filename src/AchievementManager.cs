/*
 * Keeps a static registry of achievements keyed by the Achievements enum. Each entry tracks a
 * progress value against a maximum and stores that value in PlayerPrefs. InitAchievements must run
 * before any other static call, because every lookup indexes the dictionary it creates. When a
 * value reaches its maximum, the unlock is reported to the score service and to analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class AchievementManager
{
    private static Dictionary<Achievements, Achievement> achievements;

    public AchievementManager()
    {
        
    }

    public static void InitAchievements()
    {
        // Later calls return here, so the entries and their saved progress are built only once.
        if(achievements != null)
        {
            return;
        }
        achievements = new Dictionary<Achievements, Achievement>();

        //Add new achievements here:
        AddAchievement(Achievements.MiniSprint, "ACHIEVEMENT_ID_MINI_SPRINT");
        // Sprint needs a value of 50 to unlock, while every other entry uses the default maximum
        // of 1.
        AddAchievement(Achievements.Sprint, "ACHIEVEMENT_ID_SPRINT", 50);
        AddAchievement(Achievements.MegaSprint, "ACHIEVEMENT_ID_MEGA_SPRINT");
        AddAchievement(Achievements.InsaneSprint, "ACHIEVEMENT_ID_INSANE_SPRINT");
        AddAchievement(Achievements.LineWhisperer, "ACHIEVEMENT_ID_LINE_WHISPERER");
        AddAchievement(Achievements.WinAtLife, "ACHIEVEMENT_ID_WIN_AT_LIFE");
        AddAchievement(Achievements.Walk500Miles, "ACHIEVEMENT_ID_WALK_500_MILES");
        AddAchievement(Achievements.NothingsGonnaStopMe, "ACHIEVEMENT_ID_NOTHINGS_GONNA_STOP_ME");
        AddAchievement(Achievements.SeriouslyAddicted, "ACHIEVEMENT_ID_SERIOUSLY_ADDICTED");
        AddAchievement(Achievements.WorthIt, "ACHIEVEMENT_ID_WORTH_IT");
        AddAchievement(Achievements.NoHands, "ACHIEVEMENT_ID_NO_HANDS");
        AddAchievement(Achievements.LockTheDoor, "ACHIEVEMENT_ID_LOCK_THE_DOOR");
        AddAchievement(Achievements.KindaClingy, "ACHIEVEMENT_ID_KINDA_CLINGY");
        AddAchievement(Achievements.TooClingy, "ACHIEVEMENT_ID_TOO_CLINGY");
        AddAchievement(Achievements.FullyNoded, "ACHIEVEMENT_ID_FULLY_NODED");
        AddAchievement(Achievements.Overnoded, "ACHIEVEMENT_ID_OVERNODED");
        AddAchievement(Achievements.WatchOut, "ACHIEVEMENT_ID_WATCH_OUT");
        AddAchievement(Achievements.Slalom, "ACHIEVEMENT_ID_SLALOM");
    }


    /// <summary>
    /// The platform IDs come back in the dictionary's enumeration order.
    /// </summary>
    public static string[] GetAchievements()
    {
        string[] ids = new string[achievements.Count];
        int i = 0;
        foreach(KeyValuePair<Achievements, Achievement> kvp in achievements)
        {
            ids[i++] = kvp.Value.ID;
        }
        return ids;
    }

#region Add and Track Achievments
    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so each enum value can be registered only once.
    /// </summary>
    private static void AddAchievement(Achievements inType, string inID, int inMaxVal = 1)
    {
        achievements.Add(inType, new Achievement(inID, inType, inMaxVal));
    }

    public static void ShowAchievements()
    {
        CALVAVEX_ScoresAndAchievements.ShowAchievements();
    }

    /// <summary>
    /// Casting 0 to Count-1 into keys relies on the registered enum values running without gaps
    /// from 0.
    /// </summary>
    public static void ResetAll()
    {
        for (int i=0;i<achievements.Count;i++)
        {
            achievements[(Achievements)(i)].Reset();
        }
    }

    public static bool IsAchievementUnlocked(Achievements achievement)
    {
        return achievements[achievement].IsUnlocked();
    }

    public static void SetAchievementValue(Achievements achievement, int value, bool overrideIfLower)
    {
        achievements[achievement].SetValue(value, overrideIfLower);
    }

    public static void AddToAchievementValue(Achievements achievement, int value)
    {
        achievements[achievement].AddValue(value);
    }

    /// <summary>
    /// With int.MaxValue and override set, SetValue passes the maximum, and Unlock clamps the
    /// stored value back to it; for Sprint the stored value becomes 50.
    /// </summary>
    public static void UnlockAchievement(Achievements achievement)
    {
        // Outside single-player mode this does nothing, so other modes never unlock achievements through
        // here.
        if (Settings.GameMode == GameMode.SinglePlayer)
            SetAchievementValue(achievement, int.MaxValue, true);
    }

    public static void Resetachievement(Achievements achievement)
    {
        achievements[achievement].Reset();
    }
#endregion
}

/// <summary>
/// Holds one achievement's progress, stored in PlayerPrefs under "Achievement_" followed by the ID.
/// </summary>
class Achievement
{
    public string ID;
    public Achievements type;
    private int val;
    private int maxValue;

    public Achievement(string inID, Achievements inType, int maxVal = 1)
    {
        ID = inID;
        type = inType;
        val = 0;
        maxValue = maxVal;

        // This check runs before the saved value is read, so it fires only for a maximum of zero
        // or less; restored progress calls Unlock only on the next SetValue.
        if (val >= maxVal)
            Unlock();

        // Progress saved in an earlier session carries on.
        val = PlayerPrefs.GetInt("Achievement_" + ID, val);
    }

    public bool locked
    {
        // locked is true anywhere below the maximum, while IsUnlocked needs the exact maximum,
        // which Unlock sets by clamping.
        get { return val < maxValue; }
    }

    public bool IsUnlocked()
    {
        return val == maxValue;
    }

    /// <summary>
    /// The sum goes to SetValue without setIfLower, so a negative inValue that would lower the
    /// total is ignored.
    /// </summary>
    public void AddValue(int inValue, bool setIfLower = false)
    {
        SetValue(val + inValue);
    }

    public void SetValue(int inValue, bool setIfLower = false)
    {
        // Lower values are dropped unless setIfLower is true, so progress only rises in normal
        // use; Reset passes true to return to 0.
        if(!setIfLower && inValue < val)
            return;

        val = inValue;
        // Every call that reaches the maximum runs Unlock again, so each such call sends one more
        // platform and analytics report.
        if (val >= maxValue)
            Unlock();
        // The value is written after Unlock, so the stored value is the clamped one.
        PlayerPrefs.SetInt("Achievement_" + ID, val);
    }

    public void Reset()
    {
        SetValue(0,true);
    }

    private void Unlock()
    {
        // The debug line prints only when LogLevel is at least Warnings.
        if (CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
            Debug.Log("Achievements Unlocked: " + type);
        val = maxValue;
        UnlockOnPlaystore();
        CALVAVEX_Analytics.LogEvent("Achievements", "Unlocked", Enum.GetName(typeof(Achievements), type));
    }

    private void UnlockOnPlaystore()
    {
        CALVAVEX_ScoresAndAchievements.UnlockAchievement(ID);
    }
}
