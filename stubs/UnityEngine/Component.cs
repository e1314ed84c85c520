// Stand-in for UnityEngine.Component and UnityEngine.Behaviour (Unity 5.4 API): the owning GameObject, its transform,
// component lookup forwarded to the GameObject, and Behaviour.enabled (which calls OnEnable/OnDisable).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;
		internal bool awoken, dying;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.tr; } }

		// UI components override this to give their GameObject a RectTransform, as Unity's RequireComponent does.
		internal virtual bool usesRectTransform { get { return false; } }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true, isOn;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if(enabledValue == value) return;
				enabledValue = value;
				EngineLoop.SyncComponent(this);
			}
		}
	}
}
