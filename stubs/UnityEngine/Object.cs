// Stand-in for the Unity engine: objects, components and their lifecycle. The engine is not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		public virtual string name { get; set; }
		internal bool destroyed;

		// Unity's fake null: a destroyed object equals null.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull == bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>
		/// Destruction happens at once here, including OnDisable and OnDestroy, whereas Unity
		/// defers it until after the current frame's updates.
		/// </summary>
		public static void Destroy(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.destroyed) return;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				go.DestroyTree();
			}
			else if (obj is Component c && !c.destroyed)
			{
				c.Destroyed();
				c.gameObject.components.Remove(c);
			}
		}

		/// <summary>
		/// A deep copy of a GameObject tree; references into the tree point at the copies. The copy is active.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object
		{
			// Only a GameObject can be copied here, because the original is cast to one; Unity
			// also accepts a component. Every field is copied, private and unserialised ones
			// included, where Unity copies only serialised fields. The copy keeps the original's
			// name without Unity's "(Clone)" suffix.
			var map = new Dictionary<Object, Object>();
			GameObject copy = Clone(original as GameObject, null, map);
			foreach (var pair in map)
			{
				if (!(pair.Key is Component) || pair.Key is Transform) continue;
				for (Type t = pair.Key.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = f.GetValue(pair.Key);
						Object mapped;
						if (value is Object o && map.TryGetValue(o, out mapped)) value = mapped;
						f.SetValue(pair.Value, value);
					}
				}
			}
			// The copy is always made active, unlike Unity, where an instance of an inactive
			// original stays inactive.
			copy.SetActive(true);
			return copy as T;
		}

		static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name);
			go.active = parent != null && source.active;
			go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType());
				copy.gameObject = go;
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
				Clone(child.gameObject, go.transform, map);
			return go;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			Transform t = target is GameObject go ? go.transform : ((Component)target).transform;
			while (t.parent != null) t = t.parent;
			t.gameObject.kept = true;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (GameObject go in Engine.objects)
				if (go.activeInHierarchy) foreach (Component c in go.components) if (c is T t) found.Add(t);
			return found.ToArray();
		}
	}

	public class GameObject : Object
	{
		public Transform transform;
		internal List<Component> components = new List<Component>();
		internal bool active = true, kept;

		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		/// <summary>
		/// This is internal here, while Unity's activeInHierarchy is public.
		/// </summary>
		internal bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public T AddComponent<T>() where T : Component
		{
			T c = (T)Activator.CreateInstance(typeof(T));
			c.gameObject = this;
			components.Add(c);
			if (activeInHierarchy) c.Wake();
			return c;
		}

		public void SetActive(bool value)
		{
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Propagate(value);
		}

		void Propagate(bool on)
		{
			foreach (Component c in components.ToArray())
			{
				if (on) c.Wake(); else c.Sleep();
			}
			foreach (Transform child in transform.children.ToArray())
				if (child.gameObject.active) child.gameObject.Propagate(on);
		}

		internal void DestroyTree()
		{
			foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyTree();
			foreach (Component c in components.ToArray()) c.Destroyed();
			destroyed = true;
			Engine.objects.Remove(this);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(found);
			return found.ToArray();
		}

		void Collect<T>(List<T> found)
		{
			if (!active) return;
			foreach (Component c in components) if (c is T t) found.Add(t);
			foreach (Transform child in transform.children) child.gameObject.Collect(found);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal bool awoken, started, enabledCalled;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T found = t.gameObject.GetComponent<T>();
				if (t.gameObject.activeInHierarchy && found != null) return found;
			}
			return default(T);
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Call("Awake");
			}
			if (!enabledCalled)
			{
				enabledCalled = true;
				Call("OnEnable");
			}
		}

		internal void Sleep()
		{
			if (!enabledCalled) return;
			enabledCalled = false;
			Call("OnDisable");
		}

		internal void Destroyed()
		{
			if (destroyed) return;
			Sleep();
			if (awoken) Call("OnDestroy");
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this) co.done = true;
			destroyed = true;
		}

		/// <summary>
		/// Runs a lifecycle method found by name, private or protected, on the most derived type that declares it.
		/// </summary>
		internal void Call(string method)
		{
			if (destroyed) return;
			MethodInfo m = Find(GetType(), method);
			if (m == null) return;
			try
			{
				m.Invoke(this, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.Log(e.InnerException);
			}
		}

		internal static MethodInfo Find(Type type, string method)
		{
			MethodInfo m;
			string key = type.FullName + "." + method;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
			return methods[key] = m;
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// A plain field here, so changing it calls no OnEnable or OnDisable as Unity would.
		/// </summary>
		public bool enabled = true;
	}

	public class Transform : Component
	{
		Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;

		public Vector3 position
		{
			// World position here is the parent's position plus localPosition, while Unity also
			// applies the parent's rotation and scale.
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 world = position;
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Start(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return Start((IEnumerator)Find(GetType(), methodName).Invoke(this, null), methodName);
		}

		Coroutine Start(IEnumerator routine, string methodName)
		{
			var co = new Coroutine { owner = this, routine = routine, name = methodName };
			Engine.coroutines.Add(co);
			co.Advance();
			return co;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this && co.name == methodName) co.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Engine.coroutines) if (co.owner == this) co.done = true;
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string name;
		internal bool done;
		object wait;
		float resumeTime;

		/// <summary>
		/// Runs on until a yield that waits for a later frame, or to the end.
		/// </summary>
		internal void Advance()
		{
			while (!done)
			{
				bool more = false;
				try
				{
					more = routine.MoveNext();
				}
				catch (Exception e)
				{
					Debug.Log(e);
				}
				if (!more) done = true;
				if (done) return;
				wait = routine.Current;
				if (wait is WaitForSeconds w) resumeTime = Time.time + w.seconds;
				// Any other yielded object, a nested IEnumerator included, resumes the routine at
				// once in the same frame. Unity would first run a yielded IEnumerator as a nested
				// coroutine.
				if (wait == null || wait is WaitForSeconds || !Ready()) return;
			}
		}

		internal bool Ready()
		{
			if (wait is Coroutine c) return c.done;
			if (wait is WaitForSeconds) return Time.time >= resumeTime - 0.0001f;
			return true;
		}
	}
}
