// The player's typed commands (README.md): runs the frames and shows the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Commands
{
	readonly TextWriter output;
	string shownMenu;
	UIStateManager stateManager;
	bool focused = true;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	// One frame, then a "screen:" line when the menu shown has changed.
	public void Frame()
	{
		EngineLoop.Frame();
		if (EngineLoop.HasQuit || UIStateManager.Instance == null)
			return;
		// A scene built at the end of this frame (Application.LoadLevel) shows its first menu after its Start.
		if (UIStateManager.Instance != stateManager)
		{
			stateManager = UIStateManager.Instance;
			if (shownMenu != null)
			{
				shownMenu = null;
				return;
			}
		}
		string menu = UIStateManager.CurrentMenuName;
		if (menu != shownMenu)
		{
			shownMenu = menu;
			output.WriteLine("screen: " + menu);
		}
	}

	public void Run(string line)
	{
		int comment = line.IndexOf('#');
		if (comment >= 0)
			line = line.Substring(0, comment);
		string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		try
		{
			switch (words[0])
			{
				case "wait":
					float seconds = float.Parse(words[1], CultureInfo.InvariantCulture);
					// Out of focus the game is in the background: the world's clock runs on, the game's frames don't.
					if (!focused)
					{
						System.Threading.Thread.Sleep(TimeSpan.FromSeconds(seconds));
						break;
					}
					int frames = Mathf.RoundToInt(seconds / EngineLoop.FrameTime);
					for (int i = 0; i < frames && !EngineLoop.HasQuit; i++)
						Frame();
					break;
				case "press":
				case "release":
					KeyCode key = ParseKey(words[1]);
					if (words.Length >= 4)
						Input.SetMousePosition(new Vector3(float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture), 0f));
					Input.SetKey(key, words[0] == "press");
					break;
				case "click":
					Click(string.Join(" ", words.Skip(1)));
					break;
				case "axis":
					Input.SetAxis(string.Join(" ", words.Skip(1).Take(words.Length - 2)), float.Parse(words[words.Length - 1], CultureInfo.InvariantCulture));
					break;
				case "pad":
					Input.SetJoystickName(int.Parse(words[1]) - 1, words[2] == "on" ? "Pad " + words[1] : null);
					break;
				case "focus":
					focused = words[1] == "on";
					EngineLoop.SetFocus(focused);
					break;
				case "answer":
					// A result that the open dialog does not take is told by the dialog itself.
					if (!AndroidDialogStandIn.Answer((AndroidDialogResult)Enum.Parse(typeof(AndroidDialogResult), words[1], true)) && AndroidDialogStandIn.Current == null)
						output.WriteLine("answer: no dialog is open");
					break;
				case "look":
					Look();
					break;
				case "quit":
					Application.Quit();
					Frame();
					break;
				default:
					output.WriteLine("unknown command: " + words[0]);
					break;
			}
		}
		catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
		{
			output.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
		}
	}

	static KeyCode ParseKey(string name)
	{
		int code;
		if (int.TryParse(name, out code))
			return (KeyCode)code;
		return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
	}

	// A tap on the visible button: NGUI sends OnClick to it when its camera takes mouse and touch input.
	void Click(string name)
	{
		UIButton button = VisibleButtons().FirstOrDefault(b => ButtonName(b) == name);
		if (button == null)
		{
			output.WriteLine("click: no visible button " + name);
			return;
		}
		UICamera camera = button.GetComponentInParent<UICamera>();
		if (camera != null && (!camera.enabled || !camera.useMouse))
		{
			output.WriteLine("click: input is off");
			return;
		}
		button.SendMessage("OnClick");
	}

	// A button is named after the handler it calls: a MenuBase "BarTop" button by its parent, a customise
	// button by its item, any other by its object.
	static string ButtonName(UIButton button)
	{
		CustomiseButtonObject item = button.GetComponent<CustomiseButtonObject>();
		if (item != null)
			return item.asset != null ? item.asset.assetName : "RANDOM";
		if (button.name == "BarTop" && button.transform.parent != null)
			return button.transform.parent.name;
		return button.name;
	}

	// A widget inside a customise button is named with its item.
	static string Name(Component c)
	{
		CustomiseButtonObject item = c.GetComponentInParent<CustomiseButtonObject>();
		return item != null ? ButtonName(item.GetComponent<UIButton>()) + "." + c.name : c.name;
	}

	static bool Visible(Component c)
	{
		if (!c.gameObject.activeInHierarchy)
			return false;
		UIWidget widget = c.GetComponent<UIWidget>();
		if (widget != null)
			return widget.enabled && widget.finalAlpha > 0f;
		UIPanel panel = c.GetComponentInParent<UIPanel>();
		return panel == null || panel.finalAlpha > 0f;
	}

	static IEnumerable<UIButton> VisibleButtons()
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Cast<UIButton>().Where(b => b.enabled && Visible(b));
	}

	void Look()
	{
		output.WriteLine("menu: " + UIStateManager.CurrentMenuName + (UIStateManager.Transitioning ? " (opening)" : ""));
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>())
			if (!string.IsNullOrEmpty(label.text) && Visible(label))
				output.WriteLine("label " + Name(label) + ": " + label.text.Replace("\n", " / "));
		foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType(typeof(UISprite)).Cast<UISprite>())
			if (!string.IsNullOrEmpty(sprite.spriteName) && Visible(sprite))
				output.WriteLine("sprite " + Name(sprite) + ": " + sprite.spriteName);
		foreach (UITexture texture in UnityEngine.Object.FindObjectsOfType(typeof(UITexture)).Cast<UITexture>())
			if (texture.mainTexture != null && Visible(texture))
				output.WriteLine("texture " + Name(texture) + ": " + texture.mainTexture.name);
		foreach (UIButton button in VisibleButtons())
			output.WriteLine("button: " + ButtonName(button));
		if (CALVAVEX_CrossPromotion.IsBannerOpen)
			output.WriteLine("cross-promotion banner open");
		AudioTrack music = AudioController.GetMusic();
		if (music != null && music.IsPlaying)
			output.WriteLine("music: " + music.audioID + ", " + (music.Source.volume > 0f ? "volume " + music.Source.volume.ToString("0.00", CultureInfo.InvariantCulture) : "muted"));
		// The customise grid's container moves by the scroll.
		if (UIStateManager.GetMenu(UIStateManager.CurrentMenu) is CustomiseMenu customise)
			output.WriteLine("scroll: " + customise.transform.Find("container").localPosition.y.ToString("0", CultureInfo.InvariantCulture));
		if (UIStateManager.CurrentMenu == UIMenus.DisplaySettings)
			output.WriteLine("resolution: " + Screen.width + " x " + Screen.height + (Screen.fullScreen ? ", full screen" : ", windowed"));
		if (!LevelManager.Playing)
			return;
		for (int i = 0; i < InputManager.SupportedPlayers; i++)
		{
			Track track = LevelManager.GetTrack(i);
			if (track == null || !track.IsPlayerConnected)
				continue;
			GrappleMoon moon = track.moon;
			string state = moon.Dead ? "dead" : moon.Dying ? "dying" : moon.LockedInOrbit ? "orbiting" : moon.Paused ? "paused" : "flying";
			string look = (moon.renderer.sprite != null ? moon.renderer.sprite.name : "no sprite") + ", " + (moon.trail != null ? ((Component)moon.trail).name.Replace("(Clone)", "") : "no trail");
			output.WriteLine("track " + (i + 1) + ": moon height " + moon.transform.localPosition.y.ToString("0.0", CultureInfo.InvariantCulture) + ", " + state + ", " + look);
			// The theme's art as this moon sees it: its home track's background and the bodies in that camera's view.
			Track home = moon.transform.parent.GetComponent<Track>();
			Camera view = home.vertCamera.camera;
			IEnumerable<string> bodies = moon.celestialBodies.Where(b => b.gameObject.activeInHierarchy && Mathf.Abs(b.transform.position.y - view.transform.position.y) <= view.orthographicSize)
				.Select(b => (b.renderer.sprite != null ? b.renderer.sprite.name : "no sprite") + " " + Hex(b.renderer.color));
			Texture background = home.bg.currentMaterial != null ? home.bg.currentMaterial.mainTexture : null;
			output.WriteLine("track " + (i + 1) + " art: background " + (background != null ? background.name : "none") + "; bodies " + string.Join(", ", bodies) + "; trail " + (moon.trail != null ? Hex(moon.trail.GetTrailColor()) : "none"));
		}
	}

	static string Hex(Color c)
	{
		return "#" + Mathf.RoundToInt(c.r * 255f).ToString("X2") + Mathf.RoundToInt(c.g * 255f).ToString("X2") + Mathf.RoundToInt(c.b * 255f).ToString("X2");
	}
}
