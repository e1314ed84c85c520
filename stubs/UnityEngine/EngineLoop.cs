// Stand-in for the Unity player loop (no Unity API: the host and tests drive it). Messages are found by reflection
// (private too) and only sent to MonoBehaviours on active scene objects: Awake and OnEnable as they come alive, Start
// before the first update, then per frame FixedUpdate, Update, coroutines, LateUpdate,
// deferred Destroy (OnDisable, OnDestroy) and the scene load. Exceptions thrown by the game propagate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static AsyncOperation loading;
		internal static string levelToLoad;

		/// <summary>Raised with the scene name after a scene switch has unloaded the old scene's objects.</summary>
		public static event Action<string> SceneLoaded;

		public static void Frame(float deltaTime = 0.02f)
		{
			Time.Advance(deltaTime);
			behaviours.RemoveAll(b => b.destroyed);
			while(pendingStart.Count > 0)
			{
				MonoBehaviour[] starting = pendingStart.ToArray();
				pendingStart.Clear();
				foreach(MonoBehaviour b in starting)
				{
					if(b.isOn && !b.started)
					{
						b.started = true;
						Call(b, "Start");
					}
				}
			}
			Broadcast("FixedUpdate");
			Broadcast("Update");
			StepRoutines();
			Broadcast("LateUpdate");
			for(List<KeyValuePair<Object, float>> due; (due = destroyQueue.FindAll(d => d.Value <= Time.time)).Count > 0;)
			{
				destroyQueue.RemoveAll(d => d.Value <= Time.time);
				foreach(KeyValuePair<Object, float> d in due) DestroyNow(d.Key);
			}
			if(levelToLoad != null)
			{
				string level = levelToLoad;
				levelToLoad = null;
				SwitchScene(level, null);
			}
			ProgressLoading();
		}

		public static void Frames(int count, float deltaTime = 0.02f)
		{
			for(int i = 0; i < count; i++) Frame(deltaTime);
		}

		/// <summary>Empties the scene and the prefabs (no messages), and resets Time, PlayerPrefs, the scene name and the random sequence.</summary>
		public static void Reset()
		{
			foreach(GameObject g in objects)
			{
				g.destroyed = true;
				foreach(Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			behaviours.Clear();
			pendingStart.Clear();
			routines.Clear();
			destroyQueue.Clear();
			loading = null;
			levelToLoad = null;
			SceneLoaded = null;
			Time.Reset();
			PlayerPrefs.Reset();
			Application.Reset();
			Random.Reset();
		}

		/// <summary>A GameObject outside the scene (an asset), to be copied into the scene with Object.Instantiate.</summary>
		public static GameObject NewPrefab(string name)
		{
			return new GameObject(name) { asset = true };
		}

		/// <summary>Calls the message method (private too) whose parameters take args, e.g. OnTriggerEnter(collider).</summary>
		public static void Send(Component c, string message, params object[] args)
		{
			args = args ?? new object[0];
			for(Type t = c.GetType(); t != null; t = t.BaseType)
			{
				foreach(MethodInfo m in t.GetMethods(Declared))
				{
					if(m.Name == message && Takes(m.GetParameters(), args))
					{
						Run(c, m, args);
						return;
					}
				}
			}
			throw new MissingMethodException(c.GetType().Name, message);
		}

		/// <summary>Sets a field (private too, of any base class) as the Unity editor would.</summary>
		public static void SetField(object target, string field, object value) { FindField(target.GetType(), field).SetValue(target, value); }

		public static T GetField<T>(object target, string field) { return (T)FindField(target.GetType(), field).GetValue(target); }

		static FieldInfo FindField(Type type, string name)
		{
			for(Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, Declared);
				if(f != null) return f;
			}
			throw new MissingFieldException(type.Name, name);
		}

		static bool Takes(ParameterInfo[] parameters, object[] args)
		{
			if(parameters.Length != args.Length) return false;
			for(int i = 0; i < args.Length; i++)
			{
				Type p = parameters[i].ParameterType;
				if(args[i] == null ? p.IsValueType : !p.IsInstanceOfType(args[i])) return false;
			}
			return true;
		}

		static void Run(Component c, MethodInfo m, object[] args) { m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null); }

		// A parameterless message method, looked up once per type, most derived first.
		static void Call(MonoBehaviour b, string message)
		{
			Type type = b.GetType();
			if(!messages.TryGetValue((type, message), out MethodInfo m))
			{
				for(Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(message, Declared, null, Type.EmptyTypes, null);
				}
				messages[(type, message)] = m;
			}
			if(m != null) Run(b, m, null);
		}

		static void Broadcast(string message)
		{
			foreach(MonoBehaviour b in behaviours.ToArray())
			{
				if(b.isOn && b.started) Call(b, message);
			}
		}

		// Brings the components of g and its children in line with their state: Awake once alive, OnEnable/OnDisable.
		internal static void Sync(GameObject g)
		{
			if(g.destroyed) return;
			foreach(Component c in g.components.ToArray()) SyncComponent(c);
			foreach(Transform child in g.tr.children.ToArray()) Sync(child.go);
		}

		internal static void SyncComponent(Component c)
		{
			if(c.destroyed) return;
			bool alive = !c.dying && c.go.live;
			MonoBehaviour script = c as MonoBehaviour;
			if(alive && !c.awoken)
			{
				c.awoken = true;
				if(script != null)
				{
					behaviours.Add(script);
					Call(script, "Awake");
					alive = !c.dying && !c.destroyed && c.go.live;
				}
			}
			Behaviour b = c as Behaviour;
			if(b == null) return;
			bool on = alive && b.enabledValue;
			if(on && !b.isOn)
			{
				b.isOn = true;
				if(script != null)
				{
					if(!script.started) pendingStart.Add(script);
					Call(script, "OnEnable");
				}
			}
			else if(!on && b.isOn)
			{
				b.isOn = false;
				if(script != null) Call(script, "OnDisable");
			}
			if(!alive && script != null) script.StopAllCoroutines();
		}

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if(owner.dying || !owner.go.live)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			owner.routines.RemoveAll(r => r.done);
			var co = new Coroutine { routine = routine, methodName = methodName };
			owner.routines.Add(co);
			routines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.lastFrame = Time.frameCount;
			bool more;
			try { more = co.routine.MoveNext(); }
			catch { co.done = true; throw; }
			if(!more) co.done = true;
		}

		static void StepRoutines()
		{
			foreach(Coroutine co in routines.ToArray())
			{
				if(!co.done && co.lastFrame != Time.frameCount) Step(co);
			}
			routines.RemoveAll(co => co.done);
		}

		internal static void DestroyLater(Object obj, float delay)
		{
			if(obj != null) destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if(obj == null) return;
			if(obj is GameObject g)
			{
				g.dying = true;
				Sync(g);
				SendOnDestroy(g);
				if(g.tr.parentT != null) g.tr.parentT.children.Remove(g.tr);
				MarkDestroyed(g);
				objects.RemoveAll(o => o.destroyed);
			}
			else if(obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if(obj is Component c)
			{
				c.dying = true;
				SyncComponent(c);
				if(c.awoken && c is MonoBehaviour script) Call(script, "OnDestroy");
				c.go.components.Remove(c);
				c.destroyed = true;
			}
			else obj.destroyed = true;
		}

		static void SendOnDestroy(GameObject g)
		{
			foreach(Component c in g.components.ToArray()) if(c.awoken && c is MonoBehaviour script) Call(script, "OnDestroy");
			foreach(Transform child in g.tr.children.ToArray()) SendOnDestroy(child.go);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach(Component c in g.components) c.destroyed = true;
			foreach(Transform child in g.tr.children) MarkDestroyed(child.go);
		}

		internal static List<Object> FindAll(Type type)
		{
			var found = new List<Object>();
			foreach(GameObject g in objects.ToArray())
			{
				if(!g.live) continue;
				if(type.IsInstanceOfType(g)) found.Add(g);
				foreach(Component c in g.components) if(type.IsInstanceOfType(c)) found.Add(c);
			}
			return found;
		}

		// Progress rises 0.1 a frame up to 0.9; once activation is allowed at 0.9, the scene switches a frame later.
		static void ProgressLoading()
		{
			AsyncOperation op = loading;
			if(op == null) return;
			if(op.allowSceneActivation && op.steps >= 9)
			{
				if(!op.armed)
				{
					op.armed = true;
					return;
				}
				loading = null;
				SwitchScene(op.level, op);
				return;
			}
			op.armed = false;
			if(op.steps < 9) op.steps++;
			op.progress = op.steps / 10f;
		}

		static void SwitchScene(string level, AsyncOperation op)
		{
			foreach(GameObject g in objects.ToArray())
			{
				if(!g.destroyed && g.tr.parentT == null && !g.asset) DestroyNow(g);
			}
			Application.loadedLevelName = level;
			if(op != null)
			{
				op.progress = 1f;
				op.isDone = true;
			}
			SceneLoaded?.Invoke(level);
		}
	}
}
