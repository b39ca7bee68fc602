using UnityEngine;

/// <summary>
/// The dialog a manual pause opens. Its buttons call Resume (LevelManager's 3 second countdown
/// follows) or Quit (the run ends and is scored as it stands).
/// </summary>
public class PauseDialog : MonoBehaviour
{
	/// <summary>
	/// The dialog's panel with its buttons, held hidden by the scene until a pause. (Not hidden on Awake:
	/// under a menu that has not been open yet, Awake comes at its first opening and would hide a dialog
	/// that an Escape in the run's first moments has just shown, leaving the run paused with no buttons.)
	/// </summary>
	[SerializeField]
	private GameObject dialog = null;

	public void ShowDialog()
	{
		dialog.SetActive(true);
	}

	public void Resume()
	{
		dialog.SetActive(false);
		LevelManager.Instance.UnPause();
	}

	public void Quit()
	{
		dialog.SetActive(false);
		LevelManager.Instance.EndGame();
	}
}
