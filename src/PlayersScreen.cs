/*
 * Multiplayer join screen. A slot joins by pressing Confirm, then holds Confirm to fill its trail
 * bar. Once every joined player's bar is full, a visible 3 second countdown runs. StartGame then
 * hands the chosen mode to Settings and the joined flags to LevelManager, and MainMenu begins the
 * level. Releasing Confirm drains the bar and resets the countdown. Per-player state lives in
 * parallel arrays indexed by player id, with connectedCount kept in step by PlayerConnected and
 * PlayerDisconnected. Joined players' moons rise, and leavers' moons sink.
 */
using UnityEngine;

public class PlayersScreen : MenuBase
{
    /// <summary>
    /// Resting y for a joined player's moon. Unjoined moons are sent to -1500, written below as
    /// -500 - 1000.
    /// </summary>
    private const float moonHeight = -400;

    [SerializeField]
    private Transform[] pressToPlayContainers;
    [SerializeField]
    private GameObject[] pressToPlayKeyboards;
    [SerializeField]
    private GameObject[] pressToPlayControllers;
    [SerializeField]
    private UILabel gameModeLabel;
    [SerializeField]
    private GameObject changeGameMode;
    [SerializeField]
    private GameObject swapHat;
    [SerializeField]
    private UI2DSprite[] trails, trailFills;
    /// <summary>
    /// Per player: hold progress from 0 to 1 while Confirm is held. After release the value goes
    /// negative and serves as an idle clock for keyboard players.
    /// </summary>
    private float[] heldTimers;
    [SerializeField]
    private UI2DSprite[] moons;
    private bool[] connectedPlayers;
    /// <summary>
    /// Per player: whether a short Confirm tap may change the hat. It is false right after joining,
    /// so the tap is only armed by a fresh hold.
    /// </summary>
    private bool[] canChangeHat;

    private int connectedCount;

    private GameMode gameMode;

    [SerializeField]
    private UILabel timerLabel;
    private float timer;
    bool readyToPlay;

    [SerializeField]
    private GameObject gameControllerButtonDisplay;

    public override void Init()
    {
        base.Init();

        // These arrays are sized here, so Init must run before ScreenOpening or Update index them.
        // Serialized arrays such as moons, trails and trailFills need at least SupportedPlayers
        // entries.
        connectedPlayers = new bool[InputManager.SupportedPlayers];

        heldTimers = new float[InputManager.SupportedPlayers];
        canChangeHat = new bool[InputManager.SupportedPlayers];
    }

    protected override void ScreenOpening()
    {
        base.ScreenOpening();

        UIMoon.Instance.Stop();

        gameMode = Settings.GameMode;

        bool controllers = false;

        // Disconnecting every slot resets counts and bars. PlayerDisconnected returns early for
        // slots already out, so connectedCount never goes negative.
        for (int i = 0; i < connectedPlayers.Length; i++)
        {
            PlayerDisconnected(i);
            CheckForController(i);

            if (!controllers && InputManager.IsControllerConnected(i))
            {
                controllers = true;
            }
        }

        // The controller button hints appear if any slot has a controller at opening time.
        gameControllerButtonDisplay.SetActive(controllers);

        SetGameMode();

        SetTimer(3f, false);

        // With a panel width of 1150 and 4 players, firstX is -500 and spacing is 250. Moon 0 then
        // sits at -412.5 and moon 1 at -162.5.
        float firstX = -(panel.width - 150) * 0.5f;
        float spacing = (panel.width - 150) / InputManager.SupportedPlayers;

        for (int i = 0; i < moons.Length; i++)
        {
            // Moons start at y -1500, the point where Update's sinking stops. Each prompt
            // container takes its moon's x.
            moons[i].cachedTransform.localPosition = new Vector3(firstX + spacing * (i + 0.35f), -500 - 1000, moons[i].cachedTransform.localPosition.z);
            pressToPlayContainers[i].localPosition = new Vector3(moons[i].cachedTransform.localPosition.x, pressToPlayContainers[i].localPosition.y, pressToPlayContainers[i].localPosition.z);
        }
    }

    private void SetGameMode()
    {
        // Zero or below is not a mode this screen offers, so it becomes MPTimeLimit. A mode with
        // no branch here leaves the label text unchanged.
        if (gameMode <= 0)
        {
            gameMode = GameMode.MPTimeLimit;
        }

        if (gameMode == GameMode.MPDistanceLimit)
        {
            gameModeLabel.text = "FIRST TO 100";
        }
        else if (gameMode == GameMode.MPTimeLimit)
        {
            gameModeLabel.text = "TIME ATTACK";
        }
        else if (gameMode == GameMode.MPSurvival)
        {
            gameModeLabel.text = "SURVIVAL";
        }
        else if (gameMode == GameMode.MPSurvivalDestruction)
        {
            gameModeLabel.text = "DESTRUCTION";
        }
        else if (gameMode == GameMode.MPAllIn)
        {
            gameModeLabel.text = "CHAOS";
        }
        else if (gameMode == GameMode.MPAllInDestruction)
        {
            gameModeLabel.text = "APOCALYPSE";
        }
    }

    public void NextGameMode()
    {
        gameMode++;

        // Stepping onto MAX wraps round to MPTimeLimit.
        if ((int)gameMode >= (int)GameMode.MAX)
        {
            gameMode = GameMode.MPTimeLimit;
        }

        SetGameMode();
    }

    public void PreviousGameMode()
    {
        gameMode--;

        // Stepping down to zero or below wraps to MPAllInDestruction.
        if (gameMode <= 0)
        {
            gameMode = GameMode.MPAllInDestruction;
        }

        SetGameMode();
    }

    void PlayerConnected(int playerID)
    {
        // Repeat joins are ignored, so connectedCount counts each slot once.
        if (connectedPlayers[playerID])
        {
            return;
        }

        connectedPlayers[playerID] = true;
        ++connectedCount;
        SetGameMode();
        // The fill is hidden here. Update re-enables it straight after this call when a Confirm
        // press caused the join.
        trailFills[playerID].enabled = false;
        canChangeHat[playerID] = false;
        readyToPlay = false;
        SetTimer(3f, false);

        CheckForController(playerID);
    }

    void PlayerDisconnected(int playerID)
    {
        if (!connectedPlayers[playerID])
        {
            return;
        }

        connectedPlayers[playerID] = false;
        --connectedCount;
        SetGameMode();
        trailFills[playerID].enabled = false;
        heldTimers[playerID] = 0;
        readyToPlay = false;
        SetTimer(3f, false);

        CheckForController(playerID);
    }

    public void StartGame()
    {
        // The mode picked on this screen is saved back to Settings before the level starts.
        Settings.GameMode = gameMode;
        LevelManager.AnalyticsPlayMode = "multiplayer-start";
        CALVAVEX_Analytics.LogScreen("multiplayer-start");
        LevelManager.SetConnectedPlayers(connectedPlayers);

        (UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).BeginLevel();
    }

    public void BackToMain()
    {
        UIStateManager.SwitchScreen(UIMenus.MainMenu);
    }

    void SetTimer(float seconds, bool visible)
    {
        timer = seconds;
        // The label shows whole seconds, so 2.4 seconds remaining displays 2.
        timerLabel.text = Mathf.RoundToInt(timer).ToString();
        timerLabel.enabled = visible;
    }

    void SetFillAmount(int playerID, float fill)
    {
        // Fill and trail are complementary: a fill of 0.3 gives the trail 0.7.
        trailFills[playerID].fillAmount = fill;
        trails[playerID].fillAmount = 1 - fill;
    }

    public override void Update()
    {
        base.Update();

        for (int j = 0; j < InputManager.SupportedPlayers; j++)
        {
            // Unjoined slot: Confirm joins and starts an empty bar. Cancel returns to the main
            // menu, but only from a controller.
            if (!connectedPlayers[j]) // ifnot connected
            {
                if (!IsNavigatingMenus() && InputManager.GetInputState(j, GameButtons.Confirm) == InputState.Pressed)
                {
                    PlayerConnected(j);

                    PlayPositive();

                    trailFills[j].enabled = true;
                    heldTimers[j] = 0;
                    SetFillAmount(j, 0);
                }
                if (!IsNavigatingMenus() && InputManager.IsControllerConnected(j) && InputManager.GetInputState(j, GameButtons.Cancel) == InputState.Pressed)
                {
                    BackToMain();
                }
            }
            else
            {
                // Controller players change hat with AltX, even while navigating menus, because
                // this sits outside that check.
                if (InputManager.IsControllerConnected(j))
                {
                    if (InputManager.GetInputState(j, GameButtons.AltX) == InputState.Pressed)
                    {
                        ChangeHat(j);
                    }
                }

                if (!IsNavigatingMenus())
                {
                    if (InputManager.IsDown(j, GameButtons.Confirm))
                    {
                        // A hidden bar marks a new hold. The bar restarts at 0 and a hat-change
                        // tap is armed.
                        if (!trailFills[j].enabled)
                        {
                            trailFills[j].enabled = true;
                            heldTimers[j] = 0;
                            SetFillAmount(j, 0);
                            canChangeHat[j] = true;
                            CheckForController(j);
                        }

                        // Fill rises at 2 per second, so a full bar takes half a second. The last
                        // step can leave the value slightly over 1.
                        if (heldTimers[j] < 1)
                        {
                            heldTimers[j] += Time.deltaTime * 2;
                            SetFillAmount(j, heldTimers[j]);
                        }
                    }
                    else
                    {
                        // Keyboard only: releasing after less than 0.25 s, with a tap armed,
                        // changes the hat instead of draining the bar.
                        if (!InputManager.IsControllerConnected(j) && canChangeHat[j] && InputManager.GetInputState(j, GameButtons.Confirm) == InputState.Released && InputManager.GetHeldTime(j, GameButtons.Confirm) < 0.25f)
                        {
                            ChangeHat(j);
                        }
                        else
                        {
                            if (trailFills[j].enabled)
                            {
                                // Any draining bar resets and hides the countdown. This drain of 4
                                // per second plus the 1 per second below empties a full bar in
                                // about 0.2 s.
                                SetTimer(3f, false);
                                heldTimers[j] -= Time.deltaTime * 4;
                                if (heldTimers[j] > 0)
                                {
                                    SetFillAmount(j, heldTimers[j]);
                                }
                                else
                                {
                                    trailFills[j].enabled = false;
                                    heldTimers[j] = 0;
                                    SetFillAmount(j, 0);
                                }
                            }

                            // Below zero this keeps running as an idle clock. A keyboard player
                            // leaves once it passes -5, about 5 s after the bar empties. A
                            // controller player leaves only by pressing Cancel.
                            heldTimers[j] -= Time.deltaTime;

                            if (!IsNavigatingMenus())
                            {
                                if (InputManager.IsControllerConnected(j) ?
                                    InputManager.GetInputState(j, GameButtons.Cancel) == InputState.Pressed : heldTimers[j] < -5)
                                {
                                    PlayerDisconnected(j);
                                }
                            }
                        }
                    }
                }
            }

            if (connectedPlayers[j])
            {
                // MoveTowards gets a fixed step that is not scaled by frame time. A moon rises 100
                // units per frame (11 frames from -1500 to -400) and sinks 50 per frame (22 frames
                // back). z is reset to 0.
                if (moons[j].cachedTransform.localPosition.y <= moonHeight)
                {
                    moons[j].cachedTransform.localPosition = new Vector3(moons[j].cachedTransform.localPosition.x, Mathf.MoveTowards(moons[j].cachedTransform.localPosition.y, moonHeight, 100), 0);
                }
            }
            else
            {
                if (moons[j].cachedTransform.localPosition.y >= -500 - 1000)
                {
                    moons[j].cachedTransform.localPosition = new Vector3(moons[j].cachedTransform.localPosition.x, Mathf.MoveTowards(moons[j].cachedTransform.localPosition.y, -500 - 1000, 50), 0);
                }
            }
        }

        // The G key or any player's AltY cycles the game mode.
        if (Input.GetKeyDown(KeyCode.G) || InputManager.IsAnyInState(InputState.Pressed, GameButtons.AltY))
        {
            NextGameMode();
        }

        // Ready means at least one joined player, with every joined player's fill at 1 or more;
        // unjoined slots are skipped.
        if (connectedCount > 0)
        {
            readyToPlay = true;

            for (int j = 0; j < InputManager.SupportedPlayers; j++)
            {
                if (!connectedPlayers[j])
                {
                    continue;
                }

                if (trailFills[j].fillAmount < 1)
                {
                    readyToPlay = false;
                    break;
                }
            }

            if (readyToPlay)
            {
                // Each ready frame subtracts frame time from the countdown and shows it. Reaching
                // zero starts the game.
                SetTimer(timer - Time.deltaTime, true);

                if (timer <= 0)
                {
                    StartGame();
                }
            }
        }
    }

    void CheckForController(int playerID)
    {
        // Exactly one of the two prompts is shown for the slot, matching whether a controller is
        // connected.
        pressToPlayControllers[playerID].SetActive(InputManager.IsControllerConnected(playerID));
        pressToPlayKeyboards[playerID].SetActive(!InputManager.IsControllerConnected(playerID));
    }

    void ChangeHat(int playerID)
    {
        // Steps to the next character and keeps stepping past locked ones. Once MAX is reached
        // inside the loop, it wraps to Normal.
        Settings.MultiplayerCharacters[playerID]++;
        while (CustomisationManager.GetLockState(Settings.MultiplayerCharacters[playerID]) == LockState.Locked)
        {
            Settings.MultiplayerCharacters[playerID]++;

            if ((int)Settings.MultiplayerCharacters[playerID] >= (int)Characters.MAX)
            {
                Settings.MultiplayerCharacters[playerID] = Characters.Normal;
            }
        }

        moons[playerID].sprite2D = CustomisationManager.GetCharacter(Settings.MultiplayerCharacters[playerID]).thumbnail;
        // The moon is drawn at half the thumbnail's texture size, so a 200 by 160 rect gives 100
        // by 80.
        moons[playerID].width = (int)(moons[playerID].sprite2D.textureRect.width * 0.5f);
        moons[playerID].height = (int)(moons[playerID].sprite2D.textureRect.height * 0.5f);
    }
}
