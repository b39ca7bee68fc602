using UnityEngine;

/// <summary>
/// CALVAVEX sharing - acts as a wrapper around the device sharing plugin (poly style) and any future
/// (multi platfrom) plugins we'd want to implement, e.g. IOS
/// 
/// To create a CALVAVEX persistent component (presistant across loading screens), refer to <see cref="CALVAVEXWrappersCore"/>
/// </summary>
public class CALVAVEX_Sharing : MonoBehaviour
{
	#region Fields
	/// <summary>
	/// The instance held witnin this game object
	/// </summary>
	protected static CALVAVEX_Sharing Instance;
	#endregion
	
	#region Methods
	/// <summary>
	/// Initialises the CALVAVEX sharing (creates a CALVAVEX sharing persistent component), call this at game start
	/// </summary>
	private static void Init()
	{
		// create instance
		if(Instance == null)
		{
			// Only the Android implementation is ever created.
			Instance = CALVAVEXWrappersCore.CreateComponentInstance<CALVAVEX_Sharing_Android>();

			// initialise the plugin
			if(Instance == null)
			{
				if(CALVAVEXWrappersCore.LogLevel >= LogLevel.All)
					Debug.Log("CALVAVEX Sharing: Instantiation failed");
			}
			else
				Instance.L_Initialise();
		}
	}
	
	/// <summary>
	/// Shares an object via the generic sharing of the device, i.e. twitter, email, whatsapp, etc.
	/// </summary>
	/// <param name="title">Title</param>
	/// <param name="body">The actual share</param>
	/// <param name="image">An optional image to attach to the share</param>
	public static void ShareSocial(string title, string body, Texture2D image = null)
	{
		// Lazy creation. If the factory returns null, Instance stays null and the call below
		// throws.
		if(Instance == null)
			Init();
		
		Instance.L_ShareSocial(title, body, image);
	}
	
	/// <summary>
	/// Shares an object via the email system of the device
	/// </summary>
	/// <param name="recipient">The recepient - can be a blank string</param>
	/// <param name="title">Title</param>
	/// <param name="body">The actual share</param>
	/// <param name="image">An optional image to attach to the share</param>
	public static void ShareViaEmail(string recipient, string title, string body, Texture2D image = null)
	{
		if(Instance == null)
			Init();
		
		Instance.L_ShareViaEmail(recipient, title, body, image);
	}
	
	/// <summary>
	/// Saves an image to the device photo gallery
	/// </summary>
	/// <param name="image">The image to be saved</param>
	public static void SaveToPhotoGallery(Texture2D image)
	{
		if(Instance == null)
			Init();
		
		// The instance is created before the null check, so even a rejected call initialises the
		// wrapper.
		if(image == null)
		{
			if(CALVAVEXWrappersCore.LogLevel >= LogLevel.Warnings)
				Debug.Log("CALVAVEX Social: Save Image - No image to save");
			return;
		}
		
		Instance.L_SaveToPhotoGallery(image);
	}
	
	#region Plugin methods
	protected virtual void L_Initialise()
	{}
	protected virtual void L_ShareSocial(string title, string body, Texture2D image)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Social: Share Social - No Plugin");
	}
	protected virtual void L_ShareViaEmail(string recipient, string title, string body, Texture2D image)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Social: Share email - No Plugin");
	}
	protected virtual void L_SaveToPhotoGallery(Texture2D image)
	{
		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Social: Save To Gallery - No Plugin");
	}
	#endregion
	#endregion
}
