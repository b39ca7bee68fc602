using System.Reflection;
using UnityEngine;
using Xunit;

// One CustomisationManager for the whole class, its serialized arrays filled before Awake as a scene load does.
// Every item starts as a distance unlock out of reach (total distance is 0), so CheckUnlocks leaves it Locked.
public class CustomisationScene
{
	public readonly GameObject[] alerts = new GameObject[4];

	public CustomisationScene()
	{
		PlayerPrefs.FilePath = null;
		PlayerPrefs.SetString("customise", "");
		EngineLoop.BeginScene();
		var manager = new GameObject("Customisation", typeof(CustomisationManager)).GetComponent<CustomisationManager>();
		Set(manager, "characters", Items(new CustomisationAsset[32]));
		Set(manager, "trails", Items(new CustomisationAsset[10]));
		Set(manager, "themes", Items(new ThemeAsset[7]));
		string[] alertFields = { "newUnlockAlerts", "characterUnlockAlerts", "trailUnlockAlerts", "themeUnlockAlerts" };
		for (int i = 0; i < 4; i++)
		{
			alerts[i] = new GameObject(alertFields[i]);
			Set(manager, alertFields[i], new[] { alerts[i] });
		}
		EngineLoop.EndScene();
	}

	static T[] Items<T>(T[] items) where T : CustomisationAsset, new()
	{
		for (int i = 0; i < items.Length; i++) items[i] = new T { assetName = "item" + i, distance = 1000 };
		return items;
	}

	static void Set(object target, string field, object value)
	{
		typeof(CustomisationManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	public static CustomisationAsset Character(int i) { return Get<CustomisationAsset[]>("characters")[i]; }
	public static CustomisationAsset Trail(int i) { return Get<CustomisationAsset[]>("trails")[i]; }
	public static ThemeAsset Theme(int i) { return Get<ThemeAsset[]>("themes")[i]; }
	static T Get<T>(string field)
	{
		return (T)typeof(CustomisationManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CustomisationManager.Instance);
	}
}

public class CustomisationTests : IClassFixture<CustomisationScene>
{
	readonly CustomisationScene scene;

	public CustomisationTests(CustomisationScene scene)
	{
		this.scene = scene;
		Settings.HumbleBundle = false;
		for (int i = 0; i < 32; i++) Reset(CustomisationScene.Character(i));
		for (int i = 0; i < 10; i++) Reset(CustomisationScene.Trail(i));
		for (int i = 0; i < 7; i++) Reset(CustomisationScene.Theme(i));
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
		Assert.True(scene.alerts[0].activeSelf);
		Assert.True(scene.alerts[1].activeSelf);
		Assert.False(scene.alerts[2].activeSelf);
		Assert.False(scene.alerts[3].activeSelf);
	}

	[Fact]
	public void CheckUnlocksOnLoadUnlocksDistanceZeroAndMarksMetConditions()
	{
		CustomisationScene.Trail(3).distance = 0;
		CustomisationScene.Character(7).unlockCondition = UnlockCondition.Special;
		CustomisationScene.Character(7).dateOrSpecial = Themes.Humble;
		CustomisationManager.SaveCustomisables();

		Settings.HumbleBundle = true;
		CustomisationManager.LoadCustomisables();

		// Distance 0: unlocked outright, without an alert.
		Assert.Equal(LockState.Unlocked, CustomisationManager.GetLockState((TrailType)3));
		Assert.False(scene.alerts[2].activeSelf);
		// A met condition: Unlockable, left to the player, with its alerts.
		Assert.Equal(LockState.Unlockable, CustomisationManager.GetLockState((Characters)7));
		Assert.True(scene.alerts[0].activeSelf);
		Assert.True(scene.alerts[1].activeSelf);
		// Out of reach: still Locked.
		Assert.Equal(LockState.Locked, CustomisationManager.GetLockState((Characters)8));
		Assert.Equal(LockState.Locked, CustomisationManager.GetLockState((TrailType)4));
	}
}
