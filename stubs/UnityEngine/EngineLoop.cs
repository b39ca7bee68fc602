// Stand-in for Unity's player loop (not a Unity API): scene building, the frame (Start, FixedUpdate, physics, Update,
// coroutines, LateUpdate, end-of-frame destroys), messages found by name, Quit and LoadLevel. Driven by player/ and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public const float FrameTime = 1f / 60f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> components = new List<Component>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> messageCache = new Dictionary<(Type, string, bool), MethodInfo>();
		static bool building;
		static float fixedAccumulator;
		internal static bool quitRequested;
		internal static int levelRequested = -1;

		public static bool HasQuit { get; private set; }
		// Application.LoadLevel(n): at the end of the frame the scene (all but DontDestroyOnLoad objects) is destroyed, then this builds it again.
		public static Action<int> LoadLevelHandler;

		// Every live GameObject that is not a prefab, in creation order.
		public static IEnumerable<GameObject> SceneObjects
		{
			get
			{
				foreach (GameObject go in objects.ToArray())
					if (!go.destroyed && !go.isPrefab) yield return go;
			}
		}

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static void RegisterComponent(Component c) { components.Add(c); }

		// Objects and components created until EndScene get Awake (and OnEnable) at EndScene, in creation order, as a scene load does.
		public static void BeginScene() { building = true; }
		public static void EndScene()
		{
			building = false;
			foreach (Component c in components.ToArray())
				if (!c.awoken && !c.destroyed && c.gameObject.activeInHierarchy) Wake(c);
		}

		// The tree becomes an asset: no messages, not found by FindObjectOfType; Instantiate copies of it are scene objects.
		public static void MakePrefab(GameObject root)
		{
			root.isPrefab = true;
			foreach (Transform child in root.transform) MakePrefab(child.gameObject);
			foreach (Component c in root.components)
				if (c is MonoBehaviour mb) mb.StopAllCoroutines();
		}

		// Awake, then OnEnable if enabled, for a component on an active object (deferred while a scene is being built).
		internal static void Wake(Component c)
		{
			if (c.awoken || c.destroyed || c.gameObject.isPrefab || building) return;
			c.awoken = true;
			if (!(c is MonoBehaviour mb)) return;
			Message(c, "Awake", null, false);
			if (!c.destroyed && mb.enabled && c.gameObject.activeInHierarchy) Message(c, "OnEnable", null, false);
		}

		// go and its descendants (with activeOnly: not below a child whose activeSelf is false).
		static void Subtree(GameObject go, bool activeOnly, List<GameObject> into)
		{
			into.Add(go);
			foreach (Transform child in go.transform.children)
				if (!activeOnly || child.gameObject.activeSelf) Subtree(child.gameObject, activeOnly, into);
		}

		// go's activeInHierarchy changed: Awake/OnEnable down the newly active tree, or OnDisable down the tree that went inactive.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isPrefab) return;
			var tree = new List<GameObject>();
			Subtree(go, true, tree);
			foreach (GameObject g in tree)
				foreach (Component c in g.components.ToArray())
				{
					if (c.destroyed || (active && !g.activeInHierarchy)) continue;
					if (active)
					{
						if (!c.awoken) Wake(c);
						else if (c is MonoBehaviour mb && mb.enabled) Message(c, "OnEnable", null, false);
					}
					else
					{
						if (c is MonoBehaviour mb)
						{
							if (c.awoken && mb.enabled) Message(c, "OnDisable", null, false);
							mb.StopAllCoroutines();
						}
						if (c is AudioSource source) source.Stop();
					}
				}
		}

		public static bool Frame()
		{
			if (HasQuit) return false;
			Time.Advance(FrameTime);
			Input.NextFrame();

			foreach (MonoBehaviour mb in Runnable())
				if (!mb.started && Runs(mb))
				{
					mb.started = true;
					Message(mb, "Start", null, false);
				}

			fixedAccumulator += Time.deltaTime;
			while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					SendStarted("FixedUpdate");
					PhysicsWorld.Step(Time.fixedDeltaTime);
				}
				finally { Time.inFixedStep = false; }
			}

			SendStarted("Update");
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && mb.coroutines.Count > 0 && mb.gameObject.activeInHierarchy)
					foreach (Coroutine co in mb.coroutines.ToArray()) co.Step();
			SendStarted("LateUpdate");
			foreach (Component c in components.ToArray())
				if (!c.destroyed && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy) c.EngineLateUpdate();

			EndOfFrame();
			return !HasQuit;
		}

		static IEnumerable<MonoBehaviour> Runnable()
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour mb) yield return mb;
		}
		static bool Runs(MonoBehaviour mb) { return !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab; }
		static void SendStarted(string message)
		{
			foreach (MonoBehaviour mb in Runnable())
				if (mb.started && Runs(mb)) Message(mb, message, null, false);
		}

		static void EndOfFrame()
		{
			while (destroyQueue.Count > 0)
			{
				Object[] batch = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
			if (quitRequested) Quit();
			else if (levelRequested >= 0) LoadLevel();
			objects.RemoveAll(go => go.destroyed);
			components.RemoveAll(c => c.destroyed);
		}

		internal static void QueueDestroy(Object o) { if (!destroyQueue.Contains(o)) destroyQueue.Add(o); }

		// OnDisable (if it was enabled) then OnDestroy (if it had woken), for one component or a whole GameObject tree.
		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject go)
			{
				var tree = new List<GameObject>();
				Subtree(go, false, tree);
				if (go.activeInHierarchy) ActivationChanged(go, false);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour && c.awoken && !c.destroyed && !g.isPrefab) Message(c, "OnDestroy", null, false);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.components) c.destroyed = true;
					g.destroyed = true;
				}
				go.transform.AttachTo(null);
			}
			else if (o is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
					return;
				}
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Message(mb, "OnDisable", null, false);
					mb.StopAllCoroutines();
					if (mb.awoken && !mb.gameObject.isPrefab) Message(mb, "OnDestroy", null, false);
				}
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else o.destroyed = true;
		}

		static void Quit()
		{
			quitRequested = false;
			foreach (MonoBehaviour mb in Runnable())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Message(mb, "OnApplicationQuit", null, false);
			foreach (GameObject go in SceneObjects)
				if (go.transform.parent == null) DestroyNow(go);
			PlayerPrefs.Save();
			HasQuit = true;
		}

		static void LoadLevel()
		{
			int level = levelRequested;
			levelRequested = -1;
			foreach (GameObject go in SceneObjects)
				if (go.transform.parent == null && !go.dontDestroyOnLoad) DestroyNow(go);
			if (LoadLevelHandler != null) LoadLevelHandler(level);
		}

		// OnApplicationFocus(focused) to every live script.
		public static void SetFocus(bool focused)
		{
			foreach (MonoBehaviour mb in Runnable())
				if (!mb.destroyed && mb.awoken && mb.gameObject.activeInHierarchy && !mb.gameObject.isPrefab) Message(mb, "OnApplicationFocus", focused, true);
		}

		// A message to every script on the object, enabled or not (as collision messages and SendMessage go).
		internal static void MessageAll(GameObject go, string name, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Message(c, name, arg, true);
		}

		// Calls the method of that name (any access, most derived declaration first) if the script has one.
		// An exception is printed as Unity logs it and the frame goes on; an IEnumerator result runs as a coroutine.
		internal static void Message(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo method = FindMethod(c.GetType(), name, hasArg ? 1 : 0);
			if (method == null) return;
			ParameterInfo[] ps = method.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
			}
			try
			{
				object result = method.Invoke(c, args);
				if (result is IEnumerator routine && c is MonoBehaviour mb && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { LogException(e); }
		}

		internal static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			var key = (type, name, argCount == 1);
			lock (messageCache)
			{
				MethodInfo found;
				if (messageCache.TryGetValue(key, out found)) return found;
				for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo other = null;
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != name || m.IsGenericMethodDefinition) continue;
						int n = m.GetParameters().Length;
						if (n == argCount) { found = m; break; }
						if (n <= 1 && other == null) other = m;
					}
					if (found == null) found = other;
				}
				return messageCache[key] = found;
			}
		}

		internal static void LogException(Exception e)
		{
			Console.Out.WriteLine("Exception: " + e);
			Console.Out.Flush();
		}
	}
}
