/*
 * Applies a trail choice: selecting stores it in settings, logs an analytics event and promotes an
 * unlockable trail to unlocked. Refreshing reads the stored lock state and reselects the button
 * when its trail is the player's current one.
 */
using UnityEngine;

public class TrailButton : CustomiseButton {

	public TrailType myTrail;
	
	public override void ButtonSelected()
	{
		Debug.Log("Trail changed: " + System.Enum.GetName(typeof(TrailType), myTrail));

		Settings.PlayerTrail = myTrail;
		CALVAVEX_Analytics.LogEvent("Trail", "Customise", System.Enum.GetName(typeof(TrailType), myTrail));

		if(lockState == LockState.Unlockable)
		{
			//Unlock!
			CustomisationManager.SetLockState(myTrail, LockState.Unlocked);
			RefreshLockedState();
		}
	}

	public override void RefreshLockedState()
	{
		lockState = CustomisationManager.GetLockState(myTrail);

		base.RefreshLockedState();

		if(myTrail == Settings.PlayerTrail)
			buttonObject.Select(true);
	}

	public override void SetLockedState(LockState newState)
	{
		CustomisationManager.SetLockState(myTrail, newState);
		RefreshLockedState();
	}
}
