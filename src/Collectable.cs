/*
 * Handles a pickup that a Moon-layer object touches: it plays the child particle effect, hides the
 * pickup and tells the moon's BaseMoon. Start caches the particles, and Update deactivates the
 * object once the effect has stopped. Without a particle system the object deactivates at once.
 */
using UnityEngine;

public class Collectable : BaseEntity
{
    private ParticleSystem particles;
    protected virtual void Start()
    {
        particles = GetComponentInChildren<ParticleSystem>();
    }
    public virtual void Colected()
    {
        if (particles == null)
        {
            gameObject.SetActive(false);
            return;
        }
        particles.Play(true);
        // The renderer and collider are switched off instead of deactivating the object, so the
        // particles keep playing and the pickup cannot be hit again; Update then deactivates it.
        renderer.enabled = false;
        GetComponent<Collider>().enabled = false;
    }

    protected virtual void Update()
    {
        if (!renderer.enabled && particles.isStopped)
        {
            gameObject.SetActive(false);
        }
    }

    protected virtual void OnTriggerEnter(Collider c)
    {
        // The Moon layer is assumed to carry a BaseMoon component.
        if (c.gameObject.layer == Layers.Moon)
        {
            Colected();
            c.GetComponent<BaseMoon>().CollectableCollected(this);
        }
    }
}
