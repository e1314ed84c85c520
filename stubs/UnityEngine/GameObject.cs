// Stand-in for UnityEngine.GameObject (Unity 5.4 API): name, layer, active state, components (the first is
// always its Transform, or a RectTransform once one is added or a UI component needs it) and component lookup.
// A new GameObject is a scene object; EngineLoop.NewPrefab makes an asset whose components get no messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true, asset, dying;

		public int layer { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			tr = new Transform();
			Attach(tr);
			EngineLoop.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy
		{
			get
			{
				for(Transform t = tr; t != null; t = t.parentT) if(!t.go.active) return false;
				return true;
			}
		}

		// Active in a scene (not an asset) and not being destroyed: its components get messages.
		internal bool live
		{
			get
			{
				for(Transform t = tr; ; t = t.parentT)
				{
					GameObject g = t.go;
					if(!g.active || g.dying || g.destroyed) return false;
					if(t.parentT == null) return !g.asset;
				}
			}
		}

		public void SetActive(bool value)
		{
			if(active == value) return;
			active = value;
			EngineLoop.Sync(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			if(typeof(Transform).IsAssignableFrom(componentType))
			{
				if(componentType == typeof(RectTransform)) UseRectTransform();
				return tr;
			}
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			if(c.usesRectTransform) UseRectTransform();
			EngineLoop.SyncComponent(c);
			return c;
		}

		// Replaces the plain Transform by a RectTransform in the same place of the hierarchy.
		internal void UseRectTransform()
		{
			if(tr is RectTransform) return;
			Transform old = tr;
			var r = new RectTransform();
			r.go = this;
			r.CopyLocal(old);
			r.parentT = old.parentT;
			if(r.parentT != null) r.parentT.children[r.parentT.children.IndexOf(old)] = r;
			r.children.AddRange(old.children);
			foreach(Transform child in r.children) child.parentT = r;
			components[0] = tr = r;
			old.destroyed = true;
		}

		public T GetComponent<T>()
		{
			foreach(Component c in components) if(c is T found) return found;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach(Component c in components) if(type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var found = new List<T>();
			foreach(Component c in components) if(c is T t) found.Add(t);
			return found.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] found = GetComponentsInChildren<T>(includeInactive);
			return found.Length > 0 ? found[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if(!includeInactive && !g.activeInHierarchy) return;
			foreach(Component c in g.components) if(c is T t) found.Add(t);
			foreach(Transform child in g.tr.children) Collect(child.go, includeInactive, found);
		}
	}
}
