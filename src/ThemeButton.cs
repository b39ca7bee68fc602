/*
 * Applies a theme choice: selecting sets the theme through the manager, logs an analytics event
 * and promotes an unlockable theme to unlocked. Refreshing reads the stored lock state and
 * reselects the button when its theme is the selected one.
 */
using UnityEngine;

public class ThemeButton : CustomiseButton {

	public Themes myTheme;

	public override void ButtonSelected()
	{
		Debug.Log("Theme changed: " + System.Enum.GetName(typeof(Themes), myTheme));

		CustomisationManager.SetTheme(myTheme);
		CALVAVEX_Analytics.LogEvent("Theme", "Customise", System.Enum.GetName(typeof(Themes), myTheme));

		if(lockState == LockState.Unlockable)
		{
			//Unlock!
			CustomisationManager.SetLockState(myTheme, LockState.Unlocked);
			RefreshLockedState();
		}
	}

	public override void RefreshLockedState()
	{
		lockState = CustomisationManager.GetLockState(myTheme);
		base.RefreshLockedState();

		if(myTheme == Settings.selectedTheme)
			buttonObject.Select(true);
	}

	public override void SetLockedState(LockState newState)
	{
		CustomisationManager.SetLockState(myTheme, newState);
		RefreshLockedState();
	}
}
