/*
 * Drives the player's moon. Each Update reads the confirm button, fires the grapple at a nearby
 * node, and flies it out. At the closest approach it locks the moon into a circular orbit around
 * that node, and it flings the moon off along the tangent when the button is let go. GrappleOn
 * sets the orbit fields (orbitCentre, lockedDistance, lockedSpeed, lockedAngle) and Update
 * advances them. GrappleHitTarget, GrappleOn and GrappleRelease also recolour the trail and
 * grapple, open or block the track edge, and count achievement progress. The trail prefab and
 * character sprite come from Settings and are chosen in Awake, Init and Start. Touching the node
 * layer releases the grapple and kills the moon.
 */
using UnityEngine;
using System;

public class GrappleMoon : BaseMoon
{
	[HideInInspector]
	public Track track;
	[HideInInspector]
	public LevelEdge trackEdge;

	/// <summary>
	/// Shared by every moon. Init derives the grapple's flight speed from it, and Update drops a
	/// flying grapple that gets farther than this from the moon.
	/// </summary>
	public static float grappleRange = 20f;

	[HideInInspector]
	public Grapple grapple;
	/// <summary>
	/// Set when the grapple reaches its target and cleared only by GrappleRelease, so it stays true
	/// through the whole orbit.
	/// </summary>
	public bool GrappleTargetLocked { get; protected set; }
	CelestialBody grappleTarget;
	/// <summary>
	/// The node most recently drained or released. GrappleHitTarget skips recolouring for it, and
	/// the target search is handed it too.
	/// </summary>
	CelestialBody lastGrappleTarget;
	/// <summary>
	/// Distance the grapple travels per 0.016 s of frame time.
	/// </summary>
	float grappleSpeed;
	public static float DrainTime = 0.5f;
	/// <summary>
	/// Orbit angle in radians. GrappleOn seeds it from the moon's angle around the node, and Update
	/// advances it by lockedSpeed each frame and copies it into lockedAngle.
	/// </summary>
	float targetAngle;

	[HideInInspector]
	public GravityWell orbitCircle;

	[HideInInspector]
	public float timeSinceGrappled; // for very complicated satellite networks
	/// <summary>
	/// Moon-to-grapple distance from the previous frame while the grapple sits on its target.
	/// MaxValue means no reading yet, so the first comparison can never lock the orbit.
	/// </summary>
	float lastDistance = float.MaxValue;

	Characters currentCharacter;

	public TrailManager trail { get; private set; }
	[SerializeField]
	private Transform trailParent;
	TrailType currentType;

	float nextColorTimer;
	Color previousColor;
	Color nextColor;

	/// <summary>
	/// Zero from Init until a grapple press stores the moon's height here. Kill reads zero as a run
	/// with no press.
	/// </summary>
	float distanceLastTouch;
	/// <summary>
	/// Length of the run of grapples on nodes whose index rises by exactly one each time.
	/// lastNodeID holds the index of the last node orbited.
	/// </summary>
	int consecutiveNodes;
	int lastNodeID;
	/// <summary>
	/// Becomes true once a single orbit passes one full turn. From then on the height check in
	/// Update no longer grants Slalom.
	/// </summary>
	bool didFullRotation;
	/// <summary>
	/// Signed radians turned around the current node, reset by GrappleOn.
	/// </summary>
	float fullRotations;
	int grappleReachedEdge; // -1 left 1 right

	protected override void Awake()
	{
		base.Awake();
		nextColor = Color.white;
		previousColor = Color.white;
		CheckTrailType();
	}

	public override void Init()
	{
		base.Init();

		// With the default range of 20 this gives 3 units per 0.016 s.
		grappleSpeed = grappleRange * 0.15f;
		grapple.gameObject.SetActive(true);
		orbitCircle.renderer.enabled = false;

		rigidbody.rotation = Quaternion.identity;
		rigidbody.velocity = Vector3.zero;
		CheckTrailType();

		distanceLastTouch = 0f;
		// Sentinel for no node grappled yet. consecutiveNodes is zeroed alongside it.
		lastNodeID = -999;
		consecutiveNodes = 0;
		didFullRotation = false;
		// The edge starts blocked. It opens on a grapple hit or orbit and closes again in
		// GrappleRelease.
		trackEdge.SetBlocked(true);
	}

	public void Start()
	{
		CheckTrailType();
		CheckCharacterSprite();
	}

	public override void Respawn()
	{
		base.Respawn();
		
		// Puts the trail back on the moon and clears its recorded points after the base respawn.
		trail.transform.localPosition = Vector3.zero;
		trail.ResetTrailPositions();
	}

	public void ResetTrail()
	{
		// Null until CheckTrailType has built a trail.
		if (trail != null)
		{
			trail.Reset();
			trail.transform.localPosition = Vector3.zero;
		}
	}

	public void ResetTrailTime()
	{
		if (trail != null)
			trail.ResetTrailTime();
	}

	void CheckCharacterSprite()
	{
		if (Settings.GameMode == GameMode.SinglePlayer)
		{
			Characters character = Settings.PlayerCharacter;
			if (character == Characters.Random)
			{
				// Integer Random.Range excludes its maximum, so 0 to MAX minus one is drawn. The
				// loop then steps down past locked characters, stopping at Normal. Example: a
				// locked pick of 5 with 4 unlocked lands on 4.
				character = (Characters)UnityEngine.Random.Range(0, (int)Characters.MAX);
				while (character > Characters.Normal && CustomisationManager.GetLockState(character) == LockState.Locked)
					character = character - 1;
			}

			// Replaces a stored setting outside the enum's range.
			if ((int)character < 0 || (int)character >= (int)Characters.MAX)
				character = Characters.Normal;

			// The sprite is swapped only when it is missing or the character changed.
			if (renderer.sprite == null || currentCharacter != character)
				SetCharacterSprite(character);
		}
		else
		{
			if (renderer.sprite == null || currentCharacter != Settings.MultiplayerCharacters[playerID])
			{
				// An out-of-range stored character is written back into Settings as Normal before
				// use.
				if ((int)Settings.MultiplayerCharacters[playerID] < 0 || (int)Settings.MultiplayerCharacters[playerID] >= (int)Characters.MAX)
					Settings.MultiplayerCharacters[playerID] = Characters.Normal;

				SetCharacterSprite(Settings.MultiplayerCharacters[playerID]);
			}
		}
	}

	void SetCharacterSprite(Characters character)
	{
		currentCharacter = character;
		renderer.sprite = CustomisationManager.GetCharacter(currentCharacter).thumbnail;
	}

	void CheckTrailType()
	{
		if (Settings.GameMode == GameMode.SinglePlayer)
		{
			TrailType trail = Settings.PlayerTrail;
			if (trail == TrailType.Random)
			{
				// Same draw and step-down as for characters, with ThreeLine as the floor.
				trail = (TrailType)UnityEngine.Random.Range(0, (int)TrailType.MAX);
				while (trail > TrailType.ThreeLine && CustomisationManager.GetLockState(trail) == LockState.Locked)
					trail = trail - 1;
			}

			if ((int)trail < 0 || (int)trail >= (int)TrailType.MAX)
				trail = TrailType.ThreeLine;

			// The local trail shadows the property here, so this.trail is the live TrailManager. A
			// kept ThreeLine trail gets colouring re-enabled, because the multiplayer branch
			// leaves it disabled.
			if (this.trail == null || currentType != trail)
				SetTrailType(trail);
			else if (trail == TrailType.ThreeLine && !this.trail.canBeColored)
				this.trail.canBeColored = true;

			// The Xmas2015 theme overrides the choice with the Double trail.
			if (currentType != TrailType.Double && Settings.selectedTheme == Themes.Xmas2015)
				SetTrailType(TrailType.Double);
		}
		else
		{
			// Here trail is the property, and multiplayer always uses ThreeLine.
			if (trail == null || currentType != TrailType.ThreeLine)
				SetTrailType(TrailType.ThreeLine);

			// Colouring is opened only around SetAllColors and closed again, so the trail is left
			// in the player's colour with canBeColored false.
			trail.canBeColored = true;
			trail.SetAllColors(LevelManager.GetMultiplayerColor(playerID));
			trail.canBeColored = false;
		}
	}

	void SetTrailType(TrailType trailType)
	{
		currentType = trailType;

		// The old trail object is destroyed before its replacement is built.
		if (trail != null)
			Destroy(trail.gameObject);

		// The path comes from the enum name, so TrailType.ThreeLine loads Trails/ThreeLineTrail.
		// Every trail type needs a prefab of that name under a Resources folder.
		string path = "Trails/" + Enum.GetName(typeof(TrailType), trailType) + "Trail";
		trail = Instantiate(Resources.Load<TrailManager>(path));
		trail.transform.parent = trailParent;
		trail.transform.localPosition = Vector3.zero;
		trail.ResetColors();

		// New trails start paused. The moon's Pause override forwards later pause changes to them.
		trail.Pause(true);
		// Frees assets no longer referenced, such as those of the destroyed trail.
		Resources.UnloadUnusedAssets();
	}

	public float GetTrailBottom()
	{
		// Lowest world y of the first trail renderer's bounds. This needs a trail to have been
		// built.
		return trail.trails[0].bounds.min.y;
	}

	public override void Pause(bool pause)
	{
		base.Pause(pause);

		if (trail != null)
			trail.Pause(pause);
	}

	protected override void Update()
	{
		base.Update();

		if (Dead || Dying)
			return;

		// The drain fade runs for DrainTime seconds. The ratio falls from 1 to 0, so the grapple
		// tints from previousColor to nextColor while the trail blend follows.
		if (nextColorTimer > 0f && CustomisationManager.ThemeAssets.TrailColorCanChange)
		{
			nextColorTimer -= Time.deltaTime;

			grapple.SetColor(Color.Lerp(nextColor, previousColor, nextColorTimer / DrainTime));
			trail.SetColorBlend(nextColorTimer / DrainTime);
		}

		// Only allow input if game is not paused
		if (!Paused)
		{
			// IsUp is true for both Released and None. An orbit therefore lasts only while confirm
			// is held, or while the mouse is held in one-player games.
			if (!InputLocked)
			{
				// Release
				if (InputManager.IsUp(playerID, GameButtons.Confirm) && !(LevelManager.Players == 1 && InputManager.IsMouseDown()) && LockedInOrbit)
				{
					// The cross product with Vector3.back turns the radius vector a quarter turn
					// in the XY plane. lockedClockwise picks which of the two tangents to use, and
					// the speed is kept.
					velocity = Vector3.Cross(Vector3.back, orbitCentre - transform.position).normalized * velocity.magnitude * (lockedClockwise ? 1 : -1);
					LockedInOrbit = false;
					orbitCircle.renderer.enabled = false;
					GrappleRelease();
				}

				// Press
				if (InputManager.IsDown(playerID, GameButtons.Confirm) || (LevelManager.Players == 1 && InputManager.IsMouseDown()))
				{
					// Presses while a grapple is already out are ignored, but every press stores
					// the moon's height for Kill's NoHands check.
					if (grappleTarget == null)
					{
						distanceLastTouch = transform.position.y;
						// The moon is not grappling
						if (Vector3.Distance(grapple.transform.position, transform.position) < Time.deltaTime / 0.016f)
						{
							// The grapple fires only once it is back on the moon, within dt/0.016
							// units (about 1 unit at 60 frames per second). A null search result
							// leaves the moon ungrappled.
							CelestialBody body = GetClosestCelestialBody(transform.position, velocity, grappleRange, true, lastGrappleTarget);
							grappleTarget = body;
							if (body != null)
							{
								AudioController.Play("grapple launch", .6f);
								// Resets the closest-approach reading for this new flight.
								lastDistance = float.MaxValue;
							}
						}
					}
				}
			}

			// Counts unpaused time off the orbit. GrappleRelease zeroes it.
			if (!LockedInOrbit)
				timeSinceGrappled += Time.smoothDeltaTime;
		}

		if (!didFullRotation)
		{
			// Slalom needs a height above 300 without any orbit ever exceeding one full turn.
			if (transform.position.y > 300f)
				AchievementManager.UnlockAchievement(Achievements.Slalom);
		}

		if (Paused)
		{
			// While paused, an idle grapple is pinned to the moon and all movement is skipped.
			if (grappleTarget == null && !LockedInOrbit)
				grapple.transform.position = transform.position;

			return;
		}

		/***** Update movement *****/
		base.HandleFixedUpdate();
		float deltaTime = Time.smoothDeltaTime;

		if (LockedInOrbit)
		{
			// lockedSpeed is in radians per second. The moon is placed on the circle of radius
			// lockedDistance at that angle around orbitCentre.
			targetAngle += lockedSpeed * deltaTime;
			lockedAngle = targetAngle;

			rigidbody.MovePosition(orbitCentre + new Vector3(lockedDistance * Mathf.Cos(lockedAngle), lockedDistance * Mathf.Sin(lockedAngle), 0f));

			// The sprite faces the orbit angle, turned a further 180 degrees for a negative
			// angular speed.
			if (lockedSpeed > 0)
				renderer.transform.rotation = Quaternion.Euler(0f, 0f, lockedAngle * Mathf.Rad2Deg);
			else
				renderer.transform.rotation = Quaternion.Euler(0f, 0f, lockedAngle * Mathf.Rad2Deg + 180f);

			fullRotations += (lockedSpeed * deltaTime);
			// Ten pi radians is five full turns around one node, either way round.
			if (Mathf.Abs(fullRotations) > Mathf.PI * 10f)
				AchievementManager.UnlockAchievement(Achievements.Overnoded);
			else if (Mathf.Abs(fullRotations) > Mathf.PI * 2f)
				didFullRotation = true;

			// grappleReachedEdge is 0 after GrappleOn and ±1 after passing 12 units right or left
			// of the track's x. It becomes 10 once both sides are reached in one orbit, which
			// grants WatchOut and stops further checks. Example: past +12 gives 1, then below -12
			// gives 10.
			if (grappleReachedEdge != 10)
			{
				if (transform.position.x > 12f + track.transform.position.x)
				{
					if (grappleReachedEdge == -1)
					{
						grappleReachedEdge = 10;
						AchievementManager.UnlockAchievement(Achievements.WatchOut);
					}
					else
						grappleReachedEdge = 1;
				}
				else if (transform.position.x < -12f + track.transform.position.x)
				{
					if (grappleReachedEdge == 1)
					{
						grappleReachedEdge = 10;
						AchievementManager.UnlockAchievement(Achievements.WatchOut);
					}
					else
						grappleReachedEdge = -1;
				}
			}
		}

		// With no target, the grapple is placed where the moon will be after the move below, so an
		// idle grapple rides on the moon.
		if (grappleTarget != null)
		{
			if (!LockedInOrbit)
			{
				// The grapple flies out to the target, grappleSpeed for each 0.016 s.
				grapple.transform.position = Vector3.MoveTowards(grapple.transform.position, grappleTarget.transform.position, grappleSpeed * deltaTime / 0.016f);
				// Going beyond grappleRange drops the target, and the grapple snaps back to the
				// moon next frame.
				if (Vector3.Distance(grapple.transform.position, transform.position) > grappleRange)
					grappleTarget = null;
				else if (Vector3.Distance(grapple.transform.position, grappleTarget.transform.position) < .05f)
				{
					// Runs on every frame the grapple sits on its target.
					GrappleHitTarget();

					float distance = Vector3.Distance(transform.position, grapple.transform.position);
					// The orbit locks at the closest approach, once the moon starts moving away
					// from the grapple. Example: readings of 3.0, 2.6, then 2.7 lock on the frame
					// reading 2.7.
					if (distance > lastDistance)
					{
						GrappleOn(grappleTarget);
						// Advances the new angle by one frame and places the moon on the circle at
						// once.
						lockedAngle = targetAngle + lockedSpeed * Time.deltaTime;
						rigidbody.MovePosition(orbitCentre + new Vector3(lockedDistance * Mathf.Cos(lockedAngle), lockedDistance * Mathf.Sin(lockedAngle), 0f));
					}
					lastDistance = distance;
				}
			}
		}
		else
			grapple.transform.position = transform.position + velocity * deltaTime;

		// Move the moon
		if (!LockedInOrbit)
			transform.position = transform.position + velocity * deltaTime;

		// Update the grapple's visual render
		grapple.HandleUpdate();
	}

	void GrappleHitTarget()
	{
		GrappleTargetLocked = true;

		// Skipped when the node is the last one drained.
		if (lastGrappleTarget != grappleTarget)
		{
			previousColor = nextColor;
			nextColor = grappleTarget.DrainColor();

			// A white drain colour starts no fade and does not record the node, but previousColor
			// and nextColor have still shifted.
			if (nextColor != Color.white)
			{
				nextColorTimer = DrainTime;
				trail.SetNewColor(nextColor);
				lastGrappleTarget = grappleTarget;
				// The drained node is turned white.
				grappleTarget.renderer.color = Color.white;
			}

			trackEdge.SetBlocked(false);
		}
	}

	void GrappleOn(CelestialBody target)
	{
		grappleReachedEdge = 0;
		fullRotations = 0f;
		// The fifth grapple on a node grants FullyNoded.
		target.grappleCount++;
		if (target.grappleCount == 5)
			AchievementManager.UnlockAchievement(Achievements.FullyNoded);

		// A node index one above the last extends the run, regrappling the same node keeps it, and
		// anything else resets it to 0. Counts of exactly 10 and 20 grant the achievements.
		if (lastNodeID == target.index - 1)
		{
			consecutiveNodes++;
			if (consecutiveNodes == 20)
				AchievementManager.UnlockAchievement(Achievements.TooClingy);
			if (consecutiveNodes == 10)
				AchievementManager.UnlockAchievement(Achievements.KindaClingy);
		}
		else if (lastNodeID != target.index)
			consecutiveNodes = 0;
		lastNodeID = target.index;

		orbitCentre = grappleTarget.transform.position;
		LockedInOrbit = true;
		// The radius is the moon's distance from the node at lock time.
		lockedDistance = Vector3.Distance(orbitCentre, transform.position);

		// Angular speed in radians per second is v / r, so speed 10 at radius 2 gives 5.
		// IsClockwise makes it negative and also returns the moon's current angle around the
		// centre.
		lockedSpeed = velocity.magnitude / lockedDistance;
		float angle;
		if (IsClockwise(orbitCentre, transform.position, velocity, out angle))
			lockedSpeed *= -1f;
		// Keeps the sign so Update can rebuild the release tangent.
		lockedClockwise = lockedSpeed > 0f;

		targetAngle = angle;

		Vector3 ringPosition = orbitCentre;
		// The ring is drawn at z 10, and orbitCentre is then flattened to z 0 so the orbit stays
		// in the moon's plane.
		ringPosition.z = 10f;
		orbitCircle.transform.position = ringPosition;
		orbitCentre.z = 0f;
		orbitCircle.renderer.enabled = true;
		// The ring scales to 1.325 times the orbit radius.
		orbitCircle.transform.localScale = Vector3.one * (lockedDistance * 1.325f);

		lastDistance = float.MaxValue;

		// The node is given the orbit's angular speed as its rotation value.
		grappleTarget.rotation = lockedSpeed;
		
		trackEdge.SetBlocked(false);

		trail.Grappled(true);
	}

	void GrappleRelease()
	{
		// Acts only while a target is set, but timeSinceGrappled is zeroed on every call.
		if (grappleTarget != null)
		{
			GrappleTargetLocked = false;
			grappleTarget.StopDrain();
			lastGrappleTarget = grappleTarget;
			grappleTarget = null;

			// In destruction mode, a released node that LevelManager allows is made ungrappleable
			// and deactivated.
			if (LevelManager.destructionMode && LevelManager.CanDestroyNode(lastGrappleTarget))
			{
				lastGrappleTarget.canBeGrappled = false;
				lastGrappleTarget.gameObject.SetActive(false); // BOOM!
			}

			trackEdge.SetBlocked(true);

			trail.Grappled(false);
			// The sprite is turned to the velocity's angle minus 90 degrees.
			renderer.transform.rotation = Quaternion.Euler(Vector3.forward * (Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg - 90f));
		}

		timeSinceGrappled = 0f;
	}

	public override void Kill(Vector3 killNormal)
	{
		LockedInOrbit = false;
		// The release runs before the grapple object is hidden.
		GrappleRelease();
		grapple.gameObject.SetActive(false);
		orbitCircle.renderer.enabled = false;

		trail.JagTrails(killNormal);

		// distanceLastTouch is still 0 only if confirm was not pressed since Init, or was pressed
		// at height exactly 0.
		if (distanceLastTouch == 0f)
			AchievementManager.UnlockAchievement(Achievements.NoHands);

		base.Kill(killNormal);

		// The track is told after the base kill and receives the trail's colour.
		track.MoonDied(transform.position, killNormal, trail.GetTrailColor());
	}

	public void CancelInput()
	{
		// Drops the orbit and target and clears every player's input. It skips the drain stop,
		// edge block and trail changes that GrappleRelease makes.
		LockedInOrbit = false;

		InputManager.CancelInput();
		grappleTarget = null;
	}

	public CelestialBody GetGrappleTarget()
	{
		return grappleTarget;
	}

	void OnCollisionEnter(Collision c)
	{
		// The Planet layer holds nodes; touching one ends the run.
		if (c.gameObject.layer == Layers.Planet)
		{
			// Releases the grapple, removes the node in destruction mode when allowed, then kills
			// the moon with its velocity as the kill normal.
			GrappleRelease();

			if (LevelManager.destructionMode && LevelManager.CanDestroyNode(c.gameObject.GetComponent<CelestialBody>()))
			{
				c.gameObject.GetComponent<CelestialBody>().canBeGrappled = false;
				c.gameObject.SetActive(false);
			}

			Kill(velocity);
		}
	}

	protected virtual void OnTriggerEnter(Collider c)
	{
		// Same handling as a collision, for nodes whose colliders are triggers.
		if (c.gameObject.layer == Layers.Planet)
		{
			GrappleRelease();

			if (LevelManager.destructionMode && LevelManager.CanDestroyNode(c.gameObject.GetComponent<CelestialBody>()))
			{
				c.gameObject.GetComponent<CelestialBody>().canBeGrappled = false;
				c.gameObject.SetActive(false);
			}

			Kill(velocity);
		}
	}
}
