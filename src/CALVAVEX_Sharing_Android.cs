/*
 * Passes the base sharing calls on to the plugin's share intent, mail and gallery methods.
 * Initialisation needs no work, and each call forwards its arguments unchanged apart from fixed
 * prompt texts.
 */
using UnityEngine;

/// <summary>
/// CALVAVEX sharing for android devices
/// </summary>
public class CALVAVEX_Sharing_Android : CALVAVEX_Sharing
{
	protected override void L_Initialise()
	{}
	protected override void L_ShareSocial(string title, string body, Texture2D image)
	{
		AndroidSocialGate.StartShareIntentWithSubject("Share your score...", body, title, image, string.Empty); 
	}
	protected override void L_ShareViaEmail(string recipient, string title, string body, Texture2D image)
	{
		AndroidSocialGate.SendMail("Send Mail...", body, title, recipient, image);
	}
	protected override void L_SaveToPhotoGallery(Texture2D image)
	{
		// The image is saved with the fixed name argument "Screenshot".
		AndroidCamera.instance.SaveImageToGallery(image, "Screenshot");

		if(CALVAVEXWrappersCore.LogLevel >= LogLevel.ErrorsAndInitialisation)
			Debug.Log("CALVAVEX Social: Save Image - Image saved to gallery");
	}
}
