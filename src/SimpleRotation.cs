/*
 * Turns the object by angularVelocity degrees per second about a world-space axis.
 */
using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
	public Vector3 axis;
	public float angularVelocity = 10f;
	
	void Update()
	{
		transform.rotation = Quaternion.AngleAxis(angularVelocity*Time.deltaTime, axis)*transform.rotation;
	}
}
