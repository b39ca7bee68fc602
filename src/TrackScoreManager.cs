using UnityEngine;

/// <summary>
/// One player's HUD, laid over that player's view: the distance climbed, the mode's value (time or
/// distance left) and the countdown after a pause or a loss of focus.
/// </summary>
public class TrackScoreManager : MonoBehaviour
{
	/// <summary>
	/// One shown unit is ten units of height. The moon climbs at 40 units/s (10 * Settings.MoveSpeed),
	/// so the count goes up about 4 a second; FIRST TO 100 is reached at a Distance of 1000
	/// (LevelManager.gameDistanceLimit), and the end screens and stats show Distance * 0.1 as well.
	/// </summary>
	private const float ShownUnitsPerUnit = 0.1f;

	/// <summary>
	/// Anchored to the screen; Reset fits it to the player's camera. The labels are anchored inside it.
	/// </summary>
	[SerializeField]
	private UIWidget area = null;
	[SerializeField]
	private UILabel distanceLabel = null;
	[SerializeField]
	private UILabel gameModeLabel = null;
	[SerializeField]
	private UILabel loseFocusLabel = null;

	/// <summary>
	/// The highest the moon has climbed this run, in units of height.
	/// </summary>
	public float Distance { get; private set; }

	public static int GetDistanceInShownUnits(float y)
	{
		return Mathf.FloorToInt(Mathf.Max(y, 0f) * ShownUnitsPerUnit);
	}

	public void Reset()
	{
		Distance = 0f;
		distanceLabel.text = "0";
		gameModeLabel.text = string.Empty;
		loseFocusLabel.enabled = false;
	}

	/// <summary>
	/// Readies the HUD for a run over the given camera's part of the screen. Time attack and First to
	/// 100 show their value; GameMode.None hides the HUD (the shared track's other players).
	/// </summary>
	public void Reset(Camera cam, GameMode mode)
	{
		Reset();
		gameObject.SetActive(mode != GameMode.None);
		gameModeLabel.enabled = mode == GameMode.MPTimeLimit || mode == GameMode.MPDistanceLimit;

		Rect view = cam.rect;
		area.leftAnchor.relative = view.xMin;
		area.rightAnchor.relative = view.xMax;
		area.bottomAnchor.relative = view.yMin;
		area.topAnchor.relative = view.yMax;
		// The area first, then the labels inside it.
		foreach (UIWidget widget in area.GetComponentsInChildren<UIWidget>())
			widget.ResetAndUpdateAnchors();
	}

	public void SetDistance(float y)
	{
		Distance = Mathf.Max(Distance, y);
		distanceLabel.text = GetDistanceInShownUnits(Distance).ToString();
	}

	/// <summary>
	/// Shows another distance than this moon's (the shared track shows the highest moon's).
	/// </summary>
	public void OverrideDistanceDisplay(float distance)
	{
		distanceLabel.text = GetDistanceInShownUnits(distance).ToString();
	}

	/// <summary>
	/// Seconds left in Time attack, or shown units left in First to 100, counted down in whole numbers.
	/// </summary>
	public void SetGameModeValue(float value)
	{
		gameModeLabel.text = Mathf.CeilToInt(Mathf.Max(value, 0f)).ToString();
	}

	public void SetLoseFocusLabel(bool enabled, string text)
	{
		loseFocusLabel.enabled = enabled;
		loseFocusLabel.text = text;
	}
}
