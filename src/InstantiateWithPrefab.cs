/*
 * Replaces its own game object on Awake with a copy of the prefab at the same position, rotation
 * and parent.
 */
using UnityEngine;

public class InstantiateWithPrefab : MonoBehaviour
{
	[SerializeField]
	GameObject prefab;

    void Awake()
    {
        GameObject instance = GameObject.Instantiate(prefab, transform.position, transform.rotation) as GameObject;
        instance.transform.parent = transform.parent;

        GameObject.Destroy(gameObject);
    }
}
