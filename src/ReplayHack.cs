/*
 * On a left mouse release in the lower half of the screen, this replays the bar's scale tween from
 * the start and rewinds its alpha tween. It also plays the end menu's whoosh and disables that
 * menu's input. A new click is accepted only after two real-time seconds.
 */
using UnityEngine;

public class ReplayHack : MonoBehaviour
{

    public TweenScale barUnderTweenScale;
    public TweenAlpha barUnderTweenAlpha;

    public EndLevelMenu EndLevelMenuObject;

    private float lastClickTime = 0;

	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if(Input.GetMouseButtonUp(0))
        {
            if(Input.mousePosition.y < Screen.height/2)
            {
                // realtimeSinceStartup ignores time scale, so the 2 s gap holds even while paused.
                // lastClickTime starts at 0, so clicks in the first 2 s after startup are ignored.
                if(Time.realtimeSinceStartup - lastClickTime > 2)
                {
                    lastClickTime = Time.realtimeSinceStartup;

                    HandleClick();
                }
            }
        }
	}

    public void HandleClick()
    {
        barUnderTweenScale.ResetToBeginning();
        barUnderTweenScale.PlayForward();

        barUnderTweenAlpha.ResetToBeginning();

        EndLevelMenuObject.PlayWhoosh();
        EndLevelMenuObject.DisableInput();
    }
}
