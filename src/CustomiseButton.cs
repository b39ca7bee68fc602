/*
 * Base class for a menu button that mirrors a lock state onto its CustomiseButtonObject;
 * subclasses supply which setting the button changes and where its lock state is stored. Init must
 * run first, since it wires the button object to this script and to its menu.
 */
using UnityEngine;

public abstract class CustomiseButton : MonoBehaviour {

	[SerializeField]
	public CustomiseButtonObject buttonObject;
	public LockState oldLockState = (LockState) (-1);
	public LockState lockState = (LockState) (-1);

	public bool IsHidden { get; private set; }

	public void Init(CustomiseMenu parentMenu)
	{
		buttonObject = GetComponent<CustomiseButtonObject>();
		buttonObject.menu = parentMenu;
		buttonObject.customiseButton = this;
	}

	public void Select(bool selected)
	{
		buttonObject.Select(selected);
	}

	public abstract void ButtonSelected();
	public abstract void SetLockedState(LockState newState);

	public virtual void RefreshLockedState()
	{
		if(lockState == oldLockState) return;

		IsHidden = lockState == LockState.Locked && buttonObject.asset.hideIfLocked;

		buttonObject.SetButtonLocked(lockState != LockState.Locked);
		buttonObject.SetButtonHighlight(false, lockState == LockState.Unlockable, buttonObject.menu.newlyUnlockedColour);
		buttonObject.SetRequirementText(lockState != LockState.Locked);
	}
}
