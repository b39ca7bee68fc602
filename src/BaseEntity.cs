/*
 * Caches its Transform, its GameObject and the first SpriteRenderer on itself or its children in
 * Awake, hiding the inherited members; subclasses that override Awake must call base.Awake first.
 */
using UnityEngine;

public class BaseEntity : MonoBehaviour
{
    [HideInInspector]
    public new GameObject gameObject;

    [HideInInspector]
    public new Transform transform;

    [HideInInspector]
    public new SpriteRenderer renderer;

    protected virtual void Awake()
    {
        transform = GetComponent<Transform>();
        renderer = GetComponentInChildren<SpriteRenderer>();
        gameObject = transform.gameObject;
    }

    void Update() 
    {
    
    }
}
