// Stand-in for UnityEngine.Object (Unity 5.4 API): name, Unity's null for destroyed objects, Instantiate (clones a
// GameObject hierarchy with its components and serialized fields, remapping references into the clone), Destroy
// (deferred to the end of the frame) and FindObjectOfType (active scene objects only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public string name
		{
			get { Component c = this as Component; return c != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if(c != null) c.gameObject.name = value; else objectName = value; }
		}

		static bool IsNull(Object o) { return (object)o == null || o.destroyed; }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }
		public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object { return (T)Clone(original, parent, instantiateInWorldSpace); }

		public static void Destroy(Object obj, float t = 0f) { EngineLoop.DestroyLater(obj, t); }

		public static Object FindObjectOfType(Type type) { List<Object> found = EngineLoop.FindAll(type); return found.Count > 0 ? found[0] : null; }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineLoop.FindAll(typeof(T)).ConvertAll(o => (T)o).ToArray(); }

		// The clone's root is made detached with the source's local values, placed, then parented; its components
		// get Awake/OnEnable only after all serialized fields are copied.
		static Object Clone(Object original, Transform parent, bool worldSpace)
		{
			if(IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if(source == null)
			{
				// Any other Object is copied field by field with MemberwiseClone, so its reference
				// fields such as lists stay shared with the original and its non-serialized fields
				// are copied too; Unity's Instantiate copies only serialized data and gives the
				// copy its own lists.
				Object copy = (Object)original.MemberwiseClone();
				copy.objectName = original.objectName + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject root = CloneTree(source, map, pairs);
			root.name = source.name + "(Clone)";
			foreach(KeyValuePair<Component, Component> pair in pairs) CopyComponent(pair.Key, pair.Value, map);
			Transform t = root.transform;
			if(worldSpace)
			{
				t.localPosition = source.transform.position;
				t.localRotation = source.transform.rotation;
			}
			if(parent != null) t.SetParentNoSync(parent, worldSpace);
			EngineLoop.Sync(root);
			return (Object)map[original];
		}

		static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var g = new GameObject(source.name);
			if(source.transform is RectTransform) g.UseRectTransform();
			g.active = source.active;
			g.layer = source.layer;
			g.transform.CopyLocal(source.transform);
			map[source] = g;
			map[source.transform] = g.transform;
			for(int i = 1; i < source.components.Count; i++)
			{
				Component s = source.components[i];
				var c = (Component)Activator.CreateInstance(s.GetType(), true);
				g.Attach(c);
				map[s] = c;
				pairs.Add(new KeyValuePair<Component, Component>(s, c));
			}
			foreach(Transform child in source.transform.children)
			{
				Transform ct = CloneTree(child.gameObject, map, pairs).transform;
				ct.parentT = g.transform;
				g.transform.children.Add(ct);
			}
			return g;
		}

		// Scripts copy their serialized fields (public or [SerializeField]) up to MonoBehaviour; the engine's own
		// components copy all their fields of a serializable type.
		static void CopyComponent(Component s, Component d, Dictionary<object, object> map)
		{
			if(s is Behaviour b) ((Behaviour)d).enabledValue = b.enabledValue;
			bool script = s is MonoBehaviour;
			for(Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if((script ? Serialized(f) : !f.IsInitOnly) && SerializableType(f.FieldType, false)) f.SetValue(d, CopyValue(f.GetValue(s), map, 0));
				}
			}
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		static bool SerializableType(Type t, bool element)
		{
			if(t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if(t.IsArray) return !element && t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), true);
			if(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return !element && SerializableType(t.GetGenericArguments()[0], true);
			if(t.IsValueType && t.Namespace == "UnityEngine") return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType
				&& !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly;
		}

		// Object references into the cloned hierarchy go to the clones; [Serializable] classes are copied by value.
		static object CopyValue(object v, Dictionary<object, object> map, int depth)
		{
			if(v == null) return null;
			if(v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if(t.IsPrimitive || t.IsEnum || v is string || (t.IsValueType && t.Namespace == "UnityEngine")) return v;
			if(v is Array a)
			{
				Array r = Array.CreateInstance(t.GetElementType(), a.Length);
				for(int i = 0; i < a.Length; i++) r.SetValue(CopyValue(a.GetValue(i), map, depth), i);
				return r;
			}
			if(v is IList list)
			{
				var r = (IList)Activator.CreateInstance(t);
				foreach(object e in list) r.Add(CopyValue(e, map, depth));
				return r;
			}
			if(depth > 7) return null;
			object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			for(Type level = t; level != null && level != typeof(object) && level != typeof(ValueType); level = level.BaseType)
			{
				foreach(FieldInfo f in level.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if(Serialized(f) && SerializableType(f.FieldType, false)) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
				}
			}
			return copy;
		}
	}
}
