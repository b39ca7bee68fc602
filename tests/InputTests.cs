/*
 * Drives the scene's InputManager frame by frame through key states set on Input, and checks what
 * Confirm reads for each player: Pressed, Held, Released, None and DoubleTap, the held time, and
 * the lock CancelInput sets. The constructor moves to the Settings menu if needed and releases the
 * tested keys before 40 settling frames, and Dispose releases them after each test. Parallel runs
 * are off for the whole assembly because every class drives the same static engine.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene's InputManager, on the Settings menu, where a press of Space starts nothing.
public class InputTests : IClassFixture<GameScene>, System.IDisposable
{
	/// <summary>
	/// Only these keys are released between tests, so a test that presses any other key must
	/// release it itself.
	/// </summary>
	static readonly KeyCode[] keys = { KeyCode.Space, KeyCode.M, KeyCode.Joystick2Button0 };

	public void Dispose()
	{
		foreach (KeyCode k in keys) Input.SetKey(k, false);
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Frame(); }

	static InputState Confirm(int player = 0) { return InputManager.GetInputState(player, GameButtons.Confirm); }

	// Every key up and more than the 0.5 s double-tap window since any press.
	public InputTests(GameScene scene)
	{
		if (UIStateManager.CurrentMenu != UIMenus.Settings)
			scene.Run("click OpenSettings; wait 2");
		Dispose();
		Frames(40);
	}

	[Fact]
	public void PressGoesPressedHeldReleasedNone()
	{
		Input.SetKey(KeyCode.Space, true);
		Frames(1);
		Assert.Equal(InputState.Pressed, Confirm());
		Frames(1);
		Assert.Equal(InputState.Held, Confirm());
		Frames(30);
		Assert.Equal(InputState.Held, Confirm());
		Assert.Equal(30 * EngineLoop.FrameTime, InputManager.GetHeldTime(0, GameButtons.Confirm), 3);
		Input.SetKey(KeyCode.Space, false);
		Frames(1);
		Assert.Equal(InputState.Released, Confirm());
		Frames(1);
		Assert.Equal(InputState.None, Confirm());
		Assert.Equal(0f, InputManager.GetHeldTime(0, GameButtons.Confirm));
	}

	[Theory]
	[InlineData(10, InputState.DoubleTap)]
	[InlineData(35, InputState.Pressed)]
	public void SecondPressIsDoubleTapOnlyWithinHalfSecond(int framesBetween, InputState second)
	{
		Input.SetKey(KeyCode.Space, true);
		Frames(1);
		Input.SetKey(KeyCode.Space, false);
		// Ten frames between release and the second press stay inside the 0.5 s window and give
		// DoubleTap, while 35 fall outside it and give a plain Pressed. Either way, the next frame
		// reads Held.
		Frames(framesBetween);
		Input.SetKey(KeyCode.Space, true);
		Frames(1);
		Assert.Equal(second, Confirm());
		Frames(1);
		Assert.Equal(InputState.Held, Confirm());
	}

	[Fact]
	public void KeysBelongToTheirPlayer()
	{
		Input.SetKey(KeyCode.Space, true);
		Frames(1);
		Assert.Equal(InputState.Pressed, Confirm(0));
		Assert.Equal(InputState.None, Confirm(1));
		// Joystick2Button0 belongs to player 1 and M to player 2, and player 3 has no key held.
		Input.SetKey(KeyCode.Joystick2Button0, true);
		Input.SetKey(KeyCode.M, true);
		Frames(1);
		Assert.Equal(InputState.Pressed, Confirm(1));
		Assert.Equal(InputState.Pressed, Confirm(2));
		Assert.Equal(InputState.None, Confirm(3));
	}

	[Fact]
	public void CancelInputClearsAndLocksForItsDuration()
	{
		Input.SetKey(KeyCode.Space, true);
		Frames(40);
		InputManager.CancelInput(0.25f);
		int lockedFrames = 0;
		while (InputManager.InputLocked)
		{
			Assert.Equal(InputState.None, Confirm());
			Frames(1);
			lockedFrames++;
		}
		// CancelInput(0.25f) sets InputLocked and shows the held Space as None for every locked
		// frame. Once the lock ends, the key that is still down reads as a fresh Pressed.
		Assert.InRange(lockedFrames, 15, 16);
		Frames(1);
		Assert.Equal(InputState.Pressed, Confirm());
	}
}
