using System.Reflection;
using UnityEngine;
using Xunit;

// The scene's CustomisationManager and its data; each test sets the items it looks at.
public class CustomisationTests : IClassFixture<GameScene>
{
	static T Get<T>(string field)
	{
		return (T)typeof(CustomisationManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CustomisationManager.Instance);
	}

	static CustomisationAsset Character(int i) { return Get<CustomisationAsset[]>("characters")[i]; }
	static CustomisationAsset Trail(int i) { return Get<CustomisationAsset[]>("trails")[i]; }
	static ThemeAsset Theme(int i) { return Get<ThemeAsset[]>("themes")[i]; }
	// The first alert of each kind: new unlock, character, trail, theme.
	static bool Alert(string field) { return Get<GameObject[]>(field)[0].activeSelf; }

	// Every item a distance unlock out of reach (total distance is 0 on a new device).
	public CustomisationTests()
	{
		Settings.HumbleBundle = false;
		for (int i = 0; i < 32; i++) Reset(Character(i));
		for (int i = 0; i < 10; i++) Reset(Trail(i));
		for (int i = 0; i < 7; i++) Reset(Theme(i));
	}

	static void Reset(CustomisationAsset item)
	{
		item.lockState = LockState.Locked;
		item.unlockCondition = UnlockCondition.Distance;
		item.distance = 1000;
	}

	[Fact]
	public void SavedLockStatesComeBackOnLoad()
	{
		CustomisationManager.SetLockState((Characters)1, LockState.Unlocked);
		CustomisationManager.SetLockState((Characters)31, LockState.Unlockable);
		CustomisationManager.SetLockState((TrailType)9, LockState.Unlocked);
		CustomisationManager.SetLockState((Themes)6, LockState.Unlocked);
		CustomisationManager.SaveCustomisables();
		Assert.Equal(":c:0" + "2" + new string('0', 29) + "1" + ":t:" + new string('0', 9) + "2" + ":z:" + new string('0', 6) + "2",
			PlayerPrefs.GetString("customise"));

		CustomisationManager.SetLockState((Characters)1, LockState.Locked);
		CustomisationManager.SetLockState((Characters)31, LockState.Locked);
		CustomisationManager.SetLockState((TrailType)9, LockState.Locked);
		CustomisationManager.SetLockState((Themes)6, LockState.Locked);
		CustomisationManager.SetLockState((Characters)2, LockState.Unlocked);
		CustomisationManager.LoadCustomisables();

		Assert.Equal(LockState.Unlocked, CustomisationManager.GetLockState((Characters)1));
		Assert.Equal(LockState.Unlockable, CustomisationManager.GetLockState((Characters)31));
		Assert.Equal(LockState.Locked, CustomisationManager.GetLockState((Characters)2));
		Assert.Equal(LockState.Unlocked, CustomisationManager.GetLockState((TrailType)9));
		Assert.Equal(LockState.Unlocked, CustomisationManager.GetLockState((Themes)6));
		// An Unlockable character raises the new-unlock and character alerts only.
		Assert.True(Alert("newUnlockAlerts"));
		Assert.True(Alert("characterUnlockAlerts"));
		Assert.False(Alert("trailUnlockAlerts"));
		Assert.False(Alert("themeUnlockAlerts"));
	}

	[Fact]
	public void CheckUnlocksOnLoadUnlocksDistanceZeroAndMarksMetConditions()
	{
		Trail(3).distance = 0;
		Character(7).unlockCondition = UnlockCondition.Special;
		Character(7).dateOrSpecial = Themes.Humble;
		CustomisationManager.SaveCustomisables();

		Settings.HumbleBundle = true;
		CustomisationManager.LoadCustomisables();

		// Distance 0: unlocked outright, without an alert.
		Assert.Equal(LockState.Unlocked, CustomisationManager.GetLockState((TrailType)3));
		Assert.False(Alert("trailUnlockAlerts"));
		// A met condition: Unlockable, left to the player, with its alerts.
		Assert.Equal(LockState.Unlockable, CustomisationManager.GetLockState((Characters)7));
		Assert.True(Alert("newUnlockAlerts"));
		Assert.True(Alert("characterUnlockAlerts"));
		// Out of reach: still Locked.
		Assert.Equal(LockState.Locked, CustomisationManager.GetLockState((Characters)8));
		Assert.Equal(LockState.Locked, CustomisationManager.GetLockState((TrailType)4));
	}
}
