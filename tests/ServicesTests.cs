/*
 * Checks the game's service wrappers for ads, cross-promotion, sign-in with leaderboards and
 * achievements, messages, sharing, analytics and in-app purchase. The first four tests start the
 * player as its own process through PlayerRun, then read the order of its printed lines with
 * After, each search starting at the previous match. The other tests call the wrappers directly on
 * the shared GameScene fixture and capture what they print with Printed or scene.Run. They put
 * back what they change, such as prefs, Settings.Premium, the wrapper instance, the analytics
 * object and the time scale, so that later tests find the process as before. PremiumTests has a
 * class and fixture of its own for the purchase it makes and consumes.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// Ads, cross-promotion, sign-in with leaderboards and achievements, messages, sharing and
// analytics, through the plugin stand-ins; then the rules they rest on, in-process on the game's scene.
public class ServicesTests : IClassFixture<GameScene>
{
	// A first run: the tutorial stops the moon at height 40 until Confirm, then the moon flies on untouched
	// until it dies and the end screen opens.
	const string Run = "press Space; wait 0.1; release Space; wait 7; press Space; wait 0.1; release Space; wait 25";

	readonly GameScene scene;

	/// <summary>
	/// Runs before each test of the class on the shared fixture. The short wait lets the scene see
	/// the released keys for at least one frame.
	/// </summary>
	public ServicesTests(GameScene scene)
	{
		this.scene = scene;
		// A key that an earlier, failed test left held would start a run from the menus.
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			Input.SetKey(key, false);
		scene.Run("wait 0.1");
	}

	// What the game prints while the action runs.
	string Printed(Action action)
	{
		// Notes where the captured output ends before the action runs, so only the text the action
		// prints is returned. scene.Run does the same around a script.
		int start = scene.Output.GetStringBuilder().Length;
		action();
		return scene.Output.ToString().Substring(start);
	}

	static int After(string output, string text, int from)
	{
		// Returning the start of the match lets the next call search from there, so a chain of
		// After calls checks order and not just presence. On a miss, the failure message names the
		// offset and the missing text.
		int i = output.IndexOf(text, from, StringComparison.Ordinal);
		Assert.True(i >= 0, "missing after " + from + ": " + text);
		return i;
	}

	[Fact]
	public void BannerOnTheMenusAndAnInterstitialOnTheFirstEndScreen_ThenInputAndReplayCachesAnother()
	{
		using (PlayerRun player = new PlayerRun())
		{
			string o = player.Run("wait 2; " + Run + "; look; click Replay; wait 0.5");
			// The expected order is the banner on the menu, the end screen, the interstitial, the
			// banner shown again while the interstitial is up, and the close reported first by the
			// plugin and then by the Ads delegate.
			int i = After(o, "AdMob banner 1 shown", 0);
			i = After(o, "screen: MainMenu", i);
			i = After(o, "screen: EndLevelScreen", i);
			i = After(o, "AdMob interstitial shown", i);
			i = After(o, "CALVAVEX Ads: Showing Banner", i);
			i = After(o, "AdMob interstitial closed", i);
			i = After(o, "Ads.OnClose Delegate Called", i);
			i = After(o, "button: Replay", i);
			// The click reaches Replay (input is back), which caches a new interstitial as one was shown.
			i = After(o, "CALVAVEX Ads: Caching Interstitial - AdMob", i);
			After(o, "screen: GameScreen", i);
			// A click that meets locked input prints "input is off", as the cross-promotion test
			// below shows, so none may appear here.
			Assert.DoesNotContain("input is off", o);
			Assert.DoesNotContain("Exception", o);
		}
	}

	[Fact]
	public void OnALaterStartTheCrossPromotionOpensWhenFocusComesBackAfter30s_AndEscapeClosesIt()
	{
		using (PlayerRun player = new PlayerRun())
		{
			// As an earlier start leaves the prefs once focus came back to it.
			File.WriteAllText(player.Prefs, "int\tCrossPromoTimeFirst\t1\n");
			// Focus stays off for 31 s, past the 30 s that a focus loss must last before the
			// promotion opens when focus returns.
			string o = player.Run("wait 2; focus off; wait 31; focus on; wait 1; look; press Escape; wait 0.1; release Escape; wait 1; look");
			int i = After(o, "Checking for cross promotions: https://ads.studio.example/banners/banner.png", 0);
			// While the panel is open, the menu banner is hidden, and it is shown again once the
			// panel closes.
			i = After(o, "AdMob banner 1 hidden", i);
			i = After(o, "cross-promotion banner open", i);
			i = After(o, "AdMob banner 1 shown", i);
			// Escape closed the panel, not the game: the second look still shows the main menu.
			i = After(o, "menu: MainMenu", i);
			Assert.DoesNotContain("cross-promotion banner open", o.Substring(i));
			// The view time is written to the prefs file as a string entry.
			Assert.Contains("string\tCrossPromoTime\t", File.ReadAllText(player.Prefs));
		}
	}

	[Fact]
	public void LeaderboardsAndAchievementsShowFromTheMainMenuSettingsAndTheEndScreen()
	{
		using (PlayerRun player = new PlayerRun())
		{
			// Leaderboards and achievements are first opened from the main menu and Settings,
			// before any run, so they show no score and locked achievements. After the run submits
			// its score, the end screen's leaderboard shows that score.
			string o = player.Run("wait 2; click OpenLeaderboards; wait 0.5; click OpenSettings; wait 2; click OpenAchievements; wait 0.5; click BackToMain; wait 2; "
				+ Run + "; click OpenLeaderboards; wait 0.5");
			int i = After(o, "Google Play: signed in", 0);
			i = After(o, "CALVAVEX Achievements: Connection Successful", i);
			i = After(o, "Google Play leaderboards:\n  LEADERBOARD_ID_BEST_DISTANCE: no score", i);
			i = After(o, "Google Play achievements:\n  ACHIEVEMENT_ID_MINI_SPRINT: locked", i);
			i = After(o, "Submitting score: ", i);
			// Cuts the score out of the submit line. 18 is the length of "Submitting score: ", and
			// the number runs to the next newline, so "Submitting score: 123" yields "123".
			string score = o.Substring(i + 18, o.IndexOf('\n', i) - i - 18);
			i = After(o, "submitted to LEADERBOARD_ID_BEST_DISTANCE (best " + score + ")", i);
			After(o, "Google Play leaderboards:\n  LEADERBOARD_ID_BEST_DISTANCE: " + score, i);
			Assert.DoesNotContain("No achievement defined", o);
		}
	}

	[Fact]
	public void SavedToTheGalleryWithItsMessageAnsweredAndShared_WithTheirAnalytics()
	{
		using (PlayerRun player = new PlayerRun())
		{
			// The first "answer CLOSED" replies to the saved-image message. The second finds no
			// dialog open after sharing, which the "no dialog is open" check below relies on.
			string o = player.Run("wait 2; " + Run + "; click SaveToCameraRoll; wait 0.5; answer CLOSED; click Share; wait 0.5; answer CLOSED");
			int i = After(o, "Analytics screen: main-menu", 0);
			i = After(o, "Analytics screen: game-start", i);
			i = After(o, "Analytics event: Game / Complete / Score = ", i);
			i = After(o, "Save to gallery: Screenshot", i);
			i = After(o, "Dialog \"Image Saved\": Image saved to camera roll [Close]", i);
			i = After(o, "Analytics event: Social / PhotoSaved", i);
			i = After(o, "Dialog \"Image Saved\" answered CLOSED", i);
			i = After(o, "CALVAVEX Messages: Message Closed", i);
			// The share text is matched as a pattern, because the score in it changes from run to
			// run.
			Assert.Matches("Share \"Share your score...\": subject \"[^\"]+\", text \"I just scored \\d+ playing ", o);
			i = After(o, "Share \"Share your score...\"", i);
			After(o, "Analytics event: Social / Share", i);
			Assert.Contains("answer: no dialog is open", o);
			// The player writes both images into its --out folder, and each image must be
			// non-empty.
			Assert.True(new FileInfo(Path.Combine(player.Folder, "Screenshot.png")).Length > 0);
			Assert.True(new FileInfo(Path.Combine(player.Folder, "Share.png")).Length > 0);
		}
	}

	// Shows the end screen for a run of that raw distance, as the end of a run does; true if an
	// interstitial showed.
	bool EndScreenAfter(float distance)
	{
		SinglePlayerStatsManager.RecordScores(distance);
		// The score is recorded before the switch, so the end screen reads this distance. Only the
		// switch itself is captured by Printed, between the two script waits. BackToMain then
		// leaves the main menu ready for the next call.
		string o = scene.Run("wait 0.5") + Printed(() => UIStateManager.SwitchScreen(UIMenus.EndLevelScreen)) + scene.Run("wait 2");
		scene.Run("click BackToMain; wait 2");
		Assert.Equal(UIMenus.MainMenu, UIStateManager.CurrentMenu);
		bool shown = o.Contains("AdMob interstitial shown");
		if (shown)
			Assert.True(o.IndexOf("Ads.OnClose Delegate Called") > o.IndexOf("AdMob interstitial closed"));
		return shown;
	}

	[Fact]
	public void AnInterstitialShowsEveryFourCountedRuns_RunsUnder15DontCount_AndNoneWhenPremium()
	{
		EndLevelMenu.interstitialCounter = 0;
		// Trace from a counter of 0: the 200 run (20 shown units) shows an ad and counts 1. The 50
		// run (5 units) does not count. Three more 200 runs take the counter to 4 without an ad.
		// The 150 run (15 units) counts and shows the next ad.
		Assert.True(EndScreenAfter(200f));
		// 5 shown units does not count: the counter stays at 1.
		Assert.False(EndScreenAfter(50f));
		Assert.False(EndScreenAfter(200f));
		Assert.False(EndScreenAfter(200f));
		Assert.False(EndScreenAfter(200f));
		Assert.Equal(4, EndLevelMenu.interstitialCounter);
		Assert.True(EndScreenAfter(150f));
		// After resetting to 0, the next run would show an ad, so an empty result here can only
		// come from Premium.
		EndLevelMenu.interstitialCounter = 0;
		Settings.Premium = true;
		try
		{
			Assert.False(EndScreenAfter(200f));
		}
		finally
		{
			// Premium is a static setting that outlives the test, so it is cleared even if the
			// assertion fails.
			Settings.Premium = false;
		}
	}

	[Fact]
	public void CrossPromotion_FirstTimeAndCooldownAndShortFocusLossKeepItShut_TapsOnTheCrossAndTheBanner_FormatURL()
	{
		// FormatURL adds the secure scheme to a bare address, replaces a plain http scheme with
		// it, keeps an address that already has it, and leaves an empty string empty.
		Assert.Equal("https://ads.example/a.png", CALVAVEX_CrossPromotion.FormatURL("ads.example/a.png"));
		Assert.Equal("https://ads.example/a", CALVAVEX_CrossPromotion.FormatURL("http://ads.example/a"));
		Assert.Equal("https://ads.example/a", CALVAVEX_CrossPromotion.FormatURL("https://ads.example/a"));
		Assert.Equal("", CALVAVEX_CrossPromotion.FormatURL(""));

		// Clearing both prefs makes CreateCrossPromotion treat this as the first start of the app.
		PlayerPrefs.SetInt("CrossPromoTimeFirst", 0);
		PlayerPrefs.SetString("CrossPromoTime", "");
		Assert.Contains("First time app started", Printed(CALVAVEX_CrossPromotion.CreateCrossPromotion));
		// Focus back within 30 s opens nothing.
		Assert.DoesNotContain("Cross Promotion: Create", scene.Run("focus off; wait 1; focus on; wait 1"));

		try
		{
			OpenedCrossPromotionIsTappedOnTheBannerThenOnTheCross();
		}
		finally
		{
			// An open panel would stop time for every later test.
			CALVAVEX_CrossPromotion.Abort();
			scene.Run("wait 1");
		}
		// A time scale of 1 shows that the Abort and the frame after it restored normal time.
		Assert.Equal(1f, Time.timeScale);
	}

	void OpenedCrossPromotionIsTappedOnTheBannerThenOnTheCross()
	{
		CALVAVEX_CrossPromotion.CreateCrossPromotion();
		scene.Run("wait 1");
		// While the panel is open, timeScale is 0 and menu clicks are refused.
		Assert.True(CALVAVEX_CrossPromotion.IsBannerOpen);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("click: input is off", scene.Run("click OpenSettings"));
		// A tap in the middle of the screen lands on the banner image. It opens the store page,
		// closes the panel and brings timeScale back to 1.
		string o = scene.Run("press Mouse0 " + Screen.width / 2 + " " + Screen.height / 2 + "; wait 0.1; release Mouse0; wait 1");
		Assert.Contains("Opened link to cross promotion\nhttps://store.example/apps/another-game", o);
		Assert.Contains("OpenURL: https://store.example/apps/another-game", o);
		Assert.False(CALVAVEX_CrossPromotion.IsBannerOpen);
		Assert.Equal(1f, Time.timeScale);

		// The view time is kept: within 24 hours nothing opens and the view time stays; 25 hours later it
		// opens, unless aborted while its image loads.
		Assert.NotEqual("", PlayerPrefs.GetString("CrossPromoTime"));
		// Right after a view, the cooldown is running.
		Assert.Contains("Cooldown remaining", Printed(CALVAVEX_CrossPromotion.CreateCrossPromotion) + scene.Run("wait 1"));
		// An hour-old view time, written in invariant format, is still inside the 24 hour
		// cooldown. A refused attempt must leave it unchanged.
		string viewed = DateTime.UtcNow.AddHours(-1).ToString(CultureInfo.InvariantCulture);
		PlayerPrefs.SetString("CrossPromoTime", viewed);
		Assert.Contains("Cooldown remaining", Printed(CALVAVEX_CrossPromotion.CreateCrossPromotion) + scene.Run("wait 1"));
		Assert.False(CALVAVEX_CrossPromotion.IsBannerOpen);
		Assert.Equal(viewed, PlayerPrefs.GetString("CrossPromoTime"));
		// A view time 25 hours back is past the cooldown. The Abort right after the create call
		// stops the panel before it opens, and the second create call then opens it.
		PlayerPrefs.SetString("CrossPromoTime", DateTime.UtcNow.AddHours(-25).ToString(CultureInfo.InvariantCulture));
		CALVAVEX_CrossPromotion.CreateCrossPromotion();
		CALVAVEX_CrossPromotion.Abort();
		scene.Run("wait 1");
		Assert.False(CALVAVEX_CrossPromotion.IsBannerOpen);
		CALVAVEX_CrossPromotion.CreateCrossPromotion();
		scene.Run("wait 1");
		Assert.True(CALVAVEX_CrossPromotion.IsBannerOpen);

		// The cross sits in the banner's lower left corner.
		Transform cross = CALVAVEX_CrossPromotion.Instance.transform.GetChild(0).GetChild(2);
		// Maps the cross's world position to screen pixels through the panel's own camera, then
		// checks that it falls in the lower left quarter.
		Vector3 p = CALVAVEX_CrossPromotion.Instance.GetComponent<Camera>().WorldToScreenPoint(cross.position);
		Assert.True(p.x < Screen.width / 4 && p.y < Screen.height / 4);
		// Invariant formatting keeps the decimal point a dot, so the coordinates in the script
		// read the same under any culture.
		o = scene.Run(FormattableString.Invariant($"press Mouse0 {p.x} {p.y}; wait 0.1; release Mouse0; wait 1"));
		// Tapping the cross closes the panel without opening a link and leaves the main menu in
		// place.
		Assert.Contains("Closed without openning link.", o);
		Assert.DoesNotContain("OpenURL", o);
		Assert.False(CALVAVEX_CrossPromotion.IsBannerOpen);
		Assert.Equal(UIMenus.MainMenu, UIStateManager.CurrentMenu);
	}

	const string Board = "LEADERBOARD_ID_BEST_DISTANCE";
	// No game code unlocks this one: using it leaves the others to the tests of the runs.
	const string Door = "ACHIEVEMENT_ID_LOCK_THE_DOOR";

	[Fact]
	public void SignIn_LogoutStopsTheSilentSignIn_ShowCallsConnectFirst_LoginBringsUnlocksAndScoresBack()
	{
		// Before Init has made the wrapper, a call reports no connection.
		CALVAVEX_ScoresAndAchievements wrapper = NoWrapperYet.Swap(null);
		// With null swapped in, the static calls find no instance. The finally block puts the real
		// instance back for the rest of this test and for later tests.
		try
		{
			Assert.False(CALVAVEX_ScoresAndAchievements.IsConnected());
			Assert.Contains("Submit Score - No Connection", Printed(() => CALVAVEX_ScoresAndAchievements.SubmitScore(Board, 5)));
		}
		finally
		{
			NoWrapperYet.Swap(wrapper);
		}
		Assert.True(CALVAVEX_ScoresAndAchievements.IsConnected());
		bool loggedOut = false;
		// Logout reports through its callback and writes 0 to GPG_AutoSignin. The default of 1
		// passed to GetInt means a missing key would read as signed in.
		CALVAVEX_ScoresAndAchievements.Logout(() => loggedOut = true);
		Assert.True(loggedOut);
		Assert.Equal(0, PlayerPrefs.GetInt("GPG_AutoSignin", 1));

		// A start after logging out stays signed out; nothing reaches the store.
		Assert.Contains("Aborting authentication", Printed(() => CALVAVEX_ScoresAndAchievements.Init()));
		Assert.False(CALVAVEX_ScoresAndAchievements.IsConnected());
		Assert.Contains("Unlock Achievement - No Connection", Printed(() => CALVAVEX_ScoresAndAchievements.UnlockAchievement(Door)));
		// GetScore gives -1 while signed out, as it does later for an unknown board.
		Assert.Equal(-1, CALVAVEX_ScoresAndAchievements.GetScore(Board));

		// Showing connects first, then shows.
		string o = Printed(() => CALVAVEX_ScoresAndAchievements.ShowAchievements());
		// Each Show call is made while signed out, after a Logout, so the sign-in it triggers must
		// print before the list, and GPG_AutoSignin goes back to 1.
		Assert.True(o.IndexOf("Google Play achievements:") > o.IndexOf("Google Play: signed in"));
		Assert.Equal(1, PlayerPrefs.GetInt("GPG_AutoSignin", 1));
		CALVAVEX_ScoresAndAchievements.Logout();
		o = Printed(() => CALVAVEX_ScoresAndAchievements.ShowLeaderboard(Board, LeaderboardScope.AllTime));
		Assert.True(o.IndexOf("Google Play leaderboards:") > o.IndexOf("Google Play: signed in"));
		CALVAVEX_ScoresAndAchievements.Logout();
		Assert.Contains("Google Play leaderboards:", Printed(CALVAVEX_ScoresAndAchievements.ShowAllLeaderboards));

		CALVAVEX_ScoresAndAchievements.Logout();
		bool? connected = null;
		// Login passes true to its callback on success. After that, an unlock and the best score
		// reach the store, and revealing an achievement or showing a board prints no warning.
		CALVAVEX_ScoresAndAchievements.Login(ok => connected = ok);
		Assert.True(connected);
		Assert.Equal(1, PlayerPrefs.GetInt("GPG_AutoSignin", 1));
		Assert.DoesNotContain("No achievement defined", Printed(() => CALVAVEX_ScoresAndAchievements.UnlockAchievement(Door)));
		Assert.True(CALVAVEX_ScoresAndAchievements.IsAchievementUnlocked(Door));
		Assert.NotEqual(-1, CALVAVEX_ScoresAndAchievements.GetScore(Board));
		Assert.DoesNotContain("Warning", Printed(() => CALVAVEX_ScoresAndAchievements.RevealAchievement("ACHIEVEMENT_ID_MINI_SPRINT")));
		Assert.Contains("Google Play leaderboard " + Board, Printed(() => CALVAVEX_ScoresAndAchievements.ShowLeaderboard(Board, LeaderboardScope.AllTime)));
	}

	[Fact]
	public void SubmitScoreKeepsTheBetterScore_AndAchievementValuesAreKeptInPrefs()
	{
		// Above any run's score, so other tests' runs don't matter.
		CALVAVEX_ScoresAndAchievements.SubmitScore(Board, 100120);
		// A lower score leaves 100120 as the best, both in the printed line and in GetScore.
		Assert.Contains("(best 100120)", Printed(() => CALVAVEX_ScoresAndAchievements.SubmitScore(Board, 100090)));
		Assert.Equal(100120, CALVAVEX_ScoresAndAchievements.GetScore(Board));
		Assert.Equal(-1, CALVAVEX_ScoresAndAchievements.GetScore("NO_SUCH_BOARD"));

		Settings.GameMode = GameMode.SinglePlayer;
		string o = Printed(() => AchievementManager.UnlockAchievement(Achievements.LockTheDoor));
		Assert.Contains("Analytics event: Achievements / Unlocked / LockTheDoor", o);
		// The unlock is stored under "Achievement_" plus the wrapper's ID, and the wrapper sees it
		// too.
		Assert.Equal(1, PlayerPrefs.GetInt("Achievement_" + Door));
		Assert.True(AchievementManager.IsAchievementUnlocked(Achievements.LockTheDoor));
		Assert.True(CALVAVEX_ScoresAndAchievements.IsAchievementUnlocked(Door));

		// The next start (the achievements made anew) loads the unlock.
		typeof(AchievementManager).GetField("achievements", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		// Setting the private static field to null by reflection makes InitAchievements build the
		// list again, and the rebuilt list reads the unlock back from the prefs.
		AchievementManager.InitAchievements();
		Assert.True(AchievementManager.IsAchievementUnlocked(Achievements.LockTheDoor));
	}

	[Fact]
	public void WithoutItsAnalyticsObjectInTheScene_AnalyticsIsNotConnectedAndDropsEvents()
	{
		// Destroy takes effect at the end of the frame, so the wait removes the object before Init
		// looks for it.
		UnityEngine.Object.Destroy(UnityEngine.Object.FindObjectOfType<GoogleAnalyticsV4>().gameObject);
		scene.Run("wait 0.1");
		try
		{
			CALVAVEX_Analytics.Init("id");
			Assert.False(CALVAVEX_Analytics.IsConnected);
			Assert.Contains("Analytics not connected", Printed(() => CALVAVEX_Analytics.LogEvent("Game", "Start")));
		}
		finally
		{
			// The finally block puts a new analytics object in the scene and initialises again, so
			// later tests log events as before.
			new GameObject("GoogleAnalyticsV4").AddComponent<GoogleAnalyticsV4>();
			CALVAVEX_Analytics.Init("id");
		}
		Assert.Contains("Analytics event: Game / Start", Printed(() => CALVAVEX_Analytics.LogEvent("Game", "Start")));
	}

	[Fact]
	public void MessagesAndDialoguesReportTheirOwnAnswers()
	{
		bool closed = false;
		bool? yes = null;
		// Each dialog answers through the callback it was given. The message accepts only CLOSED
		// and refuses YES, and neither callback fires until a valid answer arrives.
		CALVAVEX_Messages.ShowDialogue("Quit?", "Really?", "Yes", "No", ok => yes = ok);
		scene.Run("answer YES");
		Assert.True(yes);
		yes = null;
		CALVAVEX_Messages.ShowMessage("Hello", "A message", "Close", () => closed = true);
		Assert.Contains("cannot be answered YES", scene.Run("answer YES"));
		scene.Run("answer CLOSED");
		// The message's own callback, not the earlier dialogue's.
		Assert.True(closed);
		Assert.Null(yes);
		CALVAVEX_Messages.ShowDialogue("Quit?", "Really?", "Yes", "No", ok => yes = ok);
		scene.Run("answer NO");
		Assert.False(yes);
	}

	[Fact]
	public void ShareViaEmailMailsTheTextAndImage_AndNoImageIsSavedToTheGallery()
	{
		// A fresh temporary folder receives the mailed image. The finally block clears
		// OutputFolder and deletes the folder whatever happened.
		string folder = Path.Combine(Path.GetTempPath(), "services-test-" + Guid.NewGuid().ToString("N"));
		AndroidSocialGate.OutputFolder = folder;
		try
		{
			string o = Printed(() => CALVAVEX_Sharing.ShareViaEmail("friend@example.com", "My score", "I scored 20", new Texture2D(4, 4)));
			Assert.Contains("Mail \"Send Mail...\" to \"friend@example.com\": subject \"My score\", text \"I scored 20\"", o);
			Assert.True(File.Exists(Path.Combine(folder, "Mail.png")));
			// Saving without a texture is refused before anything reaches the gallery.
			o = Printed(() => CALVAVEX_Sharing.SaveToPhotoGallery(null));
			Assert.Contains("Save Image - No image to save", o);
			Assert.DoesNotContain("Save to gallery", o);
		}
		finally
		{
			AndroidSocialGate.OutputFolder = "";
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
		}
	}

	[Fact]
	public void RateRequestsStopAfterThree_AndOnceRated_TheCountAndFlagKeptInPrefs()
	{
		// Both prefs start at 0, so the count begins fresh.
		PlayerPrefs.SetInt("CALVAVEX_Messages_RateCount", 0);
		PlayerPrefs.SetInt("CALVAVEX_Messages_Rated", 0);
		CALVAVEX_Messages.RateResponse? response = null;
		// Each REMIND answer raises the stored count by one. After three, the plain request is
		// refused and the count stays at 3.
		for (int n = 1; n <= 3; n++)
		{
			Assert.True(CALVAVEX_Messages.ShowRateGameMessage("Rate us", "Please", false, false, r => response = r));
			scene.Run("answer REMIND");
			Assert.Equal(CALVAVEX_Messages.RateResponse.AskAgainLater, response);
			Assert.Equal(n, PlayerPrefs.GetInt("CALVAVEX_Messages_RateCount"));
		}
		Assert.False(CALVAVEX_Messages.ShowRateGameMessage("Rate us", "Please"));
		Assert.Equal(3, PlayerPrefs.GetInt("CALVAVEX_Messages_RateCount"));

		// With true as the third argument, the request still shows after three reminders.
		// Answering RATED opens the store page and stores the rated flag, and from then on even
		// that request is refused.
		Assert.True(CALVAVEX_Messages.ShowRateGameMessage("Rate us", "Please", true, false, r => response = r));
		Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.game", scene.Run("answer RATED"));
		Assert.Equal(CALVAVEX_Messages.RateResponse.Rated, response);
		Assert.Equal(1, PlayerPrefs.GetInt("CALVAVEX_Messages_Rated"));
		Assert.False(CALVAVEX_Messages.ShowRateGameMessage("Rate us", "Please", true));
		// No dialog opened, so there is nothing to answer.
		Assert.Contains("answer: no dialog is open", scene.Run("answer RATED"));
	}
}

// Reaches the wrapper's instance, as the game's start finds it before Init.
class NoWrapperYet : CALVAVEX_ScoresAndAchievements
{
	public static CALVAVEX_ScoresAndAchievements Swap(CALVAVEX_ScoresAndAchievements wrapper)
	{
		// As a subclass, this reaches the base's Instance. Swap returns the instance it replaced
		// so the caller can restore it.
		CALVAVEX_ScoresAndAchievements old = Instance;
		Instance = wrapper;
		return old;
	}
}

// Premium: only a test's own call on the billing stand-in makes the purchase succeed. A class of its own, so
// the purchase (consumed at the end) meets no other test's scene.
public class PremiumTests : IClassFixture<GameScene>
{
	readonly GameScene scene;

	public PremiumTests(GameScene scene)
	{
		this.scene = scene;
	}

	[Fact]
	public void RemoveAdsFailsUnpaid_ThenABoughtRemoveAdsDropsTheBannerAndItsButton_AndTheNextStartShowsPremium()
	{
		// Before any purchase, restoring succeeds and consuming the product fails.
		bool? restored = null, consumed = null;
		CALVAVEX_IAP.RestorePurchases(ok => restored = ok);
		Assert.True(restored);
		CALVAVEX_IAP.ConsumeProduct(Settings.IAP_Remove_Ads, ok => consumed = ok);
		Assert.False(consumed);

		// An unpaid click fails, which leaves the RemoveAds button in place and Premium off.
		string o = scene.Run("click RemoveAds; wait 1; look");
		Assert.Contains("purchase of iap_remove_ads failed", o);
		Assert.Contains("button: RemoveAds", o);
		Assert.False(Settings.Premium);

		// Only this call makes the next purchase succeed. The finally block consumes the purchase
		// again, so the store holds nothing for later tests.
		AndroidInAppPurchaseManager.SucceedNextPurchaseForTest();
		try
		{
			o = scene.Run("click RemoveAds; wait 1; look");
			Assert.Contains("iap_remove_ads purchased (test)", o);
			Assert.Contains("Settings -> SetAdsRemoved", o);
			Assert.Matches("AdMob banner \\d+ destroyed", o);
			Assert.DoesNotContain("button: RemoveAds", o);
			Assert.True(Settings.Premium);
			// Going to Settings and back to the menu brings no banner back after the purchase.
			Assert.DoesNotMatch("AdMob banner \\d+ shown", scene.Run("click OpenSettings; wait 2; click BackToMain; wait 2"));

			// Quit (which writes the prefs) and start again, with ads on as at any start: the prefs and the
			// store's inventory hold the purchase, so the banner stays away and the version label says so.
			PlayerPrefs.Save();
			CALVAVEX_Ads.SetAdsEnabled(true);
			// LoadLevel rebuilds the scene through the fixture's handler, which keeps the same
			// prefs file.
			Application.LoadLevel(0);
			o = scene.Run("wait 2; look");
			Assert.Contains("Is Product Purchased - Product 'iap_remove_ads: Yes", o);
			Assert.DoesNotContain("button: RemoveAds", o);
			Assert.DoesNotMatch("AdMob banner \\d+ shown", o);
			Assert.Contains("label Version: v2.1 / PREMIUM", scene.Run("click OpenSettings; wait 2; look"));
		}
		finally
		{
			// The finally block undoes the purchase, the ads setting and Premium even after a
			// failure. consumed becomes true because a bought product can be consumed.
			CALVAVEX_IAP.ConsumeProduct(Settings.IAP_Remove_Ads, ok => consumed = ok);
			CALVAVEX_Ads.SetAdsEnabled(true);
			Settings.Premium = false;
		}
		Assert.True(consumed);
	}
}
