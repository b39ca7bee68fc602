/*
 * Lays out a scrolling grid of customise buttons and drives it by touch, mouse wheel, keyboard and
 * controller. Init builds GetLength()+1 buttons through the subclass, Reposition places those not
 * hidden and counts the rows, and Update clamps the scroll to those rows each frame. Keyboard or
 * stick left hands control from the menu's own navigation to the grid, where currentIndex tracks
 * the hovered button until Confirm clicks it or Cancel hands control back. Opening the screen
 * refreshes every button's lock state, and closing it asks the manager to check unlocks.
 */
using UnityEngine;

public abstract class CustomiseMenu : MenuBase {

	/// <summary>
	/// Static, so its value outlives any one menu instance; BackToGame uses it to pick the return
	/// screen.
	/// </summary>
	public static bool enteredFromMain;

	[SerializeField]
	private Transform container;
	[SerializeField]
	private GameObject buttonPrefab;

	protected CustomiseButton[] customiseButtons;
	private float scroll = 0;
	private Vector3 containerPos;
	private Vector2 buttonSpacing;
	private int visibleCount;
	private float scrollScale = 1;

	private int columns = 1;

	public Color newlyUnlockedColour = Color.cyan;

	public float buttonHoldRepeatSpeed = 2;

	private Vector3 lastMousPos;
	[HideInInspector]
	public CustomiseButtonObject lastSelected;

	private int currentIndex = 0;
	private int selectedIndex = 0;
	private float controllerReset = 0;

	bool isCustomiseSectionControlled = false;
	
	protected abstract int GetLength();
	protected abstract CustomiseButton InitialiseButton(CustomiseMenu menu, GameObject buttonPrefab, int index);

	public override void Init()
	{
		base.Init();

		if(DeviceInfo.IsLandscapeDisplay)
			columns = 3;

		scrollScale = 3f;

		// The menu gets one more button than GetLength reports, and each is built with index i-1,
		// so the first gets -1.
		customiseButtons = new CustomiseButton[GetLength()+1];
		for(int i=0; i<customiseButtons.Length; i++)
		{
			customiseButtons[i] = InitialiseButton(this, buttonPrefab, i-1);
			customiseButtons[i].Select(false);

			customiseButtons[i].transform.parent = container;
			customiseButtons[i].transform.localScale = Vector3.one;
		}

		// Spacing comes from the first button's highlight size plus 100 on each axis, so the
		// layout takes every button to share that size.
		buttonSpacing = new Vector2((customiseButtons[0].buttonObject.highlight.width+100), (customiseButtons[0].buttonObject.highlight.height+100));

		Reposition();
	}

	public void Reposition()
	{
		visibleCount = 0;
		containerPos = Vector3.zero;

		for(int i=0; i<customiseButtons.Length; i++)
		{
			// Activity is toggled only when it disagrees with IsHidden, which avoids redundant
			// SetActive calls.
			if(customiseButtons[i].gameObject.activeSelf == customiseButtons[i].IsHidden)
				customiseButtons[i].gameObject.SetActive(!customiseButtons[i].IsHidden);

			if(customiseButtons[i].IsHidden) continue;
			
			scroll = (visibleCount/columns)*buttonSpacing.y;

			containerPos.y = -scroll;
			// Columns are centred on zero; with three columns and a spacing.x of 300, the x
			// positions are -325, 0 and 325.
			containerPos.x = (visibleCount%columns)*(buttonSpacing.x+25) + (-buttonSpacing.x-25)*(columns-1)/2f;

			customiseButtons[i].transform.localPosition = containerPos;

			visibleCount++;
		}

		// visibleCount becomes the number of rows, a part-filled last row included, which the scroll
		// clamp in Update uses.
		visibleCount = (visibleCount + columns - 1) / columns;
	}

	protected override void ScreenOpening()
	{
		base.ScreenOpening();

		containerPos = Vector3.zero;
		containerPos.z = 10;
		container.transform.localPosition = containerPos;

		RefreshLockedStates();
		// The clamp in Update brings this value into range on the next frame.
		scroll = -500;
	}

	protected override void ScreenClosed()
	{
		base.ScreenClosed();
		
		CustomisationManager.CheckUnlocks();
	}


	public override void Update () {
		base.Update();

		//Scroll
		if(InputManager.IsMouseDown())
		{
			if(Input.touchCount >0 )
				scroll += Input.touches[0].deltaPosition.y*scrollScale;
		}
		else
		{
			scroll -= Input.GetAxis("Mouse ScrollWheel")*2500;
		}

		//Clamp scroll
		if(visibleCount > 3)
		{
			if(scroll < buttonSpacing.y + 50)
				scroll = buttonSpacing.y + 50;
			else if(scroll > buttonSpacing.y*(visibleCount-2) - 50)
				scroll = buttonSpacing.y*(visibleCount-2) - 50;
		}
		else
		{
			scroll = buttonSpacing.y*((visibleCount-1)/2f);
		}

		//Move me
		containerPos.x = -100f;
		containerPos.y = scroll;
		container.transform.localPosition = containerPos;


		if(isCustomiseSectionControlled)
		{
			KeyboardControllerInput();
			//Nav buttons
			if( InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm) || 
				Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space))
    		{
    			customiseButtons[currentIndex].GetComponent<UIButton>().SendMessage("OnClick", true);
				ExitCustomisationControlSection();
			}
			else if(InputManager.IsAnyInState(InputState.Released, GameButtons.Cancel)
				|| Input.GetKeyUp(KeyCode.Escape))
    		{
    			ExitCustomisationControlSection();
			}
		}
		else
		{
			// Left arrow, or the stick past -0.75, moves control from the menu's own keyboard
			// navigation into the grid.
			if( Input.GetKey(KeyCode.LeftArrow) || Input.GetAxis("ControllerX") < -0.75){
				navigableByKeyboard = false;
				isCustomiseSectionControlled = true;
				SelectNavigableButton(-1);
				DeselectHoveredButton();
				SelectNavigableButton(-1);
			}
		}
	}

	void ExitCustomisationControlSection()
	{
		customiseButtons[currentIndex].GetComponent<UIButton>().SendMessage("OnHover", false);
		isCustomiseSectionControlled = false;
		navigableByKeyboard = true;
		SelectNavigableButton(false);
	}

	void KeyboardControllerInput()
	{
		if( !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.LeftArrow) && !Input.GetKey(KeyCode.RightArrow)
			&& Mathf.Abs(Input.GetAxis("ControllerX")) < 0.25f && Mathf.Abs(Input.GetAxis("ControllerY")) < 0.25f)
		{
			// Releasing every key and centring the stick clears the repeat delay, so the next
			// press moves at once; holding a direction counts the delay down.
			controllerReset = 0f;
		}
		else
		{
			controllerReset -= Time.deltaTime;
		}
		if(controllerReset <= 0)
		{

		    int oldIndex = currentIndex;
		    // A step moves over one shown button, a row step over a row of them, as Reposition lays
		    // them out; hidden buttons are passed over.
		    int step = 0, steps = 1;
		 	if( Input.GetKey(KeyCode.UpArrow) || Input.GetAxis("ControllerY") > 0.75)
			{
				step = -1;
				steps = columns;
			}
			else if( Input.GetKey(KeyCode.DownArrow) || Input.GetAxis("ControllerY") < -0.75)
			{
				step = 1;
				steps = columns;
			}
			else if( Input.GetKey(KeyCode.LeftArrow) || Input.GetAxis("ControllerX") < -0.75)
				step = -1;
			else if( Input.GetKey(KeyCode.RightArrow) || Input.GetAxis("ControllerX") > 0.75)
				step = 1;

		    while (step != 0 && steps > 0)
			{
				// Only shown buttons count toward steps, so an up or down move skips hidden ones
				// and still lands a full row away.
				currentIndex = MathsFunctions.mod(currentIndex + step, customiseButtons.Length);
				if (!customiseButtons[currentIndex].IsHidden)
					steps--;
			}
		    if(currentIndex != oldIndex){
				// Holding a direction repeats every 1/buttonHoldRepeatSpeed seconds, which is 0.5
				// at the default of 2. The hover moves to the new button and the scroll follows
				// it.
				controllerReset = 1f/buttonHoldRepeatSpeed;
				customiseButtons[oldIndex].GetComponent<UIButton>().SendMessage("OnHover", false);
				customiseButtons[currentIndex].GetComponent<UIButton>().SendMessage("OnHover", true);
				scroll = -customiseButtons[currentIndex].transform.localPosition.y;
			}
		}
	}


	public void SetLastSelected(CustomiseButtonObject btn)
	{
		if(lastSelected != null && lastSelected != btn)
		{
			lastSelected.Select(false);
		}

		// currentIndex follows a clicked button so that keyboard movement continues from it.
		lastSelected = btn;
		for(int i=0; i<customiseButtons.Length; i++)
		{
			if(customiseButtons[i].Equals(btn.customiseButton)){
				currentIndex = i;
				break;
			}
		}
	}

	protected void RefreshLockedStates()
	{
		for(int i=0; i<customiseButtons.Length; i++)
		{
			customiseButtons[i].RefreshLockedState();
		}

		// A lock change can change IsHidden, so the layout is redone after every refresh.
		Reposition();
	}



	//Unity button callbacks
	public void ToCustomiseCharacters()
	{
		UIStateManager.SwitchScreen(UIMenus.Characters);
	}
	
	public void ToCustomiseTrails()
	{
		UIStateManager.SwitchScreen(UIMenus.Trails);
	}
	
	public void ToCustomiseThemes()
	{
		UIStateManager.SwitchScreen(UIMenus.Themes);
	}

	public void BackToGame()
	{
		if(enteredFromMain)
		{
			UIStateManager.SwitchScreen(UIMenus.MainMenu);
		}
		else
		{
			UIStateManager.SwitchScreen(UIMenus.EndLevelScreen); 
		}
	}

}
