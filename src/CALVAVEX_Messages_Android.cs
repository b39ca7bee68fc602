using UnityEngine;

/// <summary>
/// Google Play dialogs. Results come back through each popup's ActionComplete delegate rather than
/// through global callbacks.
/// </summary>
public class CALVAVEX_Messages_Android : CALVAVEX_Messages
{
	//						VIRTUAL
	//-----------------------------------------------------------------
	//============================================================================
	//	L_Initialise
	protected override void L_Initialise()
	{
		//Nothing required for Google Play message binding
	}
	
	
	//	L_SetUpCallbacks
	//	Assigns the message callbacks to the CALVAVEX Core stub versions
	protected override void L_SetUpCallbacks()
	{
		//Google Play message callbacks are handled in-call by a delegate assigned in the creation of the box
	}


	//	L_ShowMessage
	//	Shows a message with a single action button
	protected override void L_ShowMessage(string title, string body, string closeButton)
	{
		//Create the message
		AndroidMessage popup = AndroidMessage.Create(title, body, closeButton);
		
		//Callback when it's closed
		popup.ActionComplete += result => C_MessageClosed();
	}
	
	
	//	L_ShowDialogue
	//	Shows a dialogue box with a positive and negative option
	protected override void L_ShowDialogue(string title, string body, string positiveButton, string negativeButton)
	{
		//Create the message
		AndroidDialog popup = AndroidDialog.Create(title, body, positiveButton, negativeButton);
		
		//Callback when it's closed
		popup.ActionComplete += AndroidMessageClosed;
	}
	
	
	//	L_ShowRateGameMessage
	//	Shows a rate box if this hasn't been rated or the max rate attempts hasn't been made, or overidden by the choose to ignore
	protected override bool L_ShowRateGameMessage(string title, string body)
	{
		AndroidRateUsPopUp popup = AndroidRateUsPopUp.Create(title, body, "https://play.google.com/store/apps/details?id=com.example.game&hl=en");
		
		//Callback when it's closed
		popup.ActionComplete += AndroidRateMeClosed;
		// Returns true as soon as the popup is created, before the user answers.
		return true;
	}
	
	
	//	L_ResetRateGame
	//	Reset the rate game
	protected override void L_ResetRateGame()
	{
		//Nothing to reset on Android
	}
	//============================================================================


	//						CALLBACKS
	//-----------------------------------------------------------------
	//============================================================================
	//	AndroidMessageClosed
	//	Android Message<->Dialogue closed hook
	void AndroidMessageClosed(AndroidDialogResult result)
	{
		switch(result)
		{
			case AndroidDialogResult.YES:
				C_DialogueConfirmed();
				break;
			
			// Any result other than YES, including a dismissal, counts as cancelled.
			default:
				C_DialogueCancelled();
				break;
		}
	}
	
	
	//	AndroidRateMeClosed
	//	Android Rate Me Box closed hook
	void AndroidRateMeClosed(AndroidDialogResult result)
	{
		if (result == AndroidDialogResult.RATED)
		{
			C_RateGameResponse(RateResponse.Rated);
		}
		else if (result == AndroidDialogResult.REMIND)
		{
			C_RateGameResponse(RateResponse.AskAgainLater);
		}
		else
		{
			// Any other result becomes DontRate, which sets the rated flag and stops later prompts
			// unless ignoreAlreadyRated is passed.
			C_RateGameResponse(RateResponse.DontRate);
		}
	}
	//============================================================================
}
