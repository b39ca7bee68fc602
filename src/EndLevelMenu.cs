/*
 * Runs the end-of-run screen. On the first opening after a run it shows the scores and may show an
 * interstitial ad; it also submits the distance, unlocks distance, total and death achievements,
 * saves settings and rechecks customisation unlocks. processedEndRun guards that work, so
 * reopening the screen only resets the buttons and shows the scores. The screenshot is attached
 * once the screen has opened and is used for sharing and saving. Replay, also triggered by holding
 * Confirm, starts a new single-player run and recaches the interstitial if one was shown.
 */
using UnityEngine;

public class EndLevelMenu : MenuBase
{
    public GameObject content;

	/// <summary>
	/// Counts end screens whose distance was at least 15; the ad check reads the counter before it
	/// is incremented.
	/// </summary>
	public static int interstitialCounter = 0;
    public static int InterstitialInterval = 4;
	public static int AdmobAdsFrequency = 100;
    public static int UnityAdsFrequency = 0;
	public static int ChartboostAdsFrequency = 0;

    public UISprite homeButton;
    public UISprite shareButton;
    public UISprite cameraRollButton;
    public UISprite twitterButton;
    public UISprite leaderboardsButton;
    public UISprite customiseButton;
    public UISprite replayButton;
    private MainMenu mainMenu;

    /// <summary>
    /// Static copy of the last processed run's displayed distance, which Share quotes.
    /// </summary>
    private static float distance;

    public GameObject scoreContainer;
    public UILabel score;
    public UILabel bestScore;
    public UILabel averageScore;
    public UILabel totalScore;
    public UILabel totalDeaths;
    public UISprite screenshotFrame;
    public UITexture screenshotTex;
    public Texture screenshotEmptyTex;
    Texture2D shareImage;

    public static bool processedEndRun;

    public TweenAlpha adBlocker;

    public override void Init()
    {
        Debug.Log("Init");
        base.Init();
        mainMenu = UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu;

        // Landscape uses ScreenRatio directly and portrait uses its inverse.
        if (DeviceInfo.IsLandscapeDisplay)
        {
            screenshotFrame.aspectRatio = DeviceInfo.ScreenRatio / 1;
        }
        else
        {
            screenshotFrame.aspectRatio = 1 / DeviceInfo.ScreenRatio;
        }

        shareButton.spriteName = "Share";
    }

    /// <summary>
    /// Passed to ShowInterstitial as the close callback. It brings back input and content and
    /// records whether the ad succeeded, so Replay knows to recache.
    /// </summary>
    public void HideSpinner(bool interstitialSuccess)
    {
        Debug.Log("Ads.OnClose Delegate Called");
        AdShown = interstitialSuccess;
        SetInput(true);
        content.SetActive(true);
        contentDisplayed = true;
    }

    private void ResetButtons()
    {
        // Hides the Twitter button's parent and moves the leaderboards button onto its anchors,
        // taking over that slot.
        twitterButton.transform.parent.gameObject.SetActive(false);
        leaderboardsButton.leftAnchor = twitterButton.leftAnchor;
        leaderboardsButton.rightAnchor = twitterButton.rightAnchor;
        leaderboardsButton.topAnchor = twitterButton.topAnchor;
        leaderboardsButton.bottomAnchor = twitterButton.bottomAnchor;

    }
    bool contentDisplayed;
    protected override void ScreenOpening()
    {
        ResetButtons();
        contentDisplayed = false;
        base.ScreenOpening();

        scoreContainer.SetActive(true);

        if (processedEndRun) //Already processed we dont want to redo it no matter what
            return;

        // The flag is set before any other work, so the block below runs once until
        // processedEndRun is set false again.
        processedEndRun = true;
        AdShown = false;
        // The end music starts only if it is not already the current track, so it does not
        // restart.
        if (AudioController.GetMusic() == null || AudioController.GetMusic().audioID != "OneMoreLine_Remix_slateMaster")
        {
            AudioController.PlayMusic("OneMoreLine_Remix_slateMaster",0.8f,0.25f);
        }
        AudioController.Stop("reverse", 0f);

        // Distances are shown as a tenth of the raw value, floored: a raw 537 shows as 53.
        distance = Mathf.Floor(SinglePlayerStatsManager.Distance * 0.1f);
        float total = Mathf.Floor(SinglePlayerStatsManager.TotalDistance * 0.1f);

        // An interstitial shows while the counter is a multiple of InterstitialInterval (the first
        // end screen, then once InterstitialInterval more runs have counted), unless ads are off
        // or removed.
        if (Settings.ShowAds && interstitialCounter % InterstitialInterval == 0)
        {
            CALVAVEX_Ads.ShowInterstitial(
                true,
                distance,
                HideSpinner,
                null
            );
            SetInput(false);
        }
        // With InterstitialInterval at 4, a counter of 0 shows an ad and qualifying runs take it
        // to 1, 2, 3 and then 4, where the next ad shows. Runs under 15 leave the counter alone.
        if (distance >= 15)
            interstitialCounter++;

        screenshotTex.mainTexture = screenshotEmptyTex;
        screenshotTex.color = Color.black;

        score.text = distance.ToString("0");
        bestScore.text = Mathf.Floor(SinglePlayerStatsManager.DistanceHighscore * 0.1f).ToString("0");
        totalScore.text = total.ToString("0");
        totalDeaths.text = SinglePlayerStatsManager.Deaths.ToString("0");
        // The average is total distance per death, scaled and floored like the other figures.
        averageScore.text = Mathf.Floor((SinglePlayerStatsManager.TotalDistance / SinglePlayerStatsManager.Deaths) * 0.1f).ToString("0");



        Debug.Log("Submitting score: " + distance);

        CALVAVEX_ScoresAndAchievements.SubmitScore(LeaderboardManager.GetLeaderboardID(Leaderboards.BestDistance), Mathf.FloorToInt(distance));

        // The checks do not stop at the first match, so a 250 run unlocks InsaneSprint,
        // MegaSprint, Sprint and MiniSprint together; the total-distance checks work the same way.
        if (distance >= 300)
            AchievementManager.UnlockAchievement(Achievements.LineWhisperer);
        if (distance >= 200)
            AchievementManager.UnlockAchievement(Achievements.InsaneSprint);
        if (distance >= 100)
            AchievementManager.UnlockAchievement(Achievements.MegaSprint);
        if (distance >= 50)
            AchievementManager.UnlockAchievement(Achievements.Sprint);
        if (distance >= 25)
            AchievementManager.UnlockAchievement(Achievements.MiniSprint);

        if (total >= 20000)
            AchievementManager.UnlockAchievement(Achievements.SeriouslyAddicted);
        if (total >= 5000)
            AchievementManager.UnlockAchievement(Achievements.NothingsGonnaStopMe);
        if (total >= 500)
            AchievementManager.UnlockAchievement(Achievements.Walk500Miles);
        if (total >= 200)
            AchievementManager.UnlockAchievement(Achievements.WinAtLife);

        if (SinglePlayerStatsManager.Deaths >= 100)
            AchievementManager.UnlockAchievement(Achievements.WorthIt);

        Settings.SaveData();
        mainMenu.ShowBanner();

        CALVAVEX_Analytics.LogEvent("Game", "Complete", "Score", (long)distance); 


        // Re-evaluates customisation unlocks against the stats this run just saved, updating the
        // unlock alert objects.
        CustomisationManager.CheckUnlocks();

    }



    /// <summary>
    /// The screenshot is fetched only once the screen has opened; until then the frame shows the
    /// empty texture tinted black.
    /// </summary>
    protected override void ScreenOpened()
    {
        base.ScreenOpened();
       
        
        shareImage = LevelManager.GetLastScreenshot();
        if (shareImage != null)
        {
            screenshotTex.mainTexture = shareImage;
            screenshotTex.color = Color.white;
        }
    }
    public override void Update()
    {
        base.Update();

        // Holding Confirm while not navigating the menus starts a replay.
        if (!IsNavigatingMenus() && InputManager.IsAnyInState(InputState.Held, GameButtons.Confirm))
        {
            Replay();
        }

    }
    /// <summary>
    /// True when the last interstitial closed successfully; Replay recaches and clears it.
    /// </summary>
    private bool AdShown;
    public void Replay()
    {
        scoreContainer.SetActive(false);

        // IF AD WAS SHOWN as an Ad in this place, we should refresh cache since old Ad is now stale
        if (AdShown) {
            CALVAVEX_Ads.CacheInterstitial();
            AdShown = false;
        }

        mainMenu.StartSingleplayer();
    }

    public void BackToMain()
    {
        UIStateManager.SwitchScreen(UIMenus.MainMenu);
    }

    public void OpenLeaderboards()
    {
        mainMenu.OpenLeaderboards();
        SetInput(true);
    }
    
    public void Share()
    {
        // With no screenshot captured, the text is shared alone.
        byte[] bytes = shareImage != null ? shareImage.EncodeToPNG() : new byte[0];
        // bytes only feeds this log line; the share call takes the texture itself.
        Debug.Log("Captured image byte length: " + bytes.Length);

        //Share to social Network
        CALVAVEX_Sharing.ShareSocial("One More Line!", "I just scored " + distance + " playing #onemoreline by @examplegames", shareImage);
        SetInput(true);

        CALVAVEX_Analytics.LogEvent("Social", "Share", null);
    }

    public void SaveToCameraRoll()
    {
        CALVAVEX_Sharing.SaveToPhotoGallery(shareImage);

        SetInput(true);
        CALVAVEX_Messages.ShowMessage("Image Saved", "Image saved to camera roll", "Close");

        CALVAVEX_Analytics.LogEvent("Social", "PhotoSaved", null);
    }

    private void CloseInterstitials()
    {
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
    }

    private void RateCallback(string result)
    {
        // "Remind" adds one to RateCount, and any other answer sets it to 10000; either way the
        // settings are saved at once.
        if (result == "Remind")
        {
            Settings.RateCount++;
        }
        else
        {
            Settings.RateCount = 10000;
        }
        Settings.SaveData();
    }
}
