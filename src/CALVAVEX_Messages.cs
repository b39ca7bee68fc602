using UnityEngine;

/// <summary>
/// Static front created on first use rather than by an explicit Init call.
/// </summary>
public class CALVAVEX_Messages : MonoBehaviour 
{
	//The soul instance of this object once it's spawned
	protected static CALVAVEX_Messages Instance;
	
	//The possible responses of a rate attempt
	public enum RateResponse { Rated, AskAgainLater, DontRate }

	
	
	//	ShowMessage
	
	//	ShowDialogue

	//	ShowRateGameMessage

	//	ShowLocalNotification
	
	//	CancelNotification
	//	WasAppStartedFromNotification

	
	//	C_MessageClosed
	
	//	C_DialogueConfirmed
	//	C_DialogueCancelled

	//	C_RateGameResponse
	
	
	//	L_Initialise
	//	L_SetUpCallbacks

	//	L_ShowMessage
	//	L_ShowDialogue
	//	L_ShowRateGameMessage
	//	L_ResetRateGame
	
	
	
	//						GLOBALS
	//-----------------------------------------------------------------
	//============================================================================

	//PlayerPrefs to store if and how many times the player gets asked to rate the game
	private static string gameRatedStorage = "CALVAVEX_Messages_Rated";
	/// <summary>
	/// Both keys persist in PlayerPrefs across sessions. Renaming them resets the rated flag and
	/// the request count for existing players.
	/// </summary>
	private static string gameRateCountStorage = "CALVAVEX_Messages_RateCount";
	
	
	//Maximum times we can request ratings, as long as <ignoreMaxRequests> is false
	public static int maxRatingRequests = 3;
	
	
	//The results of the message boxes
	private System.Action onMessageClosed;
	private System.Action<bool> onDialogueClosed;
	private System.Action<RateResponse> onRateGameClosed;
	//============================================================================
	
	
	
	//						INIT
	//-----------------------------------------------------------------
	//============================================================================
	//	Init
	//	Attempts to load the singleton
	private static void Init()
	{
		//Find/Instantiate instance that inherits from CALVAVEX_Messages
		//-----------------------------------------------------------------
		if (Instance == null)
		{
			// Created only once and reused by later calls, so L_Initialise and L_SetUpCallbacks
			// run a single time.
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_Messages_Android>();
			
			//Give up - nothing is available
			//-----------------------------------------------------------------
			if (Instance == null)
			{
				if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Messages: Instantiation failed");
				return;
			}
			
			
			//Otherwise set up the callbacks
			//-----------------------------------------------------------------
			else
			{
				Instance.L_Initialise();
				Instance.L_SetUpCallbacks();
			}
		}
	}
	//============================================================================
	
	
	
	//	STATIC CALLS
	//-----------------------------------------------------------------
	//============================================================================
	//	Show Message
	//	Shows a message with a single action button
	public static void ShowMessage(string title, string body, string closeButton = "Close", System.Action messageClosed = null)
	{
		//Initialise the messages if it's not been done already
		if (Instance == null) Init();
		
		// There is one handler slot per kind of box. Showing another message before the first
		// closes replaces the earlier handler.
		Instance.onMessageClosed = messageClosed;
		Instance.L_ShowMessage(title, body, closeButton);
	}
	
	
	//	ShowDialogue
	//	Shows a dialogue box with a positive and negative option
	public static void ShowDialogue(string title, string body, string positiveButton = "Yes", string negativeButton = "No", System.Action<bool> dialogueClosed = null)
	{
		//Initialise the messages if it's not been done already
		if (Instance == null) Init();
		
		Instance.onDialogueClosed = dialogueClosed;
		Instance.L_ShowDialogue(title, body, positiveButton, negativeButton);
	}
	
	
	//	ShowRateGameMessage
	//	Shows a rate box if this hasn't been rated or the max rate attempts hasn't been made, or overidden by the choose to ignore
	public static bool ShowRateGameMessage(string title, string body, bool ignoreMaxRequests = false, bool ignoreAlreadyRated = false, System.Action<RateResponse> ratingResponse = null)
	{
		//Initialise the messages if it's not been done already
		if (Instance == null) Init();
		
		//If the game is already rated, don't bother triggering the rate game message (use a force boolean to override this)
		if (!ignoreAlreadyRated && PlayerPrefs.GetInt(gameRatedStorage, 0) == 1)
		{
			// The flag is 1 after a Rated or DontRate answer and 0 after AskAgainLater.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log ("CALVAVEX Messages: Rate Game - Game already rated\n" +
			                                                             "Set <forceEvenIfRated> to allow more rating requests");

			return false;
		}
		
		
		//Don't bother continuing if the maximum rating requests for the game have already been made (use the force boolean to override this)
		if (!ignoreMaxRequests && PlayerPrefs.GetInt(gameRateCountStorage, 0) >= maxRatingRequests)
		{
			// Example: with maxRatingRequests at 3, stored counts 0, 1 and 2 pass, and the fourth
			// call finds 3 and stops, so the box shows at most three times.
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Messages: Rate Game - Greater than " + maxRatingRequests + " requests have been made\n" +
			                                                          "Set <forceEvenIfRated> to allow more rating requests");
			
			return false;
		}
		
		// Forcing past the rated flag also asks the platform to reset its own rate state.
		if (ignoreAlreadyRated)
		{
			Instance.L_ResetRateGame();
		}
		
		
		//Log the attempt
		PlayerPrefs.SetInt(gameRateCountStorage, PlayerPrefs.GetInt(gameRateCountStorage, 0) + 1);
		
		// The request count is raised above before the box is shown, so it counts even if the
		// platform then returns false.
		Instance.onRateGameClosed = ratingResponse;
		// Returns true only when a platform showed the box. The base version returns false.
		return Instance.L_ShowRateGameMessage(title, body);
	}
	//============================================================================
	
	
	
	//	NOTIFICATIONS
	//-----------------------------------------------------------------
	//============================================================================
	public static void ShowLocalNotification(string title, string bodyText, int delaySeconds, string tickerText = "", string returnString = "", int returnInt = -1)
	{
		// These notification calls only log and have no other effect.
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log ("CALVAVEX Messages: Show Notification - Local notifications not implemented yet");
	}

	public static void CancelNotification(string title)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Messages: Cancel Notification - Local notifications not implemented yet");
	}

	public static void WasAppStartedFromNotification(System.Action<string, int> callback)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Messages: Opened From Notification - Local notifications not implemented yet");
	}
	//============================================================================
	
	
	
	//						CALLBACKS
	//-----------------------------------------------------------------
	//============================================================================
	//	C_MessageClosed
	protected void C_MessageClosed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Messages: Message Closed");
		if (onMessageClosed != null) onMessageClosed();
	}
	
	
	//	C_DialogueConfirmed
	//	Called when the <positive> option was selected
	protected void C_DialogueConfirmed()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Messages: Dialogue Confirmed");
		if (onDialogueClosed != null) onDialogueClosed(true);
	}
	
	
	//	C_DialogueCancelled
	//	Called if the dialogue was cancelled
	protected void C_DialogueCancelled()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Messages: Dialogue Cancelled");
		if (onDialogueClosed != null) onDialogueClosed(false);
	}


	//	C_RateGameResponse
	//	Called when the rate game box has been closed by any method
	protected void C_RateGameResponse(RateResponse response)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Messages: Rate Game Response - " + System.Enum.GetName(typeof(RateResponse), response));
		
		//Record that it's been rated unless the user asked to be reminded later.
		//The user may have rated elsewhere (e.g. Google Play), so don't make any assumptions
		PlayerPrefs.SetInt(gameRatedStorage, (response != RateResponse.AskAgainLater) ? 1 : 0);
		
		// The rated flag is saved before the handler runs, so a handler that calls
		// ShowRateGameMessage again sees the new state.
		if (onRateGameClosed != null) onRateGameClosed(response);
	}
	//============================================================================
	
	
	
	//						VIRTUAL
	//-----------------------------------------------------------------
	//============================================================================
	//	L_Initialise
	protected virtual void L_Initialise()
	{
		
	}
	
	
	//	L_SetUpCallbacks
	//	Assigns the message callbacks to the CALVAVEX Core stub versions
	protected virtual void L_SetUpCallbacks()
	{
		
	}


	//	L_ShowMessage
	//	Shows a message with a single action button
	protected virtual void L_ShowMessage(string title, string body, string closeButton)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Show Message - No Plugin");
	}
	
	
	//	L_ShowDialogue
	//	Shows a dialogue box with a positive and negative option
	protected virtual void L_ShowDialogue(string title, string body, string positiveButton, string negativeButton)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Show Dialogue - No Plugin");
	}
	
	
	//	L_ShowRateGameMessage
	//	Shows a rate box if this hasn't been rated or the max rate attempts hasn't been made, or overidden by the choose to ignore
	protected virtual bool L_ShowRateGameMessage(string title, string body)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Show Rate Game Message - No Plugin");
		return false;
	}
	
	
	//	L_ResetRateGame
	//	Reset the rate game
	protected virtual void L_ResetRateGame()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX IAP: Reset Rate Game Message - No Plugin");
	}
	//============================================================================
}
