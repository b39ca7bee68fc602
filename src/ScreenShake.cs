/*
 * Shakes its local position around local zero. Every updatePhase seconds it draws a new random
 * target that shrinks as the shake runs out, and the position moves toward it by at most 0.5 units
 * a frame. After the duration the target becomes zero, and shaking ends once the position reaches
 * it.
 */
using UnityEngine;

public class ScreenShake : BaseEntity
{
    float magnitude;
    float duration;
    
    public float durationTimer;

    [Range(0.0001f, 0.25f)]
    public float updatePhase = 0.125f;
    public float updatePhaseTimer;

    public Vector3 shakeDimensions = new Vector3(1f, 1f, 0f);
    
    bool shaking;
    Vector3 target;
    void Update()
    {
        if (shaking)
        {
            if (durationTimer > 0f)
            {
                durationTimer -= Time.deltaTime;
                if (durationTimer <= 0f)
                {
                    magnitude = 0f;
                    target = Vector3.zero;
                }
                else
                {
                    updatePhaseTimer -= Time.deltaTime;
                    if (updatePhaseTimer < 0f)
                    {
                        updatePhaseTimer = updatePhase;
                        // Example: magnitude 1, duration 2 and 1 second left give a radius of 0.5,
                        // before shakeDimensions scales or zeroes each axis.
                        target = Vector3.Scale(Random.onUnitSphere * (magnitude * (durationTimer / duration)), shakeDimensions);
                    }
                }
            }
            else if (transform.localPosition == target)
            {
                shaking = false;
                return;
            }
            
            // Also runs after the timer ends, so the object keeps easing back to zero until the
            // target check above stops it.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, target, 0.5f);
        }    
    }

    public void StartShaking(float magnitude, float duration)
    {
        this.shaking = true;
        this.magnitude = magnitude;
        this.duration = this.durationTimer = duration;
    }
}
