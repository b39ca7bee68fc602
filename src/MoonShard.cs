/*
 * Scatters a shard at spawn: it moves randomly within spawnOffset in the XY plane, gets a velocity
 * change of force times a random 0 to 1 factor, and gets a random Z rotation.
 */
using UnityEngine;

public class MoonShard : BaseEntity
{
    private Rigidbody rigidbody;

    public void Init(Vector3 force, float spawnOffset)
    {
        rigidbody = GetComponent<Rigidbody>();
        transform.position += (Vector3)Random.insideUnitCircle * spawnOffset;
        rigidbody.AddForce(force * Random.value, ForceMode.VelocityChange);
        rigidbody.rotation = Quaternion.Euler(0f, 0f, Random.value * 360f);
    }
}
