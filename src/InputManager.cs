/*
 * Polls keyboard and joystick buttons for up to four players once per frame and turns each into a
 * per-button state machine. A press goes None → Pressed, or DoubleTap if within 0.5 s of the last
 * press, then Held, then on release Released and None. Static InputManager calls route queries to
 * the matching PlayerInput, whose InputInfo entries hold the state, hold time and last press time.
 * CancelInput forces every state to None and can freeze polling for a set duration, during which
 * InputLocked reports true.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputManager : MonoSingleton<InputManager>
{
	/// <summary>
	/// Arrays are sized from this in Awake, and four confirm keys exist, so player IDs must stay
	/// below 4.
	/// </summary>
	public static int SupportedPlayers = 4;

	PlayerInput[] playerInput;
	bool[] controllerConnected;
	int controllerCheckTick;

	float lockedDuration;

	/// <summary>
	/// True while a duration passed to CancelInput is still counting down.
	/// </summary>
	public static bool InputLocked { get { return Instance.lockedDuration > 0f; } }

	void Awake()
	{
		playerInput = new PlayerInput[SupportedPlayers];

		for (int i = 0; i < SupportedPlayers; i++)
		{
			playerInput[i] = new PlayerInput(i);
		}

		controllerConnected = new bool[SupportedPlayers];

		controllerCheckTick = 0;
	}

	void Update()
	{
		// While locked, polling is skipped, so the None states set by CancelInput persist until
		// the lock expires.
		if (lockedDuration > 0f)
		{
			lockedDuration -= Time.deltaTime;
		}
		else
		{
			for (int i = 0; i < SupportedPlayers; i++)
			{
				playerInput[i].CheckInput();
			}
		}
	}

	public static void CancelInput(float duration = 0f)
	{
		// A zero duration only clears the states and leaves polling running.
		Instance.lockedDuration = duration;

		for (int i = 0; i < SupportedPlayers; i++)
			Instance.playerInput[i].SetState(GameButtons.AllAny, InputState.None);
	}

	public static void ClearDoubleTap(int playerID, GameButtons button)
	{
		Instance.playerInput[playerID].ClearDoubleTap(button);
	}

	public static InputState GetInputState(int playerID, GameButtons button)
	{
		return Instance.playerInput[playerID].GetState(button);
	}

	public static bool IsDown(int playerID, GameButtons button)
	{
		return Instance.playerInput[playerID].IsDown(button);
	}

	public static bool IsUp(int playerID, GameButtons button)
	{
		return Instance.playerInput[playerID].IsUp(button);
	}

	public static bool IsAnyInState(InputState state, GameButtons button)
	{
		for (int i = 0; i < SupportedPlayers; i++)
		{
			if (Instance.playerInput[i].IsInState(button, state))
				return true;
		}

		return false;
	}

	public static bool IsMouseDown()
	{
		return Input.GetMouseButton(0);
	}

	public static float GetHeldTime(int playerID, GameButtons button)
	{
		return Instance.playerInput[playerID].GetHeldTime(button);
	}

	public static bool IsControllerConnected(int playerID)
	{
		// For optimisation, this is only run once per tick.
		if (Instance.controllerCheckTick != Time.frameCount)
		{
			// Later calls in the same frame reuse this result. A missing or empty joystick name
			// counts as not connected.
			Instance.controllerCheckTick = Time.frameCount;
			string[] joysticks = Input.GetJoystickNames();

			for (int i = 0; i < SupportedPlayers; i++)
				Instance.controllerConnected[i] = (joysticks.Length > i && !string.IsNullOrEmpty(joysticks[i]));
		}
		
		return Instance.controllerConnected[playerID];
	}
}

public class PlayerInput
{
	const int Controller1ACode = 350;
	/// <summary>
	/// Each player's controller codes start 20 apart. Player ID 1 gets 370 for confirm, 371 cancel,
	/// 372 AltX, 373 AltY and 377 pause.
	/// </summary>
	const int ControllerCodeStep = 20;

	int playerID;

	Dictionary<GameButtons, InputInfo> buttons;

	static KeyCode[] MultiplayerConfirmKeycodes = { KeyCode.Q, KeyCode.C, KeyCode.M, KeyCode.P };
	
	public PlayerInput(int playerID)
	{
		this.playerID = playerID;

		// Confirm combines the player's keyboard key with their controller's first button, and
		// player 0 also gets Space.
		buttons = new Dictionary<GameButtons, InputInfo>(4);
		// Check keyboard
		if (playerID == 0)
			buttons.Add(GameButtons.Confirm, new InputInfo(new KeyCode[]{ MultiplayerConfirmKeycodes[playerID], (KeyCode)(Controller1ACode + ControllerCodeStep*playerID), KeyCode.Space })); // Spacebar for Orbital
		else
			buttons.Add(GameButtons.Confirm, new InputInfo(new KeyCode[]{ MultiplayerConfirmKeycodes[playerID], (KeyCode)(Controller1ACode + ControllerCodeStep*playerID) }));

		buttons.Add(GameButtons.Cancel, new InputInfo(new KeyCode[]{ (KeyCode)(Controller1ACode + ControllerCodeStep*playerID + 1) }));
		buttons.Add(GameButtons.AltX, new InputInfo(new KeyCode[]{ (KeyCode)(Controller1ACode + ControllerCodeStep*playerID + 2) }));
		buttons.Add(GameButtons.AltY, new InputInfo(new KeyCode[]{ (KeyCode)(Controller1ACode + ControllerCodeStep*playerID + 3) }));
		buttons.Add(GameButtons.Pause, new InputInfo(new KeyCode[]{ (KeyCode)(Controller1ACode + ControllerCodeStep*playerID + 7) }));
	}

	/// <summary>
	/// Shared scratch fields. Because InputInfo is a class, writes through temp change the
	/// dictionary's entry.
	/// </summary>
	static InputInfo temp;
	static bool tempPressed;
	public void CheckInput()
	{
		// Relies on every GameButtons value below MAX being present in the dictionary; a missing
		// one throws KeyNotFoundException.
		for (int i = 0; i < (int)GameButtons.MAX; i++)
		{
			// Every GameButtons value below MAX must have an entry.
			temp = buttons[(GameButtons)i];

			tempPressed = false;

			for (int j = 0; j < temp.keycodes.Length; j++)
			{
				// Any one bound key being down counts as pressed.
				if (Input.GetKey(temp.keycodes[j]))
				{
					tempPressed = true;
					break;
				}
			}

			if (tempPressed)
			{
				if (temp.state == InputState.Held)
				{
					// Hold time grows only once the state is Held, so the first frame of a press
					// adds nothing.
					temp.holdTime += Time.deltaTime;
				}
				else if (temp.state == InputState.Pressed || temp.state == InputState.DoubleTap)
					temp.state = InputState.Held;
				else
				{
					temp.holdTime = 0f;

					// Double tap time window
					// Remember that Time.deltaTime can be quite slow if frame rates are slow.
					if (Time.time - temp.lastPressedTime < 0.5f)
					{
						// Zeroing lastPressedTime means a third quick tap starts a fresh Pressed,
						// not another DoubleTap.
						temp.state = InputState.DoubleTap;
						temp.lastPressedTime = 0f;
					}
					else
					{
						temp.state = InputState.Pressed;
						temp.lastPressedTime = Time.time;
					}
				}
			}
			else
			{
				// Released lasts exactly one frame before becoming None.
				if (temp.state == InputState.Released)
				{
					temp.state = InputState.None;
					temp.holdTime = 0f;
				}
				else if (temp.state != InputState.None)
					temp.state = InputState.Released;
			}
		}
	}

	public void SetState(GameButtons button, InputState state)
	{
		// AllAny fans out to every button below MAX.
		if (button == GameButtons.AllAny)
		{
			for (int i = 0; i < (int)GameButtons.MAX; i++)
				SetState((GameButtons)i, state);
		}
		else
			buttons[button].state = state;
	}

	public InputState GetState(GameButtons button)
	{
		// AllAny has no single state, so it reads as None and, in GetHeldTime, as 0.
		if (button == GameButtons.AllAny)
			return InputState.None;

		return buttons[button].state;
	}

	public bool IsDown(GameButtons button)
	{
		if (button == GameButtons.AllAny)
		{
			for (int i = 0; i < (int)GameButtons.MAX; i++)
			{
				if (IsDown((GameButtons)i))
					return true;
			}

			return false;
		}

		// Pressed, Held and DoubleTap all count as down.
		return (buttons[button].state == InputState.Pressed || buttons[button].state == InputState.Held || buttons[button].state == InputState.DoubleTap);
	}

	public bool IsUp(GameButtons button)
	{
		if (button == GameButtons.AllAny)
		{
			for (int i = 0; i < (int)GameButtons.MAX; i++)
			{
				if (IsUp((GameButtons)i))
					return true;
			}

			return false;
		}

		// None counts as up too, so this is true whenever the button is not down.
		return (buttons[button].state == InputState.Released || buttons[button].state == InputState.None);
	}

	public bool IsInState(GameButtons button, InputState state)
	{
		if (button == GameButtons.AllAny)
		{
			for (int i = 0; i < (int)GameButtons.MAX; i++)
			{
				if (IsInState((GameButtons)i, state))
					return true;
			}

			return false;
		}

		return (buttons[button].state == state);
	}

	public void ClearDoubleTap(GameButtons button)
	{
		if (button == GameButtons.AllAny)
		{
			for (int i = 0; i < (int)GameButtons.MAX; i++)
			{
				ClearDoubleTap((GameButtons)i);
			}
		}
		else
		{
			// Zeroing lastPressedTime turns the next quick tap back into a plain press.
			buttons[button].holdTime = 0f;
			// The next quick tap is a press again, not a double tap.
			buttons[button].lastPressedTime = 0f;
		}
	}

	public float GetHeldTime(GameButtons button)
	{
		if (button == GameButtons.AllAny)
			return 0f;

		return buttons[button].holdTime;
	}
}

/// <summary>
/// Mutable per-button record shared by reference between the dictionary and CheckInput.
/// </summary>
public class InputInfo
{
	public KeyCode[] keycodes;

	public InputState state;

	public float lastPressedTime;
	public float holdTime;

	public InputInfo(KeyCode[] keycodes)
	{
		this.keycodes = keycodes;

		state = InputState.None;
		lastPressedTime = 0f;
		holdTime = 0f;
	}
}
