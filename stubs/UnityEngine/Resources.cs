// Stand-in for Unity's Resources (UnityEngine): assets the driver registered by path, else a blank asset of the asked type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> placeholders = new Dictionary<string, Object>();

		// Driver API: a prefab (GameObject made with EngineLoop.MakePrefab) or another asset under a Resources path.
		public static void Register(string path, Object asset) { assets[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset;
			if (assets.TryGetValue(path, out asset) && asset != null)
			{
				if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				// A component type asks for that component on a prefab's root.
				if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance)) return go.GetComponent(systemTypeInstance);
				return null;
			}
			string key = systemTypeInstance.FullName + ":" + path;
			if (placeholders.TryGetValue(key, out asset)) return asset;
			asset = Placeholder(systemTypeInstance);
			if (asset == null) return null;
			int slash = path.LastIndexOf('/');
			asset.name = path.Substring(slash + 1);
			return placeholders[key] = asset;
		}

		// Missing art and sound: blank assets. A prefab or component cannot be invented, so those load as null.
		static Object Placeholder(Type type)
		{
			if (type == typeof(Texture2D) || type == typeof(Texture))
			{
				var tex = new Texture2D(2, 2);
				tex.SetPixels(new[] { Color.white, Color.white, Color.white, Color.white });
				tex.Apply();
				return tex;
			}
			if (type == typeof(AudioClip)) return new AudioClip(1f);
			if (type == typeof(Material)) return new Material((Shader)null);
			if (type == typeof(Sprite))
			{
				var tex = (Texture2D)Placeholder(typeof(Texture2D));
				return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Finished at once: there is nothing to unload.
	public class AsyncOperation : YieldInstruction { }
}
