// Stand-in for Unity's Object (UnityEngine): names, Instantiate (deep copy with reference remapping), Destroy, Find and Unity's null semantics.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public class Object
	{
		static int nextId;
		[NonSerialized] internal bool destroyed;
		[NonSerialized] int instanceId = ++nextId;
		[NonSerialized] string objectName = "";
		public HideFlags hideFlags;

		public virtual string name { get { return objectName; } set { objectName = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override int GetHashCode() { return instanceId; }
		public override bool Equals(object other) { return (other == null || other is Object) && Compare(this, other as Object); }

		static bool Compare(Object a, Object b)
		{
			bool aNull = (object)a == null, bNull = (object)b == null;
			if (aNull && bNull) return true;
			if (bNull) return a.destroyed;
			if (aNull) return b.destroyed;
			return ReferenceEquals(a, b);
		}
		public static bool operator ==(Object a, Object b) { return Compare(a, b); }
		public static bool operator !=(Object a, Object b) { return !Compare(a, b); }
		public static implicit operator bool(Object o) { return !Compare(o, null); }

		// Assets (Material, Texture2D, ...) are copied member by member; subclasses copy what they own.
		internal virtual Object CloneAsset()
		{
			var copy = (Object)MemberwiseClone();
			copy.instanceId = ++nextId;
			return copy;
		}

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneTree(go, null);
			if (original is Component c) return Cloner.CloneTree(c.gameObject, c);
			Object asset = original.CloneAsset();
			asset.destroyed = false;
			asset.name = original.name + "(Clone)";
			return asset;
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return Cloner.CloneTree(go, null, position, rotation);
			if (original is Component c) return Cloner.CloneTree(c.gameObject, c, position, rotation);
			return Instantiate(original);
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		/// <summary>
		/// There is no delay argument here; Unity's Destroy also takes a time t and destroys the
		/// object after t seconds.
		/// </summary>
		public static void Destroy(Object obj) { if ((object)obj != null) EngineLoop.QueueDestroy(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// A child object marks its root here; Unity instead warns that DontDestroyOnLoad only
			// works for root GameObjects.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in FindObjectsOfType(type)) return o;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		// Like Unity: objects on active scene GameObjects only; prefabs (assets) and destroyed objects are skipped.
		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in EngineLoop.SceneObjects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed) found.Add(c);
			}
			return found.ToArray();
		}
	}

	// What Instantiate does with a GameObject tree: new objects and components, then the serialized fields
	// copied with references into the original tree remapped to the copies.
	static class Cloner
	{
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		public static Object CloneTree(GameObject root, Component wanted, Vector3? position = null, Quaternion? rotation = null)
		{
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyObjects(root, null, map);
			copy.name = root.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component src) CopyFields(src, pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			EngineLoop.ActivationChanged(copy, true);
			return wanted == null ? copy : (Object)map[wanted];
		}

		static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(src.name, false);
			go.activeSelfField = src.activeSelfField;
			go.layer = src.layer;
			go.tag = src.tag;
			go.hideFlags = src.hideFlags;
			map[src] = go;
			map[src.transform] = go.transform;
			if (parent != null) go.transform.AttachTo(parent);
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				map[c] = go.AttachNew(c.GetType());
			}
			for (int i = 0; i < src.transform.childCount; i++)
				CopyObjects(src.transform.GetChild(i).gameObject, go.transform, map);
			return go;
		}

		static FieldInfo[] SerializedFields(Type type)
		{
			lock (fieldCache)
			{
				if (fieldCache.TryGetValue(type, out var cached)) return cached;
				var list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
						bool engine = t.Assembly == typeof(Object).Assembly;
						if (engine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType)))
							list.Add(f);
					}
				return fieldCache[type] = list.ToArray();
			}
		}

		// Unity serializes primitives, enums, strings, engine objects and structs, [Serializable] types, and arrays/lists of those.
		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Arrays and lists nest here, so int[][] or List<int[]> pass; Unity does not serialize
			// a collection whose elements are themselves arrays or lists.
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericType) return false;
			return t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string || value.GetType().IsValueType) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Object) return value;
			if (value is Array array)
			{
				Array copy = (Array)array.Clone();
				map[value] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				map[value] = copy;
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			if (!value.GetType().IsDefined(typeof(SerializableAttribute), false) || value is Delegate) return value;
			Type type = value.GetType();
			object plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			// Each source array, list or plain object is copied once and later references reuse
			// that copy, so shared or cyclic ones stay shared; Unity serializes such values field
			// by field, giving each referring field its own copy.
			map[value] = plain;
			CopyFields(value, plain, map);
			return plain;
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute
	{
		public readonly float min, max;
		public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
	}
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// This holds one type; Unity's RequireComponent also has constructors taking two or three
		/// types (m_Type1, m_Type2).
		/// </summary>
		public Type m_Type0;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}
}
