/*
 * Owns the character, trail and theme assets, whose arrays are indexed by the matching enum
 * values. Lock states load from PlayerPrefs on Awake and are saved on OnDestroy. CheckUnlocks
 * promotes locked items and toggles the alert objects. SetTheme writes the chosen theme into
 * Settings, refreshes the main menu and moon trail, and matches character and trail to it. A
 * one-shot override theme can be queued during unlock checks and applied later by CheckOverrides.
 */
using System;
using UnityEngine;

public class CustomisationManager : MonoSingleton<CustomisationManager>
{
    /// <summary>
    /// SetOverrideTheme sets this flag and CheckOverrides clears it.
    /// </summary>
    public static bool overrideThemeOnce = false;

    public Color customisableBGLocked;
    public Color customisableBGUnlocked;

    public Sprite lockedSprite;
    public Sprite randomSprite;

    [SerializeField]
    private CustomisationAsset[] characters;

    [SerializeField]
    private CustomisationAsset[] trails;

    [SerializeField]
    private ThemeAsset[] themes;

    /// <summary>
    /// Indexes themes by the raw selectedTheme value; NormalThemeAssets always takes index 0.
    /// </summary>
    public static ThemeAsset ThemeAssets { get { return Instance.themes[(int)Settings.selectedTheme]; } }
    public static ThemeAsset NormalThemeAssets { get { return Instance.themes[0]; } }

    /// <summary>
    /// Lock states load right after the singleton setup, and the load ends with CheckUnlocks.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        LoadCustomisables();
    }

    private void OnDestroy()
    {
        SaveCustomisables();
    }

    public static CustomisationAsset GetCharacter()
    {
        return GetCharacter(Settings.PlayerCharacter);
    }

    #region Get Set LockStates and Themes
    public static CustomisationAsset GetCharacter(Characters c)
    {
        if (c == Characters.Random)
        {
            // The integer Random.Range excludes its maximum, so the pick is 0 to MAX-1. The loop
            // then steps down to the nearest item that is not Locked, stopping at index 0 whatever
            // its state. Example: a pick of 5, with 5 and 4 locked and 3 unlocked, returns 3.
            c = (Characters)UnityEngine.Random.Range(0, (int)Characters.MAX);
            while (c > 0 && GetLockState(c) == LockState.Locked)
            {
                c--;
            }
        }
        return Instance.characters[(int)c];
    }

    public static CustomisationAsset GetTrail()
    {
        return GetTrail(Settings.PlayerTrail);
    }

    public static CustomisationAsset GetTrail(TrailType t)
    {
        if (t == TrailType.Random)
        {
            // Uses the same downward search as the character pick.
            t = (TrailType)UnityEngine.Random.Range(0, (int)TrailType.MAX);
            while (t > 0 && GetLockState(t) == LockState.Locked)
            {
                t--;
            }
        }
        return Instance.trails[(int)t];
    }

    public static ThemeAsset GetTheme()
    {
        return GetTheme(Settings.selectedTheme);
    }

    public static ThemeAsset GetTheme(Themes t)
    {
        if (t == Themes.Random)
        {
            t = (Themes)UnityEngine.Random.Range(0, (int)Themes.MAX);
            while (t > 0 && GetLockState(t) == LockState.Locked && t == Themes.Xmas2015)
            {
                t--;
            }
        }
        return Instance.themes[(int)t];
    }
    public static LockState GetLockState(Characters c)
    {
        if (c == Characters.Random)
            return LockState.Unlocked;
        // Indices at or past MAX count as Locked; the trail and theme lookups have no such bound
        // and index their arrays directly.
        if ((int)c >= (int)Characters.MAX)
            return LockState.Locked;
        return Instance.characters[(int)c].lockState;
    }

    public static LockState GetLockState(TrailType t)
    {
        if (t == TrailType.Random)
            return LockState.Unlocked;
        return Instance.trails[(int)t].lockState;
    }

    public static LockState GetLockState(Themes t)
    {
        if (t == Themes.Random)
            return LockState.Unlocked;
        return Instance.themes[(int)t].lockState;
    }

    /// <summary>
    /// Every call other than Random also logs an analytics event named Unlock under its category,
    /// whatever state is passed.
    /// </summary>
    public static void SetLockState(Characters c, LockState state)
    {
        if (c == Characters.Random)
            return;
        Instance.characters[(int)c].lockState = state;
        CALVAVEX_Analytics.LogEvent("Character", "Unlock", Enum.GetName(typeof(Characters), c));
    }

    public static void SetLockState(TrailType t, LockState state)
    {
        if (t == TrailType.Random)
            return;
        Instance.trails[(int)t].lockState = state;
        CALVAVEX_Analytics.LogEvent("Trail", "Unlock", Enum.GetName(typeof(TrailType), t));
    }

    public static void SetLockState(Themes t, LockState state)
    {
        if (t == Themes.Random)
            return;
        Instance.themes[(int)t].lockState = state;
        CALVAVEX_Analytics.LogEvent("Theme", "Unlock", Enum.GetName(typeof(Themes), t));
    }

    /// <summary>
    /// Resolves Random to a concrete theme before applying it, so Settings stores that theme
    /// instead of Random.
    /// </summary>
    public static void SetTheme()
    {
        if (Settings.selectedTheme == Themes.Random)
        {
            Themes t = (Themes)UnityEngine.Random.Range(0, (int)Themes.MAX);
            while (t > 0 && GetLockState(t) == LockState.Locked && t == Themes.Xmas2015)
            {
                t--;
            }
            SetTheme(t);
        }
        else
        {
            SetTheme(Settings.selectedTheme);
        }
    }

    public static void SetTheme(Themes theme)
    {
        Settings.selectedTheme = theme;
        // Out-of-range values fall back to Normal, while the Xmas2015 test below still checks the
        // argument as passed.
        if (Settings.selectedTheme < 0 || (int)Settings.selectedTheme >= (int)Themes.MAX)
            Settings.selectedTheme = Themes.Normal;

        MainMenu menu = UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu;
        menu.SetTheme();

        // Under Xmas2015 an already chosen Xmas2015 character is kept; any other character becomes
        // the ski Santa, and the trail becomes Double. Every other theme sets ThreeLine.
        if (theme == Themes.Xmas2015)
        {
            if (Settings.PlayerCharacter != Characters.Xmas2015Reindeer && Settings.PlayerCharacter != Characters.Xmas2015Santa && Settings.PlayerCharacter != Characters.Xmas2015SantaSki)
            {
                Settings.PlayerCharacter = Characters.Xmas2015SantaSki;
            }
            Settings.PlayerTrail = TrailType.Double;
        }
        else
        {
            Settings.PlayerTrail = TrailType.ThreeLine;
        }

        UIMoon.Instance.SetTrailTheme();
    }
    #endregion

    public static void SaveCustomisables()
    {
        // The saved string has the shape ":c:" then one value per character, ":t:" then one per
        // trail, ":z:" then one per theme. Each item adds its LockState as a decimal, and the
        // loader reads exactly one character per item.
        string toStore = ":c:";
        for (int c = 0; c < (int)Characters.MAX; c++)
        {
            toStore += (int)Instance.characters[c].lockState;
        }
        toStore += ":t:";
        for (int t = 0; t < (int)TrailType.MAX; t++)
        {
            toStore += ((int)Instance.trails[t].lockState);
        }
        toStore += ":z:";
        for (int t = 0; t < (int)Themes.MAX; t++)
        {
            toStore += ((int)Instance.themes[t].lockState);
        }
        PlayerPrefs.SetString("customise", toStore);
    }

    public static void LoadCustomisables()
    {
        // A missing key gives an empty string, so nothing changes and the inspector values stay.
        string stored = PlayerPrefs.GetString("customise", string.Empty);
        bool loadChar = false, loadTrail = false, loadTheme = false;
        int startOffset = 0;
        for (int i = 0; i < stored.Length; i++)
        {
            if (stored[i] == ':')
            {
                // A colon's next character selects the section. Adding 2 skips the letter and the
                // closing colon, so after the loop's i++ the first digit sits at startOffset.
                // Example: for ":c:01", i goes from 0 to 2, startOffset becomes 3, and stored[3]
                // fills characters[0].
                loadChar = loadTrail = loadTheme = false;
                if (stored[i + 1] == 'c')
                    loadChar = true;
                else if (stored[i + 1] == 't')
                    loadTrail = true;
                else if (stored[i + 1] == 'z')
                    loadTheme = true;
                i += 2;
                startOffset = i + 1;
            }
            else if (loadChar)
            {
                // Each digit is parsed on its own and written to the item at its distance from
                // startOffset.
                Instance.characters[i - startOffset].lockState = (LockState)(int.Parse(stored[i].ToString()));
            }
            else if (loadTrail)
            {
                Instance.trails[i - startOffset].lockState = (LockState)(int.Parse(stored[i].ToString()));
            }
            else if (loadTheme)
            {
                Instance.themes[i - startOffset].lockState = (LockState)(int.Parse(stored[i].ToString()));
            }
        }
        CheckUnlocks();
    }

    #region Unlocks
    /// <summary>
    /// A locked item with a Distance condition and a distance of 0 becomes Unlocked directly,
    /// without raising an alert. One whose CanUnlock passes becomes Unlockable and raises its
    /// category's alert. Items already Unlockable keep that alert on.
    /// </summary>
    public static void CheckUnlocks()
    {
        bool unlockedChars = false, unlockedTrails = false, unlockedThemes = false;

        for (int i = 0; i < Instance.characters.Length; i++)
        {
            if (Instance.characters[i].lockState == LockState.Locked)
            {
                if (Instance.characters[i].unlockCondition == UnlockCondition.Distance && Instance.characters[i].distance == 0)
                {
                    SetLockState((Characters)i, LockState.Unlocked);
                }
                else if (Instance.characters[i].CanUnlock())
                {
                    SetLockState((Characters)i, LockState.Unlockable);
                    unlockedChars = true;
                }
            }
            else if (Instance.characters[i].lockState == LockState.Unlockable)
            {
                unlockedChars = true;
            }
        }

        for (int i = 0; i < Instance.trails.Length; i++)
        {
            if (Instance.trails[i].lockState == LockState.Locked)
            {
                if (Instance.trails[i].unlockCondition == UnlockCondition.Distance && Instance.trails[i].distance == 0)
                {
                    SetLockState((TrailType)i, LockState.Unlocked);
                }
                else if (Instance.trails[i].CanUnlock())
                {
                    SetLockState((TrailType)i, LockState.Unlockable);
                    unlockedTrails = true;
                }
            }
            else if (Instance.trails[i].lockState == LockState.Unlockable)
            {
                unlockedTrails = true;
            }
        }

        for (int i = 0; i < Instance.themes.Length; i++)
        {
            if (Instance.themes[i].lockState == LockState.Locked)
            {
                if (Instance.themes[i].unlockCondition == UnlockCondition.Distance && Instance.themes[i].distance == 0)
                {
                    SetLockState((Themes)i, LockState.Unlocked);
                }
                else if (Instance.themes[i].CanUnlock())
                {
                    SetLockState((Themes)i, LockState.Unlockable);
                    // A newly unlockable Xmas2015 queues a one-off switch to it, applied by
                    // CheckOverrides.
                    if (i == (int)Themes.Xmas2015) SetOverrideTheme(Themes.Xmas2015);
                    unlockedThemes = true;
                }
            }
            else if (Instance.themes[i].lockState == LockState.Unlockable)
            {
                unlockedThemes = true;
            }
        }

        // The general alert objects show when any category has something Unlockable; each
        // category's own set follows only its flag.
        SetUnlockAlert(unlockedChars || unlockedTrails || unlockedThemes, Instance.newUnlockAlerts);
        SetUnlockAlert(unlockedChars, Instance.characterUnlockAlerts);
        SetUnlockAlert(unlockedTrails, Instance.trailUnlockAlerts);
        SetUnlockAlert(unlockedThemes, Instance.themeUnlockAlerts);
    }
    /// <summary>
    /// Holds the theme queued by SetOverrideTheme until CheckOverrides applies it.
    /// </summary>
    private static Themes chosenOverrideTheme;
    public static void SetOverrideTheme(Themes theme)
    {
        overrideThemeOnce = true;
        chosenOverrideTheme = theme;

    }
    public static void CheckOverrides()
    {
        // Applied once: cleared here, so a later scene load keeps the player's own theme.
        if (overrideThemeOnce) { overrideThemeOnce = false; SetTheme(chosenOverrideTheme); }
    }
    #endregion
    #region Unlock Notifications
    [SerializeField]
    private GameObject[] newUnlockAlerts;

    [SerializeField]
    private GameObject[] characterUnlockAlerts;
    [SerializeField]
    private GameObject[] trailUnlockAlerts;
    [SerializeField]
    private GameObject[] themeUnlockAlerts;

    /// <summary>
    /// Gives every object in the array the same active state.
    /// </summary>
    public static void SetUnlockAlert(bool visible, GameObject[] gos)
    {
        for (int i = 0; i < gos.Length; i++)
        {
            gos[i].SetActive(visible);
        }
    }
    #endregion
}
