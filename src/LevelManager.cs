/*
 * Runs rounds of play across per-player tracks. Awake builds the tracks, StartLevel turns on the
 * connected ones and splits the screen, and Update and LateUpdate drive the resume countdown, the
 * start transition, scoring, win checks and the end-of-round trackback. ResetLevel stores results
 * and calls Init, which picks the next screen. Most state is static (the track array, Playing,
 * endGame, the alive-moon list) so other classes can read it, while timers live on the instance.
 * GameOver sets endGame and the end timer, and Update then counts that down, tracks the cameras
 * back and calls ResetLevel.
 */
using UnityEngine;

public class LevelManager : MonoSingleton<LevelManager>
{
	/// <summary>
	/// Seconds GameOver gives FadeVolumeAndPitch to bring music volume and pitch down towards
	/// 0.125.
	/// </summary>
	private const float SlowdownDuration = 1.5f;
	/// <summary>
	/// Seconds of play in MPTimeLimit before LateUpdate calls GameOver; the HUD shows this minus
	/// levelDuration.
	/// </summary>
	private const float gameTimeLimit = 60;
	/// <summary>
	/// Distance the leading player must reach in MPDistanceLimit; the HUD shows the remaining
	/// distance times 0.1, so at distance 400 it reads 60.
	/// </summary>
	private const float gameDistanceLimit = 1000;
	
	public GrappleMoon grapplemoonPrefab = null;
	public Grapple grapplePrefab = null;
	public GravityWell gravityRingPrefab = null;

	public static string AnalyticsPlayMode;

	/// <summary>
	/// True from StartLevel until ResetLevel; Update and LateUpdate only run round logic while it
	/// is set.
	/// </summary>
	public static bool Playing
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Set by GameOver and cleared by Init; while true, pause input, time accumulation and the
	/// last-man-standing check stop.
	/// </summary>
	public static bool endGame
	{
		get;
		private set;
	}

	/// <summary>
	/// Count of connected tracks, taken in ResetPlayers when a level starts; it drives the screen
	/// split and Track.SetGameCamSize.
	/// </summary>
	public static int Players
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Set by StartLevel so that later Init calls show an end-of-round screen instead of the main
	/// menu.
	/// </summary>
	private bool runAtLeastOnce = false;

	/// <summary>
	/// Seconds left in the resume countdown. While it is positive LateUpdate does nothing, and
	/// Update counts it down unless a manual pause holds it.
	/// </summary>
	private float loseFocusPause = -1.0f;
	/// <summary>
	/// Set to 0.5 by StartLevel; while it is positive Update passes it to each track and skips the
	/// rest of the frame.
	/// </summary>
	private float startGameTransitionTimer = 0.0f;

	[SerializeField] private Transform tracksContainer = null;
	[SerializeField] private Track tracksPrefab = null;
	[SerializeField] private TrackScoreManager trackScoreManagerPrefab = null;
    [SerializeField]
    private Transform trackScoreManagerContainer;
	/// <summary>
	/// Indexed by player ID and static so the static helpers can reach it; slots may be null, which
	/// IsPlayerConnected guards against.
	/// </summary>
	private static Track[] tracks;

	/// <summary>
	/// Seconds after GameOver before the trackback starts; once it is zero, Update waits for input
	/// or for the cameras to land before resetting.
	/// </summary>
	private float endGameTimer = 0.0f;
	private bool trackingBack = false;
	
	[SerializeField] private UILabel manualPauseLabel = null;
	/// <summary>
	/// While true the resume countdown is frozen and Update will not pause again.
	/// </summary>
	private bool manualPause = false;
	
	private float quitTimer = 0.0f;
	
	[SerializeField] private PauseDialog pauseDialog = null;

	public static bool TutorialMode;

	/// <summary>
	/// Both AllIn modes put every moon on one shared track and camera.
	/// </summary>
	public static bool allOnOneTrack
	{
		get
		{
			return Settings.GameMode == GameMode.MPAllIn || Settings.GameMode == GameMode.MPAllInDestruction;
		}
	}
	/// <summary>
	/// Lowest connected player index, set in ResetPlayers; in all-on-one modes its camera and score
	/// display serve everyone. It is -1 if no one is connected.
	/// </summary>
	public static int allOnOneTrackIndex
	{
		get;
		private set;
	}
	
	public static bool destructionMode
	{
		get
		{
			return Settings.GameMode == GameMode.MPSurvivalDestruction || Settings.GameMode == GameMode.MPAllInDestruction;
		}
	}

	/// <summary>
	/// True in the survival and all-in modes, and in any mode once CalculateMoonsAlive has seen
	/// more than one moon alive at the same time.
	/// </summary>
	public static bool endsWhenLastManStanding
	{
		get
		{
			return maxMoonsAtAnyPoint > 1 || Settings.GameMode == GameMode.MPSurvival || Settings.GameMode == GameMode.MPSurvivalDestruction || Settings.GameMode == GameMode.MPAllIn || Settings.GameMode == GameMode.MPAllInDestruction;
		}
	}

    /// <summary>
    /// The order matters: the tracks array must exist before InstantiateTrack fills it, and track 0
    /// must exist before the menu moon is parented to its camera.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        editorCamera.gameObject.SetActive(false);

        Application.targetFrameRate = 60;

		DeviceInfo.InitData();

		// Only four slots are filled below; any further slots stay null, which the null-checking
		// loops tolerate.
		tracks = new Track[InputManager.SupportedPlayers];
		
		InstantiateTrack(0);
		InstantiateTrack(1);
		InstantiateTrack(2);
		InstantiateTrack(3);
		
		// The menu moon moves with track 0's camera, 15 units below and 10 in front of it.
		menuMoon.parent = tracks[0].vertCamera.transform;
		menuMoon.localPosition = new Vector3(0, -15, 10);
		menuMoon.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Places each track 300 units apart on x (player 0 at 300, player 3 at 1200) and starts it
    /// paused. Its score manager goes under the shared container with zero local position and unit
    /// scale.
    /// </summary>
    private static void InstantiateTrack(int playerID)
	{
		tracks[playerID] = Instantiate(Instance.tracksPrefab);
		tracks[playerID].transform.parent = Instance.tracksContainer;
		tracks[playerID].transform.position = new Vector3((1.0f + playerID) * 300.0f, 0.0f, 0.0f);
		tracks[playerID].SetPlayerID(playerID);
		tracks[playerID].Pause(true);
		
		tracks[playerID].scoreManager = Instantiate(Instance.trackScoreManagerPrefab);
		tracks[playerID].scoreManager.transform.parent = Instance.trackScoreManagerContainer;
		tracks[playerID].scoreManager.transform.localPosition = Vector3.zero;
		tracks[playerID].scoreManager.transform.localScale = Vector3.one;

		// Later tracks share sprite arrays and the background texture with track 0, so track 0
		// must be created first.
		if (playerID != 0 && tracks[0] != null)
		{
			tracks[playerID].celestialBodyPool.sprites = tracks[0].celestialBodyPool.sprites;
			tracks[playerID].specialPlanetPool.sprites = tracks[0].specialPlanetPool.sprites;
			tracks[playerID].bg.currentMaterial.mainTexture = tracks[0].bg.currentMaterial.mainTexture;
		}
	}
	
	/// <summary>
	/// Indexes directly with no range check, so an ID outside the array throws
	/// IndexOutOfRangeException; GetTrackFromIndex behaves the same.
	/// </summary>
	public static Track GetTrack(int playerID)
	{
		return tracks[playerID];
	}
	
	public static Track GetTrackFromIndex(int index)
	{
		return tracks[index];
	}

	/// <summary>
	/// Null-safe test used as the guard in nearly every loop over tracks.
	/// </summary>
	private static bool IsPlayerConnected(int playerID)
	{
		return tracks[playerID] != null && tracks[playerID].IsPlayerConnected;
	}

    [SerializeField]
    private Transform menuMoon;

	void Start()
	{
		Init();
	}
    [SerializeField]
    private Camera editorCamera;
    /// <summary>
    /// Resets end-of-round flags and the screenshot tracking (-1 marks no height recorded) and
    /// clears connected tracks. After a played round it opens the end screen for the mode; on the
    /// first run it opens the main menu, or, right after a resolution change, sets up the main menu
    /// and then reopens Display Settings.
    /// </summary>
    void Init()
	{
		endGame = false;
		hashTag.enabled = false;
        hashTagHumble.enabled = false;

		CelestialBody.SetRotationScale(1.0f);
		lastHeight = -1;
		bestEventHeight = -1;
		bestEventTime = 0;
		
		ClearData();

		if (runAtLeastOnce)
		{
			if(Settings.GameMode == GameMode.SinglePlayer)
				UIStateManager.SwitchScreen(UIMenus.EndLevelScreen);
			else
				UIStateManager.SwitchScreen(UIMenus.EndMultiplayerScreen);
		}
		else
		{
			if (DisplaySettingsMenu.JustChangedResolution)
			{
				UIStateManager.SwitchScreen(UIMenus.MainMenu);
				(UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).Init();
				UIStateManager.ForceCloseAllScreens();
				UIStateManager.SwitchScreen(UIMenus.DisplaySettings);
			}
			else
			{
				UIStateManager.SwitchScreen(UIMenus.MainMenu);
			}
		}

		startGameTransitionTimer = 0.0f;
	}
	
	public void SetTutorial(bool on, GrappleMoon moon)
    {
        TutorialMode = on;
		(UIStateManager.GetMenu(UIMenus.GameScreen) as GameScreen).SetTutorial(TutorialMode, moon);
	}

	/// <summary>
	/// A negative ID gives white; other IDs wrap around the colour array, so ID 5 with four colours
	/// gets index 1.
	/// </summary>
	public static Color GetMultiplayerColor(int playerID)
	{
		if (playerID < 0)
			return Color.white;

		return Instance.multiplayerColors[playerID % Instance.multiplayerColors.Length];
	}

	[SerializeField] private Color[] multiplayerColors = null;
	/// <summary>
	/// Gives every existing track the same sprite arrays, matching the sharing set up in
	/// InstantiateTrack.
	/// </summary>
	public static void SetCelestialBodiesSprites(Sprite[] celestialBodies, Sprite[] SpecialBodies)
	{
		for (int i = 0; i < tracks.Length; i++)
		{
			if (tracks[i] != null)
			{
				tracks[i].celestialBodyPool.sprites = celestialBodies;
				tracks[i].specialPlanetPool.sprites = SpecialBodies;
			}
		}
	}

	/// <summary>
	/// Sets the same background texture on each existing track's material.
	/// </summary>
	public static void SetBGTexture(Texture2D newBG)
	{
		for(int i = 0;i < tracks.Length;i++)
		{
			if(tracks[i] != null)
			{
				tracks[i].bg.currentMaterial.mainTexture = newBG;
			}
		}
	}

	private void ClearData()
	{
		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				tracks[i].ClearData();
			}
		}
	}

	/// <summary>
	/// Sets the three-second countdown ahead of time, but Update does not run it until UnPause
	/// clears manualPause. Planet rotation stops, connected tracks pause and the dialog opens.
	/// </summary>
	public void Pause()
	{
		manualPause = true;
		quitTimer = 0;
		loseFocusPause = 3;
		
		SetLoseFocusLabel(false, string.Empty);
		manualPauseLabel.enabled = true;

		CelestialBody.SetRotationScale(0.0f);
		
		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				tracks[i].Pause(true);
			}
		}
		
		pauseDialog.ShowDialog();
	}

	/// <summary>
	/// Only clears the flag and shows "3"; Update then runs the countdown set in Pause and unpauses
	/// the tracks and rotation when it reaches zero.
	/// </summary>
	public void UnPause()
	{
		manualPause = false;
		manualPauseLabel.enabled = false;
		SetLoseFocusLabel(true, "3");
	}
	
	/// <summary>
	/// Clears the pause state and zeroes the countdown so the tracks stay paused, then ends the
	/// round with a 1-second delay in single player and 3 seconds otherwise.
	/// </summary>
	public void EndGame()
	{
		manualPause = false;
		manualPauseLabel.enabled = false;
		SetLoseFocusLabel(false, "3");
		
		loseFocusPause = 0.0f;

		GameOver(Settings.GameMode == GameMode.SinglePlayer ? 1.0f : 3.0f);
	}

	/// <summary>
	/// Clears Playing first, then stores results before the tracks are reset. In multiplayer each
	/// slot's distance goes to the end screen, with -1 for unconnected slots.
	/// </summary>
	public static void ResetLevel()
	{
		Playing = false;

		if(Settings.GameMode == GameMode.SinglePlayer)
			Instance.CaptureBestEvent();
		else
		{
			for(int i = 0;i < tracks.Length;i++)
			{
				EndMultiplayerMenu.StoreScore(i, IsPlayerConnected(i) ? tracks[i].scoreManager.Distance : -1) ;
			}
		}

		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				tracks[i].ClearData();
				tracks[i].ResetLevel();
				tracks[i].scoreManager.Reset();
				tracks[i].bestDistance.Init(0);
				tracks[i].lastDistance.Init(0);
			}
		}
		
		// Puts track 0's camera back to full screen for the menus.
		Instance.ResetPlayers(true);

		// Reset here because LateUpdate only ever raises it.
		allOnOneTop = 0.0f;
		
		Instance.endGameTimer = 0.0f;
		Instance.startGameTransitionTimer = 0.0f;
		Instance.Init();
	}

	/// <summary>
	/// ResetPlayers runs before the tracks start, so viewports and score manager modes are in
	/// place. Input is blocked for 0.5 s, matching the start transition.
	/// </summary>
	public static void StartLevel()
	{
		Playing = true;
		
		Instance.levelDuration = 0.0f;
		Instance.highestDistance = 0.0f;
		
		Instance.ResetPlayers(false);

		Instance.runAtLeastOnce = true;
		Instance.startGameTransitionTimer = 0.5f;
		InputManager.CancelInput(0.5f);


		UIStateManager.SwitchScreen(UIMenus.GameScreen);
		
		// Short trail mode keeps 10 trail points instead of 1000.
		TrailManager.trailLength = Settings.ShortTrailMode ? 10 : 1000;
		Track.allInOnePlayerIndex = 0;

		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				tracks[i].Init();
				tracks[i].StartLevel();
			}
		}

	    Instance.levelDuration = 0.0f;

		// With a single connected player the round runs in tutorial mode for that player's moon.
		if (GetNumConnectedPlayers() == 1)
		{
            for (int i = 0; i < tracks.Length; i++)
			{
				if (tracks[i].IsPlayerConnected)
				{
					Instance.SetTutorial(true, tracks[i].moon);
				}
			}   
		}
		
		// Called with no argument, so it rebuilds the alive list and updates maxMoonsAtAnyPoint.
		CalculateMoonsAlive();
	}
	
	public static void SetConnectedPlayer(int playerID, bool connected)
	{
		if(tracks[playerID] != null)
			tracks[playerID].IsPlayerConnected = connected;
	}
	
	/// <summary>
	/// The connected array needs at least one entry per track slot; a shorter one throws.
	/// </summary>
	public static void SetConnectedPlayers(bool[] connected)
	{
		for(int i = 0;i < tracks.Length;i++)
		{
			SetConnectedPlayer(i, connected[i]);
		}
	}
	
	public static int GetNumConnectedPlayers()
	{
		int count = 0;
		for(int i = 0;i < tracks.Length;i++)
		{
			if(IsPlayerConnected(i))
				count++;
		}
		return count;
	}
	
	/// <summary>
	/// With menu true, track 0's camera takes the whole screen. Otherwise each connected track gets
	/// a viewport column and unconnected tracks are hidden. Columns use numActive rather than the
	/// player ID, so players 0 and 2 get x 0 and 0.5 with no gap. With three players each column is
	/// 1/3 wide at x 0, 0.333 and 0.667.
	/// </summary>
	private void ResetPlayers(bool menu)
	{
		Rect rect;

		if (menu)
		{
			rect = tracks[0].vertCamera.camera.rect;
			rect.width = 1;
			rect.x = 0;
			rect.height = 1;
			rect.y = 0;
			tracks[0].vertCamera.camera.rect = rect;
		}
		else
		{
			allOnOneTrackIndex = -1;
			for (int i = 0; i < tracks.Length; ++i)
			{
				if (IsPlayerConnected(i))
				{
					if (allOnOneTrackIndex == -1)
						allOnOneTrackIndex = i;
				}
			}

			Players = 0;
			for (int i = 0; i < tracks.Length; ++i)
			{
				if (IsPlayerConnected(i))
					Players++;
			}

			int numActive = 0;
			for (int i = 0; i < tracks.Length; ++i)
			{
				if (IsPlayerConnected(i))
				{
					tracks[i].gameObject.SetActive(true);
					
					// In all-on-one modes every active camera is full screen, and only the host
					// track's score manager gets the real mode; the others get GameMode.None.
					if (allOnOneTrack)
					{
						rect = tracks[0].vertCamera.camera.rect;
						rect.width = 1;
						rect.x = 0;
						rect.height = 1;
						rect.y = 0;
					}
					else
					{
						rect = tracks[i].vertCamera.camera.rect;
						rect.width = 1.0f / (Mathf.Min(Players, 4));
						rect.x = rect.width * (numActive % 4);
						// With more than four players the screen splits into two rows of height
						// 0.5, and IDs below 4 take the top row.
						if (Players > 4)
						{
							rect.height = 0.5f;
							rect.y = i < 4 ? 0.5f : 0.0f;
						}
						else
						{
							rect.height = 1;
							rect.y = 0;
						}
					}
					tracks[i].vertCamera.camera.rect = rect;
					tracks[i].scoreManager.Reset(tracks[i].vertCamera.camera, !allOnOneTrack || allOnOneTrackIndex == i ? Settings.GameMode : GameMode.None);

					numActive++;
				}
				else if (tracks[i] != null)
				{
					tracks[i].gameObject.SetActive(false);
					tracks[i].scoreManager.gameObject.SetActive(false);
				}
			}

			Track.SetGameCamSize(Players);
		}
	}

    /// <summary>
    /// Gates apply in order: pause input, then the resume countdown, then the start transition,
    /// then end-of-round handling, and finally menu back-navigation. Each of the first three
    /// returns early while it is active.
    /// </summary>
    private void Update()
    {
		if (Playing)
		{
			if (!endGame)
			{
				if (Input.GetKeyDown(KeyCode.Escape) || InputManager.IsAnyInState(InputState.Pressed, GameButtons.Pause))
				{
					if (!manualPause)
						Pause();
				}
			}

            if (loseFocusPause > 0.0f && !manualPause)
			{
				loseFocusPause -= Time.deltaTime;

                // Shows the whole seconds left rounded up: 2.4 shows "3" and 0.7 shows "1".
                SetLoseFocusLabel(true, ((int)loseFocusPause + 1).ToString());

				if (loseFocusPause <= 0.0f)
				{
					SetLoseFocusLabel(false, string.Empty);

					CelestialBody.SetRotationScale(1.0f);
					for (int i = 0; i < tracks.Length; i++)
					{
						if (IsPlayerConnected(i))
						{
							tracks[i].Pause(false);
						}
					}
				}
				// Returning here holds the start transition and end-of-round logic until the
				// countdown ends.
				return;
			}
		}

		if (Playing)
		{
			if (startGameTransitionTimer > 0.0f)
			{
				startGameTransitionTimer -= Time.deltaTime;

				for (int i = 0; i < tracks.Length; i++)
				{
					if (IsPlayerConnected(i))
					{
						tracks[i].SetStartGameTransition(startGameTransitionTimer);
					}
				}
				return;
			}

			if (endGame)
			{
				if (endGameTimer > 0.0f)
				{
					endGameTimer -= Time.deltaTime;
					// When the timer runs out, or Confirm is pressed to skip it, the reverse sound
					// plays and every connected track tracks back. The zeroed timer then moves
					// Update into the waiting branch.
					if (endGameTimer <= 0.0f || InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm))
					{
						endGameTimer = 0.0f;

						AudioController.Play("reverse", 0.8f, 0.0f, true);

						for (int i = 0; i < tracks.Length; i++)
						{
							if (IsPlayerConnected(i))
							{
								tracks[i].Trackback();
							}
						}
					}
				}
				else
				{
					// Confirm or a mouse press resets at once without waiting for the cameras.
					if (InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm) || InputManager.IsMouseDown())
					{
						ResetLevel();
					}
					else
					{
						// Wait until all cameras track back before starting again
						for (int i = 0; i < tracks.Length; i++)
						{
							if (IsPlayerConnected(i))
							{
								if (tracks[i].vertCamera.transform.localPosition.y > tracks[i].vertCamera.endStopHeight)
									return;
							}
						}
						
						ResetLevel();
					}
				}

				return;
			}
		}

		// Back or Cancel on the main menu quits the application unless the cross-promotion banner
		// is open; on the other listed screens it returns to the main menu. It is ignored during
		// screen transitions.
		if (Input.GetKeyDown(KeyCode.Escape) || InputManager.IsAnyInState(InputState.Pressed, GameButtons.Cancel))
		{
			if (!UIStateManager.Transitioning)
			{
				if (UIStateManager.CurrentMenu == UIMenus.MainMenu)
				{
					if (!CALVAVEX_CrossPromotion.IsBannerOpen)
						Application.Quit();
				}
				else if (UIStateManager.CurrentMenu == UIMenus.Settings)
				{
					UIStateManager.SwitchScreen(UIMenus.MainMenu);
				}
				else if (UIStateManager.CurrentMenu == UIMenus.EndLevelScreen || UIStateManager.CurrentMenu == UIMenus.EndMultiplayerScreen)
				{
					UIStateManager.SwitchScreen(UIMenus.MainMenu);
				}
				else if (UIStateManager.CurrentMenu == UIMenus.Characters || UIStateManager.CurrentMenu == UIMenus.Themes || UIStateManager.CurrentMenu == UIMenus.Trails)
				{
					UIStateManager.SwitchScreen(UIMenus.MainMenu);
				}
			}
		}
	}
	
	/// <summary>
	/// Only grows, through Mathf.Max in a full CalculateMoonsAlive rebuild.
	/// </summary>
	private static int maxMoonsAtAnyPoint = 0;

	/// <summary>
	/// Highest moon y reached in all-on-one modes; it only rises during a round.
	/// </summary>
	public static float allOnOneTop
	{
		get;
		private set;
	}

	/// <summary>
	/// Lowest y among living moons, recomputed each frame.
	/// </summary>
	public static float allOnOneBottom
	{
		get;
		private set;
	}

	/// <summary>
	/// Half the gap between top and bottom, used to zoom and place the shared camera.
	/// </summary>
	public static float allOnOneDiff
	{
		get;
		private set;
	}

	/// <summary>
	/// Seconds of unpaused play, counted only in LateUpdate.
	/// </summary>
	private float levelDuration = 0f;
	/// <summary>
	/// Greatest distance of any player in distance-limit mode.
	/// </summary>
	private float highestDistance = 0f;
    /// <summary>
    /// Runs only during unpaused, unfinished play. In all-on-one modes the shared camera follows
    /// the spread of moons. For example, with top 200, bottom 120 and ortho size 60, diff is 40 and
    /// the camera height is 200 - min(40, 30) = 170. The death height is the camera's lower edge,
    /// fixed at -500 during the first second.
    /// </summary>
    private void LateUpdate()
    {
		if (Playing && !endGame && !manualPause && loseFocusPause <= 0.0f)
		{
			levelDuration += Time.deltaTime;

			if (allOnOneTrack)
			{
				// Starts at MaxValue so the loop finds the minimum; if no moon is alive it stays
				// there.
				allOnOneBottom = float.MaxValue;
				for (int i = 0; i < tracks.Length; ++i)
				{
					if (IsPlayerConnected(i) && tracks[i].AliveOrRespawning)
					{
						tracks[i].scoreManager.SetDistance(tracks[i].moon.transform.localPosition.y);
						if (tracks[i].moon.transform.localPosition.y > allOnOneTop)
							allOnOneTop = tracks[i].moon.transform.localPosition.y;
						if (tracks[i].moon.transform.localPosition.y < allOnOneBottom)
							allOnOneBottom = tracks[i].moon.transform.localPosition.y;
					}
				}

				tracks[allOnOneTrackIndex].scoreManager.OverrideDistanceDisplay(allOnOneTop);

				allOnOneDiff = (allOnOneTop - allOnOneBottom) * 0.5f;
				// The ortho size moves at most 0.5 per frame towards three times the half spread,
				// clamped below by the multiplayer camera size.
				tracks[allOnOneTrackIndex].vertCamera.SetOrthoSize(Mathf.MoveTowards(tracks[allOnOneTrackIndex].vertCamera.camera.orthographicSize, Mathf.Clamp(allOnOneDiff * 3, Track.multiplayerCameraSize, gameTimeLimit), 0.5f));
				
				tracks[allOnOneTrackIndex].vertCamera.SetHeight(allOnOneTop - Mathf.Min(allOnOneDiff, tracks[allOnOneTrackIndex].vertCamera.camera.orthographicSize * 0.5f), 0f);
				
				Track.allInOneDeathHeight = levelDuration < 1.0f ? -500f : (tracks[allOnOneTrackIndex].vertCamera.transform.position.y - tracks[allOnOneTrackIndex].vertCamera.camera.orthographicSize);
			}
			else
			{
				for (int i = 0; i < tracks.Length; ++i)
				{
					if (IsPlayerConnected(i))
					{
						tracks[i].scoreManager.SetDistance(tracks[i].moon.transform.localPosition.y);
						if (Settings.GameMode == GameMode.MPTimeLimit)
						{
							tracks[i].scoreManager.SetGameModeValue(gameTimeLimit - levelDuration);
						}
						else if (Settings.GameMode == GameMode.MPDistanceLimit)
						{
							// Remaining distance in shown units: at distance 900 the HUD reads 10.
							tracks[i].scoreManager.SetGameModeValue((gameDistanceLimit - tracks[i].scoreManager.Distance) * 0.1f);
							if (tracks[i].scoreManager.Distance > highestDistance)
								highestDistance = tracks[i].scoreManager.Distance;
						}
					}
				}
				
				// Ends the round 60 s in for time-limit mode, or once anyone reaches 1000 in
				// distance-limit mode, each with a 3-second delay.
				if (Settings.GameMode == GameMode.MPTimeLimit && levelDuration >= gameTimeLimit)
				{
					GameOver(3);
				}
				else if (Settings.GameMode == GameMode.MPDistanceLimit && highestDistance >= gameDistanceLimit)
				{
					GameOver(3);
				}
			}
			
			CheckForScreenCapture();
		
			KillPlayerIfAllOthersDead();
		}
	}
	
	/// <summary>
	/// In all-on-one modes only the host track shows the label, so it appears once.
	/// </summary>
	private void SetLoseFocusLabel(bool enabled, string text)
	{
		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				if (!allOnOneTrack || allOnOneTrackIndex == i)
				{
					tracks[i].scoreManager.SetLoseFocusLabel(enabled, text);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns as soon as any connected track's moon is still alive, so the round ends with a
	/// 1-second delay only when all are dead.
	/// </summary>
	public static void MoonDying(int playerID)
	{
		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i) && !tracks[i].MoonDead)
				return;
		}

		GameOver(1.0f);
	}

	/// <summary>
	/// Player IDs of living moons, either rebuilt in full or shrunk by one ID per death.
	/// </summary>
	static System.Collections.Generic.List<int> moonsAlive = new System.Collections.Generic.List<int>();
	class MoonPositionData
	{
		public int playerID;
		public int score;
		public int index;
	}
	static System.Collections.Generic.List<MoonPositionData> moonPositionList = new System.Collections.Generic.List<MoonPositionData>();

	/// <summary>
	/// With -1 it rebuilds the list from the tracks; with an ID it removes that player, and
	/// removing an ID not in the list changes nothing.
	/// </summary>
	public static void CalculateMoonsAlive(int playerJustDiedID = -1)
	{
		if (playerJustDiedID == -1)
		{
			moonsAlive = new System.Collections.Generic.List<int>();
			for (int i = 0; i < tracks.Length; i++)
			{
				if (!tracks[i].moon.Dying && tracks[i].IsPlayerConnected && !tracks[i].moon.Dead)
				{
					moonsAlive.Add(tracks[i].PlayerID);
				}
			}
			maxMoonsAtAnyPoint = Mathf.Max(maxMoonsAtAnyPoint, moonsAlive.Count);
		}
		else if (moonsAlive == null)
		{
			moonsAlive = new System.Collections.Generic.List<int>();
		}
		else
		{
			moonsAlive.Remove(playerJustDiedID);
		}
	}

	/// <summary>
	/// An empty list triggers a rebuild, so a count of zero is checked again on every call.
	/// </summary>
	public static int GetMoonsAlive()
	{
		if (moonsAlive == null || moonsAlive.Count == 0)
			CalculateMoonsAlive();
		return moonsAlive.Count;
	}

	/// <summary>
	/// Returns -1 when the position is past the end of the list.
	/// </summary>
	public static int GetMoonAlive(int arrayIndex)
	{
		if (moonsAlive.Count <= arrayIndex)
			return -1;
		return moonsAlive[arrayIndex];
	}
	
	/// <summary>
	/// Ends the round without any checks; KillPlayerIfAllOthersDead checks the conditions before
	/// calling it.
	/// </summary>
	public static void EndMatchIfLastMoonIsWinning()
	{
        GameOver(1f);
	}
	
	/// <summary>
	/// Pauses connected tracks, saves their best distances and, in single player, records stats. It
	/// then sets endGame and the delay Update counts down, and starts the 1.5 s music fade.
	/// </summary>
	private static void GameOver(float endTimer)
	{
        for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i))
			{
				tracks[i].Pause(true);
				tracks[i].SetBestDistance();
				
				if (Settings.GameMode == GameMode.SinglePlayer)
				{
					SinglePlayerStatsManager.RecordScores(tracks[i].scoreManager.Distance);
				}
			}
		}
		endGame = true;
		Instance.endGameTimer = endTimer;
		
		Instance.StartCoroutine(Instance.FadeVolumeAndPitch(SlowdownDuration, 0.125f, AudioController.GetMusic().Source));
	}
	
	/// <summary>
	/// Ends the match only when exactly one moon lives and, among all connected players alive or
	/// dead, it leads strictly; a tie gives a gap of 0 and play continues. The &amp;&amp; order
	/// matters: GetLeadMoonAliveOrDead sets gap before GapFromLeaderToNext reads it.
	/// </summary>
	public static void KillPlayerIfAllOthersDead()
	{
		if (endsWhenLastManStanding && !endGame && GetMoonsAlive() == 1 && GetMoonAlive(0) == GetLeadMoonAliveOrDead().playerID && GapFromLeaderToNext() > 0)
		{
			EndMatchIfLastMoonIsWinning();
		}
	}
	
	/// <summary>
	/// Each frame it blends from the starting values to final as the remaining fraction falls from
	/// 1 to 0, so halfway through the volume is midway between them. Afterwards the volume is set
	/// to 0, the pitch back to 1, and the source stops. It does nothing when audio is off.
	/// </summary>
	System.Collections.IEnumerator FadeVolumeAndPitch(float duration, float final, AudioSource source)
	{
		if (!Settings.AudioOn)
			yield break;

		float durationTotal = duration;
		
		float initVolume = source.volume;
		float initPitch = source.pitch;

		while (duration > 0)
		{
			duration -= Time.deltaTime;

			source.volume = Mathf.Lerp(final, initVolume, duration / durationTotal);
			source.pitch = Mathf.Lerp(final, initPitch, duration / durationTotal);

			yield return 0;
		}

		source.volume = 0;
		source.pitch = 1;
		source.Stop();
	}
	
	/// <summary>
	/// Starts from track 0 and moves to any living connected moon that is higher in world y, so
	/// track 0's moon is returned when none beats it.
	/// </summary>
	public static GrappleMoon GetLeadMoon()
	{
		int index = 0;
		for (int i = 1; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i) && !tracks[i].MoonDead)
			{
				if (tracks[i].moon.transform.position.y > tracks[index].moon.transform.position.y)
					index = i;
			}
		}
		
		return tracks[index].moon;
	}

	/// <summary>
	/// Scores each connected moon in shown units and sorts them highest first (s is compared to r).
	/// It stores the lead over second place in gap, so 530 and 480 give 50, and a single player
	/// gives 0.
	/// </summary>
	public static GrappleMoon GetLeadMoonAliveOrDead()
	{
		moonPositionList = new System.Collections.Generic.List<MoonPositionData>();
		for (int i = 0; i < tracks.Length; i++)
		{
			if (tracks[i].IsPlayerConnected)
			{
				moonPositionList.Add(new MoonPositionData() { score = TrackScoreManager.GetDistanceInShownUnits(tracks[i].moon.transform.position.y), playerID = tracks[i].PlayerID, index = i });
			}
		}
		moonPositionList.Sort(delegate (MoonPositionData r, MoonPositionData s) {
			return s.score.CompareTo(r.score);
		});
		gap = moonPositionList.Count > 1 ? moonPositionList[0].score - moonPositionList[1].score : 0;
		return tracks[moonPositionList[0].index].moon;
	}

	static int gap;
	public static int GapFromLeaderToNext()
	{
		return gap;
	}
	
	/// <summary>
	/// Only MPAllInDestruction limits destruction: a node is kept while any living connected moon's
	/// grapple targets it.
	/// </summary>
	public static bool CanDestroyNode(CelestialBody node)
	{
		if (Settings.GameMode != GameMode.MPAllInDestruction)
			return true;
		
		for (int i = 0; i < tracks.Length; i++)
		{
			if (IsPlayerConnected(i) && !tracks[i].MoonDead && tracks[i].moon.GetGrappleTarget() == node)
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Looks for the longest stall of track 0's camera. While the camera has climbed no more than 2
	/// units past lastHeight, or lastHeight is over 500 below the moon, the timer runs. A stall
	/// longer than 2 s and longer than any before marks its height as the best event. With
	/// lastHeight 100, a camera at 101 counts as stalled; at 103 with the moon at 400, lastHeight
	/// becomes 103 and the timer resets.
	/// </summary>
	private void CheckForScreenCapture()
	{
		if (tracks[0].vertCamera.height <= lastHeight + 2 || lastHeight < tracks[0].moon.transform.position.y - 500)
		{
			screenCapTimer += Time.deltaTime;
			if (screenCapTimer > 2.0f && screenCapTimer > bestEventTime)
			{
				bestEventHeight = lastHeight;
				bestEventTime = screenCapTimer;
			}
		}
		else
		{
			lastHeight = tracks[0].vertCamera.height;
			screenCapTimer = 0.0f;
		}
	}
	
	/// <summary>
	/// Falls back to 10 below lastHeight when no stall was recorded or it lies under the end stop.
	/// The game camera and then the UI camera render into a screen-sized temporary texture, which
	/// is copied into capturedImage.
	/// </summary>
	private void CaptureBestEvent()
	{
		Debug.Log("Screenshot");
		
		if (bestEventHeight == -1 || bestEventHeight < tracks[0].vertCamera.endStopHeight)
			bestEventHeight = lastHeight - 10;
		
		Vector3 lastPos = tracks[0].vertCamera.transform.position;
		
		PrepForCapture();
		
		RenderTexture tempRT = new RenderTexture(Screen.width, Screen.height, 8);

		tracks[0].vertCamera.camera.targetTexture = tempRT;
		tracks[0].vertCamera.camera.Render();

		UICamera.list[0].cachedCamera.targetTexture = tempRT;
		UICamera.list[0].cachedCamera.Render();		
		// The texture is created once and reused, and made anew when the resolution has changed.
		if (capturedImage == null || capturedImage.width != tempRT.width || capturedImage.height != tempRT.height)
		{
			capturedImage = new Texture2D(tempRT.width, tempRT.height, TextureFormat.RGB24, false);			
			capturedImage.name = "Screenshot";
		}

		// ReadPixels reads from RenderTexture.active, so the temporary texture must be active
		// first.
		RenderTexture.active = tempRT;
		capturedImage.ReadPixels(new Rect(0, 0, tempRT.width, tempRT.height), 0, 0, false);
		capturedImage.Apply();

		RenderTexture.active = null; //can help avoid errors 
		tracks[0].vertCamera.camera.targetTexture = null;
		UICamera.list[0].cachedCamera.targetTexture = null;
		Destroy(tempRT);
		
		RestoreAfterCapture(lastPos);
	}
	
	private Vector3 bgLocalPos;
	private Texture2D capturedImage;
	/// <summary>
	/// Places the camera half an ortho size below the event height, so the event sits halfway
	/// between the view centre and its top edge. Level edges and background follow the camera,
	/// distance markers are hidden, and the hashtag sprite is chosen by theme.
	/// </summary>
	private void PrepForCapture()
	{		
		tracks[0].vertCamera.transform.position = new Vector3(tracks[0].vertCamera.transform.position.x, bestEventHeight - tracks[0].vertCamera.camera.orthographicSize * 0.5f, tracks[0].vertCamera.transform.position.z);

		tracks[0].levelEdgeContainer.transform.position = new Vector3(tracks[0].levelEdgeContainer.transform.position.x, tracks[0].vertCamera.transform.position.y, tracks[0].levelEdgeContainer.transform.position.z);

		tracks[0].bg.transform.position = new Vector3(tracks[0].bg.transform.position.x, tracks[0].vertCamera.transform.position.y, tracks[0].bg.transform.position.z);
		
		tracks[0].bestDistance.gameObject.SetActive(false);
		tracks[0].lastDistance.gameObject.SetActive(false);

		tracks[0].vertCamera.camera.backgroundColor = Color.black;
		tracks[0].vertCamera.camera.clearFlags = CameraClearFlags.Color;

		if (Settings.selectedTheme == Themes.Humble)
        {
            hashTag.enabled = false;
            hashTagHumble.enabled = true;
        }
		else
        {
            hashTag.enabled = true;
            hashTagHumble.enabled = false;
        }
	}

	public SpriteRenderer hashTag;
	public SpriteRenderer hashTagHumble;
	/// <summary>
	/// Puts the camera back, shows the distance markers again, restores the skybox clear and hides
	/// both hashtag sprites.
	/// </summary>
	private void RestoreAfterCapture(Vector3 lastPos)
	{
		tracks[0].vertCamera.transform.position = lastPos;
		
		tracks[0].levelEdgeContainer.transform.position = Vector3.up * tracks[0].vertCamera.transform.position.y;
		
		tracks[0].bestDistance.gameObject.SetActive(true);
		tracks[0].lastDistance.gameObject.SetActive(true);

		tracks[0].vertCamera.camera.clearFlags = CameraClearFlags.Skybox;
		
		hashTag.enabled = false;
		hashTagHumble.enabled = false;
	}
	
	/// <summary>
	/// Null until the first single-player reset has captured an image.
	/// </summary>
	public static Texture2D GetLastScreenshot()
	{
		return Instance.capturedImage;
	}
	
	/// <summary>
	/// Camera height when the camera last climbed more than 2 units; -1 means none.
	/// </summary>
	private float lastHeight;
	private float screenCapTimer;
	/// <summary>
	/// Length in seconds of the longest stall so far; bestEventHeight holds its height, -1 if none.
	/// </summary>
	private float bestEventTime;
	private float bestEventHeight;
	/// <summary>
	/// When focus is lost during gameplay it starts the three-second countdown at once and pauses.
	/// If every moon is already dying or dead it does nothing, so the round can end normally.
	/// </summary>
	private void OnApplicationFocus(bool focus)
	{
		if (!focus && !endGame && !manualPause && UIStateManager.CurrentMenu == UIMenus.GameScreen)
		{
			bool alive = false;
			for (int i = 0; i < tracks.Length; i++)
			{
				if (IsPlayerConnected(i) && !tracks[i].moon.Dying && !tracks[i].moon.Dead)
				{
					alive = true;
					break;
				}
			}

			if (!alive)
				return;

			loseFocusPause = 3;
			
			SetLoseFocusLabel(true, "3");

			CelestialBody.SetRotationScale(0.0f);
			
			for (int i = 0; i < tracks.Length; i++)
			{
				if (IsPlayerConnected(i))
				{
					tracks[i].Pause(true);
				}
			}
		}
	}
}
