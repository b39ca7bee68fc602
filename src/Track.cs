using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One player's track: its moon, camera, bodies, edges and highscore bars. It lays out bodies ahead
/// of the view and recycles those left behind, kills the moon past a blocking edge or below the view,
/// and brings it back in the modes that go on after a death. On the shared track every moon flies
/// among the bodies and under the camera of the first connected player's track.
/// </summary>
public class Track : MonoBehaviour
{
	/// <summary>
	/// The edges stand this far either side of the centre; GrappleMoon's WatchOut achievement counts an
	/// orbit reaching 12 units out on both sides, so the edges lie a little beyond that.
	/// </summary>
	private const float HalfWidth = 15f;
	/// <summary>
	/// Each view shows at least the track and its edges across (HalfWidth plus a margin), and at least
	/// this camera half-height: 60 units up, one and a half seconds of the moon's 40 units/s climb.
	/// </summary>
	private const float ViewHalfWidth = HalfWidth + 2f;
	private const float MinCameraSize = 30f;

	/// <summary>
	/// Bodies are laid upward 8 to 14 units apart, anywhere across the track short of 4 units from the
	/// edges, so one is nearly always within the grapple's 20. The first sits at 50, above where the
	/// tutorial pauses the moon (40). Every tenth comes from the special planet pool.
	/// </summary>
	private const float MinBodyGap = 8f;
	private const float MaxBodyGap = 14f;
	private const float BodyHalfSpread = HalfWidth - 4f;
	private const float MinBodySize = 2f;
	private const float MaxBodySize = 4.5f;
	private const float FirstBodyHeight = 50f;
	private const int SpecialBodyInterval = 10;

	/// <summary>
	/// Moons on the shared track start side by side, this far apart.
	/// </summary>
	private const float MoonSpacing = 4f;
	/// <summary>
	/// After a respawn the moon stays grey and untouchable this long.
	/// </summary>
	private const float RespawnInvincibility = 2f;

	private const int ShardCount = 8;
	private const float ShardSpeed = 15f;
	private const float ShakeMagnitude = 1f;
	private const float ShakeDuration = 0.5f;

	/// <summary>
	/// On the shared track a moon below this height dies; LevelManager keeps it at the shared view's bottom.
	/// </summary>
	public static float allInOneDeathHeight;
	/// <summary>
	/// The next starting place on the shared track; LevelManager sets it to 0 before the tracks start.
	/// </summary>
	public static int allInOnePlayerIndex;
	/// <summary>
	/// Camera half-height of a full-screen view; the shared camera zooms out from it.
	/// </summary>
	public static float multiplayerCameraSize = MinCameraSize;
	private static float gameCameraSize = MinCameraSize;

	public VerticalFollow vertCamera;
	public SpritePool celestialBodyPool;
	public SpritePool specialPlanetPool;
	public ScrollUVFromTarget bg;
	public Transform levelEdgeContainer;
	public HighscoreBar bestDistance;
	public HighscoreBar lastDistance;

	[SerializeField]
	private LevelEdge levelEdge = null;
	[SerializeField]
	private ScreenShake screenShake = null;
	[SerializeField]
	private SpritePool shardPool = null;

	/// <summary>
	/// Set by LevelManager after it makes the track.
	/// </summary>
	[HideInInspector]
	public TrackScoreManager scoreManager;

	public GrappleMoon moon { get; private set; }
	public int PlayerID { get; private set; }
	public bool IsPlayerConnected { get; set; }

	public bool MoonDead { get { return moon.Dying || moon.Dead; } }
	public bool AliveOrRespawning { get { return !MoonDead || respawning; } }

	/// <summary>
	/// The track whose bodies and camera the moon uses: this one, or the shared track's.
	/// </summary>
	private Track home;
	private List<CelestialBody> celestialBodies = new List<CelestialBody>();
	private float nextBodyHeight;
	private int nextBodyIndex;
	private float highest;
	private bool paused;
	private bool respawning;
	private float invincibleTimer;

	void Awake()
	{
		vertCamera.Init();
		vertCamera.Reset(0f, gameCameraSize);
		levelEdge.Init();

		LevelManager level = LevelManager.Instance;
		moon = Instantiate(level.grapplemoonPrefab);
		moon.grapple = Instantiate(level.grapplePrefab);
		moon.orbitCircle = Instantiate(level.gravityRingPrefab);
		moon.grapple.parent = moon.transform;
		moon.track = this;
		moon.trackEdge = levelEdge;
		SetHome(this);
		moon.transform.localPosition = Vector3.zero;
		HideMoon();
	}

	public void SetPlayerID(int playerID)
	{
		PlayerID = playerID;
		moon.SetPlayerID(playerID);
	}

	/// <summary>
	/// Sizes the cameras for this many players. The views sit side by side, so each is a share of the
	/// screen's width and needs a taller view to keep the track's width in sight.
	/// </summary>
	public static void SetGameCamSize(int players)
	{
		float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
		multiplayerCameraSize = Mathf.Max(MinCameraSize, ViewHalfWidth / aspect);
		gameCameraSize = LevelManager.allOnOneTrack ? multiplayerCameraSize : Mathf.Max(MinCameraSize, ViewHalfWidth * Mathf.Clamp(players, 1, InputManager.SupportedPlayers) / aspect);
	}

	/// <summary>
	/// Empties the track: bodies and shards back to their pools, and no respawn left pending.
	/// </summary>
	public void ClearData()
	{
		celestialBodyPool.ReturnAllToPool();
		specialPlanetPool.ReturnAllToPool();
		shardPool.ReturnAllToPool();
		celestialBodies.Clear();

		respawning = false;
		if (invincibleTimer > 0f)
		{
			invincibleTimer = 0f;
			moon.EndRespawnInvincibility();
		}
	}

	/// <summary>
	/// Back to the menu: the camera at the start, the moon home and hidden.
	/// </summary>
	public void ResetLevel()
	{
		SetHome(this);
		HideMoon();
		vertCamera.Reset(0f, gameCameraSize);
		levelEdgeContainer.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Readies the track for a run: the moon joins its home track, the camera and edges reset, and the
	/// home track lays out its first bodies.
	/// </summary>
	public void Init()
	{
		SetHome(LevelManager.allOnOneTrack ? LevelManager.GetTrack(LevelManager.allOnOneTrackIndex) : this);

		vertCamera.Reset(0f, gameCameraSize);
		levelEdge.SetColors(PlayerID);
		highest = 0f;

		if (home == this)
		{
			nextBodyHeight = FirstBodyHeight;
			nextBodyIndex = 0;
			UpdateBodies(0f);
		}
	}

	/// <summary>
	/// Puts the moon at the start, waiting for the start transition.
	/// </summary>
	public void StartLevel()
	{
		float x = 0f;
		if (LevelManager.allOnOneTrack)
		{
			x = (allInOnePlayerIndex - (LevelManager.Players - 1) * 0.5f) * MoonSpacing;
			allInOnePlayerIndex++;
		}
		moon.transform.localPosition = new Vector3(x, 0f, 0f);

		// Start picks up the character and trail chosen since the last run.
		moon.Start();
		moon.Init();
		Pause(true);
		moon.ResetTrail();
	}

	/// <summary>
	/// The moon sets off once LevelManager's start transition (0.5 s, input cancelled) has run out.
	/// </summary>
	public void SetStartGameTransition(float timer)
	{
		if (timer <= 0f)
			Pause(false);
	}

	public void Pause(bool paused)
	{
		this.paused = paused;
		moon.Pause(paused);
	}

	/// <summary>
	/// The end of a run: the camera drops back to where the run began and the edges take the end colour.
	/// </summary>
	public void Trackback()
	{
		vertCamera.endStopHeight = vertCamera.cameraOffset.y;
		vertCamera.SetEndGame();
		levelEdge.SetEndLevel();
	}

	/// <summary>
	/// Moves the bars to this run's distance and to the best: the solo record, or the match leader's.
	/// </summary>
	public void SetBestDistance()
	{
		float best = scoreManager.Distance;
		if (Settings.GameMode == GameMode.SinglePlayer)
		{
			best = Mathf.Max(best, SinglePlayerStatsManager.DistanceHighscore);
		}
		else
		{
			for (int i = 0; i < InputManager.SupportedPlayers; i++)
			{
				Track track = LevelManager.GetTrack(i);
				if (track != null && track.IsPlayerConnected)
					best = Mathf.Max(best, track.scoreManager.Distance);
			}
		}

		lastDistance.SetNewHeight(scoreManager.Distance, false);
		bestDistance.SetNewHeight(best, false);
	}

	/// <summary>
	/// Called by the moon as it dies. Time attack and First to 100 end on the clock or the distance, so
	/// there the moon comes back once its death has played out; in every other mode it is out.
	/// </summary>
	public void MoonDied(Vector3 position, Vector3 killNormal, Color trailColor)
	{
		home.Shatter(position, killNormal, trailColor);

		if (Settings.GameMode == GameMode.MPTimeLimit || Settings.GameMode == GameMode.MPDistanceLimit)
		{
			respawning = true;
			return;
		}

		LevelManager.CalculateMoonsAlive(PlayerID);
		LevelManager.MoonDying(PlayerID);
	}

	void Update()
	{
		// The edges span the view, so they go wherever the camera goes, rewind included.
		levelEdgeContainer.position = new Vector3(transform.position.x, vertCamera.transform.position.y, levelEdgeContainer.position.z);

		if (paused)
			return;

		if (!LevelManager.allOnOneTrack && !MoonDead)
		{
			// The camera climbs with the moon and follows it down by at most half a view, so the moon
			// dies once it falls a view and a half below its highest point (45 units at size 30): more
			// than the widest orbit the grapple allows (2 * GrappleMoon.grappleRange).
			float y = moon.transform.localPosition.y;
			highest = Mathf.Max(highest, y);
			vertCamera.SetHeight(Mathf.Max(y, highest - vertCamera.camera.orthographicSize * 0.5f), moon.transform.localPosition.x);
		}

		if (home == this)
			UpdateBodies(vertCamera.transform.position.y);

		if (respawning)
		{
			if (moon.Dead)
				Respawn();
		}
		else if (invincibleTimer > 0f)
		{
			invincibleTimer -= Time.deltaTime;
			if (invincibleTimer <= 0f)
				moon.EndRespawnInvincibility();
		}
		else if (!MoonDead)
		{
			KillIfOffTrack();
		}
	}

	void KillIfOffTrack()
	{
		bool pastEdge = Mathf.Abs(moon.transform.localPosition.x) > HalfWidth && levelEdge.IsBlocking();
		float bottom = LevelManager.allOnOneTrack ? allInOneDeathHeight : vertCamera.transform.position.y - vertCamera.camera.orthographicSize;

		if (pastEdge || moon.transform.position.y < bottom)
			moon.Kill(moon.velocity);
	}

	/// <summary>
	/// The moon comes back in the middle of the view, grey and untouchable for a while.
	/// </summary>
	void Respawn()
	{
		respawning = false;
		moon.transform.localPosition = new Vector3(0f, vertCamera.height, 0f);
		moon.Respawn();
		// A dying moon runs every body's spin down to nothing (BaseMoon.Update).
		CelestialBody.SetRotationScale(1f);
		invincibleTimer = RespawnInvincibility;
	}

	/// <summary>
	/// Lays out bodies up to a view's height above the view's top, and recycles those more than a grapple's
	/// reach below the lowest the view can still go (half a view under where it is).
	/// </summary>
	void UpdateBodies(float viewHeight)
	{
		float size = vertCamera.camera.orthographicSize;

		while (nextBodyHeight < viewHeight + size * 3f)
		{
			int index = nextBodyIndex++;
			Vector3 position = transform.position + new Vector3(Random.Range(-BodyHalfSpread, BodyHalfSpread), nextBodyHeight, 0f);
			CelestialBody body = (CelestialBody)PoolFor(index).GetFromPool(position, transform);
			body.Init(index, Random.Range(MinBodySize, MaxBodySize));
			celestialBodies.Add(body);
			nextBodyHeight += Random.Range(MinBodyGap, MaxBodyGap);
		}

		// Bodies are laid in order of height, so the lowest is always first.
		while (celestialBodies.Count > 0 && celestialBodies[0].transform.position.y < viewHeight - size * 1.5f - GrappleMoon.grappleRange)
		{
			CelestialBody body = celestialBodies[0];
			celestialBodies.RemoveAt(0);
			PoolFor(body.index).ReturnToPool(body);
		}
	}

	SpritePool PoolFor(int index)
	{
		return index % SpecialBodyInterval == SpecialBodyInterval - 1 ? specialPlanetPool : celestialBodyPool;
	}

	/// <summary>
	/// A death on this track: the view shakes and shards in the trail's colour burst out, back along
	/// the moon's path.
	/// </summary>
	void Shatter(Vector3 position, Vector3 killNormal, Color color)
	{
		screenShake.StartShaking(ShakeMagnitude, ShakeDuration);

		for (int i = 0; i < ShardCount; i++)
		{
			MoonShard shard = (MoonShard)shardPool.GetFromPool(position, transform);
			shard.renderer.color = color;
			shard.Init(((Vector3)Random.insideUnitCircle - killNormal.normalized) * ShardSpeed, 0.5f);
		}
	}

	/// <summary>
	/// The moon, its grapple and orbit ring move onto the given track and fly among its bodies; the
	/// moon keeps this track's edge for the blocking rule, and only the home track's camera shows.
	/// </summary>
	void SetHome(Track track)
	{
		home = track;
		moon.transform.parent = track.transform;
		moon.grapple.transform.parent = track.transform;
		moon.orbitCircle.transform.parent = track.transform;
		moon.celestialBodies = track.celestialBodies;
		vertCamera.camera.enabled = track == this;
	}

	void HideMoon()
	{
		moon.renderer.enabled = false;
		moon.grapple.gameObject.SetActive(false);
		moon.orbitCircle.renderer.enabled = false;
	}
}
