using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Through the player: the lobby, the six modes' end rules and the results screen.
public class MultiplayerTests
{
	// The screens shown by each `look`, in order.
	static string[] Looks(string output)
	{
		return output.Split(new[] { "menu: " }, StringSplitOptions.None).Skip(1).ToArray();
	}

	static string[] Values(string look, string label)
	{
		return Regex.Matches(look, "^label " + label + ": (.*)$", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
	}

	// Two players hold Q and C through the fill and the countdown and let go once the match runs.
	const string Lobby = "wait 3; click StartMultiplayer; wait 1.5; ";
	const string Play = "press Q; press C; wait 4.5; release Q; release C; ";
	const string G = "press G; wait 0.1; release G; wait 0.1; ";

	[Fact]
	public void LobbyJoinsStepsTheModeCountsDownAndStartsWithTheJoinedPlayers()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string o = player.Run("wait 3; click StartMultiplayer; wait 1.5; click BackToMain; wait 1.5; look; click StartMultiplayer; wait 1.5; look; "
				+ "press G; wait 0.1; release G; look; press Joystick2Button3; wait 0.1; release Joystick2Button3; look; "
				+ "click PreviousGameMode; wait 0.3; look; click PreviousGameMode; wait 0.3; look; click PreviousGameMode; wait 0.3; look; click NextGameMode; wait 0.3; look; "
				// M taps and joins, then is gone 5 s after letting go; a pad in slot 4 and Q hold to fill.
				+ "press M; wait 0.1; release M; wait 3; pad 4 on; press Joystick4Button0; press Q; wait 1; look; wait 2.5; look; wait 3.5; look");
			string[] looks = Looks(o);
			Assert.StartsWith("MainMenu", looks[0]);
			looks = looks.Skip(1).ToArray();
			Assert.Equal(new[] { "TIME ATTACK", "FIRST TO 100", "SURVIVAL", "FIRST TO 100", "TIME ATTACK", "APOCALYPSE", "TIME ATTACK" },
				looks.Take(7).Select(l => Values(l, "gameModeLabel").Single()));
			Assert.Contains("label PressPad: HOLD A", looks[7]);
			// M is still in, with an empty line: no countdown yet.
			Assert.Empty(Values(looks[7], "timerLabel"));
			// M has left: the two full lines start the 3 s countdown.
			Assert.Equal("2", Values(looks[8], "timerLabel").Single());
			Assert.StartsWith("GameScreen", looks[9]);
			Assert.Contains("Analytics screen: multiplayer-start", o);
			Assert.Contains("track 1: moon height", looks[9]);
			Assert.Contains("track 4: moon height", looks[9]);
			Assert.DoesNotContain("track 2:", looks[9]);
			Assert.DoesNotContain("track 3:", looks[9]);
			Assert.DoesNotContain("Exception", o);
		}
	}

	// Both players ranked 1ST or 2ND (a tie shares the place) with the distances the HUD showed at the end.
	static void AssertRanked(string results, string[] hudDistances)
	{
		string[] ranks = Values(results, "Rank");
		Assert.Equal(2, ranks.Length);
		Assert.All(ranks, r => Assert.Contains(r, new[] { "1ST", "2ND" }));
		Assert.Contains("1ST", ranks);
		string[] distances = Values(results, "Distance");
		Assert.All(distances, d => Assert.True(int.Parse(d) > 0));
		if (hudDistances != null)
			Assert.Equal(hudDistances.OrderBy(d => d), distances.OrderBy(d => d));
	}

	[Fact]
	public void EachModeEndsByItsRuleAndTheResultsRankThePlayers()
	{
		using (PlayerRun player = new PlayerRun())
		{
			// Time attack: the HUD counts the 60 s down; the players die and come back until the time is up.
			string o = player.Run(Lobby + Play + "wait 5; look; wait 56.5; look; wait 30; look; press Q; wait 0.1; release Q; wait 1.5; look");
			string[] looks = Looks(o);
			Assert.All(Values(looks[0], "gameModeLabel"), t => Assert.InRange(int.Parse(t), 50, 59));
			Assert.Equal(2, Values(looks[0], "gameModeLabel").Length);
			Assert.Equal(new[] { "0", "0" }, Values(looks[1], "gameModeLabel"));
			Assert.StartsWith("EndMultiplayerScreen", looks[2]);
			AssertRanked(looks[2], Values(looks[1], "distanceLabel"));
			Assert.Contains("Player 1, Rank = ", o);
			Assert.Contains("Player 2, Rank = ", o);
			// Confirm goes back to the lobby, in the mode just played.
			Assert.StartsWith("PlayersScreen", looks[3]);
			Assert.Equal("TIME ATTACK", Values(looks[3], "gameModeLabel").Single());

			// The same with G twice: a Survival match plays to its end.
			o = player.Run(Lobby + G + G + Play + "wait 60; look");
			Assert.Contains("Analytics screen: multiplayer-start", o);
			Assert.StartsWith("EndMultiplayerScreen", Looks(o).Last());
			AssertRanked(Looks(o).Last(), null);

			// The next start keeps the mode. First to 100: the HUD shows what is left, and the match ends
			// when one player reaches 100; then Chaos: one HUD over the one shared track for both moons.
			o = player.Run(Lobby + "look; click PreviousGameMode; wait 0.3; " + Play + "wait 3; look; wait 80; look; press Q; wait 0.1; release Q; wait 1.5; " + G + G + G + "look; "
				+ Play + "wait 0.5; look; wait 40; look");
			looks = Looks(o);
			Assert.Equal("SURVIVAL", Values(looks[0], "gameModeLabel").Single());
			looks = looks.Skip(1).ToArray();
			Assert.All(Values(looks[0], "gameModeLabel"), t => Assert.InRange(int.Parse(t), 80, 99));
			Assert.StartsWith("EndMultiplayerScreen", looks[1]);
			AssertRanked(looks[1], null);
			Assert.Contains(Values(looks[1], "Distance"), d => int.Parse(d) >= 100);
			Assert.Equal("CHAOS", Values(looks[2], "gameModeLabel").Single());
			Assert.StartsWith("GameScreen", looks[3]);
			Assert.Single(Values(looks[3], "distanceLabel"));
			Assert.Empty(Values(looks[3], "gameModeLabel"));
			Assert.Contains("track 2: moon height", looks[3]);
			Assert.StartsWith("EndMultiplayerScreen", looks[4]);
			AssertRanked(looks[4], null);
			Assert.DoesNotContain("Exception", o);
		}
	}
}

// The rules the modes rest on, on the scene's own LevelManager, tracks and menus.
public class MultiplayerRuleTests : IClassFixture<GameScene>, IDisposable
{
	readonly GameScene scene;

	public MultiplayerRuleTests(GameScene scene)
	{
		this.scene = scene;
		Dispose();
		UIStateManager.SwitchScreen(UIMenus.MainMenu);
		scene.Run("wait 2");
	}

	// No key held, no pad plugged in and no match running, before and after each test (the game's
	// statics, LevelManager.Playing among them, outlive the scene into the next test class).
	public void Dispose()
	{
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			Input.SetKey(key, false);
		for (int i = 1; i <= 4; i++)
			scene.Run("pad " + i + " off");
		if (LevelManager.Playing && !LevelManager.endGame)
			LevelManager.Instance.EndGame();
		for (int i = 0; i < 100 && LevelManager.Playing; i++)
			scene.Run("wait 0.5");
	}

	static Track T(int player) { return LevelManager.GetTrack(player); }

	void Lobby(GameMode mode)
	{
		Dispose();
		UnityEngine.Random.seed = 5;
		Settings.GameMode = mode;
		UIStateManager.SwitchScreen(UIMenus.PlayersScreen);
		scene.Run("wait 2");
	}

	// The lobby in this mode: the players of these keys join and hold through the countdown; the
	// match has run 0.3 s when this returns, the keys still held.
	void Match(GameMode mode, params string[] keys)
	{
		Lobby(mode);
		foreach (string key in keys)
			scene.Run("press " + key);
		scene.Run("wait 4.3");
		Assert.True(LevelManager.Playing);
		Assert.Equal(mode, Settings.GameMode);
	}

	static void Place(int player, float height)
	{
		// Beside the bodies, inside the edges (the tracks are paused, so neither kills).
		T(player).moon.transform.localPosition = new Vector3(14f, height, 0f);
	}

	[Fact]
	public void TheLeadCountsDeadMoonsByShownUnits_AndSurvivalEndsOnlyWhenTheLastMoonLeads()
	{
		Match(GameMode.MPSurvival, "Q", "C", "M");
		for (int i = 0; i < 3; i++)
			T(i).Pause(true);
		Place(0, 60f);
		Place(1, 80f);
		Place(2, 30f);
		// Track 4 is not playing: its moon never leads.
		Place(3, 500f);
		Assert.Same(T(1).moon, LevelManager.GetLeadMoonAliveOrDead());
		Assert.Equal(2, LevelManager.GapFromLeaderToNext());

		LevelManager.CalculateMoonsAlive();
		Assert.Equal(3, LevelManager.GetMoonsAlive());
		// A death removes that moon only; two left alive go on.
		T(2).moon.Kill(Vector3.up);
		Assert.Equal(2, LevelManager.GetMoonsAlive());
		Assert.Equal(0, LevelManager.GetMoonAlive(0));
		Assert.Equal(1, LevelManager.GetMoonAlive(1));
		Assert.Equal(-1, LevelManager.GetMoonAlive(2));
		scene.Run("wait 0.1");
		Assert.False(LevelManager.endGame);

		// The leader dies: the one left trails, so it plays on; level with it in shown units
		// (89.9 and 80 both show 8), it is first but 0 ahead, and still plays on...
		T(1).moon.Kill(Vector3.up);
		scene.Run("wait 0.1");
		Assert.Equal(1, LevelManager.GetMoonsAlive());
		Assert.Same(T(1).moon, LevelManager.GetLeadMoonAliveOrDead());
		Assert.False(LevelManager.endGame);
		Place(0, 89.9f);
		scene.Run("wait 0.1");
		Assert.Same(T(0).moon, LevelManager.GetLeadMoonAliveOrDead());
		Assert.Equal(0, LevelManager.GapFromLeaderToNext());
		Assert.False(LevelManager.endGame);
		// ...and the match ends once it leads.
		Place(0, 95f);
		scene.Run("wait 0.1");
		Assert.Equal(1, LevelManager.GapFromLeaderToNext());
		Assert.True(LevelManager.endGame);
	}

	[Fact]
	public void InTimeAttackADeadMoonStaysCountedAndRespawnsGreyAndUntouchable()
	{
		Match(GameMode.MPTimeLimit, "Q", "C");
		GrappleMoon moon = T(0).moon;
		moon.Kill(Vector3.up);
		scene.Run("wait 0.1");
		// Respawn modes keep the moon on the list, so the one left alive does not end the match.
		Assert.Equal(2, LevelManager.GetMoonsAlive());

		scene.Run("wait 2");
		Assert.False(moon.Dead || moon.Dying);
		Assert.Equal(Color.grey, moon.renderer.color);
		Assert.False(moon.GetComponent<Collider>().enabled);
		Assert.Equal(T(0).vertCamera.height, moon.transform.localPosition.y, 0);
		scene.Run("wait 2");
		Assert.Equal(Color.white, moon.renderer.color);
		Assert.True(moon.GetComponent<Collider>().enabled);
		Assert.Equal(2, LevelManager.GetMoonsAlive());
		Assert.False(LevelManager.endGame);
	}

	[Fact]
	public void OnTheSharedTrackAMoonBelowTheViewDies_AndTheLeaderLeftWins()
	{
		Match(GameMode.MPAllIn, "Q", "C");
		Assert.Same(T(0).transform, T(1).moon.transform.parent);
		Assert.False(T(1).vertCamera.camera.enabled);
		scene.Run("release C; wait 1");
		Assert.False(T(1).MoonDead);
		// The death line is the bottom of the shared view (as the last frame left it).
		Camera view = T(0).vertCamera.camera;
		Assert.InRange(Track.allInOneDeathHeight, view.transform.position.y - view.orthographicSize - 1f, view.transform.position.y - view.orthographicSize);
		T(1).moon.transform.localPosition = new Vector3(0f, Track.allInOneDeathHeight - 5f, 0f);
		scene.Run("wait 0.1");
		Assert.True(T(1).moon.Dying);
		Assert.True(LevelManager.endGame);
	}

	// Waits until the moon of this player has a body on its grapple (and, if asked, orbits it).
	CelestialBody Grappled(int player, bool orbiting = false)
	{
		for (int i = 0; i < 60 && (T(player).moon.GetGrappleTarget() == null || orbiting && !T(player).moon.LockedInOrbit); i++)
			scene.Run("wait 0.05");
		Assert.NotNull(T(player).moon.GetGrappleTarget());
		return T(player).moon.GetGrappleTarget();
	}

	[Fact]
	public void DestructionRemovesABodyLetGoOfOrTouched_ButTheSharedTrackKeepsOneALiveMoonHolds()
	{
		Match(GameMode.MPAllInDestruction, "Q", "C");
		CelestialBody held = Grappled(0);
		// Side by side on the shared track, both moons take the nearest body.
		Assert.Same(held, Grappled(1));
		Assert.False(LevelManager.CanDestroyNode(held));
		CelestialBody other = T(0).moon.celestialBodies.First(b => b != held);
		Assert.True(LevelManager.CanDestroyNode(other));
		// The first moon dies and lets go: the body stays, as the second still holds it...
		T(0).moon.Kill(Vector3.up);
		Assert.True(held.gameObject.activeSelf);
		Assert.False(LevelManager.CanDestroyNode(held));
		// ...and once no live moon holds it, it can go.
		T(1).moon.Kill(Vector3.up);
		Assert.True(LevelManager.CanDestroyNode(held));

		// On a track of its own, a body let go of is gone.
		Match(GameMode.MPSurvivalDestruction, "Q", "C");
		held = Grappled(0, true);
		Assert.True(LevelManager.CanDestroyNode(held));
		scene.Run("release Q; wait 0.1");
		Assert.False(held.gameObject.activeSelf);
		Assert.False(held.canBeGrappled);
		// A body touched is gone too, with the moon that touched it.
		CelestialBody touched = T(0).moon.celestialBodies.First(b => b.gameObject.activeSelf && b.transform.position.y > T(0).moon.transform.position.y);
		T(0).moon.transform.position = touched.transform.position;
		scene.Run("wait 0.1");
		Assert.True(T(0).moon.Dying);
		Assert.False(touched.gameObject.activeSelf);
	}

	[Fact]
	public void TheResultsRankByShownDistance_TiesShare_NoneIsUnranked_AndConfirmGoesToTheLobby()
	{
		float[][] rounds = { new[] { 523f, 1200f, 9f, 529f }, new[] { 300f, 200f, 100f, 400f } };
		string[][] expected = { new[] { "2ND", "1ST", null, "2ND" }, new[] { "2ND", "3RD", "4TH", "1ST" } };
		Transform menu = UIStateManager.GetMenu(UIMenus.EndMultiplayerScreen).transform;
		for (int r = 0; r < rounds.Length; r++)
		{
			for (int i = 0; i < 4; i++)
				EndMultiplayerMenu.StoreScore(i, rounds[r][i]);
			UIStateManager.SwitchScreen(UIMenus.EndMultiplayerScreen);
			string o = scene.Run("wait 2");
			for (int i = 0; i < 4; i++)
			{
				if (expected[r][i] == null)
				{
					Assert.DoesNotContain("Player " + (i + 1) + ", Rank", o);
					continue;
				}
				Assert.Contains("Player " + (i + 1) + ", Rank = " + expected[r][i][0], o);
				Assert.Equal(expected[r][i], menu.Find("Player" + (i + 1) + "/Rank").GetComponent<UILabel>().text);
				Assert.Equal(((int)(rounds[r][i] / 10)).ToString(), menu.Find("Player" + (i + 1) + "/Distance").GetComponent<UILabel>().text);
			}
			if (r == 0)
			{
				UIStateManager.SwitchScreen(UIMenus.MainMenu);
				scene.Run("wait 2");
			}
		}
		Assert.Contains("screen: PlayersScreen", scene.Run("wait 2; press Space; wait 0.1; release Space; wait 0.5"));
	}

	[Fact]
	public void ATapChangesHatAmongUnlockedCharactersOnly_TheJoiningTapAndAHoldDoNot_TheMatchWearsIt()
	{
		Lobby(GameMode.MPTimeLimit);
		for (int c = 0; c < (int)Characters.MAX; c++)
			CustomisationManager.SetLockState((Characters)c, LockState.Locked);
		foreach (Characters c in new[] { Characters.Normal, Characters.Arrow, Characters.Pirate })
			CustomisationManager.SetLockState(c, LockState.Unlocked);
		Settings.MultiplayerCharacters[1] = Characters.Normal;
		const string tap = "press C; wait 0.1; release C; wait 0.5";
		scene.Run(tap);
		Assert.Equal(Characters.Normal, Settings.MultiplayerCharacters[1]);
		Characters[] seen = new Characters[3];
		for (int i = 0; i < 3; i++)
		{
			scene.Run(tap);
			seen[i] = Settings.MultiplayerCharacters[1];
		}
		Assert.Equal(new[] { Characters.Arrow, Characters.Pirate, Characters.Normal }, seen);
		scene.Run("press C; wait 0.4; release C; wait 0.5");
		Assert.Equal(Characters.Normal, Settings.MultiplayerCharacters[1]);
		// The match starts with the hat chosen.
		scene.Run(tap + "; press C; wait 4.3");
		Assert.True(LevelManager.Playing);
		Assert.Equal("Arrow", T(1).moon.renderer.sprite.name);
	}
}
