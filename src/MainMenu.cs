/*
 * Main menu screen and startup point for the app's services. Init loads saved settings, applies
 * audio and theme, starts the menu moon, then initialises the ads, purchase, analytics and
 * achievements wrappers with callbacks; the ads and purchase callbacks both lead to CheckPremium,
 * which runs SetPremium as a coroutine to show or hide the banner and redo the layout over several
 * frames. SetTheme applies theme assets, falling back to the normal theme for any missing piece.
 * StartSingleplayer chooses the connected player and BeginLevel plays a voice line and starts the
 * level; settings are saved in OnDestroy.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 219
#pragma warning disable 414

public class MainMenu : MenuBase
{
	/// <summary>
	/// Static handle to this menu's panel, assigned in Awake.
	/// </summary>
	public static UIPanel Panel;
    
	[SerializeField]
	private UISprite screenSizeBox;

	[SerializeField]
	private UITexture logo;

    private UICamera uiCam;
	/// <summary>
	/// Mirrors whether the cross-promotion panel is open, set by CrossPromotionPanelActive.
	/// </summary>
	private bool forceNoAds;

	public UISprite closeButton, settingsButton, removeAdsButton, leaderboardButton, howToButton, playButton;

	[SerializeField]
	private Color humbleColor;
	
	[SerializeField]
	private UIButton[] humbleButtons;
	
	[SerializeField]
	private UISprite[] humbleUnderSprites;

	private string bgTextureName;
	/// <summary>
	/// Cleared the first time the menu closes.
	/// </summary>
	private bool firstTimeInMain = true;
    /// <summary>
    /// True until BeginLevel first plays the normal theme's opening voice track.
    /// </summary>
    private bool firstPlay = true;

	#region generic callbacks
	public override void Init()
	{
		base.Init();
		
        // Settings must be loaded before the audio, theme and premium values below are read from
        // them.
        Settings.LoadData();

        AudioController.AudioOn = Settings.AudioOn;
		CustomisationManager.SetTheme();

		//Init the ui moon (makes it do its moony stuff)
		UIMoon.Instance.Init();

		SetInput(false);

		// The saved premium flag is handed to the ads wrapper before that wrapper is initialised.
		CALVAVEX_Ads.useChartboost = Settings.Premium;

		//Init CALVAVEX_Ads
		CALVAVEX_Ads.Init(
			"https://ads.studio.example/data/android/One_More_Line", 
			true,
			new string[] {
				"YOUR_AD_APP_ID_1",
				"YOUR_AD_APP_ID_2",
				"YOUR_AD_APP_ID_3",
				"YOUR_AD_APP_ID_4",
				"YOUR_AD_APP_ID_5",
				"YOUR_AD_APP_ID_6",
				string.Empty
			}, 
			OnAdsInitialised, 
			CanCrossPromoOpen, 
			CrossPromotionPanelActive);
		
		//Init IAPs
		CALVAVEX_IAP.Init(
			"YOUR_IAP_PUBLIC_KEY",
			new string[] { "iap_remove_ads" }, 
			OnIAPInitialised);
		
		//Init Analytics
		CALVAVEX_Analytics.Init("YOUR_ANALYTICS_TRACKING_ID", null);
		
		//Init Achievements
		AchievementManager.InitAchievements();
		
		//Init Scores and Achievements
		CALVAVEX_ScoresAndAchievements.Init(OnAchievementsInitialised);

        // Logs which store build is running, chosen by Settings.HumbleBundle.
        CALVAVEX_Analytics.LogEvent("Store Version", "Version", Settings.HumbleBundle ? "Humble" : "Normal");

        CustomisationManager.CheckUnlocks();
        CustomisationManager.CheckOverrides();
	}

	protected override void Awake()
	{
		base.Awake();

		Panel = panel;
	}

	//Called when the ads are initialised
    private void OnAdsInitialised(bool successful)
    {
    	// Runs whether or not initialisation succeeded, so the premium layout is refreshed either
    	// way.
    	CheckPremium();
    }
 
	//Called when the iap are initialised
    private void OnIAPInitialised(bool successful)
    {
    	// Premium follows the purchase record for the remove-ads product, so it becomes false when
    	// that product is not reported as purchased.
    	Settings.Premium = CALVAVEX_IAP.IsProductPurchased("iap_remove_ads");

    	CheckPremium();
    }

    private void OnAchievementsInitialised(bool successful)
    {
    	if(successful) {
    		//achievements are loaded, you can now use them
    	} else {
    		//Achievements things are not ready
    	}
    }


    private bool CanCrossPromoOpen()
    {
    	// Cross-promotion may open on any menu except the game screen.
    	return UIStateManager.CurrentMenu != UIMenus.GameScreen;
    }

	/// <summary>
	/// Hides the close button's parent and moves the settings button into its anchors; with premium
	/// or HumbleBundle the remove-ads button is hidden too and the leaderboard button takes its
	/// place. The panel is then re-anchored so the moves apply.
	/// </summary>
	public void ResetButtons()
	{
		closeButton.transform.parent.gameObject.SetActive(false);

		settingsButton.leftAnchor = closeButton.leftAnchor;
		settingsButton.rightAnchor = closeButton.rightAnchor;
		settingsButton.topAnchor = closeButton.topAnchor;
		settingsButton.bottomAnchor = closeButton.bottomAnchor;

		if(Settings.Premium || Settings.HumbleBundle) {
			removeAdsButton.transform.parent.gameObject.SetActive(false);

			leaderboardButton.leftAnchor = removeAdsButton.leftAnchor;
			leaderboardButton.rightAnchor = removeAdsButton.rightAnchor;
			leaderboardButton.topAnchor = removeAdsButton.topAnchor;
			leaderboardButton.bottomAnchor = removeAdsButton.bottomAnchor;
		}

		panel.ResetAndUpdateAnchors();
	}

	public void SetTheme()
    {
        // Each asset falls back to the normal theme when the selected theme leaves it empty.
        if(!string.IsNullOrEmpty(CustomisationManager.ThemeAssets.BGTexture)) {
            if(bgTextureName != CustomisationManager.ThemeAssets.BGTexture) {
                LevelManager.SetBGTexture(Resources.Load<Texture2D>("Backgrounds/" + CustomisationManager.ThemeAssets.BGTexture));
            }
        } else {
            if(bgTextureName != CustomisationManager.NormalThemeAssets.BGTexture) {
                LevelManager.SetBGTexture(Resources.Load<Texture2D>("Backgrounds/" + CustomisationManager.NormalThemeAssets.BGTexture));
            }
        }

        if(!string.IsNullOrEmpty(CustomisationManager.ThemeAssets.LogoTexture)) {
            // The logo is reloaded only when none is set or its texture name differs.
            if(logo.mainTexture == null || logo.mainTexture.name != CustomisationManager.ThemeAssets.LogoTexture) {
                logo.mainTexture = Resources.Load<Texture2D>("Logos/" + CustomisationManager.ThemeAssets.LogoTexture);
            }
        } else {
            if(logo.mainTexture == null || logo.mainTexture.name != CustomisationManager.NormalThemeAssets.LogoTexture) {
                logo.mainTexture = Resources.Load<Texture2D>("Logos/" + CustomisationManager.NormalThemeAssets.LogoTexture);
            }
        }
        
        // Trail colours fall back to the node colours chosen here when the theme has none, and
        // node colours fall back to the normal theme.
        Colors.InitColors(
            CustomisationManager.ThemeAssets.NodeColors.Length == 0 ? 
            CustomisationManager.NormalThemeAssets.NodeColors : 
            CustomisationManager.ThemeAssets.NodeColors,
            CustomisationManager.ThemeAssets.TrailStartColors.Length == 0 ? 
            (
                CustomisationManager.ThemeAssets.NodeColors.Length == 0 ? 
                CustomisationManager.NormalThemeAssets.NodeColors :
                CustomisationManager.ThemeAssets.NodeColors
            ) :
            CustomisationManager.ThemeAssets.TrailStartColors
        );
        
        if(CustomisationManager.ThemeAssets.MenuMoonSprite != null)
        {
            UIMoon.Instance.renderer.sprite = CustomisationManager.ThemeAssets.MenuMoonSprite;
        }
        else
        {
            UIMoon.Instance.renderer.sprite = CustomisationManager.NormalThemeAssets.MenuMoonSprite;
        }
        
        UIMoon.Instance.SetTrailTheme();
        
        LevelManager.SetCelestialBodiesSprites(
            CustomisationManager.ThemeAssets.NodeSprites.Length > 0 ? 
            CustomisationManager.ThemeAssets.NodeSprites : CustomisationManager.NormalThemeAssets.NodeSprites,
            CustomisationManager.ThemeAssets.SpecialNodeSprites.Length > 0 ? 
            CustomisationManager.ThemeAssets.SpecialNodeSprites : CustomisationManager.NormalThemeAssets.SpecialNodeSprites
        );
        
        // Humble colouring is applied or removed only on a change, detected from the first
        // button's default colour or the first under-sprite's colour. Leaving that theme gives
        // each sprite and button its button's hover colour again.
        if(Settings.HumbleBundle)
        {
            if(Settings.selectedTheme == Themes.Humble)
            {
                if(humbleButtons[0].defaultColor != humbleColor)
                {
                    foreach(UIButton btn in humbleButtons)
                    {
                        btn.defaultColor = humbleColor;
                        btn.disabledColor = humbleColor;
                        btn.GetComponent<UISprite>().color = humbleColor;
                    }
                    foreach(UISprite spr in humbleUnderSprites)
                    {
                        spr.color = humbleColor;
                    }
                }
            }
            else
            {
                if(humbleUnderSprites[0].color == humbleColor)
                {
                    UIButton btn;
                    foreach(UISprite spr in humbleUnderSprites)
                    {
                        btn = spr.cachedTransform.parent.GetComponentsInChildren<UIButton>(true)[0];
                        if(btn != null) {
                            spr.color = btn.hover;
                        }
                    }
                    foreach(UIButton button in humbleButtons)
                    {
                        button.GetComponent<UISprite>().color = button.hover;
                        button.defaultColor = button.hover;
                        button.disabledColor = button.hover;
                    }
                }
            }
        }
        
        // Releases assets left unreferenced after the texture and sprite swaps.
        Resources.UnloadUnusedAssets();
    }

	public override void OnDestroy()
	{
		//save your data on destroy
		Settings.SaveData();

		base.OnDestroy();
	}
	#endregion
	
	#region Custom callbacks
	protected override void ScreenOpening()
	{
		base.ScreenOpening();

		//Play the menu theme music, if the music is already playing do not stop it
		if(AudioController.GetMusic() == null || AudioController.GetMusic().audioID != "Menu_loop2") {
			AudioController.PlayMusic("Menu_loop2", 0.75f, 0.5f);
		}

		ResetButtons();

		ShowBanner();

		UIMoon.Instance.Play();

		CALVAVEX_Analytics.LogScreen("main-menu");
	}
	
	
	protected override void ScreenOpened()
	{
		base.ScreenOpened();

		ResetLogo();

		if(!firstTimeInMain) {
			//Pop in logo after first time in main
			logo.alpha = 1;
		}
	}
	
	protected override void ScreenClosing()
	{
		base.ScreenClosing();

		firstTimeInMain = false;
	}
	
	public override void Update()
	{
		base.Update();

		//Update here if you need you main menu to do something even when the animation started
		if(!IsNavigatingMenus() && InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm)) {
			StartSingleplayer();
		}
	}
	#endregion
	
	public void ShowBanner()
	{
		//show the banner
		if(Settings.ShowAds) {
			CALVAVEX_Ads.ShowBanner();
		}
	}
	public void HideBanner()
	{
		//Hide ad banner
		CALVAVEX_Ads.HideBanner();
	}
	
	public void BeginLevel()
	{
		// Repeated calls while the game screen is open do nothing.
		if(UIStateManager.CurrentMenu == UIMenus.GameScreen) {
			return;
		}
		AudioController.StopMusic(0.02f);


        // The first play uses the normal theme's first voice track when the theme is normal or has
        // none of its own; otherwise a random track comes from the theme, or from the normal theme
        // if the theme has none. Integer Random.Range excludes its upper bound, so the index stays
        // in range.
        if(firstPlay && (Settings.selectedTheme == Themes.Normal || CustomisationManager.ThemeAssets.VocoderAudioTracks.Length == 0))
        {
            AudioController.Play(CustomisationManager.NormalThemeAssets.VocoderAudioTracks[0], CustomisationManager.NormalThemeAssets.VocoderAudioExtension, 1f, 0f);
            firstPlay = false;
        }
        else
        {
            if(CustomisationManager.ThemeAssets.VocoderAudioTracks.Length == 0)
            {
                AudioController.Play(CustomisationManager.NormalThemeAssets.VocoderAudioTracks[Random.Range(0, CustomisationManager.NormalThemeAssets.VocoderAudioTracks.Length)], 
                        CustomisationManager.NormalThemeAssets.VocoderAudioExtension, 1f, 0f);
            }
            else
            {
                AudioController.Play(CustomisationManager.ThemeAssets.VocoderAudioTracks[Random.Range(0, CustomisationManager.ThemeAssets.VocoderAudioTracks.Length)], 
                        CustomisationManager.ThemeAssets.VocoderAudioExtension, 1f, 0f);
            }
        }

		CALVAVEX_CrossPromotion.Abort();

		LevelManager.StartLevel();

		UIMoon.Instance.Stop();
	}

	public void StartSingleplayer()
	{
		// Each slot is set from the count at that moment, so once any player counts as connected
		// every later slot is set false; if none ends up connected, player 0 is used.
		for(int i = 0; i < InputManager.SupportedPlayers; i++)
		{
			LevelManager.SetConnectedPlayer(i, LevelManager.GetNumConnectedPlayers() == 0 && 
                InputManager.GetInputState(i, GameButtons.Confirm) == InputState.Pressed);
		}

		if(LevelManager.GetNumConnectedPlayers() == 0)
		{
			LevelManager.SetConnectedPlayer(0, true);
		}

		Settings.GameMode = GameMode.SinglePlayer;
		LevelManager.AnalyticsPlayMode = "game-start";

		CALVAVEX_Analytics.LogScreen("game-start");

		BeginLevel();
	}

	public void StartMultiplayer()
	{
		UIStateManager.SwitchScreen(UIMenus.PlayersScreen);
	}
	
	public void OpenLeaderboards()
	{
		CALVAVEX_ScoresAndAchievements.ShowAllLeaderboards();
		SetInput(true);
	}
	
	public void OpenSettings()
	{
		UIStateManager.SwitchScreen(UIMenus.Settings);
	}

	public void CheckPremium()
	{
		Debug.Log("**** MainMenu -> CheckPremium");

		// The coroutine runs on LevelManager's instance, not on this menu.
		LevelManager.Instance.StartCoroutine(SetPremium());
	}
	
	//In this example we delay a frame after the prem purchase in order to make sure all ui elements are positioned
	IEnumerator SetPremium()
	{
		// HumbleBundle forces premium on.
		if(Settings.HumbleBundle) {
			Settings.Premium = true;
		}

		Debug.Log("*****Set Premium = " + Settings.Premium);

		// With ads the screen box ends 150 units above the bottom to leave room for the banner;
		// without ads the banner and cross-promotion close and the box reaches the bottom.
		// Buttons, all widgets and the logo are then re-anchored on later frames.
		if(Settings.ShowAds) {
			ShowBanner();

			screenSizeBox.bottomAnchor.relative = 0f;
			screenSizeBox.bottomAnchor.absolute = 150;

			screenSizeBox.ResetAndUpdateAnchors();
			yield return 0;
			RefreshAllWidgets();
		} else {
			HideBanner();
			CALVAVEX_CrossPromotion.Abort();

			screenSizeBox.bottomAnchor.relative = 0f;
			screenSizeBox.bottomAnchor.absolute = 0;

			screenSizeBox.ResetAndUpdateAnchors();
			yield return 0;
		}

		if(logo != null) {
				logo.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		}

		ResetButtons();

		yield return 0;

		RefreshAllWidgets();
		
		yield return 0;

		ResetLogo();
	}

	private void ResetLogo()
	{
		// Does nothing if the logo or its panel is missing.
		if(logo == null || logo.panel == null) {
			return;
		}

		// If the logo's left edge lies past the panel's left edge, sizing switches to width-based
		// so it fits across.
		if(logo.GetSides(null)[0].x < logo.panel.GetSides(null)[0].x) {
			logo.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		
			logo.ResetAndUpdateAnchors();
		}

		logo.alpha = 1;
	}

	private void RefreshAllWidgets()
	{
		for(int i = 0; i < UIPanel.list.Count; i++)
		{
			UIPanel.list[i].ResetAndUpdateAnchors();

			for(int w = 0; w < UIPanel.list[i].widgets.Count; w++)
			{
				UIPanel.list[i].widgets[w].ResetAndUpdateAnchors();
			}
		}
	}

	public void LinkHowToPlay()
	{
		Application.OpenURL("https://www.youtube.com/watch?v=IhI2IyHf2lk");
		SetInput(true);
	}

	public void QuitGame()
	{
		Application.Quit();
	}
    
    /// <summary>
    /// While cross-promotion is open the banner is hidden, the first UI camera stops taking input
    /// and time is frozen; closing undoes all three.
    /// </summary>
    private void CrossPromotionPanelActive(bool active)
    {
    	forceNoAds = active;
    	
    	if(active)
        {
            HideBanner();
        }
        else
        {
            ShowBanner();
        }
    	
    	// The camera is looked up once and then cached.
    	if(uiCam == null) {
    		uiCam = UICamera.list[0];
    	}
    	
    	uiCam.enabled = !active;
    	Time.timeScale = active ? 0 : 1;
    }
	
	public static void FollowLink(string url)
	{
		// Each external link is logged to analytics before it opens.
		CALVAVEX_Analytics.LogEvent("Social", "ExternalLink", url);
		Application.OpenURL(url);
	}
}
