/*
 * Drives a one-time tutorial over the grapple moon. Once the moon rises above y 40, it pauses the
 * moon, shows a looping sprite-sheet animation and waits for a confirm press or click. It then
 * unpauses the moon and clears tutorial mode. Update plays the animation, enforces short input
 * locks and advances the state machine, disabling itself when the state is DoNothing or the moon
 * is dying or dead. BeginTutorial supplies the moon that Update reads.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
	/// <summary>
	/// Static, so only a BeginTutorial call made while this is false starts the tutorial.
	/// </summary>
	public static bool seenTutorial = false;

	private UILabel tutorialText;
	public UISprite textBack;
	private TutorialState tutorialState;

	private GrappleMoon moon;

    [SerializeField]
    private Texture2D animSheet1, animSheet2, animSheet3, animSheet4, animSheet5;

    [SerializeField]
    private UITexture animFrame;
    private Rect uvRect;
    /// <summary>
    /// 108 frames spread over five sheets of 25 frames in a 5 by 5 grid, each cell
    /// frameWidthNormalised wide and tall in UV space.
    /// </summary>
    private int framesPerRow = 5, totalFrames = 108, lastAnimIndex;
    private float frameWidthNormalised = 0.17822266f;


	void Awake()
	{
		tutorialText = GetComponent<UILabel>();
		ShowText(false);

		tutorialState = TutorialState.DoNothing;
        uvRect = new Rect();
        uvRect.width = uvRect.height = frameWidthNormalised;
        animFrame.uvRect = uvRect;
        animFrame.mainTexture = animSheet1;

    }
    public void BeginTutorial(GrappleMoon moon)
	{
        if (!seenTutorial)
        {
            animFrame.enabled = true;
            tutorialState = TutorialState.Begin;

            if (DeviceInfo.IsLandscapeDisplay)
            {
                // In landscape the text background keeps its aspect from its height and is
                // anchored 350 units in from the top and bottom.
                textBack.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
                textBack.topAnchor.relative = 1f;
                textBack.topAnchor.absolute = -350;
                textBack.bottomAnchor.relative = 0;
                textBack.bottomAnchor.absolute = 350;
                textBack.ResetAndUpdateAnchors();
            }

            seenTutorial = true;
        }
        else
        {
            animFrame.enabled = false;
        }
        this.moon = moon;
    }
    float animIndex;
    void Update() {
        if (animFrame.enabled)
        {
            animIndex += Time.deltaTime * 30f;
            if (animIndex > lastAnimIndex)
            {
                // Past totalFrames the index wraps. The sheet changes as the index crosses 25, 50,
                // 75 or 100, and a wrap, which leaves the index below the last frame, returns to
                // the first sheet.
                if (animIndex > totalFrames)
                    animIndex -= totalFrames;
                if (animIndex > 100 && lastAnimIndex < 100)
                    animFrame.mainTexture = animSheet5;
                if (animIndex > 75 && lastAnimIndex < 75)
                    animFrame.mainTexture = animSheet4;
                else if (animIndex > 50 && lastAnimIndex < 50)
                    animFrame.mainTexture = animSheet3;
                else if (animIndex > 25 && lastAnimIndex < 25)
                    animFrame.mainTexture = animSheet2;
                else if (animIndex < lastAnimIndex)
                    animFrame.mainTexture = animSheet1;
                lastAnimIndex = (int)animIndex;
                // The frame within its sheet is the index mod 25; the column is that mod 5 and the
                // row that divided by 5, with rows counted down from the top of UV space. Example:
                // frame 37 is cell 12, column 2, row 2, so x is 2w and y is 1 - 3w.
                uvRect.x = ((lastAnimIndex % 25) % framesPerRow) * frameWidthNormalised;
                uvRect.y = 1 - ((lastAnimIndex % 25) / framesPerRow) * frameWidthNormalised- frameWidthNormalised;
                animFrame.uvRect = uvRect;
            }
            
        }
        // While the timer runs, input is cancelled and locked every frame and the state logic is
        // skipped; the moon unlocks on the frame the timer drops below zero.
        if (blockInputTimer > 0)
        {
            blockInputTimer -= Time.deltaTime;
            if (blockInputTimer >= 0)
            {
                LockInput();
            }
            else
            {
                moon.InputLocked = false;
            }
            return;
        }

		// There is nothing left to do, or the moon is dying or dead, so the overlay is hidden,
		// input released and this component disabled.
		if (tutorialState == TutorialState.DoNothing || moon.Dying || moon.Dead)
		{
			ShowText(false);

			enabled = false;
			moon.InputLocked = false;
            animFrame.enabled = false;
            textBack.enabled = false;
			return;
		}
        switch (tutorialState)
        {
            case TutorialState.Begin:
                // With an empty text only the background and animation show, and input stays
                // locked for half a second before a press can dismiss them.
                if (moon.transform.position.y > 40)
                {
                    tutorialState = TutorialState.InitialMessage;
                    PauseMoon(string.Empty);
                    animFrame.enabled = true;
                    textBack.enabled = true;
                    SetInputLock(0.5f);
                }

                return;

		case TutorialState.InitialMessage:
            if (InputManager.IsAnyInState(InputState.Pressed, GameButtons.Confirm) || InputManager.IsMouseDown())
			{
                // A press or click unpauses the moon, hides the visuals and locks input for a
                // quarter second.
                tutorialState = TutorialState.TutorialFinished;

                UnpauseMoon();
                SetInputLock(0.25f);
                AudioController.Play("ui button", 0.75f);              
                animFrame.enabled = false;
                textBack.enabled = false;
			}
            return;

		case TutorialState.TutorialFinished:
			// Tutorial mode is cleared here, and the DoNothing state makes the next Update disable
			// the component.
			LevelManager.TutorialMode = false;
			tutorialState = TutorialState.DoNothing;
            return;
		}
	}
    float blockInputTimer = 0;
    private void PauseMoon(string text)
	{
		moon.Pause(true);
		moon.InputLocked = true;
		if(text != string.Empty)
		{
			ShowText(true);
			tutorialText.text = text;
		}

		// Rotation scale goes to 0 while paused, and UnpauseMoon restores it to 1.
		CelestialBody.SetRotationScale(0);
	}
		
	private void UnpauseMoon()
	{
		moon.Pause(false);
		moon.InputLocked = false;
		ShowText(false);

		CelestialBody.SetRotationScale(1f);
	}

	private void SetInputLock(float duration)
	{
		blockInputTimer = duration;
        LockInput();
        
	}

    /// <summary>
    /// Cancels the moon's current input as well as locking it; it is called on every frame of a
    /// lock.
    /// </summary>
    private void LockInput()
    {
        moon.CancelInput();
        moon.InputLocked = true;
    }

	private void ShowText(bool show)
	{
		tutorialText.enabled = show;
        textBack.enabled = show;
	}
}
