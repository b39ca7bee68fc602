// Stand-in for Unity's GameObject (UnityEngine): components, active state, layer, tag, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeSelfField = true;
		[NonSerialized] internal bool isPrefab;
		[NonSerialized] internal bool dontDestroyOnLoad;
		/// <summary>
		/// Any int is kept here; Unity's layer property accepts only 0 to 31 and logs an error for
		/// other values.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is stored here; in Unity, setting a tag that is not defined in the project
		/// throws.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, true) { }
		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject(string name, bool unused)
		{
			this.name = name;
			components.Add(new Transform());
			components[0].gameObjectField = this;
			components[0].awoken = true;
			EngineLoop.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfField; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (!t.gameObject.activeSelfField) return false;
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfField == value) return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			activeSelfField = value;
			if (parentActive) EngineLoop.ActivationChanged(this, value);
		}

		// Creates and attaches a component without any message (used by AddComponent and Instantiate).
		internal Component AttachNew(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObjectField = this;
			components.Add(c);
			EngineLoop.RegisterComponent(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			Component c = AttachNew(type);
			if (activeInHierarchy) EngineLoop.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = Collect(type, true, includeInactive);
			return found.Count > 0 ? found[0] : null;
		}
		public T GetComponentInChildren<T>(bool includeInactive = false) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return Collect(type, true, includeInactive).ToArray(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return ToArray<T>(Collect(typeof(T), true, includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				Component c = t.gameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInto(this, type, children, includeInactive, found);
			return found;
		}
		static void CollectInto(GameObject go, Type type, bool children, bool includeInactive, List<Component> found)
		{
			if (children && !includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			if (!children) return;
			foreach (Transform child in go.transform.children)
				CollectInto(child.gameObject, type, true, includeInactive, found);
		}
		static T[] ToArray<T>(List<Component> list)
		{
			var result = new T[list.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)(object)list[i];
			return result;
		}

		// Calls the named method on every MonoBehaviour of this object (not on inactive objects, as Unity).
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) EngineLoop.Message(c, methodName, value, value != null);
		}

		// Unity 4 shortcut properties.
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
	}
}
