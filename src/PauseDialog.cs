using UnityEngine;

/// <summary>
/// The dialog a manual pause opens. Its buttons call Resume (LevelManager's 3 second countdown
/// follows) or Quit (the run ends and is scored as it stands).
/// </summary>
public class PauseDialog : MonoBehaviour
{
	/// <summary>
	/// The dialog's panel with its buttons, hidden until a pause.
	/// </summary>
	[SerializeField]
	private GameObject dialog = null;

	void Awake()
	{
		dialog.SetActive(false);
	}

	public void ShowDialog()
	{
		dialog.SetActive(true);
	}

	public void Resume()
	{
		dialog.SetActive(false);
		MonoSingleton<LevelManager>.Instance.UnPause();
	}

	public void Quit()
	{
		dialog.SetActive(false);
		MonoSingleton<LevelManager>.Instance.EndGame();
	}
}
