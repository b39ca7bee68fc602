/*
 * In-game screen: on opening it starts the in-game music unless that track is already playing and
 * tints a child sprite named Hashtag for the current theme, and SetTutorial switches the tutorial
 * component on for a given moon or off.
 */
using UnityEngine;

public class GameScreen : MenuBase
{
	public Tutorial tutorial;

	public override void Init()
	{
		base.Init();
	}
	
	#region Custom callbacks
	protected override void ScreenOpening()
	{
		base.ScreenOpening();

		//play music if not already playing
		if(AudioController.GetMusic() == null || AudioController.GetMusic().audioID != "OneMoreLine_Revision2_slatemaster") {
			AudioController.PlayMusic("OneMoreLine_Revision2_slatemaster");
		}

		// Searched only under the first child; if the object or its renderer is missing nothing is
		// tinted.
		Transform hashtag = transform.GetChild(0).FindChild("Hashtag");

        if(hashtag != null)
        {
        	SpriteRenderer rend = hashtag.GetComponent<SpriteRenderer>();
        	if(rend != null)
        	{
        		if(Settings.selectedTheme == Themes.Xmas2015)
                {
                    rend.color = Colors.Xmas2015TextAlternate;
                }
                else
                {
                	rend.color = Color.white;
                }
        	}
        }
		
	}
	
	protected override void ScreenClosing()
	{
		base.ScreenClosing();
	}

	public void SetTutorial(bool enabled, GrappleMoon moon)
	{
		// The component is enabled before BeginTutorial receives the moon.
		if(enabled)
		{
			tutorial.enabled = true;
			tutorial.BeginTutorial(moon);
		}
		else
		{
			tutorial.enabled = false;
		}
	}
	#endregion
}
