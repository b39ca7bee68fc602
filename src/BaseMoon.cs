/*
 * Base behaviour for a player moon: it holds velocity, orbit-lock state, player slot and life
 * state, and supplies static geometry helpers for deciding orbit direction and picking a body to
 * grapple. Init resets a moon to live, unlocked and moving up. Respawn builds on Init, recentres
 * the moon horizontally and leaves its collider off and tinted grey until EndRespawnInvincibility.
 * Kill starts a dying countdown that Update drains each frame, and when it ends the moon is marked
 * Dead and the component disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaseMoon : BaseEntity {
  [HideInInspector]
  public List<CelestialBody> celestialBodies;
  protected Vector3 orbitCentre;
  protected Rigidbody rigidbody;
  protected Collider collider;
  protected bool lockedClockwise;
  public Vector3 velocity
  {
      get;
      protected set;
  }

  public bool LockedInOrbit
  {
      get;
      protected set;
  }

  public float lockedAngle
  {
      get;
      protected set;
  }

  public float lockedDistance
  {
      get;
      protected set;
  }

  public float lockedSpeed
  {
      get;
      protected set;
  }

  public bool Dying
  {
      get;
      protected set;
  }

  public bool Dead
  {
      get;
      protected set;
  }

  public bool Paused
  {
      get;
      private set;
  }

  public int playerID
  {
      get;
      private set;
  }

  /// <summary>
  /// A quarter turn in radians, used by IsClockwise to tell a real counter-clockwise step from the
  /// jump Atan2 makes at ±π.
  /// </summary>
  private const float WrapAngleThreshold = Mathf.PI / 2;
  private const float PerpendicularAngleThreshold = 0.1f;
  /// <summary>
  /// Seconds left in the dying phase, counted down from deadTimerMax in Update.
  /// </summary>
  private float deadTimer;
  private const float deadTimerMax = 2;
  [HideInInspector]
  public bool InputLocked;
  
  override protected void Awake() {
    base.Awake();

    // -1 marks a moon with no player until SetPlayerID is called.
    playerID = -1;

    rigidbody = GetComponent<Rigidbody>();
    // Searched in children too, so the collider may sit on a child object; Init, Respawn and Kill
    // toggle it.
    collider = GetComponentInChildren<Collider>();
  }

  public void SetPlayerID(int ID)
  {
      playerID = ID;
  }
  
  public virtual void Init()
  {
      enabled = true;
      renderer.enabled = true;
      renderer.transform.rotation = Quaternion.identity;
      collider.enabled = true;
      
      Dead = Dying = false;
      LockedInOrbit = false;
      // Every fresh start moves straight up; e.g. Settings.MoveSpeed 0.5 gives velocity (0, 5, 0).
      velocity = Vector3.up * 10f * Settings.MoveSpeed;
  }
  
  public virtual void Respawn()
  {
      Init();
      
      Pause(false);
      
      // Only x and z are zeroed; the y height is kept.
      transform.localPosition = new Vector3(0, transform.localPosition.y, 0);
      
      // Runs after Init has re-enabled the collider, so the respawned moon starts without
      // collisions and grey until EndRespawnInvincibility.
      collider.enabled = false;
      renderer.color = Color.grey;
  }
  
  public void EndRespawnInvincibility()
  {
      Dead = Dying = false;
      collider.enabled = true;
      renderer.color = Color.white;
  }
  
  public virtual void Pause(bool pause)
  {
      Paused = pause;
  }
  
  /// <summary>
  /// Compares the polar angle of the position with the angle one velocity step ahead; a decrease
  /// means clockwise. A rise of at least π/2 counts as a clockwise wrap across the ±π seam, e.g.
  /// -3.1 to 3.1 returns true, while 3.1 to -3.1 fails the last term (3.1 &lt; -1.53 is false) and
  /// returns false.
  /// </summary>
  public static bool IsClockwise(Vector3 centre, Vector3 orbitPosition, Vector3 velocity, out float angle)
  {
      Vector3 temp = orbitPosition - centre;
      angle = Mathf.Atan2(temp.y, temp.x);
      
      temp = orbitPosition + velocity - centre;
      float angle2 = Mathf.Atan2(temp.y, temp.x);
      
      return (angle >= angle2 || angle + WrapAngleThreshold <= angle2) && angle < angle2 + Mathf.PI - WrapAngleThreshold;
  }
  
  /// <summary>
  /// Crossing the radius with Vector3.back gives the tangent at orbitPosition; both angles are
  /// folded into [0, π) so opposite directions count as the same line, and the result is true when
  /// they differ by under PerpendicularAngleThreshold.
  /// </summary>
  public static bool IsPerpendicular(Vector3 target, Vector3 orbitPosition, Vector3 velocity)
  {
      Vector3 direction = Vector3.Cross(orbitPosition - target, Vector3.back);
      
      float angle = Mathf.Atan2(direction.y, direction.x);
      float angle2 = Mathf.Atan2(velocity.y, velocity.x);
      
      Debug.Log(angle * Mathf.Rad2Deg + " : " + angle2 * Mathf.Rad2Deg);
      
      angle = (angle + Mathf.PI) % Mathf.PI;
      angle2 = (angle2 + Mathf.PI) % Mathf.PI;
      
      return Mathf.Abs(angle - angle2) < PerpendicularAngleThreshold;
  }
  
  /// <summary>
  /// Scans grapplable bodies from last to first, measuring distance to each surface (centre
  /// distance minus half Size) and skipping any beyond maxDistance. The previous body wins only if
  /// it beats the current best by more than 2.5, e.g. best 10 and previous at 8 is skipped, at 7 it
  /// is taken. Returns null when nothing qualifies.
  /// </summary>
  public CelestialBody GetClosestCelestialBody(Vector3 position, Vector3 velocity, float maxDistance, bool avoidCollosions = false, CelestialBody previous = null)
  {
      // Looks ahead an eighth of the velocity vector; e.g. velocity (0, 8, 0) shifts the point 1
      // unit up.
      position += velocity * 0.125f;

      CelestialBody closest = null;
      float closestDistance = float.MaxValue;
      bool isPreviousClosest = false;
      
      float currDist;
      for(int i = celestialBodies.Count - 1; i >= 0 ; i--)
      {
      	if(!celestialBodies[i].canBeGrappled) {
      		continue;
      	}
      	
          currDist = Vector3.Distance(position, celestialBodies[i].transform.position) - celestialBodies[i].Size * 0.5f;
          
          if(currDist > maxDistance) {
              continue;
          }
          
          if(celestialBodies[i] == previous)
          {
              if(currDist > closestDistance - 2.5f) {
                  continue;
              }
          }
          else
          {
              if(isPreviousClosest && currDist > closestDistance + 2.5f) {
                  continue;
              }
              
              if(currDist > closestDistance) {
                  continue;
              }
          }
          
          // Rejects a body if moving currDist along the velocity from the projected point comes
          // within 1 unit of its surface.
          if(avoidCollosions && 
              Vector3.Distance(position + velocity.normalized * currDist, celestialBodies[i].transform.position) 
              <= 1 + celestialBodies[i].Size * 0.5f) {
              continue;
          }

          if(celestialBodies[i] == previous) {
          	isPreviousClosest = true;
          } else {
          	isPreviousClosest = false;
          }

          closest = celestialBodies[i];
          closestDistance = currDist;
      }
      
      return closest;
  }
  
  public void SpeedUp(float amount)
  {
      // Keeps direction and adds amount per second of fixed timestep; a zero velocity stays zero
      // because its normalized form is zero.
      velocity = velocity.normalized * (velocity.magnitude + amount * Time.fixedDeltaTime);
  }
  
  protected virtual void Update()
  {
      // The deadTimer > 0 check keeps SetDead from running again after the countdown ends.
      if(Dying && deadTimer > 0)
      {
          deadTimer -= Time.deltaTime;
          // Passes a fraction falling from 1 to 0; e.g. 1 second left of 2 gives 0.5.
          CelestialBody.SetRotationScale(deadTimer / deadTimerMax);
          
          if(deadTimer <= 0) {
              SetDead();
          }
      }
  }
  
  protected virtual void HandleFixedUpdate()
  {
      
  }
  
  /// <summary>
  /// Hides, stops and pauses the moon and turns off collisions; Update calls SetDead once
  /// deadTimerMax seconds pass.
  /// </summary>
  public virtual void Kill(Vector3 killVelocity)
  {
      Dying = true;
      collider.enabled = false;
      deadTimer = deadTimerMax;
      
      velocity = Vector3.zero;
      renderer.enabled = false;
      
      Pause(true);
  }
  
  private void SetDead()
  {
      Dead = true;
      // Disabling the component also stops Update; Init turns it back on.
      enabled = false;
  }
  
  public virtual void CollectableCollected(Collectable c)
  {
      
  }
}
