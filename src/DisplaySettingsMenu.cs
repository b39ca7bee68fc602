/*
 * Lists up to eight of the screen's supported resolutions on buttons and applies the one a button
 * picks, reloading scene 0 when the size changes. Init builds the list once, ScreenOpening shows
 * one button per entry and hides the others, and SetResolution maps a clicked button back to an
 * entry through its name.
 */
using UnityEngine;
using System;

public class DisplaySettingsMenu : MenuBase {

	/// <summary>
	/// Set when a resolution button is pressed and cleared each time this menu opens; as a static
	/// it keeps its value across the scene reload.
	/// </summary>
	public static bool JustChangedResolution = false;

	[SerializeField]
	private UILabel[] resolutionButtonLabels;

	private Resolution[] resolutions;

	public override void Init() {
		base.Init();

		resolutions = Screen.resolutions;
		// Reversing puts the end of the reported list first, and the resize then keeps only those
		// first eight entries.
		Array.Reverse(resolutions);
		if (resolutions.Length > 8) {
			Array.Resize(ref resolutions, 8);
		}
	}

	protected override void ScreenOpening() {
		base.ScreenOpening();

		JustChangedResolution = false;
		for (int i = 0; i < resolutionButtonLabels.Length; ++i) {
			if (i < resolutions.Length) {
				resolutionButtonLabels[i].cachedTransform.parent.gameObject.SetActive(true);
				resolutionButtonLabels[i].text = resolutions[i].width + "x" + resolutions[i].height;
			} else {
				resolutionButtonLabels[i].cachedTransform.parent.gameObject.SetActive(false);
			}
		}
	}

	public void ToggleFullscreen() {
		Screen.fullScreen = !Screen.fullScreen;
	}

	public void SetResolution(GameObject button) {
		JustChangedResolution = true;
		// The button name must end in a two-digit, one-based number; a button named with "03" at
		// the end maps to resolutions[2].
		int index = int.Parse(button.name.Substring(button.name.Length-2)) - 1;
		if (resolutions[index].width != Screen.currentResolution.width || resolutions[index].height != Screen.currentResolution.height) {
			Screen.SetResolution(resolutions[index].width, resolutions[index].height, Screen.fullScreen, resolutions[index].refreshRate);
			Application.LoadLevel(0);
		}
	}

	public void BackToSettings() {
		UIStateManager.SwitchScreen(UIMenus.Settings);
	}

}
