/*
 * Oscillates its local position around where it was at Start by sin(time × pulseSpeed) ×
 * pulseAmount; at speed 0.5 one cycle takes about 12.6 seconds.
 */
using UnityEngine;

public class PulsePosition : BaseEntity
{
    Vector3 basePosition = Vector3.zero;

    public Vector3 pulseAmount = Vector3.one;
    public float pulseSpeed = 0.5f;

    void Start()
    {
        basePosition = transform.localPosition;
    }

    void Update()
    {
        transform.localPosition = basePosition + (Mathf.Sin(Time.time * pulseSpeed) * pulseAmount);
    }
}
