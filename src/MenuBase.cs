/*
 * Base for menu panels: SetScreenState moves a panel through Opening, Open, Closing and Closed,
 * and while open it offers arrow-key and controller navigation over a sorted list of button
 * sprites. Opening runs Init once, sets alpha 0 and rewinds tweens; Opened turns on mouse and
 * touch input and rebuilds the navigation list; Closing turns that input off; Closed hides the
 * panel. The selected sprite is dimmed and its label shown, and confirming runs that sprite's
 * TweenScale finish callbacks.
 */
using UnityEngine;
using System.Collections.Generic;


public class MenuBase : MonoBehaviour {

	protected bool navigableByKeyboard = true;

	private bool initialised = false;

	private UICamera uiCamera;
	private UITweener[] tweens;
	private UIButton[] buttons;
	private List<UISprite> navigableButtons;
	/// <summary>
	/// tempNavIndex is scratch for the wrap-around search, navigableIndex is the selection (-1 for
	/// none) and lastNavigableIndex the one before it.
	/// </summary>
	private int tempNavIndex, navigableIndex, lastNavigableIndex;

	/// <summary>
	/// The step counts moves made while input is held and the timer counts down to the next allowed
	/// move, giving a key-repeat that speeds up.
	/// </summary>
	private int controllerStickResetStep;
	private float controllerResetTimer;
	private Vector3 lastMousePos;
	private static float mouseCursorHideTimer;

	public ScreenState State { get; set; }
	public UIPanel panel { get; private set; }

	protected virtual void Awake() {
		panel = GetComponent<UIPanel>();

		mouseCursorHideTimer = 5f;
	}

	public virtual void Init() {
		initialised = true;

		panel.enabled = true;
		panel.gameObject.SetActive(true);

		// Anchors, draw calls and one update are forced now so the panel is laid out before it is
		// first shown.
		panel.ResetAndUpdateAnchors();
		panel.RebuildAllDrawCalls();
		panel.Update();
	}

	public virtual void OnDestroy() {

	}

	public virtual void Update() {
		// Keyboard and pad navigation runs on an open menu while one of its buttons can be selected.
		if (navigableByKeyboard && State == ScreenState.Open && navigableButtons != null && navigableButtons.Exists(b => b.isActiveAndEnabled)) {
			ProcessInput();
		}
	}

	private void ProcessInput() {
		// keyboard navigation
		if (
			!Input.GetKey(KeyCode.UpArrow) &&
			!Input.GetKey(KeyCode.DownArrow) &&
			Input.GetAxis("ControllerY") < 0.25f &&
			Input.GetAxis("ControllerY") > -0.25f) {
			// With no arrow held and the stick inside plus or minus 0.25, input counts as
			// released, so the next push moves at once.
			controllerStickResetStep = 0;
			controllerResetTimer = 0f;
		} else {
			controllerResetTimer -= Time.deltaTime;
		}
		if (controllerResetTimer <= 0f && (Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("ControllerY") > 0.75f)) {
			SetControllerAxisPressed();
			SelectNavigableButton(true);
		} else if (controllerResetTimer <= 0f && (Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("ControllerY") < -0.75f)) {
			SetControllerAxisPressed();
			SelectNavigableButton(false);
		}
		if (InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm) || Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space)) {
			ActivateNavigationButton();
		}
	}

	private void SetControllerAxisPressed() {
		controllerStickResetStep++;
		// Worked delays: the first move waits 0.375 s, the second 0.25 s, and from the third on
		// the 0.125 s floor applies.
		controllerResetTimer = Mathf.Max(0.125f, 0.5f - (controllerStickResetStep * 0.125f));
	}

	private void ResetNavigableButtons() {
		// Any previous selection is dropped. The list is built once and later calls only restore
		// each sprite's width to 40 and its alpha.
		navigableIndex = lastNavigableIndex = -1;
		if (navigableButtons == null) {
			navigableButtons = new List<UISprite>();
			for (int i = 0; i < buttons.Length; ++i) {
				if (buttons[i].name == "BarTop") {
					// Each button named "BarTop" contributes the sprite at child index 2 of its
					// parent, which is the layout SelectHoveredButton also expects.
					navigableButtons.Add(buttons[i].transform.parent.GetChild(2).GetComponent<UISprite>());
				}
			}
			navigableButtons.Sort(NavigableButtonComparer);
		} else {
			for (int i = 0; i < navigableButtons.Count; ++i) {
				navigableButtons[i].width = 40;
				navigableButtons[i].alpha = 1f;
			}
		}
	}

	/// <summary>
	/// Sprites right of x 0.1 sort before those left of it, and within each side lower y comes
	/// first, so stepping forward moves up a column.
	/// </summary>
	private int NavigableButtonComparer(UISprite a, UISprite b) {
		if (a.cachedTransform.position.x < 0.1f && b.cachedTransform.position.x > 0.1f) {
			return 1;
		} else if (a.cachedTransform.position.x > 0.1f && b.cachedTransform.position.x < 0.1f) {
			return -1;
		}

		if (a.cachedTransform.position.y > b.cachedTransform.position.y) {
			return 1;
		} else if (a.cachedTransform.position.y < b.cachedTransform.position.y) {
			return -1;
		} else {
			return 0;
		}
	}

	protected void SelectNavigableButton(bool forward) {
		tempNavIndex = navigableIndex;
		// Steps with wrap-around until an active sprite is found; from -1 going back with four
		// sprites the index becomes 3. Update only calls in when at least one sprite is active, so
		// from there the loop ends.
		do {
			if (forward) {
				tempNavIndex++;
			} else {
				tempNavIndex--;
			}
			if (tempNavIndex >= navigableButtons.Count) {
				tempNavIndex = 0;
			} else if (tempNavIndex < 0) {
				tempNavIndex = navigableButtons.Count - 1;
			}
		} while (!navigableButtons[tempNavIndex].isActiveAndEnabled);
		SelectNavigableButton(tempNavIndex);
	}

	protected void SelectNavigableButton(int index) {
		if (navigableButtons == null) {
			return;
		}
		// Restores width 40 on the sprite recorded as previous before that record moves on.
		if (lastNavigableIndex >= 0 && lastNavigableIndex < navigableButtons.Count) {
			navigableButtons[lastNavigableIndex].width = 40;
		}
		lastNavigableIndex = navigableIndex;
		navigableIndex = index;
		// Reselecting the same index leaves no separate previous selection.
		if (lastNavigableIndex == navigableIndex) {
			lastNavigableIndex = -1;
		}
		EnableDisableButtonLabel(navigableIndex);
		for (int i = 0; i < navigableButtons.Count; ++i) {
			if (i != navigableIndex) {
				EnableDisableButtonLabel(i, false);
				// Only the selected sprite stays dimmed.
				navigableButtons[i].alpha = 1f;
			}
		}
		if (navigableIndex >= 0 && navigableIndex < navigableButtons.Count) {
			navigableButtons[navigableIndex].alpha = 0.4f;
		}
	}

	/// <summary>
	/// The label is found by the name "LabelText" under the sprite's parent; a negative index does
	/// nothing, so selecting -1 ends with every label hidden and every sprite at full alpha.
	/// </summary>
	private void EnableDisableButtonLabel(int buttonIndex, bool toggleShow = true) {
		if (buttonIndex >= 0) {
			UILabel label = navigableButtons[buttonIndex].transform.parent.FindChild("LabelText").GetComponent<UILabel>();
			if (label != null) {
				label.gameObject.SetActive(toggleShow);
			}
		}
	}

	public void SelectHoveredButton(UIButton hovered) {
		// A hovered button without a third sibling, or whose sprite is not in the list, leaves the
		// selection unchanged.
		if (hovered.transform.parent.childCount <= 2) {
			return;
		}
		UISprite sprite = hovered.transform.parent.GetChild(2).GetComponent<UISprite>();
		if (sprite == null) {
			return;
		}
		for (int i = 0; i < navigableButtons.Count; ++i) {
			if (sprite == navigableButtons[i]) {
				SelectNavigableButton(i);
				break;
			}
		}
	}

	public void DeselectHoveredButton() {
		SelectNavigableButton(-1);
	}

	private void ActivateNavigationButton() {
		if (navigableIndex >= 0 && navigableIndex < navigableButtons.Count) {
			// Confirming invokes the TweenScale's onFinished delegates directly, as if the press
			// animation had ended.
			EventDelegate.Execute(navigableButtons[navigableIndex].GetComponent<TweenScale>().onFinished);
		}
	}

	public bool IsNavigatingMenus() {
		return navigableButtons != null && navigableIndex >= 0 && navigableIndex < navigableButtons.Count;
	}

	public bool DeselectIfNavigableSelected() {
		// Clears the selection and returns true when a sprite is selected, or whenever keyboard
		// navigation is off; otherwise returns false.
		if ((navigableButtons != null && navigableIndex >= 0 && navigableIndex < navigableButtons.Count) || !navigableByKeyboard) {
			if (navigableButtons != null && lastNavigableIndex >= 0 && lastNavigableIndex < navigableButtons.Count) {
				navigableButtons[lastNavigableIndex].width = 40;
			}
			lastNavigableIndex = navigableIndex;
			SelectNavigableButton(-1);
			return true;
		}
		return false;
	}

	protected virtual void ScreenOpening() {
		// Repeat calls during opening or once open do nothing.
		if (State == ScreenState.Opening || State == ScreenState.Open) {
			return;
		}

		if (!initialised) {
			Init();
		}

		enabled = true;
		// Starts fully transparent so the manager's fade can raise alpha to 1.
		panel.alpha = 0;
		panel.enabled = true;
		panel.gameObject.SetActive(true);
		State = ScreenState.Opening;

		ResetTweens();
	}

	protected virtual void ScreenOpened() {
		if (State == ScreenState.Open) {
			return;
		}

		panel.alpha = 1;
		panel.enabled = true;
		SetActive(true);
		// Uses the buttons array that ResetTweens gathered while the screen was opening.
		ResetNavigableButtons();
		State = ScreenState.Open;
	}

	protected virtual void ScreenClosing() {
		if (State == ScreenState.Closed || State == ScreenState.Closing) {
			return;
		}

		// The panel stays visible at full alpha so the manager can fade it out, but mouse and
		// touch input stop at once.
		panel.alpha = 1;
		panel.enabled = true;
		SetActive(false);
		State = ScreenState.Closing;
	}

	protected virtual void ScreenClosed() {
		if (State == ScreenState.Closed) {
			return;
		}

		ResetTweens();
		panel.alpha = 0;
		panel.enabled = false;
		panel.gameObject.SetActive(false);
		State = ScreenState.Closed;
	}

	/// <summary>
	/// Any other state value does nothing.
	/// </summary>
	public void SetScreenState(ScreenState newState) {
		switch (newState) {
			case ScreenState.Opening:
				ScreenOpening();
				break;
			case ScreenState.Open:
				ScreenOpened();
				break;
			case ScreenState.Closing:
				ScreenClosing();
				break;
			case ScreenState.Closed:
				ScreenClosed();
				break;
		}
	}

	public void SetActive(bool active) {
		// The parent UICamera is found once and cached; its mouse and touch events are switched
		// together.
		if (uiCamera == null) {
			uiCamera = GetComponentInParent<UICamera>();
		}

		uiCamera.useMouse = active;
		uiCamera.useTouch = active;
	}

	public void SetPanelAlpha(float alpha) {
		panel.alpha = alpha;
	}

	public void SetInput(bool enabled) {
		SetActive(enabled);
	}

	public void DisableInput() {
		SetInput(false);
	}

	protected void ResetTweens() {
		// Tweens and buttons, inactive ones included, are gathered once; every call rewinds all
		// tweens, returns buttons to Normal with a fully opaque default colour and hides the
		// navigation labels.
		if (tweens == null) {
			tweens = GetComponentsInChildren<UITweener>(true);
		}
		for (int i = 0; i < tweens.Length; ++i) {
			tweens[i].ResetToBeginning();
		}

		if (buttons == null) {
			buttons = GetComponentsInChildren<UIButton>(true);
		}
		for (int i = 0; i < buttons.Length; ++i) {
			buttons[i].SetState(UIButtonColor.State.Normal, true);
			Color c = buttons[i].defaultColor;
			c.a = 1f;
			buttons[i].defaultColor = c;
		}

		if (navigableButtons != null) {
			for (int i = 0; i < navigableButtons.Count; ++i) {
				EnableDisableButtonLabel(i, false);
			}
		}
	}

	/// <summary>
	/// Volumes differ per sound; the error sound uses the call's default volume.
	/// </summary>
	public void PlayPositive() {
		AudioController.Play("ui button", 0.75f);
	}

	public void PlayNegative() {
		AudioController.Play("ui back", 0.75f);
	}

	public void PlayError() {
		AudioController.Play("ui error");
	}

	public void PlayWhoosh() {
		AudioController.Play("ui swoosh", 0.5f);
	}

}
