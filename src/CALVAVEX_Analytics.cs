/*
 * Static analytics facade. Init creates the Android/iOS implementation component through
 * CALVAVEXWrappersCore, stores the caller's callback and calls L_Initialise. The implementation
 * answers through C_ConnectionSuccessful or C_ConnectionFailed, which set IsConnected and invoke
 * that callback. LogEvent and LogScreen forward to the L_ overrides only while connected; the
 * virtual defaults just log.
 */
using UnityEngine;

public class CALVAVEX_Analytics : MonoBehaviour
{
	protected static CALVAVEX_Analytics Instance;
	public static bool IsInitialised { get; private set; }
	public static bool IsConnected { get; private set; }
	private System.Action<bool> onConnectionResult;

	/// <param name="ID">ID to initialise analytics with</param>
	/// <param name="connectionResults">Returns true if a connection is established with analytics provider, otherwise false</param>
	public static void Init(string ID, System.Action<bool> connectionResults = null)
	{
		if (Instance == null) 
		{
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_Analytics_Android_iOS>();
		}
		// Cleared on every Init so a repeat call reflects only the new connection attempt.
		IsConnected = false;

		// A null Instance means component creation failed, so the callback is given false at once.
		if (Instance == null) {
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Analytics: Instantiation failed");
			if (connectionResults != null) connectionResults(false);
			IsInitialised = false;
		}
		else {
			// The callback must be stored before L_Initialise, since an implementation may report
			// the connection result synchronously inside that call.
			Instance.onConnectionResult = connectionResults;
			Instance.L_Initialise(ID);
			// IsInitialised means the component exists, not that a connection was made.
			IsInitialised = true;
		}
	}

	/// <summary>
	/// Always check IsConnected to see if the analytics provider got a connection
	/// </summary>
	/// <param name="category">Category.</param>
	/// <param name="action">Action.</param>
	/// <param name="label">Label.</param>
	/// <param name="value">Value.</param>
	public static void LogEvent(string category, string action, string label = null, long? value = null)
	{
		// Calls made while not connected are dropped, not queued.
		if (!IsConnected) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Analytics not connected");
			return;
		}
		Instance.L_LogEvent(category, action, label, value);
	}

	/// <param name="screenName">Screen name.</param>
	public static void LogScreen(string screenName)
	{
		if (!IsConnected) 
		{
			if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Analytics not connected");
			return;
		}
		Instance.L_LogScreen(screenName);
	}

	#region Callbacks
	protected void C_ConnectionSuccessful()
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Connection Successful");
		IsConnected = true;
		// The null check covers Init calls made without a callback.
		if (onConnectionResult != null) onConnectionResult(true);
	}

	protected void C_ConnectionFailed(string error)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation) Debug.Log("CALVAVEX Analytics: Connection Failed - " + error);
		IsConnected = false;
		if (onConnectionResult != null) onConnectionResult(false);
	}

	#endregion

	#region Virtual Functions
	protected virtual void L_Initialise(string ID)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Initialised - No Plugin");
	}

	protected virtual void L_LogEvent(string category, string action, string label = null, long? value = null)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Initialised - No Plugin");

	}
	protected virtual void L_LogScreen(string screen)
	{
		if (CALVAVEXWrappersCore.LogLevel >= LogLevel.All) Debug.Log("CALVAVEX Analytics: Initialised - No Plugin");
	}
	#endregion
}
