/*
 * Applies a player's character choice from the customise menu: it stores the choice in settings,
 * logs an analytics event, promotes an unlockable character to unlocked and keeps the seasonal
 * theme in step with the seasonal characters. RefreshLockedState reads the stored lock state and
 * lets the base class update the shared button visuals. It then reselects the current character
 * and resizes the icon of any character that is not locked.
 */
using UnityEngine;

public class CharacterButton : CustomiseButton {

	public Characters myCharacter;

	public override void ButtonSelected()
	{
		Debug.Log("Character changed: " + System.Enum.GetName(typeof(Characters), myCharacter));

		Settings.PlayerCharacter = myCharacter;
		CALVAVEX_Analytics.LogEvent("Character", "Customise", System.Enum.GetName(typeof(Characters), myCharacter));

		if(lockState == LockState.Unlockable)
		{
			//Unlock!
			CustomisationManager.SetLockState(myCharacter, LockState.Unlocked);
			RefreshLockedState();
		}

		// Picking one of the three seasonal characters forces the matching theme. Picking any
		// other character while that theme is active falls back to Random, so the theme is dropped
		// when the player leaves those characters.
		if(myCharacter == Characters.Xmas2015Reindeer || myCharacter == Characters.Xmas2015Santa || myCharacter == Characters.Xmas2015SantaSki)
	    {
	        CustomisationManager.SetTheme( Themes.Xmas2015 );
	    }
	    else if(Settings.selectedTheme == Themes.Xmas2015)
	    {
	        CustomisationManager.SetTheme( Themes.Random );
	    }

	}

	public override void RefreshLockedState()
	{
		lockState = CustomisationManager.GetLockState(myCharacter);
		base.RefreshLockedState();

		if(myCharacter == Settings.PlayerCharacter)
			buttonObject.Select(true);

		if(lockState != LockState.Locked  && myCharacter != Characters.Random)
		{
			buttonObject.icon.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
			buttonObject.icon.bottomAnchor.absolute = -100;
			buttonObject.icon.height=200;

        	if(myCharacter == Characters.Xmas2015Reindeer || myCharacter == Characters.Xmas2015Santa || myCharacter == Characters.Xmas2015SantaSki)
        		buttonObject.bg.color = Colors.Xmas2015TextDark;
		}

	}

	public override void SetLockedState(LockState newState)
	{
		CustomisationManager.SetLockState(myCharacter, newState);
		RefreshLockedState();
	}
}
