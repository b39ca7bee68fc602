/*
 * Shows the menu moon sprite with a trail attached, choosing which trail prefab to load from the
 * game mode, the player's settings and the theme. Awake caches the animator, the sprite renderer
 * and any child TrailManager. Init picks a trail and resets it only when such a child exists,
 * while SetTrailType replaces the trail with a freshly loaded, paused prefab. Play activates the
 * object and runs its zoom animation, and Stop deactivates it.
 */
using UnityEngine;

public class UIMoon : MonoSingleton<UIMoon> {

	private Animator animator;
	[HideInInspector]
	public SpriteRenderer renderer;

	private TrailManager trail;
	private TrailType currentType;

	protected override void Awake ()
	{
		base.Awake();

		animator = GetComponent<Animator>();
		renderer = GetComponentInChildren<SpriteRenderer>();
		trail = GetComponentInChildren<TrailManager>();
	}

	public void Init()
	{
		if(trail != null)
		{
			CheckTrailType();
			trail.ResetColors();
			trail.ResetTrailTime(3f);
		}
	}

	/// <summary>
	/// In single-player mode the player's trail is used; other modes always use ThreeLine.
	/// </summary>
	void CheckTrailType()
	{
		if(Settings.GameMode == GameMode.SinglePlayer)
        {
            TrailType trailType = Settings.PlayerTrail;
            if(trailType == TrailType.Random)
            {
            	// Random.Range with ints excludes its upper bound, so this picks an index below
            	// MAX; the loop then steps down until it reaches an unlocked trail or ThreeLine.
            	trailType = ((TrailType)(Random.Range(0,(int)TrailType.MAX)));

            	//Make the random selection from unlocked ones only
            	while(trailType != TrailType.ThreeLine && CustomisationManager.GetLockState(trailType) == LockState.Locked)
            		trailType --;
            }

            if(trailType < 0 || (int)trailType >=(int)TrailType.MAX)
                trailType = TrailType.ThreeLine;

            if(trail == null || currentType != trailType)
            {
                SetTrailType(trailType);
            }    
            else if(trailType == TrailType.ThreeLine && !trail.canBeColored)
            {
            	trail.canBeColored = true;
            }

            // The Xmas2015 theme overrides the player's trail with Double.
            if(currentType != TrailType.Double && Settings.selectedTheme == Themes.Xmas2015 )
			    SetTrailType(TrailType.Double);
        }
        else
        {
            if(trail == null || currentType != TrailType.ThreeLine)
                SetTrailType(TrailType.ThreeLine);

            trail.canBeColored = true;
            trail.canBeColored = false;
        }
	}

	void SetTrailType(TrailType trailType)
	{
		if(trail != null)
			Destroy(trail.gameObject);

		// Prefabs are loaded from Resources by name; for example, ThreeLine loads
		// Trails/ThreeLineTrail.
		string path = "Trails/" + System.Enum.GetName(typeof(TrailType), trailType) + "Trail";
        trail = Instantiate(Resources.Load<TrailManager>( path ));
		trail.transform.parent = transform.GetChild(0);
		trail.transform.localPosition = Vector3.zero;
		trail.ResetColors();
		trail.Pause(true);
		currentType = trailType;

		Resources.UnloadUnusedAssets();
	}

	void Update()
	{
		// Keeps the sprite's rotation equal to this object's rotation each frame.
		renderer.transform.rotation = transform.rotation;
	}

	public void Play()
	{
		if(gameObject.activeSelf) return;

		gameObject.SetActive(true);
		animator.Play("Zoom");
	}

	public void Stop()
	{
		gameObject.SetActive(false);
	}

	public void SetTrailTheme()
	{
		trail.ResetColors();
	}
}
