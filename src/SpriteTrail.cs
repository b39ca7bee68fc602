/*
 * Leaves a trail of pooled sprites behind emissionPoint. Each emission takes a sprite from the
 * SpritePool, places and turns it, and tints it with the current trail colour. Sprites keep the
 * colour they had when emitted, so colour changes only show on new ones. Resetting returns every
 * sprite to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SpritePool))]
public class SpriteTrail : TrailManager
{
    SpritePool pool;
    BaseEntity temp;

    [SerializeField]
    float emissionRate = 1f;
    [SerializeField]
    Transform emissionPoint;
    [SerializeField]
    float randomXOffset;

    [SerializeField]
    bool pointForwards;
    [SerializeField]
    bool smarterForwardAngle;
    [SerializeField]
    float randomRotation;
    float timer;
    float previousAngle;

    Color color = Color.white;

    protected override void Awake()
    {
        base.Awake();
        pool = GetComponent<SpritePool>();
        // Starting at 1 delays the first sprite by 1/emissionRate seconds.
        timer = 1f;
    }

    void LateUpdate()
    {
        if (Paused) { return; }

        // The timer falls from 1 at emissionRate per second, so a rate of 4 emits every 0.25 s;
        // resetting to 1 instead of carrying the remainder allows at most one sprite a frame.
        timer -= Time.deltaTime * emissionRate;
        if (timer <= 0f)
        {
            timer = 1f;
            if (randomXOffset != 0)
            {
                // The random offset runs along the emission point's right axis.
                temp = pool.GetFromPool(emissionPoint.position + emissionPoint.right * Random.Range(-randomXOffset, randomXOffset));
            }
            else
            {
                temp = pool.GetFromPool(emissionPoint.position);
            }

            if (pointForwards)
            {
                if (smarterForwardAngle)
                {
                    // Uses the midpoint between the last emitted angle and the current one, so
                    // sprites on a curve line up with the path between them.
                    // The shorter way round, so 350 and 10 degrees meet at 0, not 180.
                    temp.transform.rotation = Quaternion.Euler(0f, 0f, emissionPoint.rotation.eulerAngles.z + Mathf.DeltaAngle(emissionPoint.rotation.eulerAngles.z, previousAngle) * 0.5f);
                }
                else
                {
                    temp.transform.rotation = Quaternion.Euler(0f, 0f, emissionPoint.rotation.eulerAngles.z);
                }

                
            }
            else if (randomRotation != 0f)
            {
                // When neither branch applies, a reused sprite keeps the rotation it had from its
                // last use.
                temp.transform.rotation = Quaternion.Euler(0f, 0f, Random.Range(-randomRotation, randomRotation));
            }
            
            temp.renderer.color = color;

            if (smarterForwardAngle)
            {
                // Recorded after use so that the next emission can take the midpoint with it.
                previousAngle = emissionPoint.rotation.eulerAngles.z;
            }
        }
    }

    public override Color GetTrailColor()
    {
        return color;
    }

    protected override IEnumerator ResetTrailRenderers()
    {
        // Returns every sprite at once; the coroutine ends without waiting.
        pool.ReturnAllToPool();
        yield break;
    }

    #region IScoreController overrides

    public override void ResetColors()
    {
        if (canBeColored)
        {
            color = Colors.GetTrailColor(0);
        }
    }

    public override void SetNewColor(Color c)
    {
        if (!canBeColored) { return; }

        // The current colour becomes the start of any later blend.
        trailPreviousColor = color;
        trailNextColor = c;
        if (!blendColors)
        {
            color = c;
        }
    }

    public override void SetColorBlend(float blend)
    {
        if (!canBeColored || !blendColors) { return; }
        // blend 1 gives the previous colour and 0 the next one.
        color = Color.Lerp(trailNextColor, trailPreviousColor, blend);
    }

    #endregion

    /// <summary>
    /// Per-index colours have no effect here; only color is used.
    /// </summary>
    protected override void SetTrailColor(int trailIndex, Color c) { }
}
