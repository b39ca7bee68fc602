using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Through the player: the solo run, the tutorial, pause and the end screen.
public class SoloRunTests
{
	const string Start = "wait 2; press Space; wait 0.1; release Space; ";
	// Past the tutorial's pause at height 40 on the first run.
	const string PastTutorial = "wait 2.5; press Space; wait 0.1; release Space; ";
	static readonly string Looks = string.Concat(Enumerable.Repeat("wait 0.5; look; ", 12));

	// The HUD's distance in the last look that shows the moon dying.
	static int HudAtDeath(string output)
	{
		MatchCollection m = Regex.Matches(output, @"label distanceLabel: (\d+)\n(?:(?:label|sprite|button|music)[^\n]*\n)*track 1: moon height [\d.]+, dying");
		Assert.NotEmpty(m);
		return int.Parse(m[m.Count - 1].Groups[1].Value);
	}

	static int Label(string output, string name)
	{
		return int.Parse(Regex.Match(output, "label " + name + @": (\d+)").Groups[1].Value);
	}

	static float[] Heights(string output, string state)
	{
		return Regex.Matches(output, @"track 1: moon height ([\d.]+), " + state).Select(m => float.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
	}

	[Fact]
	public void RunShowsOneDistanceOnHudAndEndScreen_SecondRunShowsTheBestAndTwoDeaths()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string grapples = "look; wait 0.6; look; press Space; wait 0.4; look; release Space; wait 0.6; look; press Space; wait 0.4; look; release Space; ";
			string o = player.Run(Start + PastTutorial + grapples + Looks + "wait 8; look; press Space; wait 0.5; release Space; wait 1.5; " + grapples + Looks + "wait 8; look");
			string[] part = o.Split("screen: EndLevelScreen");
			Assert.Equal(3, part.Length);
			Assert.Contains("screen: GameScreen", part[0]);
			Assert.Contains("screen: GameScreen", part[1]);
			int first = HudAtDeath(part[0]), second = HudAtDeath(part[1]);
			Assert.True(first > 0 && second > 0);
			Assert.Equal(first, Label(part[1], "score"));
			Assert.Equal(second, Label(part[2], "score"));
			Assert.Equal(Math.Max(first, second), Label(part[2], "bestScore"));
			Assert.Equal(2, Label(part[2], "totalDeaths"));
			Assert.Equal(first + second, Label(part[2], "totalScore"));
			Assert.Equal((first + second) / 2, Label(part[2], "averageScore"));
			Assert.Contains("Google Play: score " + second + " submitted to LEADERBOARD_ID_BEST_DISTANCE (best " + Math.Max(first, second) + ")", part[2]);
			Assert.DoesNotContain("Exception", o);
		}
	}

	[Fact]
	public void FirstRunPausesPast40ForTheTutorialUntilConfirm_SecondRunDoesNot()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string o = player.Run(Start + "wait 2.5; look; wait 1; look; press Space; wait 0.1; release Space; wait 0.5; look; wait 10; press Space; wait 0.5; release Space; wait 1.6; look");
			float[] paused = Heights(o, "paused"), flying = Heights(o, "flying");
			Assert.Equal(2, paused.Length);
			Assert.InRange(paused[0], 40f, 41f);
			Assert.Equal(paused[0], paused[1]);
			Assert.Equal(2, Regex.Matches(o, "sprite textBack: TutorialBack").Count);
			Assert.Equal(2, flying.Length);
			Assert.True(flying[0] > paused[0] + 10f);
			// The replay holds no pause at 40: 1.6 s after its 0.5 s start it is past 45.
			Assert.Contains("screen: EndLevelScreen", o);
			Assert.True(flying[1] > 45f);
		}
	}

	[Fact]
	public void EscapePausesResumeCountsDown_FocusLossToo_QuitEndsTheRun()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string o = player.Run(Start + "wait 1; press Escape; wait 0.1; release Escape; wait 1; look; click Resume; wait 0.5; look; wait 1; look; wait 1; look; wait 0.7; look; "
				+ "focus off; focus on; look; wait 1.2; look; wait 2; look; press Escape; wait 0.1; release Escape; wait 0.5; look; click Quit; wait 8; look");
			string[] looks = o.Split("menu: ").Skip(1).ToArray();
			Assert.Equal(10, looks.Length);
			Assert.Contains("label Paused: PAUSED", looks[0]);
			Assert.Contains("button: Resume", looks[0]);
			Assert.Contains("button: Quit", looks[0]);
			float pausedAt = Heights(looks[0], "paused")[0];
			string[] countdown = { "3", "2", "1" };
			for (int i = 0; i < 3; i++)
			{
				Assert.Contains("label loseFocusLabel: " + countdown[i], looks[1 + i]);
				Assert.Equal(pausedAt, Heights(looks[1 + i], "paused")[0]);
			}
			Assert.DoesNotContain("loseFocusLabel", looks[4]);
			float goesOn = Heights(looks[4], "flying")[0];
			Assert.True(goesOn > pausedAt);
			Assert.Contains("label loseFocusLabel: 3", looks[5]);
			Assert.Equal(goesOn, Heights(looks[5], "paused")[0]);
			Assert.Contains("label loseFocusLabel: 2", looks[6]);
			Assert.DoesNotContain("loseFocusLabel", looks[7]);
			Assert.Contains("label Paused: PAUSED", looks[8]);
			int hud = Label(looks[8], "distanceLabel");
			Assert.Contains("screen: EndLevelScreen", o);
			Assert.Equal(hud, Label(looks[9], "score"));
		}
	}

	// Before the game screen has first opened: the dialog must not be hidden again as it wakes.
	[Fact]
	public void EscapeAtTheRunsStartShowsTheDialogToo()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string o = player.Run(Start + "press Escape; wait 0.1; release Escape; wait 2; look");
			Assert.Contains("label Paused: PAUSED", o);
			Assert.Contains("button: Resume", o);
		}
	}

	[Fact]
	public void EndScreenUnlocksTotalAndDeathsTiers_SharesSavesAndItsButtonsGoOn()
	{
		using (PlayerRun player = new PlayerRun())
		{
			File.WriteAllText(player.Prefs, "float\tstats_deaths_total\t99\nfloat\tstats_distance_total\t1990\n");
			string o = player.Run(Start + PastTutorial + "wait 12; look; click OpenLeaderboards; click Share; click SaveToCameraRoll; answer CLOSED; click OpenCustomisationFromEnd; wait 2; click BackToGame; wait 2; look; "
				+ "click Replay; wait 12; click BackToMain; wait 2; look");
			int score = Label(o, "score");
			Assert.True(score > 0);
			Assert.Contains("label totalDeaths: 100", o);
			Assert.Contains("label totalScore: " + (199 + score), o);
			Assert.Contains("Google Play: achievement unlocked: ACHIEVEMENT_ID_WORTH_IT", o);
			Assert.Contains("Google Play: achievement unlocked: ACHIEVEMENT_ID_WIN_AT_LIFE", o);
			Assert.DoesNotContain("achievement unlocked: ACHIEVEMENT_ID_WALK_500_MILES", o);
			Assert.Contains("Google Play leaderboards:\n  LEADERBOARD_ID_BEST_DISTANCE: " + score, o);
			int bytes = int.Parse(Regex.Match(o, @"Captured image byte length: (\d+)").Groups[1].Value);
			Assert.Equal(bytes, new FileInfo(Path.Combine(player.Folder, "Share.png")).Length);
			Assert.Contains("Dialog \"Image Saved\": Image saved to camera roll", o);
			Assert.Contains("screen: Characters", o);
			// Back on the end screen, the run is not scored again; Replay runs the next one.
			string[] ends = o.Split("screen: EndLevelScreen");
			Assert.Equal(4, ends.Length);
			Assert.Contains("label totalDeaths: 100", ends[2]);
			Assert.Equal(2, Regex.Matches(o, "Submitting score").Count);
			Assert.Contains("screen: GameScreen", ends[2]);
			Assert.Contains("button: StartSingleplayer", ends[3]);
		}
	}
}

// The rules the run rests on, on the scene's own track and moon (the tutorial already seen).
public class SoloRunRules : IClassFixture<GameScene>, IDisposable
{
	readonly GameScene scene;
	GrappleMoon moon;

	// Keys other tests left held would start or join runs; a run left going is ended.
	public SoloRunRules(GameScene scene)
	{
		this.scene = scene;
		foreach (KeyCode key in new[] { KeyCode.Q, KeyCode.C, KeyCode.M, KeyCode.P, KeyCode.Joystick1Button0, KeyCode.Joystick2Button0, KeyCode.Joystick3Button0, KeyCode.Joystick4Button0 })
			Input.SetKey(key, false);
		Dispose();
	}

	static void Frames(int n) { for (int i = 0; i < n; i++) EngineLoop.Frame(); }

	// A fresh run, flying straight up from the start.
	void NewRun()
	{
		Dispose();
		Tutorial.seenTutorial = true;
		(UIStateManager.GetMenu(UIMenus.MainMenu) as MainMenu).StartSingleplayer();
		scene.Run("wait 0.6");
		moon = LevelManager.GetTrack(0).moon;
		Assert.True(LevelManager.GetTrack(0).IsPlayerConnected && moon.transform.localPosition.y < 10f && !moon.Dying);
	}

	// Ends a run as a death does, then back to the main menu.
	public void Dispose()
	{
		Input.SetKey(KeyCode.Space, false);
		if (!LevelManager.Playing)
			return;
		for (int i = 0; i < InputManager.SupportedPlayers; i++)
		{
			Track track = LevelManager.GetTrack(i);
			if (track.IsPlayerConnected && !track.MoonDead)
				track.moon.Kill(Vector3.up);
		}
		LevelManager.ResetLevel();
		scene.Run("wait 1");
		UIStateManager.SwitchScreen(UIMenus.MainMenu);
		scene.Run("wait 2");
	}

	// Makes `body` the only body to grapple, `ahead` units along the moon's flight and `side` units to its left.
	void Place(CelestialBody body, float ahead, float side)
	{
		foreach (CelestialBody b in moon.celestialBodies)
		{
			b.canBeGrappled = b == body;
			b.transform.position = new Vector3(-1000f, b.transform.position.y, 0f);
		}
		Vector3 v = moon.velocity.normalized;
		body.transform.position = moon.transform.position + v * ahead + new Vector3(-v.y, v.x, 0f) * side;
		body.transform.localScale = Vector3.one * 2f;
	}

	// Holds Confirm until the moon locks into orbit (within a second).
	void HoldUntilLocked()
	{
		Input.SetKey(KeyCode.Space, true);
		for (int frames = 0; !moon.LockedInOrbit && frames < 60; frames++)
			EngineLoop.Frame();
		Assert.True(moon.LockedInOrbit, "no orbit at " + moon.transform.localPosition);
	}

	static CelestialBody Body(float x, float y)
	{
		CelestialBody body = new GameObject("TestBody").AddComponent<CelestialBody>();
		body.gameObject.SetActive(false);
		body.transform.position = new Vector3(x, y, 0f);
		body.transform.localScale = Vector3.one * 2f;
		return body;
	}

	// From (0, 0) at 40 units/s up the search looks from an eighth of a second ahead, (0, 5); a body of size 2
	// at (x, 5) is |x| - 1 away.
	[Fact]
	public void GrappleTargetIsTheNearestGrappleableBodyInRange_PreviousNeeds2Point5Less_CollisionCourseSkipped()
	{
		BaseMoon finder = new GameObject("TestMoon").AddComponent<BaseMoon>();
		finder.gameObject.SetActive(false);
		Vector3 up = Vector3.up * 40f;
		CelestialBody near = Body(6f, 5f), far = Body(-9f, 5f), outOfRange = Body(0f, 27f), ahead = Body(0f, 12f);
		try
		{
			finder.celestialBodies = new System.Collections.Generic.List<CelestialBody> { near, far, outOfRange };
			Assert.Same(near, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange));
			near.canBeGrappled = false;
			Assert.Same(far, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange));
			far.canBeGrappled = false;
			Assert.Null(finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange));

			// The last grappled body is taken again only when it is more than 2.5 nearer than another.
			near.canBeGrappled = far.canBeGrappled = true;
			far.transform.position = new Vector3(-7.5f, 5f, 0f);
			Assert.Same(far, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange, false, near));
			far.transform.position = new Vector3(-10f, 5f, 0f);
			Assert.Same(near, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange, false, near));

			// A body on the line of flight is passed over when collisions are avoided.
			finder.celestialBodies = new System.Collections.Generic.List<CelestialBody> { ahead, far };
			Assert.Same(ahead, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange));
			Assert.Same(far, finder.GetClosestCelestialBody(Vector3.zero, up, GrappleMoon.grappleRange, true));
		}
		finally
		{
			foreach (Component c in new Component[] { finder, near, far, outOfRange, ahead })
				UnityEngine.Object.Destroy(c.gameObject);
		}
	}

	[Fact]
	public void HoldLocksIntoOrbitAtClosestApproach_LettingGoFliesOnAlongTheTangent()
	{
		NewRun();
		CelestialBody body = moon.celestialBodies[0];
		Place(body, 10f, 6f);
		// The grapple flies out to the body: the frame it takes the body, it is on its way, not there.
		Input.SetKey(KeyCode.Space, true);
		for (int f = 0; moon.GetGrappleTarget() == null && f < 5; f++)
			Frames(1);
		Assert.Same(body, moon.GetGrappleTarget());
		Assert.True(Vector3.Distance(moon.grapple.transform.position, body.transform.position) > 5f);
		HoldUntilLocked();
		Vector3 centre = body.transform.position;
		// Passing 6 units from the centre: the orbit's radius is that closest distance, not the 11.7 of the grab.
		Assert.InRange(moon.lockedDistance, 6f, 6.2f);
		Frames(20);
		Assert.True(moon.LockedInOrbit);
		Vector3 radial = moon.transform.position - centre;
		Assert.Equal(moon.lockedDistance, radial.magnitude, 2);

		Input.SetKey(KeyCode.Space, false);
		Frames(1);
		Assert.False(moon.LockedInOrbit);
		Assert.Equal(10f * Settings.MoveSpeed, moon.velocity.magnitude, 2);
		Assert.Equal(0f, Vector3.Dot(moon.velocity.normalized, radial.normalized), 2);
		// It goes on round the way it was turning.
		Assert.Equal(Mathf.Sign(moon.lockedSpeed), Mathf.Sign(Vector3.Cross(radial, moon.velocity).z));
	}

	[Fact]
	public void BlockedEdgeKills_WhileTetheredTheEdgeLetsThrough()
	{
		NewRun();
		moon.transform.localPosition = new Vector3(15.5f, moon.transform.localPosition.y, 0f);
		Frames(2);
		Assert.True(moon.Dying);

		// An orbit of radius 10 round a body 10 to the right swings the moon out to 20.
		NewRun();
		Place(moon.celestialBodies[0], 10f, -10f);
		HoldUntilLocked();
		for (int f = 0; f < 60 && moon.transform.localPosition.x < 18f; f++)
			Frames(1);
		Assert.True(moon.transform.localPosition.x >= 18f);
		Assert.False(moon.Dying);
		// Let go out there, it flies on outward; the edges block again an eighth of a second later.
		Input.SetKey(KeyCode.Space, false);
		Frames(4);
		Assert.False(moon.Dying);
		Frames(8);
		Assert.True(moon.Dying);
	}

	[Fact]
	public void BodyAheadKillsAndTheStatsRecordTheRun_FallingBelowTheViewKills()
	{
		NewRun();
		Frames(30);
		float deaths = SinglePlayerStatsManager.Deaths, total = SinglePlayerStatsManager.TotalDistance;
		Place(moon.celestialBodies[0], 4f, 0f);
		Frames(6);
		Assert.True(moon.Dying);
		float distance = LevelManager.GetTrack(0).scoreManager.Distance;
		Assert.True(distance > 0f);
		Assert.Equal(deaths + 1, SinglePlayerStatsManager.Deaths);
		Assert.Equal(Mathf.Floor(distance * 0.1f) * 10f, SinglePlayerStatsManager.Distance);
		Assert.Equal(total + SinglePlayerStatsManager.Distance, SinglePlayerStatsManager.TotalDistance);

		// The HUD keeps the highest the moon has been.
		NewRun();
		Frames(30);
		TrackScoreManager hud = LevelManager.GetTrack(0).scoreManager;
		float highest = hud.Distance;
		VerticalFollow view = LevelManager.GetTrack(0).vertCamera;
		moon.transform.localPosition = new Vector3(0f, view.transform.position.y - view.camera.orthographicSize + 1f, 0f);
		Frames(1);
		Assert.False(moon.Dying);
		Assert.Equal(highest, hud.Distance);
		moon.transform.localPosition = new Vector3(0f, view.transform.position.y - view.camera.orthographicSize - 1f, 0f);
		Frames(1);
		Assert.True(moon.Dying);
	}

	// Records floor the run to whole shown units (tens of height); the end screen shows tenths, floored.
	[Fact]
	public void StatsRecordFlooredRuns_EndScreenShowsBestTotalDeathsAndFlooredAverage()
	{
		Dispose();
		PlayerPrefs.SetFloat("stats_deaths_total", 3f);
		PlayerPrefs.SetFloat("stats_distance_total", 400f);
		PlayerPrefs.SetFloat("stats_distance_highscore", 900f);
		SinglePlayerStatsManager.Reset();
		SinglePlayerStatsManager.RecordScores(1234.9f);
		Assert.Equal(1230f, SinglePlayerStatsManager.Distance);
		Assert.Equal(1230f, SinglePlayerStatsManager.DistanceHighscore);
		SinglePlayerStatsManager.RecordScores(567f);
		Assert.Equal(560f, SinglePlayerStatsManager.Distance);
		Assert.Equal(1230f, SinglePlayerStatsManager.DistanceHighscore);
		Assert.Equal(5f, PlayerPrefs.GetFloat("stats_deaths_total"));
		Assert.Equal(2190f, PlayerPrefs.GetFloat("stats_distance_total"));

		string o = EndScreen();
		Assert.Contains("label score: 56", o);
		Assert.Contains("label bestScore: 123", o);
		Assert.Contains("label totalScore: 219", o);
		Assert.Contains("label totalDeaths: 5", o);
		// 2190 / 5 = 438 of height: 43.8 shown, floored.
		Assert.Contains("label averageScore: 43", o);
	}

	string EndScreen()
	{
		UIStateManager.SwitchScreen(UIMenus.EndLevelScreen);
		string o = scene.Run("wait 3; look");
		UIStateManager.SwitchScreen(UIMenus.MainMenu);
		scene.Run("wait 2");
		return o;
	}

	[Fact]
	public void EndScreenTiers_DistanceFrom25To300_TotalFrom200_DeathsAt100()
	{
		Dispose();
		AchievementManager.ResetAll();
		PlayerPrefs.SetFloat("stats_deaths_total", 99f);
		PlayerPrefs.SetFloat("stats_distance_total", 1990f);
		SinglePlayerStatsManager.Reset();
		SinglePlayerStatsManager.RecordScores(1009f);
		EndScreen();
		// Shown distance 100, total 299, deaths 100.
		foreach (Achievements a in new[] { Achievements.MiniSprint, Achievements.Sprint, Achievements.MegaSprint, Achievements.WinAtLife, Achievements.WorthIt })
			Assert.True(AchievementManager.IsAchievementUnlocked(a), a.ToString());
		foreach (Achievements a in new[] { Achievements.InsaneSprint, Achievements.LineWhisperer, Achievements.Walk500Miles, Achievements.NothingsGonnaStopMe, Achievements.SeriouslyAddicted })
			Assert.False(AchievementManager.IsAchievementUnlocked(a), a.ToString());
	}

	// FullyNoded at a body's fifth grapple; KindaClingy at the tenth grapple of the next node in line.
	[Fact]
	public void InRunTiers_FifthGrappleOfABody_TenthNodeInARow()
	{
		AchievementManager.ResetAll();
		NewRun();
		CelestialBody body = moon.celestialBodies[0];
		body.index = 500;
		for (int i = 1; i <= 15; i++)
		{
			if (i > 5)
			{
				body.index = 495 + i;
				body.grappleCount = 0;
			}
			moon.transform.localPosition = new Vector3(0f, moon.transform.localPosition.y, 0f);
			Place(body, 10f, i % 2 == 0 ? 6f : -6f);
			HoldUntilLocked();
			Input.SetKey(KeyCode.Space, false);
			Frames(1);
			Assert.False(moon.Dying);
			Assert.Equal(i >= 5, AchievementManager.IsAchievementUnlocked(Achievements.FullyNoded));
			Assert.Equal(i >= 15, AchievementManager.IsAchievementUnlocked(Achievements.KindaClingy));
		}
		Assert.False(AchievementManager.IsAchievementUnlocked(Achievements.TooClingy));
	}

	// Slalom at height 300 is for a run with no full turn round a node, either way round.
	[Fact]
	public void SlalomIsLostByAFullClockwiseTurn_NotByHalfATurn()
	{
		AchievementManager.Resetachievement(Achievements.Slalom);
		NewRun();
		Place(moon.celestialBodies[0], 10f, -6f);
		HoldUntilLocked();
		Assert.True(moon.lockedSpeed < 0f);
		// Radius 6 at 40 units/s: a full turn takes 57 frames.
		Frames(70);
		Assert.False(SlalomAt300());

		NewRun();
		Place(moon.celestialBodies[0], 10f, 6f);
		HoldUntilLocked();
		Frames(34);
		Assert.True(SlalomAt300());
	}

	bool SlalomAt300()
	{
		Input.SetKey(KeyCode.Space, false);
		Frames(1);
		moon.transform.localPosition = new Vector3(0f, 301f, 0f);
		Frames(1);
		return AchievementManager.IsAchievementUnlocked(Achievements.Slalom);
	}

	[Fact]
	public void ABodyPoolHandsOutAFreeBody_NotTheNextInTurnStillInUse()
	{
		SpritePool pool = LevelManager.GetTrack(1).specialPlanetPool;
		pool.ReturnAllToPool();
		Vector3 away = new Vector3(-5000f, 0f, 0f);
		BaseEntity[] given = Enumerable.Range(0, pool.poolAmount).Select(i => pool.GetFromPool(away, (Sprite)null)).ToArray();
		pool.ReturnToPool(given[4]);
		Assert.Same(given[4], pool.GetFromPool(away, (Sprite)null));
		pool.ReturnAllToPool();
	}
}

// A track's edges, at the start before any run: the blocked colour, not an unset (clear) one.
public class LevelEdgeTests : IClassFixture<GameScene>
{
	[Fact]
	public void AtTheStartTheEdgesShowTheBlockedColour()
	{
		System.Reflection.BindingFlags own = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
		LevelEdge edge = (LevelEdge)typeof(Track).GetField("levelEdge", own).GetValue(LevelManager.GetTrack(0));
		Renderer left = (Renderer)typeof(LevelEdge).GetField("leftEdge", own).GetValue(edge);
		Assert.Equal((Color)typeof(LevelEdge).GetField("blockedColor", own).GetValue(edge), left.sharedMaterial.color);
		Assert.True(edge.IsBlocking());
	}
}
