using UnityEngine;
using Xunit;

// The start, leaving, and moving through the menus with the keyboard.
public class StartTests
{
	[Fact]
	public void StartShowsTheMainMenuWithItsServices()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string output = player.Run("wait 3; look; click OpenSettings; wait 2; look");
			Assert.Contains("screen: MainMenu", output);
			Assert.Contains("label Version: v2.1\n", output);
			Assert.Contains("button: StartSingleplayer", output);
			Assert.Contains("AdMob banner 1 shown", output);
			Assert.Contains("Google Play billing: connected", output);
			Assert.Contains("Google Play: signed in", output);
			Assert.Contains("Analytics screen: main-menu", output);
			Assert.DoesNotContain("Exception", output);
		}
	}

	// A script may read a singleton in its own Awake, before the singleton's Awake has run.
	[Fact]
	public void ASingletonReadBeforeItsAwakeKeepsItself()
	{
		EngineLoop.BeginScene();
		EarlyRead early = new GameObject("EarlyRead").AddComponent<EarlyRead>();
		Assert.Same(early, EarlyRead.Instance);
		EngineLoop.EndScene();
		EngineLoop.Frame();
		Assert.True(early != null);
		Assert.Same(early, EarlyRead.Instance);
		Object.Destroy(early.gameObject);
		EngineLoop.Frame();
	}

	[Fact]
	public void EscapeGoesBackToTheMainMenuAndQuitsThere_AndTheNextStartReadsWhatWasSaved()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string first = player.Run("wait 2; click OpenSettings; wait 2; click ToggleLineLife; wait 0.5; answer CLOSED; press Escape; wait 0.1; release Escape; wait 2; look; press Escape; wait 0.1; release Escape; wait 1; look");
			Assert.Contains("screen: Settings", first);
			Assert.Contains("SAVING DATA", first);
			// Back on the main menu, the second Escape quits: the last look never runs.
			Assert.Equal(1, first.Split("menu: MainMenu").Length - 1);
			Assert.Contains("settings_shortTrail\t1", System.IO.File.ReadAllText(player.Prefs));

			string second = player.Run("wait 2; click OpenSettings; wait 2; look");
			Assert.Contains("sprite Icon: TrailShort", second);
		}
	}

	[Fact]
	public void ArrowsSelectAMenuButtonAndReturnRunsIt()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string output = player.Run("wait 2; press DownArrow; wait 0.1; release DownArrow; wait 0.1; press DownArrow; wait 0.1; release DownArrow; wait 0.1; press DownArrow; wait 0.1; release DownArrow; look; press Return; wait 0.1; release Return; wait 2; look");
			// Down from no selection takes the top button, then each press the next one down.
			Assert.Contains("label LabelText: OpenSettings", output);
			Assert.Contains("screen: Settings", output);
		}
	}
}

class EarlyRead : MonoSingleton<EarlyRead> { }
