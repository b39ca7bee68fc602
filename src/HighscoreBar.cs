/*
 * Shows a highscore marker that slides vertically to a new height over one second along moveCurve.
 * It only rises unless overridden, and it is hidden at height zero or below.
 */
using UnityEngine;

public class HighscoreBar : BaseEntity
{
	[SerializeField]
	private AnimationCurve moveCurve;

	private Vector3 startHeight;
	private Vector3 targetHeight;
	private float moveTimer;

	private Material material;

	protected override void Awake()
	{
		base.Awake();
		startHeight = targetHeight = transform.localPosition;
		Init(0);
	}

	public void Init(float height)
	{
		startHeight.y = targetHeight.y = height;
		transform.localPosition = startHeight;

		gameObject.SetActive(height > 0);
	}

	public void SetColor(Color c)
	{
		if (material == null)
			material = GetComponent<Renderer>().material;

		material.color = c;
	}

	void Update()
	{
		if (moveTimer > 0f)
		{
			moveTimer -= Time.deltaTime;

			// The weight is the curve at the remaining time, which falls from 1 to 0, and the last
			// frame snaps exactly to targetHeight.
			transform.localPosition = Vector3.Lerp(startHeight, targetHeight, moveCurve.Evaluate(moveTimer));

			if (moveTimer <= 0f)
				transform.localPosition = targetHeight;
		}
	}

	public void SetNewHeight(float height, bool overrideLower)
	{
		if (overrideLower || height > transform.localPosition.y)
		{
			startHeight.y = transform.localPosition.y;
			targetHeight.y = height;
			moveTimer = 1f;
			gameObject.SetActive(true);
		}
	}
}
