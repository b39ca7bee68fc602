// Stand-in for the Android Native Plugin's native dialogs (AndroidMessage, AndroidDialog,
// AndroidRateUsPopUp). Create prints the title, text and buttons and keeps the dialog open; the player's
// `answer` command closes the newest open dialog through AndroidDialogStandIn.Answer, which fires its
// ActionComplete with the result.
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class AndroidDialogStandIn
{
	static readonly List<AndroidDialogStandIn> open = new List<AndroidDialogStandIn>();

	public event Action<AndroidDialogResult> ActionComplete = delegate { };

	public string title { get; private set; }
	public string message { get; private set; }

	// The results this kind of dialog can end with (CLOSED is the back key).
	protected abstract AndroidDialogResult[] Answers { get; }

	// The dialog on top, or null when none is open.
	public static AndroidDialogStandIn Current { get { return open.Count > 0 ? open[open.Count - 1] : null; } }

	protected void Open(string title, string message, params string[] buttons)
	{
		this.title = title;
		this.message = message;
		open.Add(this);
		Debug.Log("Dialog \"" + title + "\": " + message + " [" + string.Join("] [", buttons) + "] (answer " + string.Join(", ", Answers) + ")");
	}

	// Completes the open dialog with the result; false if no dialog is open or it cannot end that way.
	public static bool Answer(AndroidDialogResult result)
	{
		AndroidDialogStandIn dialog = Current;
		if (dialog == null) return false;
		if (Array.IndexOf(dialog.Answers, result) < 0)
		{
			Debug.Log("Dialog \"" + dialog.title + "\" cannot be answered " + result + " (answer " + string.Join(", ", dialog.Answers) + ")");
			return false;
		}
		open.Remove(dialog);
		Debug.Log("Dialog \"" + dialog.title + "\" answered " + result);
		dialog.Answered(result);
		dialog.ActionComplete(result);
		return true;
	}

	protected virtual void Answered(AndroidDialogResult result) { }
}

public class AndroidMessage : AndroidDialogStandIn
{
	public static AndroidMessage Create(string title, string message, string ok)
	{
		AndroidMessage dialog = new AndroidMessage();
		dialog.Open(title, message, ok);
		return dialog;
	}

	protected override AndroidDialogResult[] Answers { get { return new[] { AndroidDialogResult.CLOSED }; } }
}

public class AndroidDialog : AndroidDialogStandIn
{
	public static AndroidDialog Create(string title, string message, string yes, string no)
	{
		AndroidDialog dialog = new AndroidDialog();
		dialog.Open(title, message, yes, no);
		return dialog;
	}

	protected override AndroidDialogResult[] Answers { get { return new[] { AndroidDialogResult.YES, AndroidDialogResult.NO, AndroidDialogResult.CLOSED }; } }
}

public class AndroidRateUsPopUp : AndroidDialogStandIn
{
	string url;

	public static AndroidRateUsPopUp Create(string title, string message, string url)
	{
		AndroidRateUsPopUp dialog = new AndroidRateUsPopUp();
		dialog.url = url;
		dialog.Open(title, message, "Rate", "Remind me later", "No, thanks");
		return dialog;
	}

	protected override AndroidDialogResult[] Answers { get { return new[] { AndroidDialogResult.RATED, AndroidDialogResult.REMIND, AndroidDialogResult.DECLINED, AndroidDialogResult.CLOSED }; } }

	// Rating opens the store page.
	protected override void Answered(AndroidDialogResult result)
	{
		if (result == AndroidDialogResult.RATED) Application.OpenURL(url);
	}
}
