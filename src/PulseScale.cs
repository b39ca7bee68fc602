/*
 * Scales uniformly between baseScale minus and plus pulseAmount on a sine of time; the defaults
 * swing from 0 to 2.
 */
using UnityEngine;

public class PulseScale : BaseEntity
{
    public float baseScale = 1f;
    public float pulseAmount = 1f;
    public float pulseSpeed = 0.5f;

    void Update()
    {
        transform.localScale = Vector3.one * (baseScale + (Mathf.Sin(Time.time * pulseSpeed) * pulseAmount));
    }
}
