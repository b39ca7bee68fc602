// Stand-in for the Android Native Plugin's share intents (AndroidSocialGate) and gallery (AndroidCamera):
// prints what would be shared or saved and writes the image as a PNG file into OutputFolder (the current
// directory when empty).
using UnityEngine;
using System.IO;

public static class AndroidSocialGate
{
	// Where shared and saved images are written; set by the player.
	public static string OutputFolder { get; set; } = "";

	public static void StartShareIntentWithSubject(string caption, string message, string subject, Texture2D image, string packageNamePattern)
	{
		Debug.Log("Share \"" + caption + "\"" + (string.IsNullOrEmpty(packageNamePattern) ? "" : " to " + packageNamePattern) + ": subject \"" + subject + "\", text \"" + message + "\"");
		WriteImage("Share", image);
	}

	public static void SendMail(string caption, string message, string subject, string recipients, Texture2D image)
	{
		Debug.Log("Mail \"" + caption + "\" to \"" + recipients + "\": subject \"" + subject + "\", text \"" + message + "\"");
		WriteImage("Mail", image);
	}

	// Writes the image as name.png (or name_2.png, ... when taken) and prints the file and its size.
	public static void WriteImage(string name, Texture2D image)
	{
		if (image == null)
		{
			Debug.Log("No image");
			return;
		}
		string folder = Path.GetFullPath(string.IsNullOrEmpty(OutputFolder) ? "." : OutputFolder);
		Directory.CreateDirectory(folder);
		string path = Path.Combine(folder, name + ".png");
		for (int n = 2; File.Exists(path); n++) path = Path.Combine(folder, name + "_" + n + ".png");
		byte[] png = image.EncodeToPNG();
		File.WriteAllBytes(path, png);
		Debug.Log("Image written: " + path + " (" + png.Length + " bytes)");
	}
}

public class AndroidCamera
{
	static AndroidCamera camera;
	public static AndroidCamera instance { get { return camera ?? (camera = new AndroidCamera()); } }

	public void SaveImageToGallery(Texture2D image, string name)
	{
		Debug.Log("Save to gallery: " + name);
		AndroidSocialGate.WriteImage(name, image);
	}
}
