/*
 * Lazily creates one hidden GameObject that survives scene loads, holding the core component, and
 * returns one component of each requested type on it.
 */
using UnityEngine;

public class CALVAVEXWrappersCore : MonoBehaviour
{
	[HideInInspector]
	public static CALVAVEXWrappersCore Instance;
	[HideInInspector]
	public static GameObject container;
	public static LogLevel LogLevel = LogLevel.All;

	public static T CreateComponentInstance<T>() where T : MonoBehaviour
	{
		if (container == null) 
		{
			container = new GameObject("CALVAVEXWrappersCore");
			DontDestroyOnLoad(container);
			container.hideFlags = HideFlags.HideAndDontSave;
			Instance = container.AddComponent<CALVAVEXWrappersCore>();
		}

		// Repeated calls for one type return the existing component instead of adding a duplicate.
		var component = container.GetComponent<T>();
		if (component == null) {
			component = container.AddComponent<T>();
		}
		return component;
	}
}
