/*
 * Keeps poolAmount instances of a BaseEntity prefab, created inactive under this object in Awake,
 * and hands them out with a position, parent and sprite. Taking one activates it; returning one
 * deactivates it and moves it back under the pool. When none is free, the next one in turn is
 * taken even though it is still in use.
 */
using UnityEngine;

public class SpritePool : MonoBehaviour
{
    public BaseEntity prefab;
    public int poolAmount = 100;
    public Sprite[] sprites;

    BaseEntity[] instances;

    public bool sameTwice;
    public bool localPosition;
    int lastIndex;

    void Awake()
    {
        instances = new BaseEntity[poolAmount];
        for (int i = 0; i < instances.Length; i++)
        {
            instances[i] = GameObject.Instantiate(prefab);
            instances[i].transform.parent = transform;
            instances[i].gameObject.SetActive(false);
        }
    }

    public BaseEntity GetFromPool(Vector3 position, Transform parent = null)
    {
        // With no sprites, the entity keeps whatever sprite it already shows.
        if (sprites.Length < 1)
        {
            return GetFromPool(position, (Sprite)null, parent);
        }
        return GetFromPool(position, Random.Range(0, sprites.Length), parent);
    }

    public BaseEntity GetFromPool(Vector3 position, int spriteIndex, Transform parent = null)
    {
        // The index wraps, so 5 with three sprites picks sprites[2].
        return GetFromPool(position, sprites[spriteIndex % sprites.Length], parent);
    }

    public BaseEntity GetFromPool(Vector3 position, Sprite sprite, Transform parent = null)
    {
        lastIndex = (lastIndex + 1) % instances.Length;
        // The first free instance from the next one in round-robin order; with none free, the next
        // one itself.
        BaseEntity entity = instances[lastIndex];
        // Example: with three instances and lastIndex 0 before the call, the search starts at 1
        // and checks 1, 2 and then 0.
        for (int i = lastIndex; i < lastIndex + instances.Length; i++)
        {
            if (instances[(i) % instances.Length].gameObject.activeSelf == false)
            {
                entity = instances[(i) % instances.Length];
                break;
            }
        }

        // A null parent moves the entity to the scene root.
        entity.transform.parent = parent;

        if (sprite != null)
        {
            entity.renderer.sprite = sprite;
        }

        // localPosition decides whether position is read relative to the new parent or in world
        // space.
        if (localPosition)
        {
            entity.transform.localPosition = position;
        }
        else
        {
            entity.transform.position = position;
        }

        entity.gameObject.SetActive(true);
        return entity;
    }

    public void ReturnToPool(BaseEntity entity)
    {
        entity.gameObject.SetActive(false);
        entity.transform.parent = transform;
    }

    public void ReturnAllToPool()
    {
        // Also covers instances that are already inactive.
        for (int i = 0; i < instances.Length; i++)
        {
            ReturnToPool(instances[i]);
        }
    }
}
