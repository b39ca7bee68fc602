/*
 * Singleton that owns one menu per UIMenus value and cross-fades between them. SwitchScreen sets
 * the outgoing menu Closing and starts transitionTimer at 2, and Update lowers it by fadeSpeed per
 * second: from 2 to 1 the outgoing panel's alpha falls to 0 and it is Closed, then the target
 * becomes current and is set Opening, and from 1 to 0 its alpha rises before it is set Open. Awake
 * closes all menus and switches to GameScreen.
 */
using UnityEngine;

public class UIStateManager : MonoSingleton<UIStateManager> {

	/// <summary>
	/// Indexed by the UIMenus value cast to int.
	/// </summary>
	[SerializeField]
	private MenuBase[] menuContainers;

	[SerializeField]
	private float fadeSpeed = 2f;

	public static bool Transitioning {
		get { return Instance.transitionTimer > 0; }
	}

	public static UIMenus CurrentMenu {
		// During a transition this reports the target menu.
		get { return Instance.nextMenu != UIMenus.None ? Instance.nextMenu : Instance.currentMenu; }
	}

	public static string CurrentMenuName {
		get { return System.Enum.GetName(typeof(UIMenus), CurrentMenu); }
	}


	private float transitionTimer;
	private UIMenus currentMenu, nextMenu;

	public static MenuBase GetMenu(UIMenus menu) {
		// Any value outside 0 to MAX minus 1 yields null.
		if ((int)menu > -1 && (int)menu < (int)UIMenus.MAX) { 
			return Instance.menuContainers[(int)menu];
		}
		return null;
	}

	protected override void Awake() {
		base.Awake();

		ForceCloseAllScreens();

		currentMenu = UIMenus.None;
		nextMenu = UIMenus.None;

		SwitchScreen(UIMenus.GameScreen);
	}

	private void Update() {
		if (nextMenu != UIMenus.None) {
			if (transitionTimer > 1) {
				// With fadeSpeed 2 each half of the fade takes 0.5 s.
				transitionTimer -= Time.deltaTime * fadeSpeed;
				MenuBase current = GetPanel(currentMenu);
				if (current != null) {
					current.SetPanelAlpha(transitionTimer - 1);
				}

				// Without an outgoing panel the fade-out is skipped and the target opens on the
				// same frame.
				if (current == null || transitionTimer <= 1) {
					transitionTimer = 1;
					if (current != null) {
						current.SetScreenState(ScreenState.Closed);
					}

					currentMenu = nextMenu;

					current = GetPanel(currentMenu);
					if (current != null) {
						current.SetScreenState(ScreenState.Opening);
					}
				}
			} else if (transitionTimer > 0) {
				transitionTimer -= Time.deltaTime * fadeSpeed;
				MenuBase incoming = GetPanel(currentMenu);
				if (incoming != null) {
					incoming.SetPanelAlpha(1 - transitionTimer);
				}

				if (incoming == null || transitionTimer <= 0) {
					transitionTimer = 0;
					nextMenu = UIMenus.None;
					if (incoming != null) {
						incoming.SetScreenState(ScreenState.Open);
					}
				}
			}
		}
	}

	private MenuBase GetPanel(UIMenus state) {
		return ((int)state > -1 && (int)state < (int)UIMenus.MAX) ? menuContainers[(int)state] : null;
	}

	public static void ForceCloseAllScreens() {
		for (int i = 0; i < Instance.menuContainers.Length; ++i) {
			Instance.menuContainers[i].SetScreenState(ScreenState.Closed);
			Instance.menuContainers[i].panel.alpha = 0;
			Instance.menuContainers[i].panel.enabled = false;
			Instance.menuContainers[i].panel.gameObject.SetActive(false);
			Instance.menuContainers[i].State = ScreenState.Closed;
		}
	}

	public static void SwitchScreen(UIMenus newState) {
		// A request for the current or pending menu is ignored; any other request replaces the
		// pending target and restarts the timer at 2.
		if (Instance.currentMenu == newState || Instance.nextMenu == newState) {
			return;
		}

		MenuBase current = Instance.GetPanel(Instance.currentMenu);
		if (current != null) {
			current.SetScreenState(ScreenState.Closing);
		}

		Instance.nextMenu = newState;
		Instance.transitionTimer = 2;
	}

}
