using UnityEngine;

/// <summary>
/// Lazy singleton: Instance returns a scene object, or creates a new GameObject named "_" plus the
/// type if none exists.
/// </summary>
public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;
    public static T Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(T)) as T;
                if (instance == null)
                {
                    instance = new GameObject("_" + typeof(T).ToString(), typeof(T)).GetComponent<T>();
                }
            }
            return instance;
        }
    }

    protected virtual void Awake()
    {
        // The first instance to wake keeps the slot, unless Instance already found or created
        // another one; Instance may already have found this one.
        if (instance == null)
        {
            instance = this as T;
        }
        else if (instance != this)
        {
            // Removes only the extra component, leaving its GameObject in place.
            GameObject.Destroy(this);
            return;
        }
    }
}
